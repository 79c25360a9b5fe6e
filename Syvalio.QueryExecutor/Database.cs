using System.Data;
using System.Data.Common;

using Syvalio.QueryFramework;

namespace Syvalio.QueryExecutor
{
    /// <summary>
    /// Static front end that sends every call to one provider, chosen from
    /// QueryFrameworkConfiguration.Dialect on first use.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// Guards both creating and resetting the shared provider instance.
        /// </summary>
        private static object syncLock = new object();
        private static DataProvider instance = null;

        public static DataProvider Provider
        {
            get
            {
                // Double-checked locking. The first check avoids taking the lock once the provider
                // exists. The second check stops two threads that both saw null from each creating
                // a provider.
                if (instance == null)
                {
                    lock (syncLock)
                    {
                        if (instance == null)
                        {
                            // A dialect not listed here leaves instance null. Every later call
                            // then re-enters the lock, and callers get a NullReferenceException on
                            // Provider.
                            switch (QueryFrameworkConfiguration.Dialect)
                            {
                                // Both SQL Server dialects share one provider.
                                case Dialects.MSSql2000Dialect:
                                case Dialects.MSSql2005Dialect:
                                    instance = new Syvalio.QueryExecutor.SqlClient.MsSqlDataProvider();
                                    break;
                                case Dialects.MySql:
                                    instance = new Syvalio.QueryExecutor.MySql.MySqlDataProvider();
                                    break;
                                case Dialects.OleDb:
                                    instance = new Syvalio.QueryExecutor.OleDb.OleDbDataProvider();
                                    break;
                            }
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Clears the cached provider so the next access re-reads the configured dialect. Use it
        /// after the dialect changes. Callers already holding the old provider keep using it.
        /// </summary>
        public static void ResetProvider() {
            lock (syncLock) {
                instance = null;
            }
        }

        #region ExecuteDataset implementations
        /// <summary>
        /// Executes a Dataset
        /// </summary>
        /// <param name="connectionString">connection string</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameter list</param>
        /// <returns>DataSet</returns>
        public static DataSet ExecuteDataset(string connectionString,
            CommandType commandType, string commandText,
            params DbParameter[] parameters)
        {
           return Provider.ExecuteDataset(connectionString, commandType, commandText, parameters);
        }

        /// <summary>
        /// Executes a DataSet
        /// </summary>
        /// <param name="connectionString">connection string</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">query parameter list</param>
        /// <returns></returns>
        public static DataSet ExecuteDataset(string connectionString,
            string commandText, params DbParameter[] parameters)
        {
            return Provider.ExecuteDataset(connectionString, CommandType.Text, commandText, parameters);
        }

        /// <summary>
        /// Executes a DataSet
        /// </summary>
        /// <param name="connection">database connection</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameter list</param>
        /// <returns>DataSet</returns>
        public static DataSet ExecuteDataset(DbConnection connection,
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            return Provider.ExecuteDataset(
                connection, commandType, commandText, parameters);
        }

        /// <summary>
        /// Excutes a DataSet
        /// </summary>
        /// <param name="connection">database connection</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">query parameter list</param>
        /// <returns></returns>
        public static DataSet ExecuteDataset(DbConnection connection,
            string commandText, params DbParameter[] parameters)
        {
            return Provider.ExecuteDataset(
                connection, CommandType.Text, commandText, parameters);
        }

        /// <summary>
        /// Executes a DataSet
        /// </summary>
        /// <param name="connection">database connection</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <returns>DataSet</returns>
        public static DataSet ExecuteDataset(DbConnection connection,
           CommandType commandType, string commandText)
        {
            return Provider.ExecuteDataset(connection, commandType, commandText);
        }

        /// <summary>
        /// Executes a DataSet
        /// </summary>
        /// <param name="connection">database connection</param>
        /// <param name="commandText">command text</param>
        /// <returns>DataSet</returns>
        public static DataSet ExecuteDataset(DbConnection connection,
            string commandText)
        {
            return Provider.ExecuteDataset(connection, CommandType.Text, commandText);
        } 
        #endregion

        #region ExecuteReader implementations
        /// <summary>
        /// Execute a DbDataReader
        /// </summary>
        /// <param name="connection">database connection</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <param name="externalConnection">true if the connection is managed externally; otherwise, false</param>
        /// <param name="parameters">optional parameter list</param>
        /// <returns>DbDataReader</returns>
        public static DbDataReader ExecuteReader(DbConnection connection,
            CommandType commandType, string commandText,
            bool externalConnection,
            params DbParameter[] parameters)
        {
            // With externalConnection false, closing the reader also closes the connection. With
            // true, the caller must close the connection itself.
            return Provider.ExecuteReader(
                connection, commandType, commandText, externalConnection, parameters);
        }

        /// <summary>
        /// Execute a DbDataReader
        /// </summary>
        /// <param name="connection">database connection</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <param name="externalConnection">true if the connection is managed externally; otherwise, false</param>
        /// <returns>DbDataReader</returns>
        internal static DbDataReader ExecuteReader(DbConnection connection,
            CommandType commandType, string commandText, bool externalConnection)
        {
            return Provider.ExecuteReader(
                connection, commandType, commandText, externalConnection);
        }

        /// <summary>
        /// Execute a DbDataReader
        /// </summary>
        /// <param name="connectionString">connection string</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameter list</param>
        /// <returns>DbDataReader</returns>
        public static DbDataReader ExecuteReader(string connectionString,
            CommandType commandType, string commandText,
            params DbParameter[] parameters)
        {
            // Opens a connection that belongs to the returned reader. Closing or disposing the
            // reader is the only way that connection gets closed.
            return Provider.ExecuteReader(
                connectionString, commandType, commandText, parameters);
        }

        /// <summary>
        /// Execute a DbDataReader
        /// </summary>
        /// <param name="connection">database connection</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameter list</param>
        /// <returns>DbDataReader</returns>
        public static DbDataReader ExecuteReader(DbConnection connection,
           CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            // Always treats the connection as external, so it stays open after the reader is
            // closed.
            return Provider.ExecuteReader(
                connection,
                commandType,
                commandText,
                true,
                parameters);
        }

        /// <summary>
        /// Execute a DbDataReader
        /// </summary>
        /// <param name="transaction">transaction</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameter list</param>
        /// <returns></returns>
        public static DbDataReader ExecuteReader(DbTransaction transaction,
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            // Runs on the transaction's connection. Closing the reader leaves that connection
            // open.
            return Provider.ExecuteReader(
                transaction, commandType, commandText, parameters);
        } 
        #endregion

        #region ExecuteNonQUery implementations
        /// <summary>
        /// Execute a query not returning any value except for the number of rows affected
        /// </summary>
        /// <param name="connection">database connection</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameter list</param>
        /// <returns></returns>
        public static int ExecuteNonQuery(DbConnection connection,
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            return Provider.ExecuteNonQuery(
                connection, commandType, commandText, parameters);
        }

        /// <summary>
        /// Execute a query not returning any value except for the number of rows affected
        /// </summary>
        /// <param name="transaction">transaction</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameter list</param>
        /// <returns></returns>
        public static int ExecuteNonQuery(DbTransaction transaction,
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            return Provider.ExecuteNonQuery(
                transaction, commandType, commandText, parameters);
        }

        /// <summary>
        /// Executes a query not returning any value except for the number of rows affected
        /// </summary>
        /// <param name="connection">database connection</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameter list</param>
        /// <returns></returns>
        public static int ExecuteNonQuery(DbConnection connection,
            string commandText, params DbParameter[] parameters)
        {
            // Command text overload. Any parameters are sent as given.
            return Provider.ExecuteNonQuery(
                connection, CommandType.Text, commandText, parameters);
        }

        /// <param name="connection">database connection</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <returns></returns>
        public static int ExecuteNonQuery(DbConnection connection,
            CommandType commandType, string commandText)
        {
            return Provider.ExecuteNonQuery(connection, commandType, commandText);
        }

        /// <summary>
        /// Executes a query not returning any value except for the number of rows affected
        /// </summary>
        /// <param name="connectionString">connection string</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameters</param>
        /// <returns>int</returns>
        public static int ExecuteNonQuery(string connectionString,
            CommandType commandType, string commandText,
            params DbParameter[] parameters)
        {
            return Provider.ExecuteNonQuery(
                connectionString, commandType, commandText, parameters);
        }

        /// <summary>
        /// Executes a query not returning any value except for the number of rows affected
        /// </summary>
        /// <param name="connectionString">connection string</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameters</param>
        /// <returns>int</returns>
        /// <remarks>Defaults to CommandType.Text</remarks>
        public static int ExecuteNonQuery(string connectionString,
            string commandText, params DbParameter[] parameters)
        {
            return Provider.ExecuteNonQuery(
                connectionString, CommandType.Text, commandText, parameters);
        }
        #endregion

        #region ExecuteScalar implementations
         /// <summary>
        /// Execute a scalar value
        /// </summary>
        /// <param name="connection">database connection</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameter list</param>
        /// <returns></returns>
        public static object ExecuteScalar(DbConnection connection,
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            return Provider.ExecuteScalar(
                connection, commandType, commandText, parameters);
        }

        /// <summary>
        /// Executes a scalar value
        /// </summary>
        /// <param name="connection">database connection</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <returns></returns>
        public static object ExecuteScalar(DbConnection connection,
            CommandType commandType, string commandText)
        {
            return Provider.ExecuteScalar(
                connection, commandType, commandText);
        }

        /// <summary>
        /// Execute a scalar value
        /// </summary>
        /// <param name="transaction">transaction</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameter list</param>
        /// <returns></returns>
        public static object ExecuteScalar(DbTransaction transaction,
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            return Provider.ExecuteScalar(
                transaction, commandType, commandText, parameters);
        }

        /// <summary>
        /// Executes a scalar value
        /// </summary>
        /// <param name="transaction">transaction</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <returns></returns>
        public static object ExecuteScalar(DbTransaction transaction,
            CommandType commandType, string commandText)
        {
            return Provider.ExecuteScalar(
                transaction, commandType, commandText);
        }

        /// <summary>
        /// Executes a scalar value
        /// </summary>
        /// <param name="connection">database connection</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">Optional parameter list</param>
        /// <returns></returns>
        public static object ExecuteScalar(DbConnection connection,
            string commandText, params DbParameter[] parameters)
        {

            return Provider.ExecuteScalar(
                connection, CommandType.Text, commandText, parameters);
        }

        /// <summary>
        /// Execute a scalar value
        /// </summary>
        /// <param name="connectionString">connection string</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameter list</param>
        /// <returns></returns>
        public static object ExecuteScalar(string connectionString,
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            return Provider.ExecuteScalar(
                connectionString, commandType, commandText, parameters);
        }

        /// <summary>
        /// Execute a scalar value
        /// </summary>
        /// <param name="connectionString">connection string</param>
        /// <param name="commandText">command text</param>
        /// <param name="parameters">optional parameter list</param>
        /// <returns></returns>
        public static object ExecuteScalar(string connectionString,
            string commandText, params DbParameter[] parameters)
        {
            return Provider.ExecuteScalar(
                connectionString, CommandType.Text, commandText, parameters);
        }  
        #endregion

        public static DbConnection CreateConnection(string connectionString)
        {
            return Provider.CreateConnection(connectionString);
        }

        public static DataTable ExecuteDataTable(string connectionString,
            CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            return Provider.ExecuteDataTable(connectionString, commandType,
                commandText, parameters);
        }

        public static DataTable ExecuteDataTable(DbConnection connection,
            CommandType commandType, string commandText,
            params DbParameter[] parameters)
        {
            return Provider.ExecuteDataTable(connection, commandType, commandText, parameters);
        }

        /// <summary>
        /// Returns the first row of the first table. If there are no rows, Rows[0] throws
        /// IndexOutOfRangeException. If no table came back, ExecuteDataTable returns null and
        /// table.Rows throws NullReferenceException.
        /// </summary>
        public static DataRow ExecuteDataRow(string connectionString,
            CommandType commandType, string commandText,
            params DbParameter[] parameters)
        {
            DataTable table = ExecuteDataTable(connectionString, commandType, commandText, parameters);
            return table.Rows[0];
        }

        public static DataRow ExecuteDataRow(string connectionString,
            string commandText, params DbParameter[] parameters)
        {
            return ExecuteDataRow(connectionString, CommandType.Text, commandText, parameters);
        }

        public static DbCommand CreateCommand(string commandText, DbConnection connection)
        {
            return Provider.CreateCommand(commandText, connection);
        }

        public static DbDataAdapter CreateDataAdapter(DbCommand command)
        {
            return Provider.CreateDataAdapter(command);
        }

        public static DbDataAdapter CreateDataAdapter(string commandText, DbConnection connection)
        {
            return Provider.CreateDataAdapter(commandText, connection);
        }

        public static DbParameter CreateParameter(string parameterName, 
            object parameterValue)
        {
            return Provider.CreateParameter(parameterName, parameterValue);
        }

        /// <summary>
        /// DbType is set after the provider has already inferred a type from the value, so this
        /// explicit type replaces the inferred one.
        /// </summary>
        public static DbParameter CreateParameter(string parameterName, 
            object parameterValue, DbType dbType)
        {
            DbParameter result = Provider.CreateParameter(parameterName, parameterValue);
            result.DbType = dbType;
            return result;
        }

        /// <summary>
        /// Size is set after creation. It caps how much of a string or binary value is sent, for
        /// example 50 for a value longer than 50 characters.
        /// </summary>
        public static DbParameter CreateParameter(string parameterName, 
            object parameterValue, int size)
        {
            DbParameter result = Provider.CreateParameter(parameterName, parameterValue);
            result.Size = size;
            return result;
        }
    }
}
