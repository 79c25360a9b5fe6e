// Stand-in for the SQL Server Data Access Application Block's SqlHelper, which no package registry
// serves. It holds only the overloads that MsSqlDataProvider calls; each runs a real SqlCommand,
// with its parameters, on the given connection, or on the transaction and its connection.
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
    public sealed class SqlHelper
    {
        private SqlHelper() { }

        private static SqlCommand CreateCommand(SqlConnection connection, SqlTransaction transaction,
            CommandType commandType, string commandText, SqlParameter[] parameters)
        {
            SqlCommand cmd = new SqlCommand(commandText, connection, transaction);
            cmd.CommandType = commandType;
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
            return cmd;
        }

        public static DataSet ExecuteDataset(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            SqlCommand cmd = CreateCommand(connection, null, commandType, commandText, parameters);
            DataSet ds = new DataSet();
            new SqlDataAdapter(cmd).Fill(ds);
            cmd.Parameters.Clear();
            return ds;
        }

        public static SqlDataReader ExecuteReader(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            SqlCommand cmd = CreateCommand(connection, null, commandType, commandText, parameters);
            SqlDataReader reader = cmd.ExecuteReader();
            cmd.Parameters.Clear();
            return reader;
        }

        public static SqlDataReader ExecuteReader(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            SqlCommand cmd = CreateCommand(transaction.Connection, transaction, commandType, commandText, parameters);
            SqlDataReader reader = cmd.ExecuteReader();
            cmd.Parameters.Clear();
            return reader;
        }

        public static int ExecuteNonQuery(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            SqlCommand cmd = CreateCommand(connection, null, commandType, commandText, parameters);
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }

        public static int ExecuteNonQuery(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            SqlCommand cmd = CreateCommand(transaction.Connection, transaction, commandType, commandText, parameters);
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }

        public static object ExecuteScalar(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            SqlCommand cmd = CreateCommand(connection, null, commandType, commandText, parameters);
            object val = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return val;
        }

        public static object ExecuteScalar(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] parameters)
        {
            SqlCommand cmd = CreateCommand(transaction.Connection, transaction, commandType, commandText, parameters);
            object val = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return val;
        }
    }
}
