using System;
using System.Collections.ObjectModel;

namespace Syvalio.QueryBuilder
{
    /// <summary>
    /// Represents a list of search/filter predicates.
    /// </summary>
    public class SearchFiltersCollection : Collection<SearchPredicate>, ICloneable
    {
        /// <summary>
        /// The Add overload that takes a left expression, an operator and a right expression starts
        /// from this default. Other overloads take their expression type from the filter itself.
        /// </summary>
        private ExpressionType defaultExpressionType = ExpressionType.Primitive;
        private FilterUnion defaultUnion = FilterUnion.And;

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchFiltersCollection"/> class.
        /// </summary>
        public SearchFiltersCollection()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchFiltersCollection"/> class containing the specified filter expression.
        /// </summary>
        /// <param name="filterExpression">The filter expression.</param>
        public SearchFiltersCollection(string filterExpression) : this()
        {
            SearchFilter filter = new SearchFilter(filterExpression);
            this.Add(filter);
        }

        /// <summary>
        /// Gets or sets the default union filter type.
        /// </summary>
        /// <value>The default union.</value>
        public FilterUnion DefaultUnion
        {
            get 
            {
                return defaultUnion; 
            }
            set 
            {
                defaultUnion = value; 
            }
        }

        /// <summary>
        /// Gets or sets the default type of the expression.
        /// </summary>
        /// <value>The type of the default expression.</value>
        public ExpressionType DefaultExpressionType
        {
            get
            {
                return defaultExpressionType;
            }
            set
            {
                defaultExpressionType = value;
            }
        }

        /// <summary>
        /// Adds the specified search predicate with the specifed union.
        /// </summary>
        /// <param name="union">The union.</param>
        /// <param name="searchPredicate">The search predicate.</param>
        /// <returns>The added <see cref="SearchPredicate"/></returns>
        public SearchPredicate Add(FilterUnion union, SearchPredicate searchPredicate)
        {
            if (searchPredicate == null)
                throw new ArgumentNullException("searchPredicate");

            // The given union overwrites any union already set on the predicate. Because the
            // predicate itself is stored, the caller's object and the list entry are the same
            // instance.
            searchPredicate.ExternalUnion = union;

            this.Add(searchPredicate);

            return searchPredicate;
        }

        /// <summary>
        /// Adds a search predicate by the specified filter expression.
        /// </summary>
        /// <param name="expression">The filter expression.</param>
        /// <returns>The added <see cref="SearchPredicate"/>.</returns>
        public SearchPredicate Add(string expression)
        {
            SearchFilter filter = new SearchFilter(expression);
            this.Add(filter);
            return filter;
        }

        /// <summary>
        /// Adds a search predicate by the specified union and filter expression.
        /// </summary>
        /// <param name="union">The union.</param>
        /// <param name="expression">The filter expression.</param>
        /// <returns>The added <see cref="SearchPredicate"/>.</returns>
        public SearchPredicate Add(FilterUnion union, string expression)
        {
            SearchFilter filter = new SearchFilter(union, false, expression);
            this.Add(filter);
            return filter;
        }

        /// <summary>
        /// Adds the specified union, negation and filter expression.
        /// </summary>
        /// <param name="union">The union.</param>
        /// <param name="negate">if set to <c>true</c> [negate].</param>
        /// <param name="expression">The filter expression.</param>
        /// <returns></returns>
        public SearchPredicate Add(FilterUnion union, bool negate, string expression)
        {
            SearchFilter filter = new SearchFilter(union, negate, expression);
            this.Add(filter);

            return filter;
        }

