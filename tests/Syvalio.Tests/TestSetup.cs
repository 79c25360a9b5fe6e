using System;
using Syvalio.QueryBuilder;
using Syvalio.QueryExecutor;
using Syvalio.QueryFramework;
using Xunit;

// The dialect, processor and provider are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Syvalio.Tests
{
    internal static class TestSetup
    {
        /// <summary>MariaDB connection string: SYVALIO_MYSQL, or the local server of scripts/start-mariadb.sh.</summary>
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("SYVALIO_MYSQL")
            ?? "Server=127.0.0.1;Port=3306;Database=syvalio;Uid=syvalio;Pwd=syvalio;Allow Zero Datetime=true";

        public static void Use(Dialects dialect)
        {
            QueryFrameworkConfiguration.Dialect = dialect;
            QueryProcessor.ResetProcessor();
            Database.ResetProvider();
        }
    }
}
