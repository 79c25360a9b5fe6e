using System;
using System.Collections.Generic;
using System.Collections;

namespace Syvalio.QueryBuilder
{
    /// <summary>
    /// Represents a collection of key/values pairs of SQL fields (or column names) and their values.
    /// </summary>
    public class SqlFieldValueCollection
    {
        /// <summary>
        /// Keys are unique field names. Adding a name that is already present throws from the
        /// dictionary.
        /// </summary>
        private Dictionary<string, FieldValue> fieldValues;


        /// <summary>
        /// Initializes a new instance of the <see cref="SqlFieldValueCollection"/> class.
        /// </summary>
        public SqlFieldValueCollection()
        {
            fieldValues = new Dictionary<string, FieldValue>();
        }

        /// <summary>
        /// Gets table columns contained in the collection.
        /// </summary>
        /// <value>The collection of SQL fields.</value>
        public ICollection Fields
        {
            get
            {
                // The keys are returned as a live view of the dictionary, not as a snapshot.
                return fieldValues.Keys;                
            }
        }

        internal Dictionary<string, FieldValue> FieldValues
        {
            get
            {
                return fieldValues;
            }
        }

        /// <summary>
        /// Gets or sets the value associated with the specified field.
        /// </summary>
        /// <value></value>
        public object this[string fieldName]
        {
            get
            {
                // Reading a field that is not present throws ArgumentOutOfRangeException instead
                // of returning null.
                if (fieldValues.ContainsKey(fieldName))
                    return fieldValues[fieldName].Value;
                else
                    throw new ArgumentOutOfRangeException("fieldName");
            }

            set
            {
                // Setting a field that is not present adds it with type Unknown and does not run
                // the detection that Add uses. An existing entry keeps its expression type.
                if (fieldValues.ContainsKey(fieldName))
                    fieldValues[fieldName].Value = value;
                else
                    fieldValues.Add(fieldName, new FieldValue(value, ExpressionType.Unknown));
            }
        }


        /// <summary>
        /// Adds the specified field and its associated value.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="fieldValue">The field value.</param>
        public void Add(string fieldName, object fieldValue)
        {
            ExpressionType currentType = ExpressionType.Unknown;

            // automatically detect expression type
            string fieldValueAsString = fieldValue as string;
            if (fieldValueAsString != null)
            {
                // Unlike the check in the filter collection, a leading "(" is not treated as
                // Complex here. Other values stay Unknown, so the default type given at output
                // time decides how they are written.
                if ((fieldValueAsString.StartsWith(QueryProcessor.Current.ParameterToken)) ||
                    (fieldValueAsString.StartsWith("[")))
                    currentType = ExpressionType.Complex;
            }

            this.Add(fieldName, fieldValue, currentType);
        }


        /// <summary>
        /// Adds the specified field with its value and the type of the field.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="value">The field value.</param>
        /// <param name="expressionType">Type of the expression.</param>
        public void Add(string fieldName, object value, ExpressionType expressionType)
        {
            FieldValue fval = new FieldValue(value, expressionType);
            fieldValues.Add(fieldName, fval);
        }

        /// <summary>
        /// Adds the specified field name and its value being the query parameter.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        public void AddAsParameter(string fieldName)
        {
            // For example, with "@" as the token the field "Name" is stored as "@Name". Add then
            // detects that value as Complex.
            this.Add(fieldName, QueryProcessor.Current.ParameterToken + fieldName);
        }

        /// <summary>
        /// Determines whether the collection contains the specified field.
        /// </summary>
        /// <param name="fieldName">Name of the field</param>
        /// <returns>
        /// <c>true</c> if the collection contains the specified field; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsKey(string fieldName)
        {
            return fieldValues.ContainsKey(fieldName);
        }


        /// <summary>
        /// Returns the stringly representation of the field list.
        /// </summary>
        /// <returns>
        /// The stringly representation of the field list.
        /// </returns>
        public string FieldsToString()
        {
            return QueryProcessor.Current.ProcessFields(this);
        }

        /// <summary>
        /// Returns the stringly representation of the value list.
        /// </summary>
        /// <param name="defaultExpressionType">Type of the default expression.</param>
        /// <returns>
        /// The stringly representation of the value list.
        /// </returns>
        public string ValuesToString(ExpressionType defaultExpressionType)
        {
            return QueryProcessor.Current.ProcessValues(this, defaultExpressionType);
        }


        /// <summary>
        /// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </returns>
        public override string ToString()
        {
            // Values whose type is Unknown are written as Primitive.
            return this.ToString(ExpressionType.Primitive);
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <param name="defaultExpressionType">Type of the default expression.</param>
        /// <returns>
        /// A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </returns>
        public string ToString(ExpressionType defaultExpressionType)
        {
            return QueryProcessor.Current.Process(this, defaultExpressionType);
        }
    }


    class FieldValue
    {
        private object currentValue;
        private ExpressionType expressionType;

        public FieldValue(object value, ExpressionType expressionType)
        {
            currentValue = value;
            this.expressionType = expressionType;
        }

        public FieldValue(object value)
        {
            currentValue = value;
            expressionType = ExpressionType.Unknown;
        }

        public FieldValue()
        {
         
        }

        public object Value
        {
            get { return currentValue; }
            set { currentValue = value; }
        }

        public ExpressionType ExpressionType
        {
            get { return expressionType; }
            set { expressionType = value; }
        }

        public string GetStringValue()
        {
            return GetStringValue(ExpressionType.Primitive);
        }

        public string GetStringValue(ExpressionType defaultExpressionType)
        {
            // A type that was set on the value wins, and only Unknown falls back to the caller's
            // default.
            ExpressionType expressionType = (this.ExpressionType != ExpressionType.Unknown) ? this.ExpressionType : defaultExpressionType;

            return QueryProcessor.Current.GetExpressionStringValue(this.Value, expressionType);
        }
    }
}
