/*
 * Maps provider-neutral DataProvider calls onto SQL Server. Each execute method casts the
 * connection or transaction to its SqlClient type, turns the DbParameter array into SqlParameters
 * with CreaterParameterArray, and mostly hands the work to SqlHelper. A reader over an internally
 * owned connection is the exception: its SqlCommand is built here so that closing the reader also
 * closes the connection. The parameterless overloads call SqlHelper's own parameterless forms,
 * except ExecuteReader, which forwards a null array. Connections, commands, adapters and
 * parameters must come from the factory methods, or the casts throw.
 */
using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Microsoft.ApplicationBlocks;
using Microsoft.ApplicationBlocks.Data;

namespace Syvalio.QueryExecutor.SqlClient
{
    /// <summary>
    /// 表示一个 SqlClient 数据库提供程序
    /// </summary>
    public class MsSqlDataProvider : DataProvider
    {
        public override DataSet ExecuteDataset(DbConnection connection, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            SqlParameter[] ps = CreaterParameterArray(parameters);
            // A null parameter array from CreaterParameterArray is passed straight through to
            // SqlHelper, which runs the command without parameters.
            return SqlHelper.ExecuteDataset((SqlConnection)connection, commandType, commandText, ps);
        }

        public override DbDataReader ExecuteReader(DbConnection connection, CommandType commandType, string commandText, bool externalConnection, params DbParameter[] parameters)
        {
            SqlParameter[] ps = CreaterParameterArray(parameters);
            // With an external connection the caller owns the connection and must close it;
            // otherwise closing the returned reader also closes the connection.
            if (externalConnection)
            {
                return SqlHelper.ExecuteReader((SqlConnection)connection, commandType, commandText, ps);
            }
            // This command is built here rather than through SqlHelper so that it can run with
            // CommandBehavior.CloseConnection, which ties the connection's lifetime to the
            // returned reader.
            SqlCommand cmd = new SqlCommand(commandText, (SqlConnection)connection);
            cmd.CommandType = commandType;
            // ps is null when no parameters were given, so AddRange is skipped. An empty array
            // never reaches this point, because CreaterParameterArray has already turned it into
            // null.
            if (ps != null)
            {
                cmd.Parameters.AddRange(ps);
            }
            // SqlCommand.ExecuteReader does not open the connection, so the caller must pass one
            // that is already open.
            SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            // A SqlParameter can belong to only one collection at a time, so clearing frees the
            // caller's parameter objects for a later command. Output parameter values are not read
            // back here.
            cmd.Parameters.Clear();
            return reader;
        }

        public override int ExecuteNonQuery(DbConnection connection, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            SqlParameter[] ps = CreaterParameterArray(parameters);
            // The cast throws InvalidCastException unless the connection came from
            // CreateConnection, or is otherwise a SqlConnection.
            return SqlHelper.ExecuteNonQuery((SqlConnection)connection, commandType, commandText, ps);
        }

        public override int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            SqlParameter[] ps = CreaterParameterArray(parameters);
            // Passing the transaction itself runs the command on the transaction's connection and
            // inside that transaction. A transaction from another provider fails the cast.
            return SqlHelper.ExecuteNonQuery((SqlTransaction)transaction, commandType, commandText, ps);
        }

        public override object ExecuteScalar(DbConnection connection, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            SqlParameter[] ps = CreaterParameterArray(parameters);
            return SqlHelper.ExecuteScalar((SqlConnection)connection, commandType, commandText, ps);
        }

        public override object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            SqlParameter[] ps = CreaterParameterArray(parameters);
            return SqlHelper.ExecuteScalar((SqlTransaction)transaction, commandType, commandText, ps);
        }

        public override DbConnection CreateConnection(string connectionString)
        {
            return new SqlConnection(connectionString);
        }

        public override DataSet ExecuteDataset(DbConnection connection, CommandType commandType, string commandText)
        {
            // Unlike ExecuteReader, these parameterless overloads go straight to SqlHelper's
            // parameterless forms instead of forwarding a null array to the params overload.
            return SqlHelper.ExecuteDataset((SqlConnection)connection, commandType, commandText);
        }

        public override DbDataReader ExecuteReader(DbConnection connection, CommandType commandType, string commandText, bool externalConnection)
        {
            // The null cast selects the params overload rather than recursing into this one, and
            // the externalConnection choice is then made there.
            return ExecuteReader(connection, commandType, commandText, externalConnection, (DbParameter[])null);
        }

        public override DbDataReader ExecuteReader(DbTransaction transaction, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            SqlParameter[] ps = CreaterParameterArray(parameters);
            return SqlHelper.ExecuteReader((SqlTransaction)transaction, commandType, commandText, ps);
        }

        public override int ExecuteNonQuery(DbConnection connection, CommandType commandType, string commandText)
        {
            return SqlHelper.ExecuteNonQuery((SqlConnection)connection, commandType, commandText);
        }

        public override int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText)
        {
            return SqlHelper.ExecuteNonQuery((SqlTransaction)transaction, commandType, commandText);
        }

        public override object ExecuteScalar(DbConnection connection, CommandType commandType, string commandText)
        {
            return SqlHelper.ExecuteScalar((SqlConnection)connection, commandType, commandText);
        }

        public override object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText)
        {
            return SqlHelper.ExecuteScalar((SqlTransaction)transaction, commandType, commandText);
        }



        /// <summary>
        /// Returns null for a null or empty array; every element must already be a SqlParameter or
        /// the cast throws InvalidCastException.
        /// </summary>
        protected virtual SqlParameter[] CreaterParameterArray(params DbParameter[] parameters)
        {
            // Mapping both null and empty input to null gives callers a single case to check. For
            // example, calling ExecuteNonQuery(conn, type, text) with no parameters yields ps ==
            // null at 292.
            if (parameters == null || parameters.Length == 0)
            {
                return null;
            }
            List<SqlParameter> list = new List<SqlParameter>();
            if (parameters.Length > 0)
            {
                foreach (DbParameter para in parameters)
                {
                    list.Add((SqlParameter)para);
                }
            }
            return list.ToArray();
        }

        public override DbCommand CreateCommand(string commandText, DbConnection connection)
        {
            // The factory methods return SqlClient types, so objects later passed back to the
            // execute methods survive their casts.
            return new SqlCommand(commandText, (SqlConnection)connection);
        }

        public override DbDataAdapter CreateDataAdapter(DbCommand command)
        {
            return new SqlDataAdapter((SqlCommand)command);
        }

        public override DbDataAdapter CreateDataAdapter(string commandText, DbConnection connection)
        {
            return new SqlDataAdapter(commandText, (SqlConnection)connection);
        }


        public override DbParameter CreateParameter(string parameterName, object parameterValue)
        {
            // The SqlParameter type is inferred from parameterValue. A null value leaves the type
            // unset, so DBNull.Value is the usual way to send SQL NULL.
            return new SqlParameter(parameterName, parameterValue);
        }


        /// <summary>
        /// SQL Server values need no adjustment, so they are returned unchanged.
        /// </summary>
        public override object ProcessDatabaseValue(object value)
        {
            return value;
        }
    }
}
