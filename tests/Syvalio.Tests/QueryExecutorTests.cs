/*
 * Runs the Database helpers against a live MySQL table in each way they reach it: by connection
 * string, on an open connection and inside a transaction. The constructor drops and recreates
 * ExecItem before every test, so each test starts empty. Count reads the row count inside a given
 * transaction, or through a fresh connection when the transaction is null.
 */
using System;
using System.Data;
using System.Data.Common;
using Syvalio.QueryExecutor;
using Syvalio.QueryFramework;
using Xunit;

namespace Syvalio.Tests
{
    public class QueryExecutorTests
    {
        private static readonly string Cs = TestSetup.ConnectionString;

        public QueryExecutorTests()
        {
            TestSetup.Use(Dialects.MySql);
            Database.ExecuteNonQuery(Cs, "DROP TABLE IF EXISTS ExecItem");
            // InnoDB is needed for the rollback test, since MySQL's MyISAM engine ignores
            // transactions.
            Database.ExecuteNonQuery(Cs, "CREATE TABLE ExecItem (Id INT PRIMARY KEY, Name VARCHAR(50)) ENGINE=InnoDB");
        }

        private static int Count(DbTransaction transaction)
        {
            // MySQL returns COUNT(*) as a 64-bit value, as the 1L expected later shows, hence
            // Convert.ToInt32.
            return Convert.ToInt32(transaction == null ? Database.ExecuteScalar(Cs, "SELECT COUNT(*) FROM ExecItem")
                : Database.ExecuteScalar(transaction, CommandType.Text, "SELECT COUNT(*) FROM ExecItem"));
        }

        [Fact]
        public void RunsByConnectionStringWithParameters()
        {
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("?id", 1);
            parameters.Add("?name", "Ann");
            Assert.Equal(1, Database.ExecuteNonQuery(Cs, "INSERT INTO ExecItem VALUES (?id, ?name)", parameters));
            Database.ExecuteNonQuery(Cs, CommandType.Text, "INSERT INTO ExecItem VALUES (?id, ?name)",
                Database.CreateParameter("?id", 2), Database.CreateParameter("?name", "Bobby", 3));

            // ExecuteScalar returns the first column of the first row.
            Assert.Equal("Bob", Database.ExecuteScalar(Cs, "SELECT Name FROM ExecItem WHERE Id = ?id", Database.CreateParameter("?id", 2)));
            Assert.Equal(2, Database.ExecuteDataset(Cs, "SELECT * FROM ExecItem").Tables[0].Rows.Count);
            Assert.Equal("Ann", Database.ExecuteDataTable(Cs, CommandType.Text, "SELECT Name FROM ExecItem ORDER BY Id").Rows[0][0]);
            // ExecuteDataRow gives the first row, indexed by the column alias Id.
            Assert.Equal(2, Convert.ToInt32(Database.ExecuteDataRow(Cs, "SELECT MAX(Id) AS Id FROM ExecItem")["Id"]));
            // DbType.Int32 sends the string 42 as a number, so SELECT ?v returns a non-string
            // value.
            Assert.IsNotType<string>(Database.ExecuteScalar(Cs, "SELECT ?v", Database.CreateParameter("?v", "42", DbType.Int32)));
        }

        [Fact]
        public void ReaderByConnectionStringReadsRowsAndClosesItsConnectionWithTheReader()
        {
            Database.ExecuteNonQuery(Cs, "INSERT INTO ExecItem VALUES (1, 'Ann')");
            using (DbDataReader reader = Database.ExecuteReader(Cs, CommandType.Text, "SELECT Name FROM ExecItem"))
            {
                Assert.True(reader.Read());
                Assert.Equal("Ann", reader.GetString(0));
            }

            using (DbConnection connection = Database.CreateConnection(Cs))
            {
                connection.Open();
                // With false, closing the reader also closes this caller-opened connection, as the
                // next assertion checks.
                Database.ExecuteReader(connection, CommandType.Text, "SELECT 1", false).Close();
                Assert.Equal(ConnectionState.Closed, connection.State);
            }
        }

        [Fact]
        public void RunsOnAnOpenConnectionAndLeavesItOpen()
        {
            using (DbConnection connection = Database.CreateConnection(Cs))
            {
                connection.Open();
                Database.ExecuteNonQuery(connection, "INSERT INTO ExecItem VALUES (?id, 'Ann')", Database.CreateParameter("?id", 1));
                Assert.Equal(1, Database.ExecuteDataset(connection, "SELECT * FROM ExecItem").Tables[0].Rows.Count);
                using (DbDataReader reader = Database.ExecuteReader(connection, CommandType.Text, "SELECT Name FROM ExecItem"))
                {
                    Assert.True(reader.Read());
                }
                // The reader here was opened without that argument, and closing it left the
                // connection open.
                Assert.Equal(ConnectionState.Open, connection.State);
                Assert.Equal(1L, Database.ExecuteScalar(connection, "SELECT COUNT(*) FROM ExecItem"));
            }
        }

        [Fact]
        public void RolledBackInsertIsGoneAndCommittedOneStays()
        {
            using (DbConnection connection = Database.CreateConnection(Cs))
            {
                connection.Open();
                DbTransaction transaction = connection.BeginTransaction();
                Database.ExecuteNonQuery(transaction, CommandType.Text, "INSERT INTO ExecItem VALUES (?id, 'Ann')", Database.CreateParameter("?id", 1));
                // Count runs inside the transaction, so it sees the uncommitted row; after the
                // rollback a fresh connection counts 0.
                Assert.Equal(1, Count(transaction));
                transaction.Rollback();
                Assert.Equal(0, Count(null));

                transaction = connection.BeginTransaction();
                Database.ExecuteNonQuery(transaction, CommandType.Text, "INSERT INTO ExecItem VALUES (2, 'Bob')");
                using (DbDataReader reader = Database.ExecuteReader(transaction, CommandType.Text, "SELECT Name FROM ExecItem"))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("Bob", reader.GetString(0));
                }
                transaction.Commit();
            }
            // Only the committed row 2 remains after the connection is disposed.
            Assert.Equal(1, Count(null));
        }
    }
}
