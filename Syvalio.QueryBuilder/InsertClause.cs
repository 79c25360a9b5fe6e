/*
 * Holds the target table and field values of an INSERT and renders them through
 * QueryProcessor.Current, choosing the expression type from InsertType. The table name lives in an
 * inner TableSource built with alias use switched off, and the field-value collection is created
 * on first read when no constructor supplied one. Clone rebuilds a fresh clause and re-adds every
 * field value by name.
 */
using System;
using Syvalio.QueryBuilder;

namespace Syvalio.QueryBuilder
{
    public class InsertClause : ICloneable
    {
        public InsertClause()
        {
        }

        public InsertClause(String tableName)
        {
            TableName = tableName;
        }

        public InsertClause(String tableName, SqlFieldValueCollection fieldValues)
        {
            TableName = tableName;
            this.fieldValues = fieldValues;
        }

        public InsertClause(SqlFieldValueCollection fieldValues)
        {
            this.fieldValues = fieldValues;
        }

        public InsertTypes InsertType
        {
            get
            {
                return insertType;
            }
            set
            {
                insertType = value;
            }
        }

        /// <summary>
        /// Setting this to null makes every later TableName read or write throw
        /// NullReferenceException.
        /// </summary>
        internal TableSource TableSource
        {
            get
            {
                return tableSource;
            }
            set
            {
                tableSource = value;
            }
        }

        public String TableName
        {
            get
            {
                return tableSource.TableName;
            }
            set
            {
                tableSource.TableName = value;
            }
        }

        public SqlFieldValueCollection FieldValues
        {
            get
            {
                if (fieldValues == null)
                {
                    fieldValues = new SqlFieldValueCollection();
                }

                return fieldValues;
            }
        }

        /// <summary>
        /// OnlyFieldsAndParameters maps to Complex; any other insert type, including the default
        /// one, maps to Primitive.
        /// </summary>
        public override String ToString()
        {
            ExpressionType expressionType = ExpressionType.Primitive;
            if (InsertType == InsertTypes.OnlyFieldsAndParameters)
            {
                expressionType = ExpressionType.Complex;
            }

            return ToString(expressionType);
        }

        /// <summary>
        /// Rejects a null or empty table name with ArgumentException before the processor is
        /// reached.
        /// </summary>
        public virtual String ToString(ExpressionType expressionType)
        {
            if (String.IsNullOrEmpty(TableName))
            {
                throw new ArgumentException("Table name cannot be empty", "TableName");
            }

            return QueryProcessor.Current.Process(this, expressionType);
        }

        /// <summary>
        /// Copies the table name, the insert type and the field values.
        /// </summary>
        public virtual Object Clone()
        {
            // Reading FieldValues below creates an empty collection on the source if it had none.
            // The new clause gets its own non-aliased TableSource, so only the name, not an alias,
            // carries over.
            InsertClause ic = new InsertClause();
            ic.TableName = TableName;
            ic.InsertType = InsertType;
            foreach (String fieldName in FieldValues.Fields )
            {
                ic.FieldValues.Add(fieldName, FieldValues[fieldName]);
            }

            return ic;
        }

        private SqlFieldValueCollection fieldValues = null;
        private InsertTypes insertType;
        private TableSource tableSource = new TableSource(false);
    }
}
