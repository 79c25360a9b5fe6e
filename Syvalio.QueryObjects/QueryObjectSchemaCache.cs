/*
 * A dictionary from type to schema. QueryObjectSchema keeps its static cache in it and accesses it
 * under its own lock.
 */
using System;
using System.Collections.Generic;

namespace Syvalio.QueryObjects
{
    internal class QueryObjectSchemaCache : Dictionary<Type, QueryObjectSchema>
    {
        public QueryObjectSchemaCache()
        {
        }
    }
}
