/*
 * Abstract base for the attributes that map a property to a column. Column names the column; when
 * it is null or empty, the info classes use the property name instead. ColumnType optionally names
 * a .NET type that PersistentPropertyBase.GetValue converts the property value to. Both stay null
 * unless a constructor argument or named property sets them.
 */
using System;


namespace Syvalio.QueryObjects
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    [Serializable]
    public abstract class ColumnPropertyAttribute : Attribute
    {
        private string column;
        private string columnType;

        public ColumnPropertyAttribute()
        {
        }

        public ColumnPropertyAttribute(string column)
        {
            this.column = column;
        }

        public ColumnPropertyAttribute(string column, string columnType)
        {
            this.column = column;
            this.columnType = columnType;
        }

        public string Column
        {
            get
            {
                return column;
            }
            set
            {
                column = value;
            }
        }

        public string ColumnType
        {
            get
            {
                return columnType;
            }
            set
            {
                columnType = value;
            }
        }
    }
}
