/*
 * Maps a class's persistent properties to a database table and runs the SQL to load, find, count,
 * save and delete its rows. Each operation reads the type's cached QueryObjectSchema for the table
 * name, the primary key and the mapped properties. It then asks a SelectBuilder, SaveBuilder or
 * DeleteBuilder for the SQL text and sends it through the ExecuteScalar, ExecuteNonQuery or
 * ExecuteReader helpers, which pick the Session's transaction, its open connection or the
 * configured connection string. Rows come back through the Fill overloads, which set the key and
 * each mapped property and then call OnFill. Loads run BeforeLoad, then OnFill, then OnLoad; saves
 * run BeforeSave, then Validate, then OnSave.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

using Syvalio.QueryBuilder;
using Syvalio.QueryExecutor;
using Syvalio.QueryFramework;

namespace Syvalio.QueryObjects
{
	/// <summary>
	/// Base class for mapped types. Each instance method forwards to a static member that takes the
	/// record as an argument, so the static finders can work on an object made with
	/// Activator.CreateInstance. Subclasses used by FindByPrimaryKey, FindOne, FindAll or
	/// SlicedFindAll therefore need a public parameterless constructor.
	/// </summary>
	public class ActiveRecordBase
	{
        #region Constructors

        /// <summary>
        /// Leaves Session null, so each query of this record goes through the connection string
        /// overloads of Database.
        /// </summary>
        public ActiveRecordBase()
		{
        }

        /// <summary>
        /// While the session is open, queries of this record use its transaction if one is active,
        /// and otherwise its connection.
        /// </summary>
        public ActiveRecordBase(Session session)
		{
            this.session = session;
		}

        #endregion

        #region Properties

        /// <summary>
        /// Filled on first use by the Schema getter and then kept for the life of the instance.
        /// </summary>
        private QueryObjectSchema schema;

        private Session session;

        /// <summary>
        /// Can be replaced at any time. Each later query chooses its execution path from the
        /// session's state at the moment the query runs.
        /// </summary>
        public  Session Session
        {
            get
            {
                return this.session;
            }
            set
            {
                this.session = value;
            }
        }

        protected QueryObjectSchema Schema
        {
            get
            {
                // The lookup uses the runtime type, so a subclass gets its own mapping and not the
                // base class's.
                if (this.schema == null)
                {
                    this.schema = QueryObjectSchema.GetSchema(this.GetType());
                }
                return this.schema;
            }
        }

        #endregion

        #region Save uupdate/insert and load

        /// <summary>
        /// Save calls this after BeforeSave and before any SQL is built, so an override can stop
        /// the save by throwing.
        /// </summary>
        public virtual void Validate()
        {
        }

        /// <summary>
        /// Whether this inserts or updates depends on the primary key value, as GetSaveBuilder
        /// decides it.
        /// </summary>
        public virtual void Save()
        {
            ActiveRecordBase.Save(this);
        }

        /// <summary>
        /// Throws QueryObjectsException when no row has the key. Pass false to the other overload
        /// to get a false result instead.
        /// </summary>
        public virtual bool Load(object id)
        {
            return this.Load(id, true);
        }

        public virtual bool Load(object id, bool throwOnNotFound)
        {
            return ActiveRecordBase.LoadByPrimaryKey(this, id, throwOnNotFound);
        }

        /// <summary>
        /// Only the first matching row is read, and a missing row throws.
        /// </summary>
        public virtual bool Load(SearchFiltersCollection filters)
        {
            return this.Load(filters, true);
        }

        public virtual bool Load(SearchFiltersCollection filters, bool throwOnNotFound)
        {
            return ActiveRecordBase.LoadByFilters(this, filters, throwOnNotFound);
        }

        #endregion

        #region Fill

        /// <summary>
        /// The keys are database field names, not property names.
        /// </summary>
        public void Fill(IDictionary<String, object> propertiesValues)
        {
            ActiveRecordBase.Fill(this, propertiesValues);
        }
        
        /// <summary>
        /// Reads the reader's current row, so Read must already have returned true.
        /// </summary>
        public void Fill(DbDataReader reader)
        {
            ActiveRecordBase.Fill(this, reader);
        }

        public void Fill(DataRow dataRow)
        {
            ActiveRecordBase.Fill(this, dataRow);
        }
        #endregion

        #region  Exists and delete

        /// <summary>
        /// Checks only the primary key value, not any other column.
        /// </summary>
        public virtual bool Exists()
        {
            return ActiveRecordBase.Exists(this);
        }

        /// <summary>
        /// Resolves to the public static Delete(ActiveRecordBase) overload, which matches this more
        /// closely than Delete(object).
        /// </summary>
        public virtual void Delete()
        {
            ActiveRecordBase.Delete(this);
        }

        #endregion

        #region Static methods

        #region Load from database

        /// <summary>
        /// Throws when no row matches.
        /// </summary>
        protected internal static void LoadByPrimaryKey(ActiveRecordBase instance, object id)
        {
            ActiveRecordBase.LoadByPrimaryKey(instance, id, true);
        }

        /// <summary>
        /// Returns true when a row was loaded. Returns false only when throwOnNotFound is false and
        /// no row has the key.
        /// </summary>
        protected internal static bool LoadByPrimaryKey(ActiveRecordBase instance, object id, bool throwOnNotFound)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            // BeforeLoad runs before the query, so an override sees the instance as it was before
            // loading.
            instance.BeforeLoad();

            bool returnValue;

            String databaseField = instance.Schema.PrimaryKey.DatabaseField;
            // The same parameter name is used in the WHERE text and in the DbParameter below, so
            // the key value travels as a parameter and not as text.
            String parameterName = Parameter.GetParameterName(databaseField);

            // The select returns every column, so Fill can find each mapped field by name.
            SelectBuilder builder = ActiveRecordBase.GetSelectBuilder(instance);
            builder.Filters.Add(databaseField, parameterName);

            // The reader is disposed at the end of this block, so Fill has to read the row inside
            // it.
            using (DbDataReader reader = ActiveRecordBase.ExecuteReader(
                instance.Session,
                builder.ToString(),
                Database.CreateParameter(parameterName, id)))
            {

                if (reader.Read())
                {
                    // Fill calls OnFill first, then OnLoad runs, so OnLoad sees fully populated
                    // properties.
                    instance.Fill(reader);
                    instance.OnLoad();
                    returnValue = true;
                }
                else
                {
                    if (throwOnNotFound)
                    {
                        throw new QueryObjectsException(
                            "Object "
                            + instance.GetType().FullName
                            + " not found with primary key " + id);
                    }
                    else
                    {
                        returnValue = false;
                    }
                }
            }

            return returnValue;
        }

        protected internal static void LoadByFilters(ActiveRecordBase instance, SearchFiltersCollection filters)
        {
            ActiveRecordBase.LoadByFilters(instance, filters, true);
        }

        protected internal static bool LoadByFilters(ActiveRecordBase instance, SearchFiltersCollection filters, bool throwOnNotFound)
        {
            return ActiveRecordBase.LoadByFilters(instance, filters, null, throwOnNotFound);
        }

        /// <summary>
        /// No parameters are passed to ExecuteReader, so the filters are written into the SQL text
        /// by the builder. Limit 1 keeps a single row: with orders, the first in that order, and
        /// without them, the first the database returns.
        /// </summary>
        protected internal static bool LoadByFilters(
            ActiveRecordBase instance, SearchFiltersCollection filters, OrderItemsCollection orders, bool throwOnNotFound)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // An empty collection counts as null here, so a load with no condition at all is
            // refused.
            if (filters == null || filters.Count == 0)
            {
                throw new ArgumentNullException("filters");
            }

            instance.BeforeLoad();

            bool returnValue = false;

            // GetSelectBuilder with an instance also refuses a schema that has no primary key.
            SelectBuilder builder = ActiveRecordBase.GetSelectBuilder(instance, orders, filters);
            builder.Select.Limit = 1;

            using (DbDataReader reader = ActiveRecordBase.ExecuteReader(instance.Session, builder.ToString()))
            {
                if (reader.Read())
                {
                    instance.Fill(reader);
                    returnValue = true;
                    instance.OnLoad();
                }
                else if (throwOnNotFound)
                {
                    throw new QueryObjectsException(
                        "Object "
                        + instance.GetType().FullName
                        + " not found with filters:  "
                        + filters);
                }
            }

            return returnValue;

        }

        #endregion

        #region Find

        /// <summary>
        /// Unlike Load, this overload returns null when the key is missing instead of throwing.
        /// </summary>
        protected internal static object FindByPrimaryKey(Type type, object id)
        {
            return ActiveRecordBase.FindByPrimaryKey(type, id, false);
        }

        /// <summary>
        /// The new instance has no session, so the query uses the configured connection string.
        /// </summary>
        protected internal static object FindByPrimaryKey(Type type, object id, bool throwOnNotFound)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // IsSubclassOf is false for ActiveRecordBase itself, so only derived types pass this
            // check.
            if (!type.IsSubclassOf(typeof(ActiveRecordBase)))
            {
                throw new QueryObjectsException("La clase " + type.FullName + " no hereda de ActiveRecord");
            }

            Object instance = Activator.CreateInstance(type);

            // Load on the new instance runs the same BeforeLoad, Fill and OnLoad sequence as
            // LoadByPrimaryKey.
            if ((instance as ActiveRecordBase).Load(id, throwOnNotFound))
            {
                return instance;
            }

            return null;
        }

        /// <summary>
        /// Works like the overload above, except that the session is set before Load, so the query
        /// joins the session's transaction or connection.
        /// </summary>
        protected internal static object FindByPrimaryKey(Type type, object id, bool throwOnNotFound, Session session)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (!type.IsSubclassOf(typeof(ActiveRecordBase)))
            {
                throw new QueryObjectsException("La clase " + type.FullName + " no hereda de ActiveRecord");
            }

            ActiveRecordBase instance = (ActiveRecordBase)Activator.CreateInstance(type);

            instance.Session = session;

            if (instance.Load(id, throwOnNotFound))
            {
                return instance;
            }

            return null;
        }

        /// <summary>
        /// The filters must be non-empty, because LoadByFilters throws ArgumentNullException
        /// otherwise.
        /// </summary>
        protected internal static object FindOne(Type type, SearchFiltersCollection filters, bool throwOnNotFound)
        {
            return ActiveRecordBase.FindOne(type, filters, null, throwOnNotFound);
        }

        protected internal static object FindOne(Type type, SearchFiltersCollection filters, OrderItemsCollection orders, bool throwOnNotFound)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (!type.IsSubclassOf(typeof(ActiveRecordBase)))
            {
                throw new QueryObjectsException("La clase " + type.FullName + " no hereda de ActiveRecord");
            }

            // Activator.CreateInstance needs the type's public parameterless constructor.
            Object instance = Activator.CreateInstance(type);

            // When nothing matched and throwOnNotFound is false, null is returned, as
            // FindByPrimaryKey does.
            if (ActiveRecordBase.LoadByFilters(instance as ActiveRecordBase, filters, orders, throwOnNotFound))
            {
                return instance;
            }

            return null;
        }

        #endregion

        #region FindAll

        public static Array FindAll(Type type)
        {
            // The casts choose the three-argument overload. Null orders and null filters mean no
            // ORDER BY and no WHERE.
            return ActiveRecordBase.FindAll(type, (OrderItemsCollection)null, (SearchFiltersCollection)null);
        }

        public static Array FindAll(Type type, SearchFiltersCollection filters)
        {
            return ActiveRecordBase.FindAll(type, null, filters);
        }

        public static Array FindAll(Type type, OrderItemsCollection orders)
        {
            return ActiveRecordBase.FindAll(type, orders, null);
        }

        public static Array FindAll(Type type, String orderExpression, String filterExpression)
        {
            // Null or empty expressions become null collections. Non-empty ones are parsed by the
            // collection constructors.
            OrderItemsCollection orders = String.IsNullOrEmpty(orderExpression) ? null : new OrderItemsCollection(orderExpression);
            SearchFiltersCollection filters = String.IsNullOrEmpty(filterExpression) ? null : new SearchFiltersCollection(filterExpression);

            return ActiveRecordBase.FindAll(type, orders, filters);
        }

        /// <summary>
        /// Runs without a session, through the configured connection string, and returns the array
        /// that QueryObjectsHelper.BuildArray builds from the loaded objects.
        /// </summary>
        public static Array FindAll(Type type, OrderItemsCollection orders, SearchFiltersCollection filters)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (!type.IsSubclassOf(typeof(ActiveRecordBase)))
            {
                throw new QueryObjectsException("La clase " + type.FullName + " no hereda de ActiveRecord");
            }

            SelectBuilder builder = ActiveRecordBase.GetSelectBuilder(type, orders, filters);
            String commandText = builder.ToString();

            ArrayList arrayList = ActiveRecordBase.ExecuteObjectArray(type, commandText);

            return QueryObjectsHelper.BuildArray(type, arrayList);
        }

        /// <summary>
        /// Ejecuta el comando y carga los objetos obtenidon en un ArrayList
        /// </summary>
        /// <param name="type">Es el tipo que hereda de ActiveRecord</param>
        /// <param name="commandText">Comando a ejecutar</param>
        /// <returns>ArrayList con los elementos obtenidos</returns>
        private static ArrayList ExecuteObjectArray(Type type, String commandText)
        {
            // Creates one new instance per row. Fill runs OnFill for each, but BeforeLoad and
            // OnLoad are not called on this path.
            ArrayList arrayList = new ArrayList();
            // A null session always takes the connection string path of ExecuteReader.
            using (DbDataReader reader = ActiveRecordBase.ExecuteReader(null, commandText))
            {
                while (reader.Read())
                {
                    ActiveRecordBase objeto = (ActiveRecordBase)Activator.CreateInstance(type);
                    objeto.Fill(reader);
                    arrayList.Add(objeto);
                }
            }
            return arrayList;
        }

        #endregion

        #region SlicedFindAll

        /// <summary>
        /// Normalises the paging values: a negative start becomes 0, and a zero or negative page
        /// size becomes Int32.MaxValue. For example, (t, -5, 0, "Name") becomes (0, MaxValue) and
        /// returns every row ordered by Name. (t, 0, 10, "Name") goes to SlicedFindAll, which
        /// raises 0 to 1 and returns the first ten rows.
        /// </summary>
        public static Array SlicedFindAllOrdered(Type type, int firstResult, int maxResults, String orderExpression)
        {
            OrderItemsCollection orders = !String.IsNullOrEmpty(orderExpression) ? new OrderItemsCollection(orderExpression) : null;

            if (firstResult < 0)
                firstResult = 0;
            if (maxResults <= 0)
                maxResults = Int32.MaxValue;

            // With both values at their defaults there is nothing to slice, so a plain ordered
            // FindAll runs.
            if (firstResult == 0 && maxResults == Int32.MaxValue)
                return ActiveRecordBase.FindAll(type, orders);

            return ActiveRecordBase.SlicedFindAll(type, firstResult, maxResults, orders, null);
        }

        public static Array SlicedFindAll(Type type, int firstResult, int maxResults)
        {
            return ActiveRecordBase.SlicedFindAll(type, firstResult, maxResults, null, null);
        }

        public static Array SlicedFindAll(Type type, int firstResult, int maxResults, OrderItemsCollection orders)
        {
            return ActiveRecordBase.SlicedFindAll(type, firstResult, maxResults, orders, null);
        }

        public static Array SlicedFindAll(Type type, int firstResult, int maxResults, SearchFiltersCollection filters)
        {
            return ActiveRecordBase.SlicedFindAll(type, firstResult, maxResults, null, filters);
        }

        /// <summary>
        /// Returns up to maxResults objects starting at row firstResult. The database does the
        /// slicing when the dialect supports OFFSET. Otherwise every row up to the end of the page
        /// is fetched and the tail is copied in memory.
        /// </summary>
        public static Array SlicedFindAll(Type type, int firstResult, int maxResults, OrderItemsCollection orders, SearchFiltersCollection filters)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (!type.IsSubclassOf(typeof(ActiveRecordBase)))
            {
                throw new QueryObjectsException("La clase " + type.FullName + " no hereda de ActiveRecord");
            }

            // firstResult is treated as 1-based, because 1 is subtracted from it before it becomes
            // the offset. For example, firstResult 3 with maxResults 5 gives offset 2 and limit 5,
            // which returns rows 3 to 7. A firstResult below 1, as the 0 that SlicedFindAllOrdered
            // allows, starts at the first row.
            if (firstResult < 1)
                firstResult = 1;
            SelectBuilder builder = ActiveRecordBase.GetSelectBuilder(type, orders, filters);
            /*
             * Restamos 1 a firstResult, pues arranca desde 0
             * Devuelve una lista del tipo pedido, que se puede castear a la 
             * coleccion del objeto o hacerle un ToArray para obtener una coleccion
             */

            int max = firstResult + maxResults;
            // If firstResult + maxResults overflows Int32 and wraps negative, the sum is clamped
            // to Int32.MaxValue, which then bounds the limit without OFFSET support.
            if (max < 0)
                max = Int32.MaxValue;

            ArrayList arrayList;

            // QueryObjectsConfiguration.DialectAllowsOffset decides whether the slice is made in
            // SQL or in memory.
            if (QueryObjectsConfiguration.DialectAllowsOffset)
            {
                // For example, firstResult 3 and maxResults 5 give Offset 2 and Limit 5.
                int newFirstResult = firstResult - 1;
                int newMaxResults = maxResults;

                builder.Select.Offset = newFirstResult;
                builder.Select.Limit = newMaxResults;

                /* Creamos una lista para devolver */
                String commandText = builder.ToString();
                arrayList = ActiveRecordBase.ExecuteObjectArray(type, commandText);
            }
            else
            {
                // Without OFFSET, the fetch has to include every row before the page. For
                // firstResult 3 and maxResults 5, max is 8, the limit is 7 and lastResultIndex is
                // 6, so indexes 2 to 6 are copied, which are the third to seventh rows.
                int newFirstResult = firstResult - 1;
                int newMaxResults = max - 1;
                int lastResultIndex = newMaxResults - 1;

                builder.Select.Limit = newMaxResults;


                /* Creamos una lista para devolver */
                ArrayList arrayListAux = ActiveRecordBase.ExecuteObjectArray(type, builder.ToString());

                if (max > arrayListAux.Count)
                    max = arrayListAux.Count;

                arrayList = new ArrayList();
                // The Count check ends the loop early when fewer rows came back than the page end.
                // A start beyond the last row gives an empty result.
                for (int i = newFirstResult; i <= lastResultIndex && i < arrayListAux.Count; i++)
                {
                    arrayList.Add(arrayListAux[i]);
                }
            }

            return QueryObjectsHelper.BuildArray(type, arrayList);
        }

        #endregion

        #region CountAll

        /// <summary>
        /// Null filters count every row of the table.
        /// </summary>
        public static int CountAll(Type type)
        {
            return ActiveRecordBase.CountAll(type, (SearchFiltersCollection)null);
        }

        public static int CountAll(Type type, String filterExpression)
        {
            SearchFiltersCollection filters = String.IsNullOrEmpty(filterExpression) ? null : new SearchFiltersCollection(filterExpression);

            return ActiveRecordBase.CountAll(type, filters);
        }

        /// <summary>
        /// Replaces the select's * with COUNT(*) and copies each filter into the WHERE. The query
        /// runs without a session, and the scalar is converted to int.
        /// </summary>
        public static int CountAll(Type type, SearchFiltersCollection filters)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (!type.IsSubclassOf(typeof(ActiveRecordBase)))
            {
                throw new QueryObjectsException("La clase " + type.FullName + " no hereda de ActiveRecord");
            }

            SelectBuilder sbCount = ActiveRecordBase.GetSelectBuilder(type);
            sbCount.Fields.Clear();
            sbCount.Fields.Add("COUNT(*)");

            if (filters != null && filters.Count > 0)
            {
                for (int i = 0; i < filters.Count; i++)
                {
                    sbCount.Where.Filters.Add(filters[i]);
                }
            }
            return Convert.ToInt32(ActiveRecordBase.ExecuteScalar(null, sbCount.ToString()));
        }
        #endregion

        /// <summary>
        /// Unlike the public overload, this one refuses a type without a primary key, and a record
        /// whose key value is null, before it builds the DELETE.
        /// </summary>
        protected internal static void Delete(object obj)
        {
            ActiveRecordBase activeRecord = obj as ActiveRecordBase;

            if (activeRecord == null)
            {
                // Also thrown when obj is not null but is not an ActiveRecordBase, because the as
                // cast gives null.
                throw new ArgumentNullException();
            }

            if (activeRecord.Schema.PrimaryKey == null)
            {
                throw new QueryObjectsException("Este clase no tiene definida una PrimaryKey");
            }

            String databasePrimaryKeyField = activeRecord.Schema.PrimaryKey.DatabaseField;
            Object valuePrimaryKey = activeRecord.Schema.PrimaryKey.GetValue(activeRecord);
            if (valuePrimaryKey == null)
            {
                throw new QueryObjectsException("La clave primaria es nula");
            }

            String parameterName = Parameter.GetParameterName(databasePrimaryKeyField);

            /* Costruimos el sentencia */
            DeleteBuilder deleteBuilder = new DeleteBuilder(activeRecord.Schema.TableName);
            // The key value is sent as a parameter named after the key column, so only the row
            // with that key is targeted.
            deleteBuilder.Filters.Add(databasePrimaryKeyField, parameterName);

            /* Ejecutamos el comando */
            ActiveRecordBase.ExecuteNonQuery(activeRecord.Session, deleteBuilder.ToString(),
                Database.CreateParameter(parameterName, valuePrimaryKey));
        }

        #region Delete
        /// <summary>
        /// Deletes the row whose key column equals the record's current key value. The statement
        /// runs on the record's session when that session is open.
        /// </summary>
        public static void Delete(ActiveRecordBase instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            String databasePrimaryKeyField = instance.Schema.PrimaryKey.DatabaseField;
            String parameterName = Parameter.GetParameterName(databasePrimaryKeyField);

            Object valuePrimaryKey = instance.Schema.PrimaryKey.GetValue(instance);

            /* Costruimos el sentencia */
            DeleteBuilder deleteBuilder = ActiveRecordBase.GetDeleteBuilder(instance);
            // GetDeleteBuilder sets only the table, so the key filter is added here.
            deleteBuilder.Filters.Add(databasePrimaryKeyField, parameterName);

            ActiveRecordBase.ExecuteNonQuery(instance.Session, deleteBuilder.ToString(),
                Database.CreateParameter(parameterName, valuePrimaryKey));
        } 
        #endregion

        #region Fill
        /// <summary>
        /// Sets the primary key first and then each persistent property, and calls OnFill last.
        /// </summary>
        public static void Fill(object obj, IDictionary<string, object> propertiesValues)
        {
            ActiveRecordBase objActiveRecord = obj as ActiveRecordBase;

            if (objActiveRecord == null)
            {
                throw new ArgumentNullException();
            }

            // A missing key column at this point surfaces as the dictionary's own exception, not
            // wrapped.
            objActiveRecord.Schema.PrimaryKey.SetValue(
                objActiveRecord,
                propertiesValues[objActiveRecord.Schema.PrimaryKey.DatabaseField]);

            foreach (PersistentPropertyInfo propertyInfo in objActiveRecord.Schema.PersistentProperties.Values)
            {
                try
                {
                    // A missing field, or a value the property cannot take, is wrapped in
                    // QueryObjectsException that names the field, with the original as inner
                    // exception.
                    propertyInfo.SetValue(objActiveRecord, propertiesValues[propertyInfo.DatabaseField]);
                }
                catch (Exception ex)
                {
                    throw new QueryObjectsException("The database field " + propertyInfo.DatabaseField + " is not mapped to a property", ex);
                }
            }

            objActiveRecord.OnFill();
        }

        /// <summary>
        /// Same order as the dictionary overload. Mapped property values pass through
        /// Database.Provider.ProcessDatabaseValue before they are assigned, while the primary key
        /// value is assigned as the reader returns it.
        /// </summary>
        public static void Fill(object obj, DbDataReader reader)
        {
            ActiveRecordBase objActiveRecord = obj as ActiveRecordBase;

            if (objActiveRecord == null)
            {
                throw new ArgumentNullException();
            }

            objActiveRecord.Schema.PrimaryKey.SetValue(
                objActiveRecord,
                reader[objActiveRecord.Schema.PrimaryKey.DatabaseField]);

            foreach (PersistentPropertyInfo propertyInfo in objActiveRecord.Schema.PersistentProperties.Values)
            {
                try
                {
                    propertyInfo.SetValue(objActiveRecord, Database.Provider.ProcessDatabaseValue(reader[propertyInfo.DatabaseField]));
                }
                catch (Exception ex)
                {
                    throw new QueryObjectsException("The database field " + propertyInfo.DatabaseField + " is not correctly mapped to a property", ex);
                }
            }

            objActiveRecord.OnFill();
        }

        /// <summary>
        /// Same mapping as the reader overload, but the column values are assigned without
        /// ProcessDatabaseValue.
        /// </summary>
        public static void Fill(Object obj, DataRow dataRow)
        {
            ActiveRecordBase objActiveRecord = obj as ActiveRecordBase;

            if (objActiveRecord == null)
            {
                throw new ArgumentNullException();
            }

            objActiveRecord.Schema.PrimaryKey.SetValue(
                objActiveRecord,
                dataRow[objActiveRecord.Schema.PrimaryKey.DatabaseField]);

            foreach (PersistentPropertyInfo propertyInfo in objActiveRecord.Schema.PersistentProperties.Values)
            {
                try
                {
                    propertyInfo.SetValue(objActiveRecord, dataRow[propertyInfo.DatabaseField]);
                }
                catch (Exception ex)
                {
                    throw new QueryObjectsException("The database field " + propertyInfo.DatabaseField + " is not correctly mapped to a property", ex);
                }
            }

            objActiveRecord.OnFill();
        }
        #endregion
        #region Save
        /// <summary>
        /// Salva un tipo ActiveRecord
        /// </summary>
        /// <param name="obj">Objeto que desea guardar</param>
        protected internal static void Save(object obj)
        {
            ActiveRecordBase objActiveRecord = obj as ActiveRecordBase;

            if (objActiveRecord == null)
            {
                throw new ArgumentNullException();
            }

            // The order matters. BeforeSave may change values, Validate then checks them, and only
            // after that does GetSaveBuilder choose insert or update from the key value.
            objActiveRecord.BeforeSave();

            objActiveRecord.Validate();

            // For an Assigned key, GetSaveBuilder runs an Exists query first, so saving such a
            // record takes two round trips.
            SaveBuilder saveBuilder = ActiveRecordBase.GetSaveBuilder(objActiveRecord);

            bool isInsert = saveBuilder is InsertBuilder;

            ParameterCollection parameters = new ParameterCollection();

            // Only properties flagged for the current operation are written: Insert for an
            // InsertBuilder, Update for an UpdateBuilder. Each one adds a field-to-parameter pair
            // to the builder and a value under the same name to parameters.
            foreach (PersistentPropertyInfo property in objActiveRecord.Schema.PersistentProperties.Values)
            {
                if (((property.PropertyAttribute.Insert && isInsert) ||
                    (property.PropertyAttribute.Update && !isInsert)))
                {

                    String databaseField = property.DatabaseField;

                    String parameterName = Parameter.GetParameterName(databaseField);

                    // Two properties mapped to one column would create a duplicate entry, so the
                    // save stops here before any SQL is sent.
                    if (saveBuilder.FieldValues.ContainsKey(databaseField))
                    {
                        throw new QueryObjectsException("La propiedad " + property.PropertyInfo.Name + " del objeto " + objActiveRecord.Schema.ObjectType.FullName + " indica el mismo campo de la base de datos que otra propiedad del objeto. Sólo puede existir una propiedad por campo de la base de datos");
                    }

                    /* Agregamos el parametro al builder */
                    saveBuilder.FieldValues.Add(databaseField, parameterName);

                    /* Preguntamos por el valor y el atributo no nulo*/
                    Object value = property.GetValue(objActiveRecord);

                    // NotNull is checked in code, so the error names the property instead of
                    // coming back from the database.
                    if (value == null && property.PropertyAttribute.NotNull)
                    {
                        throw new QueryObjectsException("Property " + property.PropertyInfo.Name + " can not be NULL");
                    }

                    // A null value is still added for columns that allow it.
                    parameters.Add(parameterName, value);
                }
            }

            /* 
             * Obtenemos el tipo de clave primaria 
             */
            switch (objActiveRecord.Schema.PrimaryKey.Generator)
            {
                case PrimaryKeyType.Identity:
                    /* 
                     * Clave primaria IDENTIY 
                     */
                    String commandText = saveBuilder.ToString();

                    if (saveBuilder is InsertBuilder)
                    {
                        // The identity is read back in the same batch as the insert, and
                        // ExecuteScalar returns it so it can be written to the key property.
                        // Because it is one batch, the insert and the read share the same
                        // connection or transaction.
                        // SQL Server reads the identity of this insert's scope, not one that a
                        // trigger made in another table.
                        bool sqlServer = QueryObjectsConfiguration.Dialect == Dialects.MSSql2000Dialect
                            || QueryObjectsConfiguration.Dialect == Dialects.MSSql2005Dialect;
                        commandText = commandText + ";" + (sqlServer ? "SELECT SCOPE_IDENTITY()" : "SELECT @@Identity");
                        Object identity = ActiveRecordBase.ExecuteScalar(objActiveRecord.Session, commandText, parameters);
                        /* Actualizamos la propiedad del objeto */
                        objActiveRecord.Schema.PrimaryKey.SetValue(objActiveRecord, identity);
                    }
                    else
                    {
                        // An update that matches no row means no row has this key value, so the
                        // save fails instead of doing nothing.
                        int updated = ActiveRecordBase.ExecuteNonQuery(
                            objActiveRecord.Session, commandText, parameters);

                        if (updated == 0)
                        {
                            throw new QueryObjectsException(
                                "No rows has been affected by an update, have you assigned a correct primary key?");
                        }
                    }
                    break;
                // The record supplies the key, so its column is added here, after the loop. For an
                // update, the column is also set to its own value, since the WHERE already filters
                // on it.
                case PrimaryKeyType.Assigned:
                    /*
                     * En caso de un assigned primero habria que chequear si existe el objeto, 
                     * sino cambiarlo por un insert
                     * La primary key viene con el objeto 
                     */

                    String databasePrimaryKeyField = objActiveRecord.Schema.PrimaryKey.DatabaseField;

                    String primaryKeyParameterName = Parameter.GetParameterName(databasePrimaryKeyField);

                    saveBuilder.FieldValues.Add(
                        databasePrimaryKeyField,
                        primaryKeyParameterName);

                    parameters.Add(
                        primaryKeyParameterName,
                        objActiveRecord.Schema.PrimaryKey.GetValue(objActiveRecord));

                    commandText = saveBuilder.ToString();

                    // The affected row count is not checked for this generator.
                    ActiveRecordBase.ExecuteNonQuery(objActiveRecord.Session, commandText, parameters);
                    break;
            }

            // OnSave runs only after the statement succeeds, because any exception above skips it.
            objActiveRecord.OnSave();
        }
        #endregion

        #region Get builders
        /// <summary>
        /// Recupera un builder para obter todas las filas de una tabla
        /// </summary>
        public static SelectBuilder GetSelectBuilder(Type type)
        {
            return ActiveRecordBase.GetSelectBuilder(type, null, null);
        }

        /// <summary>
        /// Builds SELECT * from the mapped table, copying each filter into the WHERE and each order
        /// item into the ORDER BY in collection order. Fill depends on the *, because it reads
        /// columns by name.
        /// </summary>
        public static SelectBuilder GetSelectBuilder(Type type, OrderItemsCollection orders, SearchFiltersCollection filters)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            QueryObjectSchema schema = QueryObjectSchema.GetSchema(type);

            /* Load filters and orders */
            SelectBuilder builder = new SelectBuilder();

            builder.TableName = schema.TableName;
            builder.Fields.Add("*");

            /* Add protected filters */
            if (filters != null && filters.Count > 0)
            {
                for (int i = 0; i < filters.Count; i++)
                {
                    builder.Where.Filters.Add(filters[i]);
                }
            }

            /* Add protected orders */
            if (orders != null && orders.Count > 0)
            {
                for (int j = 0; j < orders.Count; j++)
                {
                    builder.OrderBy.Fields.Add(orders[j]);
                }
            }

            return builder;
        }

        /// <summary>
        /// Refuses a type without a primary key, although the select built here does not use the
        /// key.
        /// </summary>
        public static SelectBuilder GetSelectBuilder(ActiveRecordBase instance, OrderItemsCollection orders, SearchFiltersCollection filters)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            if (instance.Schema.PrimaryKey == null)
            {
                throw new QueryObjectsException("There is no key in this object");
            }

            return GetSelectBuilder(instance.GetType(), orders, filters);
        }

        public static SelectBuilder GetSelectBuilder(ActiveRecordBase instance)
        {
            return ActiveRecordBase.GetSelectBuilder(instance, null, null);
        }

        /// <summary>
        /// Returns an UpdateBuilder for a record that already exists and an InsertBuilder
        /// otherwise. Save adds the field values afterwards.
        /// </summary>
        public static SaveBuilder GetSaveBuilder(ActiveRecordBase instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            if (instance.Schema.PrimaryKey == null)
            {
                throw new QueryObjectsException("There is no key in this object");
            }

            Object primaryKeyValue = instance.Schema.PrimaryKey.GetValue(instance);

            SaveBuilder builder;

            bool isUpdate = false;

            /* 
             * Obtenemos el tipo de clave primaria 
             */
            switch (instance.Schema.PrimaryKey.Generator)
            {
                // An identity key counts as existing only when it parses as a positive number. For
                // example, a null key or 0 gives an insert, 42 gives an update, and a value such
                // as "abc" is rejected.
                case PrimaryKeyType.Identity:
                    if (primaryKeyValue != null)
                    {
                        decimal identityValue;
                        if (Decimal.TryParse(primaryKeyValue.ToString(), out identityValue))
                        {
                            if (identityValue > 0)
                            {
                                isUpdate = true;
                            }
                            else
                            {
                                isUpdate = false;
                            }
                        }
                        else
                        {
                            throw new QueryObjectsException("Field " + instance.Schema.PrimaryKey.PropertyInfo.Name + " must be an interger because it is PrimaryKeyType.Identity");
                        }
                    }
                    break;
                // An assigned key is looked up with Exists, so a new record with a chosen key
                // becomes an insert.
                case PrimaryKeyType.Assigned:
                    /*
                     * En caso de un assigned primero habria que chequear si existe el objeto, 
                     * sino cambiarlo por un insert
                     * La primary key viene con el objeto 
                     */
                    if (ActiveRecordBase.Exists(instance))
                    {
                        isUpdate = true;
                    }
                    break;
            }

            // An existing object gets an UpdateBuilder filtered on the primary key, a new one an
            // InsertBuilder.
            if (isUpdate)
            {
                /* 
                 * Actualizamos el objeto porque ya existe 
                 */
                String primaryKeyDatabaseField = instance.Schema.PrimaryKey.DatabaseField;

                // The key value itself goes into the WHERE as a Primitive expression, not as a
                // parameter name.
                builder = new UpdateBuilder();

                ((UpdateBuilder)builder).Where.Filters.Add(
                    primaryKeyDatabaseField,
                    SqlOperator.Equals,
                    primaryKeyValue,
                    ExpressionType.Primitive);
            }
            else
            {
                /* 
                 * Insertamos el objeto 
                 */
                builder = new InsertBuilder();
            }

            /* Set table name */
            builder.TableName = instance.Schema.TableName;

            return builder;
        }

        public static DeleteBuilder GetDeleteBuilder(ActiveRecordBase instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            if (instance.Schema.PrimaryKey == null)
            {
                throw new QueryObjectsException("There is no key in this object");
            }

            // Only the table name is set, and callers add the key filter.
            return new DeleteBuilder(instance.Schema.TableName);
        }
        #endregion
        #region Exists
        /// <summary>
        /// Genera comando exists a partir de instancia
        /// </summary>
        /// <param name="instance">Instancia de la cual generar el comando</param>
        /// <returns>True o false si existe</returns>
        protected static Boolean Exists(ActiveRecordBase instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            if (instance.Schema.PrimaryKey == null)
            {
                throw new QueryObjectsException("There is no key in this object");
            }

            String databasePrimaryKeyField = instance.Schema.PrimaryKey.DatabaseField;
            Object valuePrimaryKey = instance.Schema.PrimaryKey.GetValue(instance);

            // With no key column name there is nothing to compare, so the record is reported as
            // absent.
            if (databasePrimaryKeyField == null)
            {
                return false;
            }

            String parameterName = Parameter.GetParameterName(databasePrimaryKeyField);

            // Builds SELECT Count(*) from the table WHERE key equals the parameter. Any count
            // above zero gives true.
            SelectBuilder builder = new SelectBuilder();
            builder.From.TableName = instance.Schema.TableName;
            builder.Fields.Add("Count(*)");
            builder.Filters.Add(databasePrimaryKeyField, parameterName);

            String commandText = builder.ToString();

            // Runs on the record's session, so a row inserted earlier in the same open transaction
            // is counted.
            int rows = Convert.ToInt32(ActiveRecordBase.ExecuteScalar(instance.Session, commandText,
                Database.CreateParameter(parameterName, valuePrimaryKey)));

            return rows > 0;
        }
        #endregion
        #endregion

        #region Execute static methods

        #region ExecuteScalar
        /// <summary>
        /// Ejecuta el comando en consola
        /// </summary>
        /// <param name="commandText">Texto del comando a ejecutar</param>
        /// <returns>Object obtenido</returns>
        protected static Object ExecuteScalar(Session session, String commandText)
        {
            // Forwards with no parameters.
            return ActiveRecordBase.ExecuteScalar(session, commandText, null);
        }

        /// <summary>
        /// Ejecuta comando scalar en bd
        /// </summary>
        /// <param name="commandText">comando a ejecutar</param>
        /// <param name="parameters">parametros del comando</param>
        /// <returns>objeto del resultado</returns>
        protected static Object ExecuteScalar(Session session, String commandText, params DbParameter[] parameters)
        {
            // There are three paths. A null or closed session uses the configured connection
            // string. An open session with an active transaction runs inside that transaction.
            // Otherwise the session's open connection is used. ExecuteNonQuery and ExecuteReader
            // repeat this rule, so a change to one should be made to all three.
            if (session == null || !session.IsOpen)
            {
                return Database.ExecuteScalar(
                    QueryObjectsConfiguration.ConnectionString, CommandType.Text, commandText, parameters);
            }

            if (session.IsInActiveTransaction)
            {
                return Database.ExecuteScalar(
                    session.Transaction, CommandType.Text, commandText, parameters);
            }
            else
            {
                return Database.ExecuteScalar(
                    session.Connection, CommandType.Text, commandText, parameters);
            }
        }
        #endregion
        #region ExecuteNonQuery

        /// <summary>
        /// Ejecuta el comando en consola
        /// </summary>
        /// <param name="commandText">Texto del comando a ejecutar</param>
        /// <returns>Filas afectadas</returns>
        protected static int ExecuteNonQuery(Session session, String commandText)
        {
            // Forwards with no parameters.
            return ActiveRecordBase.ExecuteNonQuery(session, commandText, null);
        }

        /// <summary>
        /// Ejecuta nonquery en bd
        /// </summary>
        /// <param name="commandText">Texto del comando a ejecutar</param>
        /// <param name="parameters">Parametros del comando</param>
        /// <returns>Filas afectadas</returns>
        protected static int ExecuteNonQuery(Session session, String commandText, params DbParameter[] parameters)
        {
            // Returns the affected row count, which Save checks for identity updates.
            if (session == null || !session.IsOpen)
            {
                return Database.ExecuteNonQuery(
                    QueryObjectsConfiguration.ConnectionString, CommandType.Text, commandText, parameters);
            }

            if (session.IsInActiveTransaction)
            {
                return Database.ExecuteNonQuery(
                    session.Transaction, CommandType.Text, commandText, parameters);
            }
            else
            {
                return Database.ExecuteNonQuery(
                    session.Connection, CommandType.Text, commandText, parameters);
            }
        }

        #endregion
        #region ExecuteReader

        /// <summary>
        /// Ejecuta comando sin parametros
        /// </summary>
        protected static DbDataReader ExecuteReader(Session session, String commandText)
        {
            // Forwards with no parameters.
            return ActiveRecordBase.ExecuteReader(session, commandText, null);
        }

        /// <summary>
        /// Ejecuta comando con parametros
        /// </summary>
        protected static DbDataReader ExecuteReader(Session session, String commandText, params DbParameter[] parameters)
        {
            // The caller owns the returned reader and must dispose it. Every caller here does so
            // with a using block.
            if (session == null || !session.IsOpen)
            {
                return Database.ExecuteReader(
                    QueryObjectsConfiguration.ConnectionString,
                    CommandType.Text, commandText, parameters);
            }

            if (session.IsInActiveTransaction)
            {
                return Database.ExecuteReader(
                    session.Transaction, CommandType.Text, commandText, parameters);
            }
            else
            {
                // On an open session without a transaction, the reader uses the session's
                // connection, so a second command on that connection may have to wait until the
                // reader is disposed.
                return Database.ExecuteReader(
                    session.Connection, CommandType.Text, commandText, parameters);
            }
        }

        #endregion

        #endregion
        #region Event handlers
        /// <summary>
        /// Se llama cuando se llena un objeto y se llama a la base
        /// Deberia ser llamado por los objetos que hereden 
        /// </summary>
        protected virtual void BeforeLoad()
        {
        }
        /// <summary>
        /// Se llama cuando se llena un objeto y se llama a la base
        /// Deberia ser llamado por los objetos que hereden 
        /// </summary>
        protected virtual void OnLoad()
        {
        }
        /// <summary>
        /// Se llama cuando se llena un objeto proveniente de un reader, un dataset, lo que sea.
        /// </summary>
        protected virtual void OnFill()
        {

        }
        /// <summary>
        /// Se llama cuando se guarda un objeto y se llama a la base
        /// Deberia ser llamado por los objetos que hereden 
        /// </summary>
        protected virtual void OnSave()
        {
        }
        /// <summary>        
        /// Se llama desde el Save antes de insertar el objeto y se llama a la base
        /// Deberia ser llamado por los objetos que hereden 
        /// </summary>
        protected virtual void BeforeSave()
        {
        }
        #endregion
    }
}
