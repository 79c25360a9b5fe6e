/*
 * Marks a class as persistent and can name its table. QueryObjectSchema reads Table and falls back
 * to the class name when Table is null or empty.
 */
using System;

namespace Syvalio.QueryObjects
{

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [Serializable]
    public class ActiveRecordAttribute : Attribute
    {
        private string table;

        public ActiveRecordAttribute()
        {
        }

        public ActiveRecordAttribute(string table)
        {
            this.table = table;
        }

        public string Table
        {
            get
            {
                return table;
            }
            set
            {
                this.table = value;
            }
        }
    }
}
