/*
 * Pairs a reflected property with its column attribute and moves values between an object and the
 * database form. GetValue reads the property and converts it when ColumnType is set. SetValue
 * turns a database value into the property's type and writes it: DBNull becomes null, enums are
 * built from names or numbers, and anything else goes through Convert.ChangeType. Both methods
 * need the fields set by the two-argument constructor; the parameterless one leaves them null.
 */
using System;
using System.Reflection;

namespace Syvalio.QueryObjects
{
    public abstract class PersistentPropertyBase
    {
        protected PropertyInfo propertyInfo;
        protected ColumnPropertyAttribute columnPropertyAttribute;

        protected PersistentPropertyBase()
        {
        }

        protected PersistentPropertyBase(PropertyInfo propertyInfo, ColumnPropertyAttribute propertyAttribute)
        {
            this.propertyInfo = propertyInfo;
            columnPropertyAttribute = propertyAttribute;
        }

        public PropertyInfo PropertyInfo
        {
            get { return this.propertyInfo; }
        }
 
        public ColumnPropertyAttribute ColumnPropertyAttribute
        {
            get
            {
                return this.columnPropertyAttribute;
            }
        }      
      
        /// <summary>
        /// A bare ColumnType is given the "System." prefix, so "Int32" becomes System.Int32. An
        /// unknown name makes Type.GetType return null, and ChangeType then throws. A null value stays
        /// null.
        /// </summary>
        public virtual Object GetValue(Object instance)
        {
            Object value = PropertyInfo.GetValue(instance, null);

            if (value != null && this.ColumnPropertyAttribute.ColumnType != null)
            {
                String columnType = this.ColumnPropertyAttribute.ColumnType;
                if (columnType.IndexOf(".") < 0)
                {
                    columnType = "System." + columnType;
                }
                Type type = Type.GetType(columnType);
                value = Convert.ChangeType(value, type);
            }

            return value;
        }

        public void SetValue(Object instance, Object value)
        {
            try
            {
                Object realValue;
                // DBNull is mapped to null before any conversion, because Convert.ChangeType has
                // no conversion from DBNull to most types.
                if (value == System.DBNull.Value)
                {
                    realValue = null;
                }
                else if (PropertyInfo.PropertyType.IsEnum)
                {
                    // An enum column can hold a name or a number. A string such as "Active" or "2"
                    // goes to Enum.Parse, which is case-sensitive. An integral value such as 2 or
                    // 2L becomes the member with that underlying value through Enum.ToObject.
                    if (value is string)
                    {
                        realValue = Enum.Parse(PropertyInfo.PropertyType, (string)value);
                    }
                    else
                    {
                        realValue = Enum.ToObject(PropertyInfo.PropertyType, value);
                    }

                }
                else
                {
                    // Here a decimal 3.7 for an int property becomes 4, since Convert rounds to
                    // nearest, and the string "12" becomes 12. A Nullable<T> property type is not
                    // a valid ChangeType target and throws InvalidCastException.
                    realValue = Convert.ChangeType(value, PropertyInfo.PropertyType);
                }
                PropertyInfo.SetValue(instance, realValue, null);
            }
            catch
            {
                // The bare throw rethrows the exception with its original type and stack trace.
                throw;
            }
        }
    }
}
