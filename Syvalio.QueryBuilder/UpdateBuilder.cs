using System;

namespace Syvalio.QueryBuilder
{
    /// <summary>
    /// Represents the syntax for updating a database table column set and filtering the target rows.
    /// </summary>
    public class UpdateBuilder : SaveBuilder, ICloneable
    {
        /// <summary>
        /// Both clauses are created on first read of their properties, so a builder made with the
        /// parameterless constructor never hands out a null clause.
        /// </summary>
        private UpdateClause update;
        private WhereClause where;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateBuilder"/> class.
        /// </summary>
        public UpdateBuilder()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateBuilder"/> class for the specified table name.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        public UpdateBuilder(string tableName)
        {
            // Goes through the property setter, which only stores the new clause.
            Update = new UpdateClause(tableName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateBuilder"/> class for the specified table name and SQL field value collection.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="fieldValues">The SQL field value collection.</param>
        public UpdateBuilder(string tableName, SqlFieldValueCollection fieldValues)
        {
            Update = new UpdateClause(tableName, fieldValues);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateBuilder"/> class for the specified table name, SQL field value collection and a single where condition.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="fieldValues">The SQL field value collection.</param>
        /// <param name="singleWhereCondition">The single where condition.</param>
        public UpdateBuilder(string tableName, SqlFieldValueCollection fieldValues, string singleWhereCondition)
        {
            Update = new UpdateClause(tableName, fieldValues);
            // Reading Where here creates the clause with a Primitive default expression type
            // before the single condition string is added as a filter.
            Where.Filters.Add(singleWhereCondition);
        }

        /// <summary>
        /// Gets or sets the UPDATE clause.
        /// </summary>
        /// <value>The UPDATE clause.</value>
        public UpdateClause Update
        {
            get
            {
                // The UPDATE clause is created lazily, and a null assigned through the setter is
                // replaced on the next read.
                if (update == null)
                {
                    update = new UpdateClause();
                }
                return update;
            }
            set
            {
                update = value;
            }
        }

        /// <summary>
        /// Gets or sets the WHERE clause.
        /// </summary>
        /// <value>The WHERE clause.</value>
        public WhereClause Where
        {
            get
            {
                // A lazily created WHERE clause gets Primitive as its default expression type; a
                // clause assigned through the setter keeps its own default.
                if (where == null)
                {
                    where = new WhereClause();
                    where.Filters.DefaultExpressionType = ExpressionType.Primitive;
                }
                return where;
            }
            set
            {
                where = value;
            }
        }

        /// <summary>
        /// Gets the filters of where clause.
        /// </summary>
        /// <value>The filters collection.</value>
        public SearchFiltersCollection Filters
        {
            get
            {
                // Reading this property creates the WHERE clause if none exists yet.
                return Where.Filters;
            }
        }

        /// <summary>
        /// Gets the SQL field value collection.
        /// </summary>
        /// <value>The SQL field value collection.</value>
        public override SqlFieldValueCollection FieldValues
        {
            get
            {
                // The builder shares the collection held by the UPDATE clause, so changes through
                // either one show in both.
                return Update.FieldValues;
            }
        }

        /// <summary>
        /// Gets or sets the name of the table.
        /// </summary>
        /// <value>The name of the table.</value>
        public override string TableName
        {
            get
            {
                return Update.TableName;
            }
            set
            {
                Update.TableName = value;
            }
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <returns>A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.</returns>
        public override string ToString()
        {
            // The statement text depends on whichever query processor is current when this is
            // called.
            return QueryProcessor.Current.Process(this);
        }

        /// <summary>
        /// Adds the field value.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        public void AddFieldValue(string field, object value)
        {
            // Throws if the field is already present, because the collection adds to a dictionary
            // keyed by field name.
            Update.FieldValues.Add(field, value);
        }

        /// <summary>
        /// Sets the field value.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        public void SetFieldValue(string field, object value)
        {
            // Replaces the value of an existing field in place, so a repeated field never throws.
            // The expression type fixed when the field was first added stays as it was.
            if (Update.FieldValues.ContainsKey(field))
            {
                Update.FieldValues[field] = value;
            }
            else
            {
                AddFieldValue(field, value);
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            UpdateBuilder updateBuilder = new UpdateBuilder();
            // The private fields are set directly so that the new builder's lazy getters do not
            // create clauses of their own first. Reading this.Update and this.Where also creates
            // any missing clause on the source.
            updateBuilder.update = (UpdateClause) this.Update.Clone();
            updateBuilder.where = (WhereClause)this.Where.Clone();
            return updateBuilder;
        }

        #endregion
    }
}
