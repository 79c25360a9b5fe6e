/*
 * A list of generic parameters whose Add overloads create each parameter through
 * Database.CreateParameter, so the parameter type follows the configured provider. Implicit
 * conversions to and from DbParameter[] let the collection be passed straight to the execute
 * methods that take a params array.
 */
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

namespace Syvalio.QueryExecutor
{
    public class ParameterCollection: List<DbParameter>
    {
        public ParameterCollection() { }

        public ParameterCollection(IEnumerable<DbParameter> collection) {
            this.AddRange(collection);
        }

        public void Add(string parameterName, object value)
        {
            this.Add(Database.CreateParameter(parameterName, value));
        }

        public void Add(string parameterName, object value, DbType dataType) {
            DbParameter parameter = Database.CreateParameter(parameterName, value);
            parameter.DbType = dataType;
            this.Add(parameter);
        }

        public static implicit operator ParameterCollection(DbParameter[] parameters)
        {
            return new ParameterCollection(parameters);
        }

        /// <summary>
        /// ToArray returns a new array, so later additions to the collection do not reach an array
        /// already handed out.
        /// </summary>
        public static implicit operator DbParameter[](ParameterCollection parameterCollection)
        {
            return parameterCollection.ToArray();
        }

    }
}
