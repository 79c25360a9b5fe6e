/*
 * Checks the exact SQL text the builders render, comparing whole strings, and how that text
 * changes with the shared dialect setting. FullSelect and Paged build queries that several tests
 * render under different dialects, which shows how table quoting, parameter markers and paging
 * differ. Connection string parsing and reading the dialect from app settings are covered at the
 * end.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Threading;
using Syvalio.QueryBuilder;
using Syvalio.QueryFramework;
using Xunit;

namespace Syvalio.Tests
{
    public class QueryBuilderTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and undoes any
        /// dialect an earlier test left behind.
        /// </summary>
        public QueryBuilderTests() { TestSetup.Use(Dialects.MySql); }

        [Fact]
        public void RendersFieldsTableAndFilterInMySql()
        {
            SelectBuilder builder = new SelectBuilder("Id, Name AS n", "Customer");
            builder.Filters.Add("Age", SqlOperator.Greater, 18);
            // The space after the comma in the field list is dropped, MySQL quotes the table in
            // backticks, each filter gets its own parentheses and every clause ends with a
            // newline.
            Assert.Equal("SELECT Id,Name AS n\nFROM `Customer`\nWHERE (Age > 18)\n", builder.ToString());
            builder.Select.EnableCalculateFoundRows = true;
            Assert.StartsWith("SELECT SQL_CALC_FOUND_ROWS Id", ((SelectBuilder)builder.Clone()).ToString());
        }

        [Fact]
        public void ValuesAreRenderedAsLiteralsUnlessGivenAsSql()
        {
            SelectBuilder b = new SelectBuilder("*", "T");
            b.Filters.Add("Name", "Ann Lee");
            // Given as Primitive, the value stays a quoted literal although its parentheses could
            // pass for SQL.
            b.Filters.Add("Nick", SqlOperator.Equals, "Charles (Chuck)", ExpressionType.Primitive);
            Assert.Equal("SELECT *\nFROM `T`\nWHERE (Name = 'Ann Lee') AND (Nick = 'Charles (Chuck)')\n", b.ToString());
            Assert.Equal("Col IS NULL", new CompareExpression("Col", SqlOperator.Equals, 1) { RightExpression = null }.ToString());

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture writes a decimal comma; the expected dots show GetStringValue ignores
            // the thread culture for double, float and decimal, and the finally block restores the
            // culture for later tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(new[] { "1.125", "0.375", "2.5" }, new[] { Expression.GetStringValue(1.125),
                    Expression.GetStringValue(0.375f), Expression.GetStringValue(2.5m) });
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        private static SelectBuilder FullSelect()
        {
            SelectBuilder b = new SelectBuilder();
            b.Select.SelectionType = SelectionTypes.Distinct;
            b.Fields.Add("c.Name", "CustomerName");
            b.Fields.Add("COUNT(o.Id) AS Orders");
            b.TableName = "Customer";
            b.FromTableAlias = "c";
            // A field-to-field join condition is wrapped twice, as ON ((o.CustomerId = c.Id)), and
            // the table is quoted apart from its alias.
            b.Joins.Add(JoinTypes.Left, "Orders AS o", "o.CustomerId", SqlOperator.Equals, "c.Id");
            b.Joins.Add("Region", "Region.Id = c.RegionId");
            b.Joins.Add(JoinTypes.Right, "A", "A.x = c.x");
            b.Joins.Add(JoinTypes.Full, "B", "B.x = c.x");
            b.Filters.Add("c.Name", "O'Neil");
            // FilterUnion.Or with true renders OR NOT before this filter; the filters after it
            // join with AND again.
            b.Filters.Add(FilterUnion.Or, true, "c.Age", SqlOperator.Less, 18);
            b.Filters.Add("c.Deleted", SqlOperator.Equals, null);
            // With In, the string is written unquoted inside parentheses: IN (1, 2).
            b.Filters.Add("c.RegionId", SqlOperator.In, "1, 2");
            // ?id is left bare in MySQL but quoted in the SQL Server dialects, and @id the other
            // way round, as the two expected strings show.
            b.Filters.Add("c.Id", "?id");
            b.Filters.Add("c.Code", "@id");
            b.GroupByFields.Add("c.Name");
            b.Having.Filters.Add("COUNT(o.Id)", SqlOperator.Greater, 1);
            b.OrderFields.Add("c.Name desc");
            return b;
        }

        /// <summary>
        /// GROUP BY, HAVING and ORDER BY render the same in every dialect tested, so both
        /// FullSelect expectations share this end.
        /// </summary>
        private const string Tail = "GROUP BY c.Name\nHAVING (COUNT(o.Id) > 1)\nORDER BY c.Name DESC\n";

        [Fact]
        public void RendersEveryClauseInMySql()
        {
            Assert.Equal("SELECT DISTINCT c.Name AS CustomerName,COUNT(o.Id) AS Orders\n"
                + "FROM `Customer` AS c LEFT JOIN `Orders` AS o ON ((o.CustomerId = c.Id)) INNER JOIN `Region` ON ((Region.Id = c.RegionId))"
                + " RIGHT JOIN `A` ON ((A.x = c.x)) FULL JOIN `B` ON ((B.x = c.x))\n"
                + "WHERE (c.Name = 'O''Neil') OR NOT (c.Age < 18) AND (c.Deleted IS NULL) AND (c.RegionId IN (1, 2))"
                + " AND (c.Id = ?id) AND (c.Code = '@id')\n" + Tail, FullSelect().ToString());
        }

        [Theory]
        [InlineData(Dialects.MSSql2000Dialect)]
        [InlineData(Dialects.MSSql2005Dialect)]
        public void RendersBracketsAndAtParametersInSqlServerDialects(Dialects dialect)
        {
            TestSetup.Use(dialect);
            Assert.Equal("SELECT DISTINCT c.Name AS CustomerName,COUNT(o.Id) AS Orders\n"
                + "FROM [Customer] AS c LEFT JOIN [Orders] AS o ON ((o.CustomerId = c.Id)) INNER JOIN [Region] ON ((Region.Id = c.RegionId))"
                + " RIGHT JOIN [A] ON ((A.x = c.x)) FULL JOIN [B] ON ((B.x = c.x))\n"
                + "WHERE (c.Name = 'O''Neil') OR NOT (c.Age < 18) AND (c.Deleted IS NULL) AND (c.RegionId IN (1, 2))"
                + " AND (c.Id = '?id') AND (c.Code = @id)\n" + Tail, FullSelect().ToString());
        }

        [Fact]
        public void IsOperatorIsRefusedForAValue()
        {
            Assert.Throws<InvalidOperationException>(() => new SelectBuilder("*", "T").Filters.Add("Id", SqlOperator.Is, 1).ToString());
        }

        private static SelectBuilder Paged(int limit, int offset)
        {
            SelectBuilder b = new SelectBuilder("Id", "T");
            b.Limit = limit;
            b.Offset = offset;
            b.OrderFields.Add("Id");
            return b;
        }

        [Fact]
        public void MySqlPagesWithLimitAndOffset()
        {
            Assert.Equal("SELECT Id\nFROM `T`\nORDER BY Id ASC\nLIMIT 10\n", Paged(10, 0).ToString());
            Assert.Equal("SELECT Id\nFROM `T`\nORDER BY Id ASC\nLIMIT 10\nOFFSET 20\n", Paged(10, 20).ToString());
            // A limit of -1 becomes 18446744073709551615, which is 2^64 − 1, so only the offset
            // restricts the rows.
            Assert.Equal("SELECT Id\nFROM `T`\nORDER BY Id ASC\nLIMIT 18446744073709551615\nOFFSET 20\n", Paged(-1, 20).ToString());
        }

        [Fact]
        public void MsSql2000UsesTopAndRefusesAnOffset()
        {
            TestSetup.Use(Dialects.MSSql2000Dialect);
            Assert.Equal("SELECT TOP 10 Id\nFROM [T]\nORDER BY Id ASC\n", Paged(10, 0).ToString());
            // SQL Server 2000 has only TOP, so an offset such as 20 cannot be expressed and
            // rendering throws.
            Assert.Throws<InvalidOperationException>(() => Paged(10, 20).ToString());
        }

        [Fact]
        public void MsSql2005UsesTopAndRowNumberForAnOffset()
        {
            TestSetup.Use(Dialects.MSSql2005Dialect);
            Assert.Equal("SELECT TOP 10 Id\nFROM [T]\nORDER BY Id ASC\n", Paged(10, 0).ToString());
            // Offset 20 with limit 10 gives rows 21 to 30, as RowNumber >= offset + 1 and <=
            // offset + limit. The ORDER BY moves into OVER, and the outer query orders by
            // RowNumber.
            Assert.Equal("WITH [__pagedQuery__] AS (\nSELECT ROW_NUMBER() OVER(ORDER BY Id ASC) AS RowNumber,Id\nFROM [T]\n)\n"
                + "SELECT *\nFROM [__pagedQuery__]\nWHERE (RowNumber >= 21) AND (RowNumber <= 30)\nORDER BY RowNumber ASC\n", Paged(10, 20).ToString());
        }

        [Fact]
        public void MsSql2005PagedQueryKeepsTheOrUnion()
        {
            TestSetup.Use(Dialects.MSSql2005Dialect);
            SelectBuilder b = new SelectBuilder("*", "T");
            b.Union = FilterUnion.Or;
            b.Filters.Add("Age", SqlOperator.Greater, 18);
            b.Filters.Add("Name", "O'Neil");
            b.Offset = 20;
            // The closing parenthesis after the WHERE line shows the filters sit inside the WITH
            // part, still joined by OR.
            Assert.Contains("WHERE (Age > 18) OR (Name = 'O''Neil')\n)", b.ToString());
        }

        [Fact]
        public void OrderExpressionSplitsIntoItemsWithDirections()
        {
            // Items split on commas, and a missing direction becomes ASC; UnitDesc keeps its name,
            // so only a separate word counts as the direction.
            Assert.Equal("ORDER BY UnitDesc ASC,Name DESC,Age ASC", new OrderByClause("UnitDesc, Name desc, Age ASC").ToString());
            // The comma inside IFNULL does not split, and the trailing comma adds no empty item.
            Assert.Equal("ORDER BY IFNULL(Nick, Name) DESC,Id ASC", new OrderByClause("IFNULL(Nick, Name) DESC, Id,").ToString());
        }

        [Fact]
        public void InsertRendersValuesAndParameters()
        {
            InsertBuilder b = new InsertBuilder("Customer");
            b.AddFieldValue("Name", "O'Neil");
            b.AddFieldValue("Age", 30);
            b.FieldValues.AddAsParameter("Email");
            // Columns are quoted in backticks, the apostrophe in O'Neil is doubled, and the field
            // added as a parameter becomes ?Email.
            Assert.Equal("INSERT INTO `Customer` (`Name`, `Age`, `Email`) VALUES ('O''Neil', 30, ?Email)", b.ToString());

            // OnlyFieldsAndParameters writes the values as given, without quotes or escaping; the
            // clone below keeps that setting.
            b.Insert.InsertType = InsertTypes.OnlyFieldsAndParameters;
            Assert.Equal("INSERT INTO `Customer` (`Name`, `Age`, `Email`) VALUES (O'Neil, 30, ?Email)", b.ToString());
            Assert.Equal(b.ToString(), ((InsertBuilder)b.Clone()).ToString());
        }

        [Fact]
        public void UpdateRendersSetAndWhere()
        {
            UpdateBuilder b = new UpdateBuilder("Customer");
            b.AddFieldValue("Name", "Ann");
            b.FieldValues.AddAsParameter("Age");
            b.Filters.Add("Id", SqlOperator.Equals, 5);
            // SET columns are quoted, but the filter column Id is not.
            Assert.Equal("UPDATE `Customer` SET `Name` = 'Ann', `Age` = ?Age\nWHERE (Id = 5)\n", b.ToString());
        }

        [Fact]
        public void DeleteNeedsAWhereUnlessAllowDeleteAll()
        {
            DeleteBuilder b = new DeleteBuilder("Customer");
            // Without a filter ToString throws; passing true as the second constructor argument
            // allows a DELETE with no WHERE, as the last assertion shows.
            Assert.Throws<ArgumentNullException>(() => b.ToString());
            b.Filters.Add("Id", "?Id");
            Assert.Equal("DELETE \nFROM `Customer`\nWHERE (Id = ?Id)\n", b.ToString());
            Assert.Equal("DELETE \nFROM `Customer`\n", new DeleteBuilder("Customer", true).ToString());
        }

        [Fact]
        public void ConnectionStringBuilderParsesAndRenders()
        {
            // Keys and values are trimmed, the empty part between ;; is dropped, and Database
            // reads the database key.
            ConnectionStringBuilder b = new ConnectionStringBuilder("server=a; database = b;;user=u");
            Assert.Equal("b", b.Database);
            b.Password = "p";
            Assert.Equal("server=a;database=b;user=u;pwd=p", b.ToString());
        }

        [Fact]
        public void ConnectionStringValueKeepsEverythingAfterTheFirstEquals()
        {
            // Only the first = splits key from value, so x=y stays whole.
            Assert.Equal("server=a;pwd=x=y", new ConnectionStringBuilder("server=a;pwd=x=y").ToString());
        }

        [Fact]
        public void DialectIsReadFromAppSettings()
        {
            Assert.Equal("MSSql2000Dialect", ConfigurationManager.AppSettings["QueryFrameworkDialect"]);
            QueryFrameworkConfiguration.InitializeFromWebConfig();
            Assert.Equal(Dialects.MSSql2000Dialect, QueryFrameworkConfiguration.Dialect);
        }

        [Theory]
        [InlineData(Dialects.MySql, true)]
        [InlineData(Dialects.MSSql2005Dialect, true)]
        [InlineData(Dialects.MSSql2000Dialect, false)]
        [InlineData(Dialects.OleDb, false)]
        public void DialectAllowsOffsetPerDialect(Dialects dialect, bool allows)
        {
            TestSetup.Use(dialect);
            Assert.Equal(allows, QueryFrameworkConfiguration.DialectAllowsOffset);
        }
    }
}
