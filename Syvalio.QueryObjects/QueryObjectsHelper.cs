/*
 * Turns data-access results into plain shapes: the current reader row into a name-to-value
 * dictionary, and an untyped list into an array of a given element type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Syvalio.QueryBuilder;

namespace Syvalio.QueryObjects
{
    internal class QueryObjectsHelper
    {
        public static IDictionary<string, object> GetDictionaryFromReader(DbDataReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (reader.IsClosed)
            {
                throw new QueryObjectsException("Reader is closed");
            }

            IDictionary<string, object> values = new Dictionary<string, object>();

            for (int i = 0; i < reader.FieldCount; i++)
            {
                // Reads the row the reader is positioned on and keeps DBNull values as they are.
                // Add throws ArgumentException when two result columns share a name, for example a
                // join that selects id twice.
                values.Add(reader.GetName(i), reader.GetValue(i));
            }

            return values;
        }

		public static Array BuildArray(Type targetType, IList list)
		{
			Array toReturn = Array.CreateInstance(targetType, list.Count);
            // CopyTo throws if an element cannot be stored in an array of targetType. On success,
            // BuildArray(typeof(Book), list) gives an array whose runtime type is Book[], so
            // callers can cast it to Book[].
            list.CopyTo(toReturn, 0);
			return toReturn;
		}
    }
}
