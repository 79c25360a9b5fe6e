/*
 * Describes the primary-key property that QueryObjectSchema found. It exposes the key's generator,
 * CLR type and column name alongside the reflection data held by the base.
 */
using System;
using System.Reflection;

namespace Syvalio.QueryObjects
{

    public class PrimaryKeyPropertyInfo : PersistentPropertyBase
    {
        protected PrimaryKeyAttribute primaryKeyAttribute;
        protected String databaseField;

        protected PrimaryKeyPropertyInfo()
        {
        }

        public PrimaryKeyPropertyInfo(PropertyInfo propertyInfo, PrimaryKeyAttribute primaryKeyAttribute)
            : base(propertyInfo, primaryKeyAttribute)
        {

            this.primaryKeyAttribute = primaryKeyAttribute;
        }

        public PrimaryKeyAttribute PrimaryKeyAttribute
        {
            get { return this.primaryKeyAttribute; }
        }

        public PrimaryKeyType Generator
        {
            // Generator is read through the attribute on each access, so it always matches the
            // attribute's current value.
            get { return this.PrimaryKeyAttribute.Generator; }
        }

        public Type PropertyType
        {
            get { return PropertyInfo.PropertyType; }
        }

        public String DatabaseField
        {
            get
            {
                // The column name is resolved once and cached: the attribute's Column when it is
                // non-empty, otherwise the property name, so [PrimaryKey] on Id gives Id. Because
                // the field is protected, a subclass that sets it before the first read replaces
                // this rule.
                if (this.databaseField == null)
                {
                    if (!String.IsNullOrEmpty(this.PrimaryKeyAttribute.Column))
                    {
                        this.databaseField = this.PrimaryKeyAttribute.Column;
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
