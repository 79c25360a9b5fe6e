/*
 * Turns query-builder objects into SQL text for a configured dialect. Current holds one shared
 * processor, chosen from the framework's dialect setting. Each Process overload renders one piece
 * (field, operator, condition, table, clause or whole statement) and often calls ToString on
 * nested parts; for SelectClause that loops back into Current. Subclasses supply the parameter and
 * quote tokens and the select rendering, and may override the virtual helpers. The Parse methods
 * work the other way, splitting text into a field or table source, and ResetProcessor drops the
 * shared instance so the next Current call rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Diagnostics;

namespace Syvalio.QueryBuilder
{
    public abstract class QueryProcessor
    {

        protected QueryProcessor()
        {
        }        
     
        #region Fields
        /// <summary>
        /// This is the shared processor for the whole process: Current creates it lazily and
        /// ResetProcessor clears it, and syncLock guards both.
        /// </summary>
        private static QueryProcessor instance;
        private static object syncLock = new object();
        /// <summary>
        /// Per-instance cache of function names, filled on the first read of SqlFunctions.
        /// </summary>
        private List<string> sqlFunctions;

        #endregion

        #region public abstract methods

        /// <summary>
        /// Each dialect supplies its parameter prefix and its name quotes, and the base helpers
        /// build all quoting and parameter detection on these tokens.
        /// </summary>
        public abstract string ParameterToken { get; }
        public abstract string StartingQuoteToken { get; }
        public abstract string EndingQuoteToken { get; }
        public abstract string Process(SelectClause selectClause);
        public abstract string Process(SelectBuilder selectBuilder);

        #endregion

        #region Properties

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once an instance exists, and
        /// the inner test stops two threads that both saw null from building twice. The dialect is
        /// read only while building, so a later configuration change needs ResetProcessor to take
        /// effect. A dialect outside the three cases leaves instance null, and the getter returns
        /// null.
        /// </summary>
        public static QueryProcessor Current
        {
            get
            {
                if (instance == null)
                {
                    lock (syncLock)
                    {
                        if (instance == null)
                        {
                            switch (QueryFramework.QueryFrameworkConfiguration.Dialect)
                            {
                                case QueryFramework.Dialects.MySql:
                                    instance = new MySqlProcessor();
                                    break;
                                case QueryFramework.Dialects.MSSql2000Dialect:
                                    instance = new MsSql2000Processor();
                                    break;
                                case QueryFramework.Dialects.MSSql2005Dialect:
                                    instance = new MsSql2005Processor();
                                    break;
                            }
                        }
                    }
                }
                return instance;
            }            
        }

        /// <summary>
        /// Clears the shared instance under the same lock, so the next read of Current chooses a
        /// processor again from the configured dialect.
        /// </summary>
        public static void ResetProcessor()
        {
            lock (syncLock)
            {
                instance = null;
            }
        }

        #endregion

        #region Field Processing

        /// <summary>
        /// Generates a SQL string from the specified SQLfield
        /// </summary>
        /// <param name="field">The SQL query field</param>
        /// <returns>An string representatin of the SqlField</returns>
        public string Process(SqlField field)
        {
            // Output is table, dot, column, then " AS " alias: table "t", column "id" and alias
            // "key" give "t.id AS key". A table name with a space is quoted with the dialect
            // tokens, and an alias with a space with single quotes. A null column throws even when
            // table and alias are set.
            if (field == null)
            {
                throw new ArgumentNullException("field");
            }
            
            StringBuilder sb = new StringBuilder();
            
            if (field.TableName != null)
            {
                sb.Append(GetFieldValidTableName(field.TableName));
                sb.Append(".");
            }

            if (field.ColumnNameOrExpression != null)
            {
                sb.Append(GetFieldValidColumnNameOrExpression(field.ColumnNameOrExpression));
            }
            else
            {
                throw new ArgumentException("Column name cannot be empty", "ColumnNameOrExpression");
            }

            if (field.Alias != null)
            {
                sb.Append(" AS ");
                sb.Append(GetFieldValidAlias(field.Alias));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Aliases get single quotes, not the dialect tokens, and only when they hold a space:
        /// "total" stays as it is, while "grand total" becomes "'grand total'".
        /// </summary>
        protected virtual string GetFieldValidAlias(string alias)
        {
            return GetFieldValidName(alias, "'", "'");
        }

        protected virtual string GetFieldValidTableName(string tableName)
        {
            return GetFieldValidName(tableName, StartingQuoteToken, EndingQuoteToken);
        }

        /// <summary>
        /// Text already starting with "(" is kept. A subquery or CASE expression is wrapped, so
        /// "SELECT MAX(id) FROM t" becomes "(SELECT MAX(id) FROM t)". Anything else is returned
        /// trimmed.
        /// </summary>
        protected virtual string GetFieldValidColumnNameOrExpression(string columnNameOrExpression)
        {
            string str = columnNameOrExpression.Trim();
            
            if (str.StartsWith("("))
            {
                return str;
            }

            if (IsExpressionSubQueryOrFunction(str))
            {
                return "(" + str + ")";
            }

            return str;
        }

        /// <summary>
        /// Quotes only names that contain a space and do not already start with the opening
        /// limiter. Names without spaces come back trimmed but unquoted.
        /// </summary>
        protected virtual string GetFieldValidName(string name, string startLimiter, string endLimiter)
        {
            string trimmed = name.Trim();

            if (trimmed.StartsWith(startLimiter))
            {
                return trimmed;
            }

            if (trimmed.IndexOf(" ") < 0)
            {
                return trimmed;
            }            
            
            return startLimiter + trimmed + endLimiter;
        }

        /// <summary>
        /// Splits off an alias at the last " AS " (in any case), but only when it lies after the
        /// last ")", so an AS inside a function stays in the expression. "COUNT(x) AS n" gives
        /// alias "n", while "CAST(a AS int)" gets no alias. A match at position 0 is ignored. Null
        /// or empty input goes straight to the three-argument overload, which throws on null.
        /// </summary>
        public virtual void Parse(SqlField field, string columnNameOrExpression)
        {
            if (string.IsNullOrEmpty(columnNameOrExpression))
            {
                Parse(field, columnNameOrExpression, null);
                
            }
            else
            {                
                string alias = null;
                string temp = columnNameOrExpression;
                int index = temp.ToUpper(CultureInfo.InvariantCulture).LastIndexOf(" AS ");

                if (index > 0)
                {
                    int parentesysIndex = temp.LastIndexOf(")");
                    if (index > parentesysIndex)
                    {
                        alias = temp.Substring(index + 4).Trim();
                        temp = temp.Substring(0, index);
                    }
                }

                Parse(field, temp, alias);
            }
        }

        /// <summary>
        /// Text containing "(" is stored whole with no table. Otherwise a single dot splits table
        /// from column: "t.id" gives table "t" and column "id", while "db.t.id" has three parts and
        /// is stored whole with no table. The field's previous TableName, Alias and column are all
        /// overwritten.
        /// </summary>
        public virtual void Parse(SqlField field, string columnNameOrExpression, string alias)
        {
            if (columnNameOrExpression == null)
            {
                throw new ArgumentNullException("columnNameOrExpression");
            }
            if (field == null)
            {
                throw new ArgumentNullException("field");
            }  
                        
            string trimmedAlias = alias != null ? alias.Trim() : null;
            string tableName = null;
            string column;
            string trimmedColumn = columnNameOrExpression.Trim();

            if (trimmedColumn.IndexOf("(") != -1)
            {
                column = trimmedColumn;
            }
            else
            {                
                string[] fieldParts = trimmedColumn.Split('.');

                if (fieldParts.Length == 2)
                {
                    tableName = fieldParts[0].Trim();
                    column = fieldParts[1].Trim();
                }
                else
                {
                    tableName = null;
                    column = trimmedColumn;
                }
            }

            field.TableName = tableName;
            field.Alias = trimmedAlias;
            field.ColumnNameOrExpression = column;
        }

        #endregion

        #region Field List, Fiel Value List processing
        /// <summary>
        /// Joins each field's ToString with a bare comma, as in "a,b,c". An empty collection gives
        /// an empty string.
        /// </summary>
        public virtual string Process(SqlFieldCollection fieldCollection)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < fieldCollection.Count; i++)
            {
                sb.Append(fieldCollection[i].ToString());

                if (i < (fieldCollection.Count) - 1)
                {
                    sb.Append(",");
                }
            }
            return sb.ToString();
        }

        public virtual string Process(SqlFieldValueCollection fieldValueCollection)
        {
            return Process(fieldValueCollection, ExpressionType.Primitive);
        }

        /// <summary>
        /// Builds "name = value" pairs separated by ", ". Field names are quoted by
        /// GetParsedFieldName, and each FieldValue renders itself with the given default type.
        /// </summary>
        public virtual string Process(SqlFieldValueCollection fieldValueCollection, ExpressionType defaultExpressionType)
        {            
            StringBuilder sb = new StringBuilder();
            int index = 0;
                        
            foreach (string key in fieldValueCollection.FieldValues.Keys)
            {
                string eachfield = GetParsedFieldName(key);
                string eachValue = fieldValueCollection.FieldValues[key].GetStringValue(defaultExpressionType);
                sb.Append(eachfield + " = " + eachValue);

                if (index < fieldValueCollection.FieldValues.Keys.Count - 1)
                {
                    sb.Append(", ");
                }

                index++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Lists only the quoted field names, in key order. ProcessValues lists the values
        /// separately, so the two lists line up only if the collection enumerates Keys and Values
        /// in step.
        /// </summary>
        public virtual string ProcessFields(SqlFieldValueCollection fieldValueCollection)
        {
            int index = 0;             
            StringBuilder sb = new StringBuilder();

            foreach (string key in fieldValueCollection.FieldValues.Keys)
            {
                sb.Append(GetParsedFieldName(key));

                if (index < fieldValueCollection.FieldValues.Keys.Count - 1)
                {
                    sb.Append(", ");
                }
                index++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// stopIndex is the last position, after which no ", " is added. Values come out in the
        /// collection's Values order.
        /// </summary>
        public virtual string ProcessValues(SqlFieldValueCollection fieldValueCollection, ExpressionType defaultExpressionType)
        {
            int index = 0;
            int stopIndex = fieldValueCollection.FieldValues.Values.Count - 1;
            StringBuilder sb = new StringBuilder();

            foreach (FieldValue item in fieldValueCollection.FieldValues.Values)
            {
                sb.Append(item.GetStringValue(defaultExpressionType));
                
                if (index < stopIndex)
                {
                    sb.Append(", ");
                }
                index++;
            }

            return sb.ToString();
        }
                
        /// <summary>
        /// Quotes a name with the dialect tokens unless it contains a dot or already starts with
        /// the opening token. On MySQL "name" becomes "`name`", while "t.name" stays as written.
        /// </summary>
        private string GetParsedFieldName(string fieldName)
        {
            if (fieldName.IndexOf(".") < 0 && !fieldName.StartsWith(StartingQuoteToken))
            {
                fieldName = StartingQuoteToken + fieldName + EndingQuoteToken;
            }

            return fieldName;
        }
        #endregion

        #region SqlOperator processing        
        /// <summary>
        /// Maps each operator to its SQL keyword; Distinct means not-equal and renders as "!=". An
        /// operator without a case throws NotImplementedException.
        /// </summary>
        public virtual string Process(SqlOperator sqlOperator)
        {
            switch (sqlOperator)
            {
                case SqlOperator.Contains:
                    return "CONTAINS";
                case SqlOperator.Distinct:
                    return "!=";
                case SqlOperator.Exists:
                    return "EXISTS";
                case SqlOperator.Greater:
                    return ">";
                case SqlOperator.GreaterOrEqual:
                    return ">=";
                case SqlOperator.In:
                    return "IN";
                case SqlOperator.NotIn:
                    return "NOT IN";
                case SqlOperator.IsNotNull:
                    return "IS NOT NULL";
                case SqlOperator.IsNull:
                    return "IS NULL";
                case SqlOperator.Less:
                    return "<";
                case SqlOperator.LessOrEqual:
                    return "<=";
                case SqlOperator.Like:
                    return "LIKE";
                case SqlOperator.NotLike:
                    return "NOT LIKE";
                case SqlOperator.Is:
                    return "IS";
                case SqlOperator.Equals:
                    return "=";
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// A case-insensitive test on the start of the text only: "select id from t" and "Case when
        /// ..." count, while text starting with a parenthesis does not. Null or empty text gives
        /// false.
        /// </summary>
        protected virtual bool IsExpressionSubQueryOrFunction(string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return false;
            }

            expression = expression.ToUpper(CultureInfo.InvariantCulture);

            if (expression.StartsWith("SELECT "))
            {
                return true;
            }
            
            if (expression.StartsWith("CASE "))
            {
                return true;
            }

            return false;
        }
               

        #endregion
        #region Filters, Conditions and Clauses

        /// <summary>
        /// Renders "left op right". The operator is validated first and written back into the
        /// expression object, so Equals with a null right side leaves the object holding Is. For
        /// IN, NOT IN, CONTAINS, EXISTS and the null tests, the right side is wrapped in
        /// parentheses unless it already has them: left "id", In, right "1,2" gives "id IN (1,2)".
        /// An empty left side leaves just the operator and right side.
        /// </summary>
        public virtual string Process(CompareExpression expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }
            
            string startLimit = "";
            string endLimit = "";
            StringBuilder sb = new StringBuilder();
            bool leftExpressionIsEmpty = string.IsNullOrEmpty(expression.LeftExpression);
            
            if (!leftExpressionIsEmpty)
            {
                sb.Append(expression.LeftExpression);
                sb.Append(" ");
            }

            expression.CompareOperation = GetValidatedCompareOperator(expression.CompareOperation, expression.RightExpression);
            sb.Append(this.Process(expression.CompareOperation));
            sb.Append(" ");

            // The limiters come from the operator after validation. For other operators both stay
            // empty, and since StartsWith("") and EndsWith("") are true, nothing is added.
            this.GetSqlOperatorLimiters(expression.CompareOperation, ref startLimit, ref endLimit);

            // A null right side is written as NULL, after the operator became IS above.
            string rightExpression = expression.RightExpression ?? Expression.NullString;

            if (!rightExpression.StartsWith(startLimit))
            {
                sb.Append(startLimit);
            }

            sb.Append(rightExpression);

            if (!rightExpression.EndsWith(endLimit))
            {
                sb.Append(endLimit);
            }

            return sb.ToString();
        }

        /// <summary>
        /// A null or literal "NULL" right side turns Equals into Is, giving "x IS NULL"; other
        /// operators pass through unchanged. A non-null right side with Is throws
        /// InvalidOperationException.
        /// </summary>
        protected virtual SqlOperator GetValidatedCompareOperator(SqlOperator compareOperator, string rightExpression)
        {
            // If compare to null value then Set Equals to Is Operator
            if (rightExpression == null || rightExpression == "NULL")
            {
                if (compareOperator == SqlOperator.Equals)
                {
                    compareOperator = SqlOperator.Is;
                }
            }
            else
            {
                switch (compareOperator)
                {
                    case SqlOperator.Is:
                        if (rightExpression != "NULL")
                        {
                            throw new InvalidOperationException("Only use IS opertar with null values");
                        }
                        break;
                }
            }

            return compareOperator;
        }

        /// <summary>
        /// Each non-empty predicate is wrapped in parentheses and prefixed with NOT when Negative.
        /// From the second position on, it is joined by its own union, else the collection's
        /// DefaultUnion, else AND, written in upper case, as in "(a = 1) OR (b = 2)". Predicates
        /// that render empty are skipped, and a null collection gives an empty string.
        /// </summary>
        public virtual string Process(SearchFiltersCollection searchFiltersCollection)
        {
            if (searchFiltersCollection == null)
            {
                return "";
            }
            
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < searchFiltersCollection.Count; i++)
            {
                SearchPredicate sp = searchFiltersCollection[i];
                string spString = sp.ToString();

                if (!string.IsNullOrEmpty(spString))
                {
                    if (i > 0)
                    {
                        sb.Append(" ");

                        if (sp.ExternalUnion == FilterUnion.NotSet)
                        {
                            if (searchFiltersCollection.DefaultUnion != FilterUnion.NotSet)
                            {
                                sb.Append(searchFiltersCollection.DefaultUnion.ToString().ToUpperInvariant());
                            }
                            else
                            {
                                sb.Append(FilterUnion.And.ToString().ToUpperInvariant());
                            }
                        }
                        else
                        {
                            sb.Append(sp.ExternalUnion.ToString().ToUpperInvariant());
                        }

                        sb.Append(" ");
                    }
                    if (sp.Negative)
                    {
                        sb.Append("NOT ");
                    }

                    sb.Append("(");
                    sb.Append(spString);
                    sb.Append(")");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// DefaultUnion is copied onto the filters before they render, because the collection
        /// rendering reads it whenever a predicate sets no union of its own. This changes the
        /// Filters object itself.
        /// </summary>
        public virtual string Process(SearchCondition searchCondition)
        {
            if (searchCondition == null)
            {
                throw new ArgumentNullException("searchCondition");
            }
            
            StringBuilder sb = new StringBuilder();
            searchCondition.Filters.DefaultUnion = searchCondition.DefaultFiltersUnion;
            
            if (searchCondition.Negative)
            {
                sb.Append("NOT ");
            }

            sb.Append(searchCondition.Filters.ToString());

            return sb.ToString();
        }

        #endregion

        #region Data Type database specific conversions
        /// <summary>
        /// Unknown lets the string branch guess the type from the text.
        /// </summary>
        public virtual string GetExpressionStringValue(object expression)
        {
            return this.GetExpressionStringValue(expression, ExpressionType.Unknown);
        }

        /// <summary>
        /// true treats strings as Primitive, so they are quoted and escaped; false treats them as
        /// Complex and passes them through.
        /// </summary>
        public virtual string GetExpressionStringValue(object expression, bool escapeString)
        {
            ExpressionType expressionType = escapeString == true ? ExpressionType.Primitive : ExpressionType.Complex;
            return this.GetExpressionStringValue(expression, expressionType);
        }

        /// <summary>
        /// Renders a .NET value as SQL literal text, and the type tests run in order so the first
        /// match decides. Bools become 1 or 0, DateTime is quoted in the invariant yyyyMMdd
        /// HH:mm:ss form, and null becomes NULL. Guid is quoted, and doubles and floats use the
        /// round-trip "R" format. A Builder becomes a parenthesised subquery.
        /// </summary>
        public virtual string GetExpressionStringValue(object value, ExpressionType expressionType)
        {
            string result;

            // Fixes a "." decimal separator for the "R" formats below, whatever the thread
            // culture.
            NumberFormatInfo nf = new NumberFormatInfo();
            nf.NumberDecimalSeparator = ".";

            if (value is bool)
            {
                result = ((bool)value) == true ? "1" : "0";
            }
            else if (value is DateTime)
            {
                result = "'" + ((DateTime)value).ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            }
            else if (value == null)
            {
                result = "NULL";
            }
            else if (value is Guid)
            {
                result = "'" + value + "'";
            }
            else if (value is string)
            {
                // Strings are trimmed, and only Primitive strings are quoted, with inner quotes
                // doubled, so O'Brien becomes 'O''Brien'. A string already starting with a quote,
                // or one typed Complex or still Unknown, goes out as written. The guess uses the
                // shared Current processor, not this instance.
                result = value.ToString().Trim();

                if (expressionType == ExpressionType.Unknown)
                {
                    expressionType = QueryProcessor.Current.GetBestMatchedExpressionType(result);
                }

                // A Primitive value is always data, even when it looks like a function call.
                if (expressionType == ExpressionType.Primitive && !result.StartsWith("'"))
                {
                    result = result.Replace("'", "''");
                    result = "'" + result + "'";
                }
            }
            else if (value is double)
            {
                result = ((double)value).ToString("R", nf);
            }
            else if (value is float)
            {
                result = ((float)value).ToString("R", nf);
            }
            else if (value is Builder)
            {
                result = "(" + value + ")";
            }
            else
            {
                // Numbers such as decimals keep a "." separator whatever the current culture.
                result = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            
            return result;
        }

        #endregion

        #region FROM clause 

        /// <summary>
        /// Renders "JOIN-TYPE source ON (condition)", as in "LEFT JOIN `orders` AS o ON (...)". The
        /// ON part is left out when no condition is set, and a missing source throws.
        /// </summary>
        public virtual string Process(JoinTable joinTable)
        {
            if (joinTable == null)
            {
                throw new ArgumentNullException("joinTable");
            }
          
            StringBuilder sb = new StringBuilder();
            
            sb.Append(this.GetJoinTypeString(joinTable.JoinType));
            sb.Append(" ");

            if (joinTable.TableSource != null)
            {
                sb.Append(joinTable.TableSource.ToString());
            }
            else
            {
                throw new ArgumentException("Join table source not set", "TableSource");
            }

            if (joinTable.SearchCondition != null)
            {
                sb.Append(" ON (");
                sb.Append(joinTable.SearchCondition.ToString());
                sb.Append(")");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes the main table source, then each join's own ToString after a single space.
        /// </summary>
        public virtual string Process(FromClause fromClause)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("FROM ");
            sb.Append(fromClause.MainTableSource.ToString());

            for (int i = 0; i < fromClause.Joins.Count; i++)
            {
                TableSource item = fromClause.Joins[i];
                sb.Append(" ");
                sb.Append(item.ToString());
            }

            return sb.ToString();
        }
 
        #endregion

        #region WHERE clause

        /// <summary>
        /// An empty search condition gives an empty string. AppendQueryExpression then leaves out
        /// the clause, or throws when the clause is required, instead of writing a bare WHERE.
        /// </summary>
        public virtual string Process(WhereClause whereClause)
        {
            StringBuilder sb = new StringBuilder();

            string whereSql = whereClause.SearchCondition.ToString();

            if (whereSql.Length > 0)
            {
                sb.Append("WHERE ");
                sb.Append(whereSql);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Always gives the bare keyword "DELETE "; the clause's contents are not read.
        /// </summary>
        public virtual string Process(DeleteClause deleteClause)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("DELETE ");

            return sb.ToString();
        }

        #endregion

        #region TableNames
        /// <summary>
        /// Writes the quoted table name, then " AS alias" only when UseAlias is set and the alias
        /// is non-empty. The alias itself is not quoted.
        /// </summary>
        public virtual string Process(TableSource tableSource)
        {
            StringBuilder sb = new StringBuilder();
            
            sb.Append(this.GetParsedTableName(tableSource.TableName));

            if (tableSource.UseAlias && !string.IsNullOrEmpty(tableSource.Alias))
            {
                sb.Append(" AS ");
                sb.Append(tableSource.Alias);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Adds the dialect tokens to a plain name, checking each end separately so a half-quoted
        /// name is completed: on MySQL "orders" and "`orders" both become "`orders`". Names with a
        /// dot or starting with "(" are left as written, as are null and empty names.
        /// </summary>
        protected string GetParsedTableName(string currentTableName)
        {
            if (string.IsNullOrEmpty(currentTableName))
            {
                return currentTableName;
            }

            currentTableName = currentTableName.Trim();

            if (!currentTableName.StartsWith("(") && currentTableName.IndexOf(".") == -1)
            {
                if (!currentTableName.StartsWith(this.StartingQuoteToken))
                {
                    currentTableName = this.StartingQuoteToken + currentTableName;
                }

                if (!currentTableName.EndsWith(this.EndingQuoteToken))
                {
                    currentTableName = currentTableName + this.EndingQuoteToken;
                }
            }

            return currentTableName;
        }

        /// <summary>
        /// Splits "orders as o" at the last " as " (in any case) into TableName "orders" and Alias
        /// "o". With no such match, or a match at position 0, the whole trimmed text becomes the
        /// name and the alias is cleared.
        /// </summary>
        public virtual void Parse(TableSource tableSource, string tableName)
        {
            tableName = tableName.Trim();
            int index = tableName.ToLowerInvariant().LastIndexOf(" as ");

            if (index > 0)
            {
                tableSource.TableName = tableName.Substring(0, index).Trim();
                tableSource.Alias = tableName.Substring(index + 4).Trim();
            }
            else
            {
                tableSource.TableName = tableName;
                tableSource.Alias = null;
            }
        }
        #endregion

        #region Search Predicate Operation methods      
        /// <summary>
        /// Delegates entirely to the predicate's own GetPredicateExpression.
        /// </summary>
        public virtual string Process(SearchPredicate searchPredicate)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(searchPredicate.GetPredicateExpression());

            return sb.ToString();
        }
        #endregion

        #region Order Clause's methods        
        /// <summary>
        /// Joins the items with a bare comma and adds no ORDER BY keyword; Process(OrderByClause)
        /// adds that.
        /// </summary>
        public virtual string Process(OrderItemsCollection orderItemsCollection)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < orderItemsCollection.Count; i++)
            {
                sb.Append(orderItemsCollection[i].ToString());

                if (i < (orderItemsCollection.Count) - 1)
                {
                    sb.Append(",");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Each field is cloned and its alias cleared before rendering, so GROUP BY gets the
        /// expression without "AS alias" while the clause's own fields keep their aliases. Two
        /// fields give "GROUP BY t.a, b"; no fields give an empty string.
        /// </summary>
        public virtual string Process(GroupByClause groupByClause)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < groupByClause.Fields.Count; i++)
            {
                if (i == 0)
                {
                    sb.Append("GROUP BY ");
                }

                SqlField field = (SqlField)groupByClause.Fields[i].Clone();
                field.Alias = null;
                sb.Append(field.ToString());

                if (i < (groupByClause.Fields.Count) - 1)
                {
                    sb.Append(", ");
                }

            }

            return sb.ToString();
        }

        /// <summary>
        /// The keyword is inserted at the front only after the list is built, so an empty clause
        /// stays empty. Items are separated by a bare comma.
        /// </summary>
        public virtual string Process(OrderByClause orderByClause)
        {
            StringBuilder sb = new StringBuilder();

            if (orderByClause.Fields.Count > 0)
            {
                for (int i = 0; i < orderByClause.Fields.Count; i++)
                {
                    OrderItem item = orderByClause.Fields[i];
                    sb.Append(item.ToString());
                    if (i < (orderByClause.Fields.Count) - 1)
                    {
                        sb.Append(",");
                    }
                }

                sb.Insert(0, "ORDER BY ");
            }

            return sb.ToString();
        }
        #endregion

        #region HAVING Clause's methods
        /// <summary>
        /// Works like the WHERE clause: an empty condition gives an empty string, so the clause is
        /// skipped.
        /// </summary>
        public virtual string Process(HavingClause clause)
        {            
            StringBuilder sb = new StringBuilder();

            string havingString = clause.SearchCondition.ToString();

            if (havingString.Length > 0)
            {
                sb.Append("HAVING ");
                sb.Append(havingString);
            }

            return sb.ToString();
        }

        #endregion

        #region SQL Connection
       
        /// <summary>
        /// Writes key=value pairs, each followed by ";", then removes the final one, as in
        /// "Server=x;Database=y". No keys give an empty string. Values are written as stored,
        /// without quoting.
        /// </summary>
        public virtual string Process(ConnectionStringBuilder connectionStringBuilder)
        {
            StringBuilder sb = new StringBuilder();

            foreach (string key in connectionStringBuilder.ConnectionStringCollection.Keys)
            {
                sb.Append(key);
                sb.Append("=");
                sb.Append(connectionStringBuilder.ConnectionStringCollection[key]);
                sb.Append(";");
            }

            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }
        #endregion

        #region Delete Methods   
        /// <summary>
        /// Needs a table name. DELETE and FROM must render non-empty, and WHERE is required unless
        /// AllowDeleteAll is set, so a delete with no filter throws by default. Each clause goes on
        /// its own line.
        /// </summary>
        public virtual string Process(DeleteBuilder deleteBuilder)
        {
            if (string.IsNullOrEmpty(deleteBuilder.TableName))
            {
                throw new ArgumentException("TableName", "TAble name cannot be empty");
            }
            
            StringBuilder sb = new StringBuilder();            
            this.AppendQueryExpression("DELETE", deleteBuilder.DeleteClause.ToString(), sb, true);
            this.AppendQueryExpression("FROM", deleteBuilder.From.ToString(), sb, true);
            this.AppendQueryExpression("WHERE", deleteBuilder.Where.ToString(), sb, !deleteBuilder.AllowDeleteAll);
            return sb.ToString();
        }

        #endregion

        #region Insert Methods
        
        /// <summary>
        /// The insert clause renders the whole statement by itself.
        /// </summary>
        public virtual string Process(InsertBuilder insertBuilder)
        {
            return insertBuilder.Insert.ToString();
        }       
        #endregion

        #region Update Methods

        /// <summary>
        /// Builds "UPDATE table SET assignments" from the ToString of the table source and the
        /// field values; the output matches Process(UpdateClause).
        /// </summary>
        public virtual string Processs(UpdateClause updateClause)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("UPDATE ");
            sb.Append(updateClause.TableSource); 
            sb.Append(" SET ");
            sb.Append(updateClause.FieldValues.ToString());

            return sb.ToString();
        }
       
        /// <summary>
        /// Produces "INSERT INTO t (f1, f2) VALUES (v1, v2)". The columns and the values come from
        /// two separate calls, which must list the fields in the same order.
        /// </summary>
        public virtual string Process(InsertClause insertClause, ExpressionType expressionType)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO ");
            sb.Append(insertClause.TableSource.ToString());
            sb.Append(" (");
            sb.Append(insertClause.FieldValues.FieldsToString());
            sb.Append(") VALUES (");
            sb.Append(insertClause.FieldValues.ValuesToString(expressionType));
            sb.Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// The UPDATE part is required, while WHERE is optional and skipped when empty. The name "
        /// Where" only appears in an exception message, which this call never raises.
        /// </summary>
        public virtual string Process(UpdateBuilder updateBuilder)
        {
            StringBuilder sb = new StringBuilder();

            AppendQueryExpression("Update", updateBuilder.Update.ToString(), sb, true);
            AppendQueryExpression(" Where", updateBuilder.Where.ToString(), sb, false);

            return sb.ToString();
        }
        
        /// <summary>
        /// Gives "UPDATE t SET ...", with the table source and the assignment list each rendered by
        /// its own ToString.
        /// </summary>
        public virtual string Process(UpdateClause updateClause)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("UPDATE ");
            sb.Append(updateClause.TableSource);            
            sb.Append(" SET ");
            sb.Append(updateClause.FieldValues.ToString());

            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Appends a non-empty clause followed by a newline, so a statement has one clause per
        /// line. An empty or null clause is skipped, or throws ArgumentNullException naming the
        /// clause when throwExceptionIfEmpty is set. A null builder always throws.
        /// </summary>
        protected virtual void AppendQueryExpression(string expressionName, string expression, StringBuilder sb, bool throwExceptionIfEmpty)
        {
            if (sb == null)
            {
                throw new ArgumentNullException("sb");
            }

            if (!(expression == null || expression.Length <= 0))
            {
                sb.Append(expression);
                sb.Append("\n");
            }
            else if (throwExceptionIfEmpty)
            {
                throw new ArgumentNullException(expressionName, string.Format(CultureInfo.InvariantCulture, "{0} clause must be defined", new object[] { expressionName }));
            }
        }

        #region SQL Function Analisys

        /// <summary>
        /// Upper-case function names, built on the first read and kept for the life of this
        /// instance; IsSqlFunction matches against them.
        /// </summary>
        protected virtual List<string> SqlFunctions
        {
            get
            {
                if (this.sqlFunctions == null)
                {
                    sqlFunctions = new List<string>();
                    sqlFunctions.Add("AVG");
                    sqlFunctions.Add("COUNT");
                    sqlFunctions.Add("COUNT");
                    sqlFunctions.Add("MIN");
                    sqlFunctions.Add("MAX");
                    sqlFunctions.Add("SUM");
                    sqlFunctions.Add("CHECKSUM");
                    sqlFunctions.Add("CHECKSUM_AGG");
                    sqlFunctions.Add("STDEV");
                    sqlFunctions.Add("STDEVP");
                    sqlFunctions.Add("COUNT_BIG");
                    sqlFunctions.Add("GROUPING");
                    sqlFunctions.Add("VAR");
                    sqlFunctions.Add("VARP");
                    sqlFunctions.Add("DATEADD");
                    sqlFunctions.Add("DATEDIFF");
                    sqlFunctions.Add("DATENAME");
                    sqlFunctions.Add("DATEPART");
                    sqlFunctions.Add("DAY");
                    sqlFunctions.Add("GETDATE");
                    sqlFunctions.Add("GETUTCDATE");
                    sqlFunctions.Add("MONTH");
                    sqlFunctions.Add("YEAR");
                    sqlFunctions.Add("ABS");
                    sqlFunctions.Add("ACOS");
                    sqlFunctions.Add("ASIN");
                    sqlFunctions.Add("ATAN");
                    sqlFunctions.Add("ATN2");
                    sqlFunctions.Add("CEILING");
                    sqlFunctions.Add("COS");
                    sqlFunctions.Add("COT");
                    sqlFunctions.Add("DEGREES");
                    sqlFunctions.Add("EXP");
                    sqlFunctions.Add("FLOOR");
                    sqlFunctions.Add("LOG");
                    sqlFunctions.Add("LOG10");
                    sqlFunctions.Add("PI");
                    sqlFunctions.Add("POWER");
                    sqlFunctions.Add("RADIANS");
                    sqlFunctions.Add("RAND");
                    sqlFunctions.Add("ROUND");
                    sqlFunctions.Add("SIGN");
                    sqlFunctions.Add("SIN");
                    sqlFunctions.Add("SQRT");
                    sqlFunctions.Add("SQUARE");
                    sqlFunctions.Add("TAN");
                    sqlFunctions.Add("ASCII");
                    sqlFunctions.Add("CHAR");
                    sqlFunctions.Add("CHARINDEX");
                    sqlFunctions.Add("DIFFERENCE");
                    sqlFunctions.Add("LEFT");
                    sqlFunctions.Add("LEN");
                    sqlFunctions.Add("LOWER");
                    sqlFunctions.Add("LTRIM");
                    sqlFunctions.Add("NCHAR");
                    sqlFunctions.Add("PATINDEX");
                    sqlFunctions.Add("QUOTENAME");
                    sqlFunctions.Add("REPLACE");
                    sqlFunctions.Add("REPLICATE");
                    sqlFunctions.Add("REVERSE");
                    sqlFunctions.Add("RIGHT");
                    sqlFunctions.Add("RTRIM");
                    sqlFunctions.Add("SOUNDEX");
                    sqlFunctions.Add("SPACE");
                    sqlFunctions.Add("STR");
                    sqlFunctions.Add("STUFF");
                    sqlFunctions.Add("SUBSTRING");
                    sqlFunctions.Add("UNICODE");
                    sqlFunctions.Add("UPPER");
                }

                return sqlFunctions;
            }
        }

        /// <summary>
        /// True when the trimmed, upper-cased text has "(" after its first character and starts
        /// with a listed name, so "count(*)" matches COUNT. Matching is by prefix only and follows
        /// list order.
        /// </summary>
        protected virtual bool IsSqlFunction(string expression)
        {           
            if (!string.IsNullOrEmpty(expression))
            {
                expression = expression.Trim().ToUpper(CultureInfo.InvariantCulture);

                if (expression.IndexOf("(") > 0 && this.SqlFunctions != null && this.SqlFunctions.Count > 0)
                {
                    foreach (string item in this.SqlFunctions)
                    {
                        if (expression.StartsWith(item))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion

        #region JOIN TYPE
        /// <summary>
        /// Full, Left and Right have their own keywords; every other join type renders as INNER
        /// JOIN.
        /// </summary>
        protected virtual string GetJoinTypeString(JoinTypes joinType)
        {
            switch (joinType)
            {
                case JoinTypes.Full:
                    return "FULL JOIN";
                case JoinTypes.Left:
                    return "LEFT JOIN";
                case JoinTypes.Right:
                    return "RIGHT JOIN";
                default:
                    return "INNER JOIN";
            }
        }
        #endregion

        #region Expression type method to ease dynamic query generation
        
        /// <summary>
        /// Contains, In and Exists take SQL text on the right, so their operands are Complex; all
        /// other operators default to Primitive values.
        /// </summary>
        public virtual ExpressionType GetOperatorExpressionType(SqlOperator sqlOperator)
        {
            ExpressionType type = ExpressionType.Primitive;
            switch (sqlOperator)
            {
                case SqlOperator.Contains:
                case SqlOperator.In:
                case SqlOperator.Exists:
                    type = ExpressionType.Complex;
                    break;
            }
            return type;
        }

        /// <summary>
        /// The checks run in order and the first match wins. Subquery or CASE text, a parameter
        /// such as "?id", a quoted name such as "`col`" and any text with "(" are Complex. A
        /// single-quoted literal is Primitive, and a listed function name is Complex. Anything
        /// else, such as "Bob", stays Unknown. Because the "(" test runs before the quote test,
        /// "'a(b)'" counts as Complex.
        /// </summary>
        public virtual ExpressionType GetBestMatchedExpressionType(string expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }

            ExpressionType type = ExpressionType.Unknown;
                      
            // A subquery or a CASE expression is SQL; other text with spaces, such as a name, is not.
            if (IsExpressionSubQueryOrFunction(expression))
            {
                type = ExpressionType.Complex;
            }
            else if (expression.StartsWith(ParameterToken))
            {
                type = ExpressionType.Complex;
            }
            else if (expression.StartsWith(StartingQuoteToken) || expression.IndexOf("(") >= 0)
            {
                type = ExpressionType.Complex;
            }
            else if (expression.StartsWith("'") && expression.EndsWith("'"))
            {
                type = ExpressionType.Primitive;
            }
            else if (IsSqlFunction(expression))
            {
                type = ExpressionType.Complex;
            }

            return type;

        }

        /// <summary>
        /// Trims the name and adds the parameter token when it is missing: on MySQL "id" becomes
        /// "?id", and "?id" stays as it is. The token comes from the shared Current processor.
        /// </summary>
        public string GetParameterName(string parameterName)
        {
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
                        
            parameterName = parameterName.Trim();            
            
            if (!parameterName.StartsWith(QueryProcessor.Current.ParameterToken))
            {
                parameterName = QueryProcessor.Current.ParameterToken + parameterName;
            }

            return parameterName;
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Operators whose right side goes in parentheses get "(" and ")". All others get empty
        /// strings, which Process(CompareExpression) then treats as already present.
        /// </summary>
        protected virtual void GetSqlOperatorLimiters(SqlOperator sqlOperator, ref string startLimiter, ref string endLimiter)
        {
            switch (sqlOperator)
            {
                case SqlOperator.IsNull:
                case SqlOperator.IsNotNull:
                case SqlOperator.Contains:
                case SqlOperator.In:
                case SqlOperator.NotIn:
                case SqlOperator.Exists:
                    startLimiter = "(";
                    endLimiter = ")";
                    break;
                default:
                    startLimiter = "";
                    endLimiter = "";
                    break;
            }
        }
        #endregion
    }
}
