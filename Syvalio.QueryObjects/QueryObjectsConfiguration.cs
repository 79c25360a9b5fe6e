/*
 * Holds process-wide settings: the connection string that Session.Connect uses to create
 * connections, and the SQL dialect. The dialect is stored in QueryFrameworkConfiguration rather
 * than here.
 */
using System;
using System.Data.Common;
using System.Web.Configuration;
using Syvalio.QueryFramework;

namespace Syvalio.QueryObjects
{
    public class QueryObjectsConfiguration
    {
        private static string connectionString;

        public static String ConnectionString
        {
            get
            {
                if (connectionString == null)
                    connectionString = WebConfigurationManager.ConnectionStrings["persistentobject"].ConnectionString;

                return connectionString;
            }
            set
            {
                connectionString = value;
            }
        }

        public static Dialects Dialect
        {
            get
            {
                return QueryFrameworkConfiguration.Dialect;
            }
            set
            {
                QueryFrameworkConfiguration.Dialect = value;
            }
        }

        public static bool DialectAllowsOffset
        {
            get
            {
                return QueryFrameworkConfiguration.DialectAllowsOffset;
            }
        }
    }
}
