/*
 * Describes one property that carries PropertyAttribute, as collected by QueryObjectSchema. It
 * adds the typed attribute and the resolved column name to the reflection data held by the base.
 */
using System;
using System.Reflection;

namespace Syvalio.QueryObjects
{
    public class PersistentPropertyInfo : PersistentPropertyBase
    {
        private PropertyAttribute propertyAttribute;
        private String databaseField;

        protected PersistentPropertyInfo()
        {
        }

        public PersistentPropertyInfo(PropertyInfo propertyInfo, PropertyAttribute propertyAttribute)
            : base(propertyInfo, propertyAttribute)
        {
            this.propertyAttribute = propertyAttribute;
        }

        public PropertyAttribute PropertyAttribute
        {
            get { return this.propertyAttribute; }
        }

        public String DatabaseField
        {
            get {
                // The column name is resolved on first read and then cached. For a property Title,
                // [Property] gives Title and [Property("book_title")] gives book_title; an empty
                // Column counts as unset.
                if (this.databaseField == null) {
                    if (!String.IsNullOrEmpty(this.PropertyAttribute.Column))
                    {
                        this.databaseField = this.PropertyAttribute.Column;
                    }
                    else
                    {
                        this.databaseField = this.PropertyInfo.Name;
                    }
                }
                return this.databaseField;
            }
        }
    }
}
