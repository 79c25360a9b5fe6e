/*
 * Holds a table name, an optional alias and an internal UseAlias flag, and renders through
 * QueryProcessor.Current. The single-string constructor hands its text to the processor's Parse to
 * fill the instance instead of setting the fields itself.
 */
using System;

namespace Syvalio.QueryBuilder
{
    public class TableSource : ICloneable
    {
        public TableSource(String tableName, String alias)
        {
            TableName = tableName;
            Alias = alias;
        }

        public TableSource(String tableName)
        {
            if (tableName == null)
            {
                throw new ArgumentNullException("tableName");
            }

            QueryProcessor.Current.Parse(this, tableName);
        }

        /// <summary>
        /// The only constructor that clears UseAlias; every other one leaves it true.
        /// </summary>
        public TableSource(Boolean useAlias)
        {
            this.useAlias = useAlias;
        }

        public TableSource()
        {
        }

        public virtual String TableName
        {
            get
            {
                return tableName;
            }
            set
            {
                tableName = value;
            }
        }

        public String Alias
        {
            get
            {
                return alias;
            }
            set
            {
                alias = value;
            }
        }

        internal Boolean UseAlias
        {
            get
            {
                return useAlias;
            }
        }

        /// <summary>
        /// Checks the field, not the virtual property, and only for null, so an empty name still
        /// reaches the processor.
        /// </summary>
        public virtual String GetTableSourceExpression()
        {
            if (tableName == null)
            {
                throw new ArgumentNullException("TableName", "TableName cannot be empty");
            }

            return QueryProcessor.Current.Process(this);
        }

        public override String ToString()
        {
            return GetTableSourceExpression();
        }

        /// <summary>
        /// Rebuilds through the name-and-alias constructor, so UseAlias comes back true even when
        /// the source was built with false.
        /// </summary>
        public Object Clone()
        {
            return new TableSource(TableName, Alias);
        }

        private String tableName = null;
        private String alias = null;
        private Boolean useAlias = true;
    }
}
