using Syvalio.QueryBuilder;
using Syvalio.QueryFramework;
using Xunit;

namespace Syvalio.Tests
{
    public class SelectBuilderTests
    {
        public SelectBuilderTests() { TestSetup.Use(Dialects.MySql); }

        [Fact]
        public void RendersFieldsTableAndFilterInMySql()
        {
            SelectBuilder builder = new SelectBuilder("Id, Name AS n", "Customer");
            builder.Filters.Add("Age", SqlOperator.Greater, 18);
            Assert.Equal("SELECT Id,Name AS n\nFROM `Customer`\nWHERE (Age > 18)\n", builder.ToString());
        }
    }
}
