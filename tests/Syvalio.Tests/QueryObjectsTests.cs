/*
 * Exercises the active-record layer against live MySQL tables. ArCustomer has an auto-increment
 * key and properties mapped with a renamed column and insert-only and update-only flags. ArCountry
 * has a key the caller assigns and a string property stored in an integer column. The constructor
 * points the configuration at the test database and recreates both tables before each test. Later
 * tests fill objects from rows, dictionaries and readers, and cover session transactions, which
 * connection a session closes, and one session per web request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Web;
using Syvalio.QueryBuilder;
using Syvalio.QueryExecutor;
using Syvalio.QueryFramework;
using Syvalio.QueryObjects;
using Xunit;

namespace Syvalio.Tests
{
    /// <summary>
    /// Stored by ordinal in the Kind column: Basic 0, Silver 1, Gold 2, which is why filters on
    /// Kind = 2 find Gold customers.
    /// </summary>
    public enum Level { Basic, Silver, Gold }

    [ActiveRecord]
    public class ArCustomer : ActiveRecordBase<ArCustomer>
    {
        public ArCustomer() { }
        public ArCustomer(Session session) : base(session) { }

        [PrimaryKey] public int Id { get; set; }
        [Property(NotNull = true)] public string Name { get; set; }
        [Property("Kind")] public Level Level { get; set; }
        [Property] public DateTime Born { get; set; }
        /// <summary>
        /// Update = false writes Code only on insert, so a later Save leaves the stored value.
        /// </summary>
        [Property(Update = false)] public string Code { get; set; }
        /// <summary>
        /// Insert = false leaves Note out of the insert, so the column's default none is stored
        /// even though Note was set.
        /// </summary>
        [Property(Insert = false)] public string Note { get; set; }
    }

    [ActiveRecord]
    public class ArCountry : ActiveRecordBase<ArCountry>
    {
        /// <summary>
        /// The caller assigns the key, so Save inserts while no row has it and updates once it
        /// exists, as the test below shows.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned)] public string Code { get; set; }
        [Property] public string Name { get; set; }
        /// <summary>
        /// A string property kept in an INT column; a missing value reads back as null.
        /// </summary>
        [Property(ColumnType = "Int32")] public string Population { get; set; }
    }

    public class QueryObjectsTests
    {
        private static readonly string Cs = TestSetup.ConnectionString;

        public QueryObjectsTests()
        {
            TestSetup.Use(Dialects.MySql);
            QueryObjectsConfiguration.ConnectionString = Cs;
            // Both tables are recreated before every test, so identity keys restart at 1 and the
            // default on Note applies.
            Database.ExecuteNonQuery(Cs, "DROP TABLE IF EXISTS ArCustomer, ArCountry");
            Database.ExecuteNonQuery(Cs, "CREATE TABLE ArCustomer (Id INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(50),"
                + " Kind INT, Born DATETIME, Code VARCHAR(10), Note VARCHAR(50) DEFAULT 'none') ENGINE=InnoDB");
            Database.ExecuteNonQuery(Cs, "CREATE TABLE ArCountry (Code VARCHAR(10) PRIMARY KEY, Name VARCHAR(50), Population INT)");
        }

        private static ArCustomer Saved(string name, Level level)
        {
            // Code is C plus the name, so Ann's is CAnn; Note is set only to show that Insert =
            // false ignores it.
            ArCustomer c = new ArCustomer { Name = name, Level = level, Born = new DateTime(1990, 5, 1), Code = "C" + name, Note = "x" };
            c.Save();
            return c;
        }

        [Fact]
        public void TableAndColumnsDefaultToClassAndPropertyNames()
        {
            Assert.Equal("SELECT *\nFROM `ArCustomer`\n", ArCustomer.GetSelectBuilder().ToString());
            Saved("Ann", Level.Gold);
            DataRow row = Database.ExecuteDataRow(Cs, "SELECT Name, Kind, Code, Note FROM ArCustomer");
            Assert.Equal(new object[] { "Ann", 2, "CAnn", "none" }, row.ItemArray);
        }

        [Fact]
        public void IdentityInsertReadsTheKeyBackAndSaveUpdatesALoadedObject()
        {
            ArCustomer ann = Saved("Ann", Level.Basic);
            // Save reads the generated key back into Id: Ann got 1, Bob 2.
            Assert.Equal(2, Saved("Bob", Level.Basic).Id);
            Assert.Equal(1, ann.Id);

            ArCustomer loaded = ArCustomer.FindByPrimaryKey(1);
            loaded.Name = "Anna";
            loaded.Code = "changed";
            // Name changes, but Code keeps CAnn because it is never updated.
            loaded.Save();
            ArCustomer again = ArCustomer.FindByPrimaryKey(1);
            Assert.Equal("Anna", again.Name);
            Assert.Equal("CAnn", again.Code);
            Assert.Equal(2, ArCustomer.CountAll());
        }

        [Fact]
        public void SaveRefusesAnUpdateOfNoRowAndANullNotNullProperty()
        {
            // With Id set, Save updates, and an update matching no row throws; the second object
            // lacks the not-null Name. The count shows neither left a row.
            Assert.Throws<QueryObjectsException>(() => new ArCustomer { Id = 99, Name = "Ghost" }.Save());
            Assert.Throws<QueryObjectsException>(() => new ArCustomer { Code = "x" }.Save());
            Assert.Equal(0, ArCustomer.CountAll());
        }

        [Fact]
        public void AssignedKeyInsertsWhenNewAndUpdatesWhenItExists()
        {
            ArCountry country = new ArCountry { Code = "AR", Name = "Argentina" };
            Assert.False(country.Exists());
            country.Save();
            Assert.True(country.Exists());
            Assert.Null(ArCountry.FindByPrimaryKey("AR").Population);
            country.Name = "Argentine Republic";
            country.Population = "45";
            country.Save();
            Assert.Equal(1, ArCountry.CountAll());
            Assert.Equal("Argentine Republic", ArCountry.FindByPrimaryKey("AR").Name);
            Assert.Equal("45", ArCountry.FindByPrimaryKey("AR").Population);
        }

        [Fact]
        public void LoadAndFindByPrimaryKeyReportAMissingRow()
        {
            Saved("Ann", Level.Basic);
            ArCustomer c = new ArCustomer();
            // Load returns whether the row was found, and with false a miss gives false instead of
            // throwing; FindByPrimaryKey is the reverse, giving null unless asked to throw.
            Assert.True(c.Load(1));
            Assert.Equal("Ann", c.Name);
            Assert.False(new ArCustomer().Load(5, false));
            Assert.Throws<QueryObjectsException>(() => new ArCustomer().Load(5));
            Assert.Null(ArCustomer.FindByPrimaryKey(5));
            Assert.Throws<QueryObjectsException>(() => ArCustomer.FindByPrimaryKey(5, true));
        }

        [Fact]
        public void LoadAndFindOneByFilters()
        {
            Saved("Ann", Level.Basic);
            Saved("Bob", Level.Gold);
            SearchFiltersCollection filters = new SearchFiltersCollection();
            filters.Add("Kind", SqlOperator.Equals, 2);
            ArCustomer c = new ArCustomer();
            Assert.True(c.Load(filters));
            Assert.Equal("Bob", c.Name);

            SearchFiltersCollection all = new SearchFiltersCollection("Id > 0");
            // Filters can be raw SQL text; ordered by Name DESC, the first match is Bob.
            Assert.Equal("Bob", ArCustomer.FindOne(all, new OrderItemsCollection("Name DESC")).Name);
        }

        [Fact]
        public void FindOneGivesNullWhenNothingMatches()
        {
            SearchFiltersCollection filters = new SearchFiltersCollection();
            filters.Add("Name", SqlOperator.Equals, "Nobody");
            Assert.Null(ArCustomer.FindOne(filters));
            Assert.False(new ArCustomer().Load(filters, false));
        }

        [Fact]
        public void FindAllOrdersAndFilters()
        {
            Saved("Cid", Level.Gold);
            Saved("Ann", Level.Basic);
            Saved("Bob", Level.Gold);
            SearchFiltersCollection gold = new SearchFiltersCollection();
            gold.Add("Kind", SqlOperator.Equals, 2);

            Assert.Equal(3, ArCustomer.FindAll().Length);
            // Gold customers ordered by name are Bob and Cid; the string overload takes the order
            // and the filter as SQL text.
            Assert.Equal(new[] { "Bob", "Cid" }, Names(ArCustomer.FindAll(new OrderItemsCollection("Name"), gold)));
            Assert.Equal(new[] { "Cid", "Bob" }, Names(ArCustomer.FindAll("Name DESC", "Kind = 2")));
            Assert.Equal(new[] { "Ann", "Bob", "Cid" }, Names(ArCustomer.FindAllOrdered("Name")));
            Assert.Equal(2, ArCustomer.CountAll("Kind = 2"));
        }

        [Fact]
        public void SlicedFindAllTakesAOneBasedSlice()
        {
            foreach (string name in new[] { "A", "B", "C", "D" })
                Saved(name, Level.Basic);
            // The slice starts at a one-based row: start 2 with count 2 over A to D gives B and C.
            Assert.Equal(new[] { "B", "C" }, Names(ArCustomer.SlicedFindAll(2, 2, new OrderItemsCollection("Name"))));
            // Descending order is D, C, B, A, so start 2 gives C and B.
            Assert.Equal(new[] { "C", "B" }, Names(ArCustomer.SlicedFindAllOrdered(2, 2, "Name DESC")));
            // A count of 0 returns every row, and a start of 0 acts like 1.
            Assert.Equal(4, ArCustomer.SlicedFindAllOrdered(0, 0, "Name").Length);
            Assert.Equal(new[] { "A", "B" }, Names(ArCustomer.SlicedFindAllOrdered(0, 2, "Name")));

            // A dialect without OFFSET slices in memory; the MySQL processor and provider already
            // made go on rendering and running the query.
            QueryFrameworkConfiguration.Dialect = Dialects.OleDb;
            Assert.Equal(new[] { "B", "C" }, Names(ArCustomer.SlicedFindAll(2, 2, new OrderItemsCollection("Name"))));
            Assert.Equal(new[] { "A", "B" }, Names(ArCustomer.SlicedFindAllOrdered(0, 2, "Name")));
            // Start 3 with count 0 gives the rest from the third row: C and D.
            Assert.Equal(new[] { "C", "D" }, Names(ArCustomer.SlicedFindAllOrdered(3, 0, "Name")));
        }

        [Fact]
        public void DeleteRemovesTheRow()
        {
            ArCustomer ann = Saved("Ann", Level.Basic);
            Saved("Bob", Level.Basic);
            ann.Delete();
            Assert.False(ann.Exists());
            Assert.Equal(1, ArCustomer.CountAll());
        }

        [Fact]
        public void FillsFromADataRowADictionaryAndAReader()
        {
            // Id 7 is the only row; Born gets MySQL's zero date, read back below.
            Database.ExecuteNonQuery(Cs, "INSERT INTO ArCustomer VALUES (7, 'Ann', 1, '0000-00-00 00:00:00', 'c', 'n')");
            ArCustomer c = new ArCustomer();
            // A NULL Born is accepted, and Kind 1 becomes Silver.
            c.Fill(Database.ExecuteDataRow(Cs, "SELECT Id, Name, Kind, NULL AS Born, Code, Note FROM ArCustomer"));
            Assert.Equal(Level.Silver, c.Level);

            // Kind given as the enum's name is parsed, and DBNull.Value sets Note to null.
            c.Fill(new Dictionary<string, object> { { "Id", 8 }, { "Name", "Bob" }, { "Kind", "Gold" },
                { "Born", new DateTime(2000, 1, 2) }, { "Code", "b" }, { "Note", DBNull.Value } });
            Assert.Equal(Level.Gold, c.Level);
            Assert.Null(c.Note);

            using (DbDataReader reader = Database.ExecuteReader(Cs, CommandType.Text, "SELECT * FROM ArCustomer"))
            {
                reader.Read();
                c.Fill(reader);
            }
            Assert.Equal(7, c.Id);
            // The zero date stored above comes back as DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, c.Born);
        }

        [Fact]
        public void SessionTransactionRollsBackAndCommits()
        {
            using (Session session = new SessionFactory().OpenSession())
            {
                session.Open();
                session.BeginTransaction();
                new ArCustomer(session) { Name = "Ann" }.Save();
                // CountAll runs without the session, so it does not see the uncommitted insert.
                Assert.Equal(0, ArCustomer.CountAll());
                session.RollBack();
                Assert.False(session.IsInActiveTransaction);

                session.BeginTransaction();
                ArCustomer bob = new ArCustomer(session) { Name = "Bob" };
                bob.Save();
                session.Commit();
                Assert.False(session.IsInActiveTransaction);

                bob.Name = "Bobby";
                // After the commit, Save still goes through the session without a transaction, and
                // the change lasts: only Bobby is found after the session is disposed.
                bob.Save();
            }
            Assert.Equal(new[] { "Bobby" }, Names(ArCustomer.FindAll()));
        }

        [Fact]
        public void SessionClosesOnlyTheConnectionItOpened()
        {
            Session own = new SessionFactory().OpenSession();
            own.Open();
            // A second Open is accepted; Dispose then closes the connection the session opened
            // itself.
            own.Open();
            Assert.True(own.IsOpen);
            own.Dispose();
            Assert.False(own.IsOpen);

            using (DbConnection connection = Database.CreateConnection(Cs))
            {
                connection.Open();
                Session session = new SessionFactory().OpenSession(connection);
                session.Open();
                // Saved uses no session and gets key 1 on the fresh table; the lookup runs through
                // the session on the caller's connection.
                Assert.Equal(1, ArCustomer.FindByPrimaryKey(Saved("Ann", Level.Basic).Id, session).Id);
                session.Dispose();
                // Disposing a session over the caller's connection leaves that connection open.
                Assert.Equal(ConnectionState.Open, connection.State);
            }
        }

        [Fact]
        public void CurrentSessionIsOnePerWebRequest()
        {
            // Under Mono a web request swaps the process's configuration system, so the requests
            // run in an AppDomain of their own.
            AppDomain domain = AppDomain.CreateDomain("web", null, AppDomain.CurrentDomain.SetupInformation);
            try { domain.DoCallBack(RunTwoWebRequests); }
            finally { AppDomain.Unload(domain); }
        }

        private static void RunTwoWebRequests()
        {
            SessionFactory factory = new SessionFactory();
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            Session first = factory.GetCurrentSession();
            // Within one HttpContext the factory gives back the same session, with its Factory
            // set.
            Assert.Same(first, factory.GetCurrentSession());
            Assert.Same(factory, first.Factory);

            // A new HttpContext stands for the next request, which gets another session.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            Assert.NotSame(first, factory.GetCurrentSession());
        }

        private static string[] Names(ArCustomer[] customers)
        {
            // Names keeps the result order, so the assertions check ordering as well.
            return Array.ConvertAll(customers, c => c.Name);
        }
    }
}
