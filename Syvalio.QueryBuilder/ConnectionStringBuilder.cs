/*
 * Holds connection settings as key/value pairs in one NameValueCollection, which the named
 * properties, the string indexer and the filling constructors all read and write. A settings
 * string is split into pairs on construction, and ToString hands the whole builder to
 * QueryProcessor.Current to render it back into text. Keys are case-insensitive because the
 * collection uses its default comparer, so "Server=x" is read back by Server.
 */
using System;
using System.Collections.Specialized;

namespace Syvalio.QueryBuilder
{
    public class ConnectionStringBuilder
    {
        public String Server
        {
            get
            {
                return ConnectionStringCollection["server"];
            }
            set
            {
                ConnectionStringCollection["server"] = value;
            }
        }

        public String Database
        {
            get
            {
                return ConnectionStringCollection["database"];
            }
            set
            {
                ConnectionStringCollection["database"] = value;
            }
        }

        public String User
        {
            get
            {
                return ConnectionStringCollection["user"];
            }
            set
            {
                ConnectionStringCollection["user"] = value;
            }
        }

        /// <summary>
        /// Reads and writes only the key "pwd", so a string that names it "password" fills an
        /// indexer entry but leaves this property null.
        /// </summary>
        public String Password
        {
            get
            {
                return ConnectionStringCollection["pwd"];
            }
            set
            {
                ConnectionStringCollection["pwd"] = value;
            }
        }

        /// <summary>
        /// Reaches keys beyond the four named ones; a key that was never set reads as null.
        /// </summary>
        public String this[String index]
        {
            get
            {
                return ConnectionStringCollection[index];
            }

            set
            {
                ConnectionStringCollection[index] = value;
            }
        }

        internal NameValueCollection ConnectionStringCollection
        {
            get
            {
                return connectionStringCollection;
            }
        }

        public ConnectionStringBuilder()
        {
        }

        public ConnectionStringBuilder(String server, String database, String user, String password)
        {
            connectionStringCollection["server"] = server;
            connectionStringCollection["database"] = database;
            connectionStringCollection["user"] = user;
            connectionStringCollection["pwd"] = password;
        }

        /// <summary>
        /// An empty string throws ArgumentNullException as well as null.
        /// </summary>
        public ConnectionStringBuilder(String connectionString)
        {
            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            String[] args = connectionString.Split(new Char[] { ';' });
            String[] keys;
            foreach (String data in args)
            {
                // Skips empty pieces and any piece with no '=' or with '=' first, so
                // "server=db1;;=x;flag" stores just server="db1". Both sides are trimmed, and a
                // key repeated later overwrites the earlier value.
                if ((data.Length > 0) && (data.IndexOf("=") > 0))
                {
                    // The value keeps all that follows the first '=', so "a=b=c" gives "b=c".
                    keys = data.Split(new char[] { '=' }, 2);

                    this.connectionStringCollection[keys[0].Trim()] = keys[1].Trim();
                }
            }
        }

        public override String ToString()
        {
            return QueryProcessor.Current.Process(this);
        }

        private NameValueCollection connectionStringCollection = new NameValueCollection();
    }
}
