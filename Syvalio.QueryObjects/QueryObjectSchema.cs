/*
 * Builds, by reflection, the mapping of a class marked with ActiveRecordAttribute: its table name,
 * its PropertyAttribute properties keyed by property name, and the first PrimaryKeyAttribute
 * property found. Schemas are created only through GetSchema, which builds one on the first
 * request for a type. The result is kept in a static cache shared by all callers and guarded by
 * syncLock. ResetCache drops every cached schema, so the next request rebuilds from the
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Syvalio.QueryExecutor;

namespace Syvalio.QueryObjects
{
    public class QueryObjectSchema
    {
        private Type objectType;
        private Dictionary<string, PersistentPropertyInfo> persistentProperties;
        private PrimaryKeyPropertyInfo primaryKey;
        private string tableName;

        private static QueryObjectSchemaCache cache;
        private static object syncLock = new Object();

        public Type ObjectType
        {
            get
            {
                return objectType;
            }
        }

        public Dictionary<string, PersistentPropertyInfo> PersistentProperties
        {
            get
            {
                return persistentProperties;
            }
        }

        public PrimaryKeyPropertyInfo PrimaryKey
        {
            get
            {
                return primaryKey;
            }
        }

        public bool HasPrimaryKey
        {
            get
            {
                return (this.primaryKey != null);
            }
        }

        public string TableName
        {
            get
            {
                return tableName;
            }
        }

        /// <summary>
        /// Building throws QueryObjectsException when the type has no ActiveRecordAttribute. The
        /// throw happens before GetSchema stores anything, so each later request for that type
        /// throws again.
        /// </summary>
        private QueryObjectSchema(Type type)
        {
            objectType = type;

            UpdateSchema();
        }

        private void UpdateSchema()
        {
            tableName = GetTypeDatabaseTable(objectType);
            FillPersistentPropertiesInfo();
        }

        internal static string GetTypeDatabaseTable(Type type)
        {
            ActiveRecordAttribute activeRecordAttribute = GetTypePersistentAttribute(type);

            if (activeRecordAttribute == null)
            {
                throw new QueryObjectsException("Type " + type.FullName + " has not an ActiveRecord attribute decorating the class");
            }

            // An empty Table counts as unset, so [ActiveRecord("")] and [ActiveRecord] both map a
            // class Book to the table Book.
            if (!String.IsNullOrEmpty(activeRecordAttribute.Table))
            {
                return activeRecordAttribute.Table;
            }

            return type.Name;
        }

        protected void FillPersistentPropertiesInfo()
        {
            persistentProperties = new Dictionary<string, PersistentPropertyInfo>();
            primaryKey = null;

            // NonPublic is included, so private and protected instance properties can be mapped as
            // well; static properties are not looked at.
            PropertyInfo[] propertyInfos = objectType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                // look for a normal column decoration
                object[] attributes = propertyInfo.GetCustomAttributes(typeof(PropertyAttribute), true);

                if (attributes.Length > 0)
                {
                    PersistentPropertyInfo persistentPropertyInfo = new PersistentPropertyInfo(propertyInfo, (PropertyAttribute)attributes[0]);
                    // The dictionary key is the property name, not the column name.
                    persistentProperties.Add(persistentPropertyInfo.PropertyInfo.Name, persistentPropertyInfo);
                }

                // look for a primary key decoration
                if (primaryKey == null)
                {
                    // Only the first key-marked property, in the order GetProperties returns them,
                    // becomes the key; later ones are ignored. PrimaryKeyAttribute and
                    // PropertyAttribute are separate subclasses, so a key property appears in
                    // PersistentProperties only if it also carries PropertyAttribute.
                    attributes = propertyInfo.GetCustomAttributes(typeof(PrimaryKeyAttribute), true);
                    if (attributes.Length > 0)
                    {
                        primaryKey = new PrimaryKeyPropertyInfo(propertyInfo, (PrimaryKeyAttribute)attributes[0]);
                    }
                }
            }
        }

        internal static ActiveRecordAttribute GetTypePersistentAttribute(Type type)
        {
            // With inherit set to true, a subclass of a marked class counts as marked and gets the
            // base's Table. If Table is empty, the subclass's own name is used instead. The method
            // returns null when the type has no such attribute.
            object[] attributes = type.GetCustomAttributes(typeof(ActiveRecordAttribute), true);

            if (attributes.Length == 1)
            {
                return ((ActiveRecordAttribute)attributes[0]);
            }
            else if (attributes.Length > 1)
            {
                throw new QueryObjectsException("An object can only have one PrimaryKey");
            }
                
            return null;
        }

        public static QueryObjectSchema GetSchema(Type objectType)
        {
            // A schema is built on the first request for its type and returned from the cache
            // after that. The lock that ResetCache takes keeps threads and a reset apart.
            lock (syncLock)
            {
                if (!Cache.ContainsKey(objectType))
                {
                    // create a new schema for that type and add it to the cache
                    QueryObjectSchema schema = new QueryObjectSchema(objectType);
                    // The schema is stored by indexer assignment rather than Add, so storing it
                    // cannot throw because of an existing key.
                    Cache[objectType] = schema;
                }

                return Cache[objectType];
            }
        }

        internal static QueryObjectSchemaCache Cache
        {
            get
            {
                // The cache is created with a double check. When the getter runs from GetSchema,
                // the thread already holds syncLock, and C# locks are re-entrant, so the nested
                // lock does not deadlock.
                if (cache == null)
                {
                    lock (syncLock)
                    {
                        if (cache == null)
                        {
                            cache = new QueryObjectSchemaCache();
                        }
                    }
                }

                return cache;
            }
        }

        public static void ResetCache()
        {
            lock (syncLock)
            {
                // The next use of Cache creates an empty dictionary. Schemas already handed out
                // remain usable objects but are no longer the ones new callers receive.
                cache = null;
            }
        }
    }
}
