/*
 * Marks the key property, and Generator records whether it is Identity or Assigned. Every
 * constructor chains to the two-argument one, so Identity is the default and Column stays null
 * unless it is given.
 */
using System;


namespace Syvalio.QueryObjects
{
    public class PrimaryKeyAttribute : ColumnPropertyAttribute
    {
        private PrimaryKeyType generator;

        public PrimaryKeyAttribute()
            : this(PrimaryKeyType.Identity, null)
        {
        }

        public PrimaryKeyAttribute(String column)
            : this(PrimaryKeyType.Identity, column)
        {
        }

        public PrimaryKeyAttribute(PrimaryKeyType generator)
            : this(generator, null)
        {
        }

        public PrimaryKeyAttribute(PrimaryKeyType generator, String column)
        {
            this.Generator = generator;
            // ColumnType is never set here, so GetValue does no type conversion for a key unless
            // ColumnType is assigned by name.
            this.Column = column;
        }

        public PrimaryKeyType Generator
        {
            get
            {
                return generator;
            }
            set
            {
                generator = value;
            }
        }
    }
}
