/*
 * Renders MySQL SELECT statements on top of the shared QueryProcessor rules. It supplies backtick
 * quoting and "?" parameter markers, and builds the select list with DISTINCT and
 * SQL_CALC_FOUND_ROWS. It then assembles the full query from clause strings, one line each, ending
 * with LIMIT and OFFSET when paging is set.
 */
using System;
using System.Text;


namespace Syvalio.QueryBuilder
{
    internal class MySqlProcessor : QueryProcessor
    {
        #region Query Components
        /// <summary>
        /// This prefix is added by GetParameterName, and GetBestMatchedExpressionType uses it to
        /// treat a value as a parameter reference.
        /// </summary>
        public override string ParameterToken
        {
            get { return "?"; }
        }

        /// <summary>
        /// Backticks wrap table and field names in the base quoting helpers. Both ends use the same
        /// character, so the starts-with and ends-with checks look for one symbol.
        /// </summary>
        public override string StartingQuoteToken
        {
            get { return @"`"; }
        }

        public override string EndingQuoteToken
        {
            get { return @"`"; }
        }
        #endregion

        #region Parsing Methods

        public override string Process(SelectClause selectClause)
        {
            if (selectClause == null)
            {
                throw new ArgumentNullException("selectClause");
            }

            StringBuilder sb = new StringBuilder();

            // MySQL fixes the order: DISTINCT, then SQL_CALC_FOUND_ROWS, then the list, as in
            // "SELECT DISTINCT SQL_CALC_FOUND_ROWS a,b". An empty field list gives "SELECT *".
            sb.Append("SELECT ");

            if (selectClause.SelectionType == SelectionTypes.Distinct)
            {
                sb.Append("DISTINCT ");
            }

            // Add "found rows" clausole
            if (selectClause.EnableCalculateFoundRows)
            {
                sb.Append("SQL_CALC_FOUND_ROWS ");
            }

            if (selectClause.Fields.Count > 0)
            {
                sb.Append(selectClause.Fields.ToString());
            }
            else
            {
                sb.Append("*");
            }

            return sb.ToString();
        }

        public override string Process(SelectBuilder selectBuilder)
        {
            // Each clause is added as one line. Select and From throw when empty, and the other
            // clauses are dropped when empty. With Limit 10 and Offset 20 the query ends with
            // "LIMIT 10" then "OFFSET 20". With Limit at or below zero and no offset, neither line
            // is added.
            StringBuilder sb = new StringBuilder();

            this.AppendQueryExpression("Select", selectBuilder.Select.ToString(), sb, true);
            this.AppendQueryExpression("From", selectBuilder.From.ToString(), sb, true);
            this.AppendQueryExpression("Where", selectBuilder.Where.ToString(), sb, false);
            this.AppendQueryExpression("GroupBy", selectBuilder.GroupBy.ToString(), sb, false);
            this.AppendQueryExpression("Having", selectBuilder.Having.ToString(), sb, false);
            this.AppendQueryExpression("OrderBy", selectBuilder.OrderBy.ToString(), sb, false);

            if (selectBuilder.Select.Limit > 0)
            {
                this.AppendQueryExpression("Limit", string.Format("LIMIT {0}", selectBuilder.Select.Limit), sb, false);
            }
            else if (selectBuilder.Select.Offset > 0)
            {
                // MySQL takes OFFSET only after a LIMIT; the largest one keeps every row.
                this.AppendQueryExpression("Limit", "LIMIT 18446744073709551615", sb, false);
            }

            if (selectBuilder.Select.Offset > 0)
            {
                this.AppendQueryExpression("Offset", string.Format("OFFSET {0}", selectBuilder.Select.Offset), sb, false);
            }

            return sb.ToString();
        }     

        #endregion
    }
}
