/*
 * Defines the contract for running commands against a database, plus shared helpers built on its
 * abstract members. Helpers that take a connection string create a connection through
 * CreateConnection, open it, delegate to the abstract connection overload and close it, so the
 * caller never handles the connection. ExecuteReader differs because the connection must outlive
 * the call: it is handed to the abstract reader overload with externalConnection false, which
 * leaves closing it to the reader. ExecuteDataTable reduces a dataset result to its first table.
 */
using System.Configuration.Provider;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Syvalio.QueryFramework;

namespace Syvalio.QueryExecutor
{
    public abstract class DataProvider: ProviderBase
    {
        public abstract DataSet ExecuteDataset(DbConnection connection, 
            CommandType commandType, string commandText, params DbParameter[] parameters);
        public abstract DataSet ExecuteDataset(DbConnection connection, 
            CommandType commandType, string commandText);
        /// <summary>
        /// externalConnection tells the implementation whether the caller owns the connection; when
        /// it is false, the returned reader is expected to close the connection itself.
        /// </summary>
        public abstract DbDataReader ExecuteReader(DbConnection connection, 
            CommandType commandType, string commandText, 
            bool externalConnection, params DbParameter[] parameters);
        public abstract DbDataReader ExecuteReader(DbConnection connection, 
            CommandType commandType, string commandText, 
            bool externalConnection);
        public abstract DbDataReader ExecuteReader(DbTransaction transaction, 
            CommandType commandType, string commandText, params DbParameter[] parameters);
        public abstract int ExecuteNonQuery(DbConnection connection, CommandType commandType, string commandText, params DbParameter[] parameters);
        public abstract int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText, params DbParameter[] parameters);
        public abstract int ExecuteNonQuery(DbConnection connection, CommandType commandType, string commandText);
        public abstract int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText);
        public abstract object ExecuteScalar(DbConnection connection, 
            CommandType commandType, string commandText, params DbParameter[] parameters);
        public abstract object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText, params DbParameter[] parameters);
        public abstract object ExecuteScalar(DbConnection connection, CommandType commandType, string commandText);
        public abstract object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText);
        public abstract object ProcessDatabaseValue(object value);
        public abstract DbConnection CreateConnection(string connectionString);
        public abstract DbCommand CreateCommand(string commandText, DbConnection connection);
        public abstract DbDataAdapter CreateDataAdapter(DbCommand command);
        public abstract DbDataAdapter CreateDataAdapter(string command, DbConnection connection);
        public abstract DbParameter CreateParameter(string parameterName, 
            object parameterValue);

        public DataSet ExecuteDataset(string connectionString, 
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            DataSet dataset = null;
            // The using block disposes the connection even when the query throws, so the explicit
            // Close below runs only on success.
            using (DbConnection connection = CreateConnection(connectionString))
            {
                connection.Open();
                dataset = ExecuteDataset(connection, commandType, commandText, parameters);
                connection.Close();
            }

            return dataset;
        }

        public int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            int returnValue = 0;
            using (DbConnection connection = CreateConnection(connectionString))
            {
                connection.Open();
                returnValue = ExecuteNonQuery(connection, commandType, commandText, parameters);
                connection.Close();
            }

            return returnValue;
        }

        public object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            using (DbConnection connection = CreateConnection(connectionString))
            {
                connection.Open();
                // The value is captured first so the using block can still close and dispose the
                // connection after the return statement runs.
                object returnValue = ExecuteScalar(connection, commandType, commandText, parameters);
                connection.Close();

                return returnValue;
            }
        }

        public virtual DbDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            // The connection is not in a using block because the returned reader still needs it
            // open; passing false for externalConnection asks the reader overload to close it when
            // the reader is closed.
            DbConnection connection = CreateConnection(connectionString);
            connection.Open();

            try
            {
                return ExecuteReader(connection, commandType, commandText, false, parameters);
            }
            catch
            {
                // When the command fails, no reader exists to close the connection, so it is
                // closed here before the original exception is rethrown.
                connection.Close();
                throw;
            }
        }

        /// <summary>
        /// A caller-supplied connection is treated as external: the reader leaves it open and the
        /// caller stays responsible for closing it.
        /// </summary>
        public virtual DbDataReader ExecuteReader(DbConnection connection, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            return ExecuteReader(connection, commandType, commandText, true, parameters);
        }

        public virtual DataTable ExecuteDataTable(string connectionString, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            DataSet dataSet = this.ExecuteDataset(connectionString, commandType, commandText, parameters);
            // Returns null rather than an empty table when no result set came back, so callers
            // must check for it. Only the first table is returned, so a batch of three SELECT
            // statements yields just the first result.
            if (dataSet == null || dataSet.Tables.Count == 0)
                return null;

            return dataSet.Tables[0];
        }

        public virtual DataTable ExecuteDataTable(DbConnection connection, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            DataSet dataSet = this.ExecuteDataset(connection, commandType, commandText, parameters);
            if (dataSet == null || dataSet.Tables.Count == 0)
                return null;

            return dataSet.Tables[0];
        }

        /// <summary>
        /// Returns the name unchanged; subclasses can override this to adapt names to their own
        /// parameter syntax.
        /// </summary>
        public virtual string BuildParameterName(string name)
        {
            return name;
        }
    }
}
