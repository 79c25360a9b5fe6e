// Stand-in for the SQL Server Data Access Application Block's SqlHelper, which no package registry
// serves. It holds only the overloads that MsSqlDataProvider calls; each runs a real SqlCommand,
// with its parameters, on the given connection, or on the transaction and its connection.
using System;
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
    /// <summary>
    /// Each overload hands its connection or transaction to Run, which builds and executes one
    /// SqlCommand. Unlike the application block's SqlHelper, Run does not open a closed connection,
    /// does not turn null parameter values into DBNull and does not check for a null connection or
    /// transaction.
    /// </summary>
    public sealed class SqlHelper
    {
        private SqlHelper() { }

        private static T Run<T>(SqlConnection connection, SqlTransaction transaction, CommandType commandType,
            string commandText, SqlParameter[] parameters, Func<SqlCommand, T> execute)
        {
            SqlCommand cmd = new SqlCommand(commandText, connection, transaction);
            cmd.CommandType = commandType;
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
            T result = execute(cmd);
            // Detached so that the same parameters can be given to a later command.
            cmd.Parameters.Clear();
            return result;
        }

        public static DataSet ExecuteDataset(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            return Run(connection, null, commandType, commandText, parameters, cmd =>
            {
                DataSet ds = new DataSet();
                new SqlDataAdapter(cmd).Fill(ds);
                return ds;
            });
        }

        public static SqlDataReader ExecuteReader(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            return Run(connection, null, commandType, commandText, parameters, cmd => cmd.ExecuteReader());
        }

        public static SqlDataReader ExecuteReader(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            return Run(transaction.Connection, transaction, commandType, commandText, parameters, cmd => cmd.ExecuteReader());
        }

        public static int ExecuteNonQuery(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            return Run(connection, null, commandType, commandText, parameters, cmd => cmd.ExecuteNonQuery());
        }

        public static int ExecuteNonQuery(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            return Run(transaction.Connection, transaction, commandType, commandText, parameters, cmd => cmd.ExecuteNonQuery());
        }

        public static object ExecuteScalar(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            return Run(connection, null, commandType, commandText, parameters, cmd => cmd.ExecuteScalar());
        }

        public static object ExecuteScalar(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            return Run(transaction.Connection, transaction, commandType, commandText, parameters, cmd => cmd.ExecuteScalar());
        }
    }
}
