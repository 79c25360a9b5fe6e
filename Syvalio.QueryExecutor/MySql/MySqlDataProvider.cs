/*
 * Adapts the generic DataProvider contract to MySQL. Each execute method builds a fresh
 * MySqlCommand bound either to a connection or to a transaction and its connection, copies the
 * caller's parameters in through CreaterParameterArray, runs the command, then clears the
 * command's parameter collection before returning. The overloads without parameters pass a null
 * array on to the parameterized versions, which then skip parameter setup. The generic connection,
 * transaction, command and parameter objects are cast to their MySQL types, so passing instances
 * from another provider throws InvalidCastException. ProcessDatabaseValue clamps MySQL date values
 * whose year falls below the minimum that DateTime allows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;

namespace Syvalio.QueryExecutor.MySql
{
    /// <summary>
    /// 表示一个 MySQL 数据库提供程序
    /// </summary>
    public class MySqlDataProvider : DataProvider
    {
        /// <summary>
        /// The adapter's Fill turns each result set into a table of the new DataSet. If the
        /// connection is closed, Fill opens it and closes it again; an open connection is left
        /// open.
        /// </summary>
        public override DataSet ExecuteDataset(DbConnection connection, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            cmd.Connection = (MySqlConnection)connection;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;
            if (parameters != null && parameters.Length > 0)
            {
                cmd.Parameters.AddRange(CreaterParameterArray(parameters));
            }
            MySqlDataAdapter adap = new MySqlDataAdapter(cmd);
            DataSet ds = new DataSet();
            adap.Fill(ds);
            // Clearing the parameters means this command's collection no longer holds the caller's
            // parameter objects once the result has been read.
            cmd.Parameters.Clear();
            return ds;
        }

        public override DbDataReader ExecuteReader(DbConnection connection, CommandType commandType, string commandText, bool externalConnection, params DbParameter[] parameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            cmd.Connection = (MySqlConnection)connection;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;
            if (parameters != null && parameters.Length > 0)
            {
                cmd.Parameters.AddRange(CreaterParameterArray(parameters));
            }
            MySqlDataReader reader;
            // When externalConnection is true, the caller owns the connection and must close it.
            // When it is false, CommandBehavior.CloseConnection makes closing the reader close the
            // connection as well.
            if (externalConnection)  // 外部连接读取
            {
                reader = cmd.ExecuteReader();
            }
            else  //内部的连接读取
            {
                reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            cmd.Parameters.Clear();
            return reader;
        }

        /// <summary>
        /// This overload has no CloseConnection option, so the connection stays open after the
        /// reader closes; the transaction that owns it decides when it ends.
        /// </summary>
        public override DbDataReader ExecuteReader(DbTransaction transaction, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            // The command runs on the transaction and its connection.
            cmd.Connection = (MySqlConnection)transaction.Connection;
            cmd.Transaction = (MySqlTransaction)transaction;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;
            if (parameters != null && parameters.Length > 0)
            {
                cmd.Parameters.AddRange(CreaterParameterArray(parameters));
            }
            MySqlDataReader reader = cmd.ExecuteReader();
            cmd.Parameters.Clear();
            return reader;
        }

        public override int ExecuteNonQuery(DbConnection connection, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            cmd.Connection = (MySqlConnection)connection;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;
            if (parameters != null && parameters.Length > 0)
            {
                cmd.Parameters.AddRange(CreaterParameterArray(parameters));
            }
            // val is the affected-row count reported by the provider for the statement.
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }

        public override int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            cmd.Connection = (MySqlConnection)transaction.Connection;
            cmd.Transaction = (MySqlTransaction)transaction;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;
            if (parameters != null && parameters.Length > 0)
            {
                cmd.Parameters.AddRange(CreaterParameterArray(parameters));
            }
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }

        public override object ExecuteScalar(DbConnection connection, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            cmd.Connection = (MySqlConnection)connection;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;
            if (parameters != null && parameters.Length > 0)
            {
                cmd.Parameters.AddRange(CreaterParameterArray(parameters));
            }
            // ExecuteScalar yields the first column of the first row. It returns null when there
            // are no rows, and DBNull when that cell holds NULL.
            object val = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return val;
        }

        public override object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            cmd.Connection = (MySqlConnection)transaction.Connection;
            cmd.Transaction = (MySqlTransaction)transaction;
            cmd.CommandText = commandText;
            cmd.CommandType = commandType;
            if (parameters != null && parameters.Length > 0)
            {
                cmd.Parameters.AddRange(CreaterParameterArray(parameters));
            }
            object val = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return val;
        }

        /// <summary>
        /// The new connection is returned unopened; the caller opens it before passing it to the
        /// execute methods, except ExecuteDataset, whose adapter can open it.
        /// </summary>
        public override DbConnection CreateConnection(string connectionString)
        {
            return new MySqlConnection(connectionString);
        }

        /// <summary>
        /// Casting null to DbParameter[] passes it as the array itself rather than as one null
        /// element. The parameterized method's null check then treats it as "no parameters".
        /// </summary>
        public override DataSet ExecuteDataset(DbConnection connection, CommandType commandType, string commandText)
        {
            return ExecuteDataset(connection, commandType, commandText, (DbParameter[])null);
        }

        /// <summary>
        /// externalConnection is forwarded unchanged, so connection ownership works as in the
        /// parameterized overload.
        /// </summary>
        public override DbDataReader ExecuteReader(DbConnection connection, CommandType commandType, string commandText, bool externalConnection)
        {
            return ExecuteReader(connection, commandType, commandText, externalConnection, (DbParameter[])null);
        }

        public override int ExecuteNonQuery(DbConnection connection, CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(connection, commandType, commandText, (DbParameter[])null);
        }

        public override object ExecuteScalar(DbConnection connection, CommandType commandType, string commandText)
        {
            return ExecuteScalar(connection, commandType, commandText, (DbParameter[])null);
        }

        public override int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(transaction, commandType, commandText, (DbParameter[])null);
        }

        public override object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteScalar(transaction, commandType, commandText, (DbParameter[])null);
        }

        /// <summary>
        /// Returns null for a null or empty input. Otherwise it builds an array of the same length
        /// and order, casting each element to MySqlParameter. For example, two parameters created
        /// by CreateParameter come back as a two-element MySqlParameter array. Derived providers
        /// can override this to convert parameters differently.
        /// </summary>
        protected virtual MySqlParameter[] CreaterParameterArray(params DbParameter[] parameters)
        {
            if (parameters == null || parameters.Length == 0)
            {
                return null;
            }
            List<MySqlParameter> list = new List<MySqlParameter>();
            if (parameters.Length > 0)
            {
                foreach (DbParameter para in parameters)
                {
                    list.Add((MySqlParameter)para);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// The command is bound to the given connection but not executed or opened here.
        /// </summary>
        public override DbCommand CreateCommand(string commandText, DbConnection connection)
        {
            return new MySqlCommand(commandText, (MySqlConnection)connection);
        }

        /// <summary>
        /// The given command becomes the adapter's select command; it must be a MySqlCommand.
        /// </summary>
        public override DbDataAdapter CreateDataAdapter(DbCommand command)
        {
            return new MySqlDataAdapter((MySqlCommand)command);
        }

        /// <summary>
        /// The adapter builds its own select command from the text and connection.
        /// </summary>
        public override DbDataAdapter CreateDataAdapter(string commandText, DbConnection connection)
        {
            return new MySqlDataAdapter(commandText, (MySqlConnection)connection);
        }


        /// <summary>
        /// Returns a MySqlParameter, so parameters made here pass the cast in
        /// CreaterParameterArray.
        /// </summary>
        public override DbParameter CreateParameter(string parameterName, object parameterValue)
        {
            return new MySqlParameter(parameterName, parameterValue);
        }

        /// <summary>
        /// Only MySqlDateTime values are inspected; every other value, including null, is returned
        /// unchanged. For example, a date with Year 0 is below DateTime.MinValue.Year, which is 1,
        /// so it is replaced by a MySqlDateTime holding DateTime.MinValue. A date with Year 2000
        /// passes through as it is.
        /// </summary>
        public override object ProcessDatabaseValue(object value)
        {
            if (value is global::MySql.Data.Types.MySqlDateTime)
            {
                if (((global::MySql.Data.Types.MySqlDateTime)value).Year < DateTime.MinValue.Year)
                {
                    value = new global::MySql.Data.Types.MySqlDateTime(DateTime.MinValue);
                }
            }
            return value;
        }
    }

}
