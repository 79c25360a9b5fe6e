/*
 * Implements the provider contract on the OLE DB client classes. Each execute method follows the
 * same sequence: it builds an OleDbCommand on the given connection, or on a transaction's
 * connection with that transaction attached, copies in the parameters through
 * CreaterParameterArray, runs the command, and clears the command's parameters before returning.
 * The three-argument overloads route to the parameterised ones with a null array, which skips
 * parameter handling. Connections passed to the execute methods are cast directly, so objects from
 * another client throw InvalidCastException, while the factory methods use as-casts and pass null
 * instead.
 */
using System.Configuration.Provider;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Data.OleDb;

namespace Syvalio.QueryExecutor.OleDb
{
    public class OleDbDataProvider: DataProvider
    {
        #region DataProvider overrides
        public override DataSet ExecuteDataset(DbConnection connection, 
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = (OleDbConnection)connection;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;

            // The null and empty check avoids calling AddRange with the null that
            // CreaterParameterArray returns when there are no parameters.
            if (parameters != null && parameters.Length > 0)
                cmd.Parameters.AddRange(this.CreaterParameterArray(parameters));
            
            OleDbDataAdapter da = new OleDbDataAdapter(cmd);
            DataSet ds = new DataSet();
            // Fill opens the connection itself if it is closed and closes it again afterwards; a
            // connection that was already open is left open.
            da.Fill(ds);
            // Clearing detaches the caller's parameter objects from this command so they can be
            // added to another command later; an OLE DB parameter collection rejects a parameter
            // still held by another collection.
            cmd.Parameters.Clear();

            return ds;
        }

        public override DbDataReader ExecuteReader(DbConnection connection, 
            CommandType commandType, string commandText, bool externalConnection, 
            params DbParameter[] parameters)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = (OleDbConnection)connection;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;

            if (parameters != null && parameters.Length > 0)
                cmd.Parameters.AddRange(this.CreaterParameterArray(parameters));
            
            OleDbDataReader result;
            // With CloseConnection, closing the returned reader also closes the connection, which
            // is how the connection-string overload in DataProvider releases the connection it
            // opened.
            if (externalConnection)
                result = cmd.ExecuteReader();
            else
                result = cmd.ExecuteReader(CommandBehavior.CloseConnection);

            cmd.Parameters.Clear();
            return result;
        }

        /// <summary>
        /// The command runs on the transaction and its connection.
        /// </summary>
        public override DbDataReader ExecuteReader(DbTransaction transaction, 
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            OleDbCommand cmd = new OleDbCommand();
            // The transaction's own connection is used so the command and the transaction cannot
            // refer to different connections. The reader is opened without CloseConnection, which
            // leaves the connection open for the commit or rollback.
            cmd.Connection = (OleDbConnection)transaction.Connection;
            cmd.Transaction = (OleDbTransaction)transaction;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;

            if (parameters != null && parameters.Length > 0)
                cmd.Parameters.AddRange(this.CreaterParameterArray(parameters));

            OleDbDataReader result = cmd.ExecuteReader();
            cmd.Parameters.Clear();
            return result;
        }

        public override int ExecuteNonQuery(DbConnection connection, 
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = (OleDbConnection)connection;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;

            if (parameters != null &&  parameters.Length > 0)
                cmd.Parameters.AddRange(this.CreaterParameterArray(parameters));

            // For UPDATE, INSERT and DELETE this is the number of rows affected; for other
            // statements ADO.NET reports -1.
            int returnValue = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return returnValue;
        }

        public override int ExecuteNonQuery(DbTransaction transaction, 
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = (OleDbConnection)transaction.Connection;
            cmd.Transaction = (OleDbTransaction)transaction;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;

            if (parameters != null &&  parameters.Length > 0)
                cmd.Parameters.AddRange(this.CreaterParameterArray(parameters));

            int returnvalue = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return returnvalue;
        }