        /// <summary>
        /// Adds the specified left expression, compare operator and right expression.
        /// </summary>
        /// <param name="leftExpression">The left expression.</param>
        /// <param name="compareOperator">The compare operator.</param>
        /// <param name="rightExpression">The right expression.</param>
        /// <returns></returns>
        public SearchPredicate Add(object leftExpression, SqlOperator compareOperator, object rightExpression)
        {
            // A string right-hand side that starts with the parameter token, "[" or "(" is treated
            // as Complex. For example "@Id" with "@" as the token, "[Col]" or "(SELECT ...)" are
            // all Complex. Other strings and all non-string values use the default type.
            ExpressionType currentType = defaultExpressionType;

            // automatically detect expression type
            string rightExpressionAsString = rightExpression as string;
            if (rightExpressionAsString != null)
            {
                // The test depends on the token of the current query processor, so changing
                // processors can change how an existing string is classified.
                if ((rightExpressionAsString.StartsWith(QueryProcessor.Current.ParameterToken)) ||
                    (rightExpressionAsString.StartsWith("[")) ||
                    (rightExpressionAsString.StartsWith("(")))
                    currentType = ExpressionType.Complex;
            }

            return Add(leftExpression, compareOperator, rightExpression, currentType);
        }

        /// <summary>
        /// Adds the specified left expression, equals and right expression.
        /// </summary>
        /// <param name="leftExpression">The left expression.</param>
        /// <param name="rightExpression">The right expression.</param>
        /// <returns></returns>
        public SearchPredicate Add(object leftExpression, object rightExpression)
        {
            // Uses Equals together with the same automatic detection of the expression type.
            return Add(leftExpression, SqlOperator.Equals, rightExpression);
        }

        /// <summary>
        /// Adds the specified left expression, compare operator and right expression.
        /// </summary>
        /// <param name="leftExpression">The left expression.</param>
        /// <param name="compareOperator">The compare operator.</param>
        /// <param name="rightExpression">The right expression.</param>
        /// <param name="rightExpressionType">Type of the right expression.</param>
        /// <returns>The added <see cref="SearchPredicate"/>.</returns>
        public SearchPredicate Add(object leftExpression, SqlOperator compareOperator, object rightExpression, ExpressionType rightExpressionType)
        {
            SearchFilter filter = new SearchFilter(leftExpression, compareOperator, rightExpression, rightExpressionType);
            this.Add(filter);

            return filter;
        }

        /// <summary>
        /// Adds the specified expression with the specified union.
        /// </summary>
        /// <param name="union">The union.</param>
        /// <param name="leftExpression">The left expression.</param>
        /// <param name="compareOperator">The compare operator.</param>
        /// <param name="rightExpression">The right expression.</param>
        /// <returns>The added <see cref="SearchPredicate"/>.</returns>
        public SearchPredicate Add(FilterUnion union, object leftExpression, SqlOperator compareOperator, object rightExpression)
        {
            SearchFilter filter = new SearchFilter(union, leftExpression, compareOperator, rightExpression);
            this.Add(filter);

            return filter;
        }

        /// <summary>
        /// Adds the specified union, negation and expression.
        /// </summary>
        /// <param name="union">The union.</param>
        /// <param name="negate">if set to <c>true</c> [negate].</param>
        /// <param name="leftExpression">The left expression.</param>
        /// <param name="compareOperator">The compare operator.</param>
        /// <param name="rightExpression">The right expression.</param>
        /// <returns>The added <see cref="SearchPredicate"/>.</returns>
        public SearchPredicate Add(FilterUnion union, bool negate, object leftExpression, SqlOperator compareOperator, object rightExpression)
        {
            SearchFilter filter = new SearchFilter(union, negate, leftExpression, compareOperator, rightExpression);
            this.Add(filter);

            return filter;
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <returns>A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.</returns>
        public override string ToString()
        {
            // The text is produced by the query processor that is current at the time of the call.
            return QueryProcessor.Current.Process(this);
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
            // Each predicate is cloned one by one so the copy shares no predicate with this list.
            // DefaultUnion and DefaultExpressionType are not copied, so the copy starts with And
            // and Primitive.
            SearchFiltersCollection retVal = new SearchFiltersCollection();

            foreach (SearchPredicate pred in Items)
            {
                retVal.Add((SearchPredicate) pred.Clone());
            }

            return retVal;
        }

        #endregion
    }
}
