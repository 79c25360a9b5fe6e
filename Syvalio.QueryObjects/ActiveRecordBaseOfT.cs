/*
 * Gives typed static entry points over the non-generic ActiveRecordBase. Each overload passes
 * typeof(T) to the base static method with the same purpose, then casts the returned object or
 * array to T or T[]. A cast throws InvalidCastException if the base returns something of another
 * runtime type. Nothing here holds state between calls. The only instance members are the
 * constructors, and one of them stores the given Session in the inherited Session property.
 */
using System;
using System.Data.Common;

using Syvalio.QueryBuilder;

namespace Syvalio.QueryObjects
{
	public class ActiveRecordBase<T> : ActiveRecordBase
	{
		public ActiveRecordBase()
			: base()
		{
		}

		public ActiveRecordBase(Session session)
		{
			this.Session = session;
		}

		public static void Save(T instance)
		{
			// The cast to object binds the call to the base Save(object). Without it, overload
			// resolution would pick this Save(T) again and recurse without end.
			Save((object)instance);
		}

		public static T FindByPrimaryKey(object id)
		{
			return (T)FindByPrimaryKey(typeof(T), id);
		}

        public static T FindByPrimaryKey(object id, bool throwOnNotFound)
		{
			return (T) FindByPrimaryKey(typeof(T), id, throwOnNotFound);
		}

		public static T FindByPrimaryKey(object id, Session session)
		{
			// This overload always passes true for throwOnNotFound. A caller that wants false
			// together with a session must use the four-argument overload.
			return (T)FindByPrimaryKey(typeof(T), id, true, session);
		}

        public static T FindByPrimaryKey(object id, bool throwOnNotFound, Session session)
		{
			return (T)FindByPrimaryKey(typeof(T), id, throwOnNotFound, session);
		}

		public static T[] FindAll()
		{
			// The typed null casts choose the base overload that takes collections rather than the
			// one that takes string expressions, because a bare null would match both.
			return (T[])FindAll(typeof(T), null as OrderItemsCollection, null as SearchFiltersCollection);
		}

		public static T[] FindAll(OrderItemsCollection orders)
		{
			return (T[])FindAll(typeof(T), orders, null as SearchFiltersCollection);
		}

		public static T[] FindAll(SearchFiltersCollection filters)
		{
			return (T[])FindAll(typeof(T), null as OrderItemsCollection, filters);
		}

		public static T[] FindAll(OrderItemsCollection orders, SearchFiltersCollection filters)
		{
			return (T[])FindAll(typeof(T), orders, filters);
		}

		public static T[] FindAll(string orderExpression, string filterExpression)
		{
			return (T[])FindAll(typeof(T), orderExpression, filterExpression);
		}

		public static T[] FindAllOrdered(string orderExpression)
		{
			// This method has its own name because FindAll(string) already takes the filter
			// expression, and two methods with the same single-string signature cannot coexist.
			return (T[])FindAll(typeof(T), orderExpression, null as string);
		}

		public static T[] FindAll(string filterExpression)
		{
			return (T[])FindAll(typeof(T), null as string, filterExpression);
		}

        public static T FindOne(SearchFiltersCollection filters)
        {
            // The trailing false is passed to the base FindOne unchanged; its effect is decided
            // there.
            return (T)FindOne(typeof(T), filters, false);
        }

        public static T FindOne(SearchFiltersCollection filters, OrderItemsCollection order)
        {
            return (T)FindOne(typeof(T), filters, order, false);
        }

		public static T[] SlicedFindAllOrdered(int firstResult, int maxResults, string orderExpression)
		{
			return (T[])SlicedFindAllOrdered(typeof(T), firstResult, maxResults, orderExpression);
		}

		public static T[] SlicedFindAll(int firstResult, int maxResults)
		{
			// firstResult and maxResults are forwarded as given, with no range check at this
			// level.
			return (T[])SlicedFindAll(typeof(T), firstResult, maxResults, null as OrderItemsCollection, null as SearchFiltersCollection);
		}

		public static T[] SlicedFindAll(int firstResult, int maxResults, OrderItemsCollection orders)
		{
			return (T[])SlicedFindAll(typeof(T), firstResult, maxResults, orders, null as SearchFiltersCollection);
		}

		public static T[] SlicedFindAll(int firstResult, int maxResults, SearchFiltersCollection filters)
		{
			return (T[])SlicedFindAll(typeof(T), firstResult, maxResults, null as OrderItemsCollection, filters);
		}

		public static T[] SlicedFindAll(int firstResult, int maxResults, OrderItemsCollection orders, SearchFiltersCollection filters)
		{
			return (T[])SlicedFindAll(typeof(T), firstResult, maxResults, orders, filters);
		}

		public static int CountAll()
		{
			return CountAll(typeof(T), null as SearchFiltersCollection);
		}

		public static int CountAll(SearchFiltersCollection filters)
		{
			return CountAll(typeof(T), filters);
		}

		public static int CountAll(string filterExpression)
		{
			return CountAll(typeof(T), filterExpression);
		}

        public static SelectBuilder GetSelectBuilder()
        {
            return GetSelectBuilder(null, null);
        }

		public static SelectBuilder GetSelectBuilder(OrderItemsCollection orders, SearchFiltersCollection filters)
		{
			return GetSelectBuilder(typeof(T), orders, filters);
		}

		public static QueryObjectSchema GetSchema(Type objectType)
		{
			return QueryObjectSchema.GetSchema(objectType);
		}

        public static void Delete(T instance)
		{
			// As with Save, the cast to object sends the call to the base Delete(object) instead
			// of back to this overload.
			Delete((object)instance);
		}
    }
}
