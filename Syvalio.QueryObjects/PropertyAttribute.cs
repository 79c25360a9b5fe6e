/*
 * Marks a property as a mapped column and carries per-column flags. Unique and NotNull default to
 * false, while Update and Insert default to true. A bare [Property] therefore reports Update and
 * Insert as set until they are cleared.
 */
using System;

namespace Syvalio.QueryObjects
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    [Serializable]
    public class PropertyAttribute : ColumnPropertyAttribute
    {
        private bool unique;
        private bool notNull;
        /// <summary>
        /// Field initializers run before any constructor body, so every constructor keeps these two
        /// true. They can be cleared with a named argument, for example [Property(Update = false)].
        /// </summary>
        private bool update = true;
        private bool insert = true;

        public PropertyAttribute()
            : base()
        {
        }

        public PropertyAttribute(string columnName)
            : base(columnName)
        {
        }

        public PropertyAttribute(string columnName, string columnType)
            : base(columnName, columnType)
        {
        }

        public bool Unique
        {
            get
            {
                return unique;
            }
            set
            {
                unique = value;
            }
        }

        public bool NotNull
        {
            get
            {
                return notNull;
            }
            set
            {
                notNull = value;
            }
        }

        public bool Update
        {
            get
            {
                return update;
            }
            set
            {
                update = value;
            }
        }

        public bool Insert
        {
            get
            {
                return insert;
            }
            set
            {
                insert = value;
            }
        }
    }
}