        public override object ExecuteScalar(DbConnection connection, 
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = (OleDbConnection)connection;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;

            if (parameters != null && parameters.Length > 0)
                cmd.Parameters.AddRange(this.CreaterParameterArray(parameters));

            // Reads only the first column of the first row; null comes back when the query returns
            // no rows, and DBNull.Value when that cell is null.
            object result = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return result;
        }

        public override object ExecuteScalar(DbTransaction transaction, 
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = (OleDbConnection)transaction.Connection;
            cmd.Transaction = (OleDbTransaction)transaction;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;

            if (parameters != null && parameters.Length > 0)
                cmd.Parameters.AddRange(this.CreaterParameterArray(parameters));
            
            object result = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return result;
        }

        public override DbConnection CreateConnection(string connectionString)
        {
            return new OleDbConnection(connectionString);
        }

        public override DataSet ExecuteDataset(DbConnection connection, 
            CommandType commandType, string commandText)
        {
            // The explicit cast passes a null array to the params overload instead of an array
            // holding one null element, so no parameters are added.
            return this.ExecuteDataset(connection, commandType, commandText, 
                (DbParameter[])null);
        }

        public override DbDataReader ExecuteReader(DbConnection connection, 
            CommandType commandType, string commandText, bool externalConnection)
        {
            return this.ExecuteReader(connection, commandType, commandText, 
                externalConnection, (DbParameter[])null);
        }

        public override int ExecuteNonQuery(DbConnection connection, 
            CommandType commandType, string commandText)
        {
            return this.ExecuteNonQuery(connection, commandType, commandText, 
                (DbParameter[])null);
        }

        public override object ExecuteScalar(DbConnection connection, 
            CommandType commandType, string commandText)
        {
            return this.ExecuteScalar(connection, commandType, commandText, 
                (DbParameter[])null);
        }

        public override int ExecuteNonQuery(DbTransaction transaction, 
            CommandType commandType, string commandText)
        {
            return this.ExecuteNonQuery(transaction, commandType, commandText, 
                (DbParameter[])null);
        }

        public override object ExecuteScalar(DbTransaction transaction, 
            CommandType commandType, string commandText)
        {
            return this.ExecuteScalar(transaction, commandType, commandText, 
                (DbParameter[])null);
        }

        /// <summary>
        /// Casts each generic parameter to OleDbParameter so that AddRange on the OLE DB collection
        /// accepts it; a parameter created by another client throws InvalidCastException here.
        /// Order is kept, which matters because OLE DB binds parameters by position rather than by
        /// name: the second ? marker receives the second array element.
        /// </summary>
        protected virtual OleDbParameter[] CreaterParameterArray(params DbParameter[] parameters) 
        {
            if (parameters == null || parameters.Length == 0)
                return null;

            List<OleDbParameter> listParameters = new List<OleDbParameter>();
            if (parameters.Length > 0)
                foreach (DbParameter param in parameters)
                    listParameters.Add((OleDbParameter)param);

            return listParameters.ToArray();
                
        }

        public override DbCommand CreateCommand(string commandText, DbConnection connection)
        {
            // The as-cast turns a connection from another client into null instead of throwing, so
            // the command is created without a connection.
            return new OleDbCommand(commandText, connection as OleDbConnection);
        }

        public override DbDataAdapter CreateDataAdapter(DbCommand command)
        {
            return new OleDbDataAdapter(command as OleDbCommand);
        }

        public override DbDataAdapter CreateDataAdapter(string commandText, 
            DbConnection connection)
        {
            return new OleDbDataAdapter(commandText, 
                connection as OleDbConnection);
        }

        public override DbParameter CreateParameter(string parameterName, 
            object parameterValue)
        {
            return new OleDbParameter(parameterName, parameterValue);
        }

        /// <summary>
        /// Values are returned unchanged; DBNull.Value is not converted to null.
        /// </summary>
        public override object ProcessDatabaseValue(object value)
        {
            return value;
        }

        #endregion

    }
}
