using System;
using System.Text;

namespace Syvalio.QueryBuilder
{
  /// <summary>
  /// Generates SQL expressions using MsSql 2005 compatible syntax.
  /// <seealso cref="MsSql2000Processor"/>
  /// </summary>
  class MsSql2005Processor : MsSql2000Processor
  {
    /// <summary>
    /// Generates a SQL <b>SELECT</b> expression
    /// </summary>
    /// <param name="selectClause">The <see cref="SelectClause"/> which specifies general columns to retrive
    /// from the datasource</param>
    /// <returns>The SQL Expression genereted</returns>
    public override string Process(SelectClause selectClause)
    {
      #region Validation
      if (null == selectClause) { throw new ArgumentNullException("selectClause"); }
      // Offset is allowed here because paging is done through ROW_NUMBER in the common table
      // expression.
      if (selectClause.EnableCalculateFoundRows) { throw new InvalidOperationException("Calculate rows not supported by this dialect"); }
      #endregion

      return ProcessSelectClause(selectClause);
    }

    /// <summary>
    /// Generates a SQL <b>SELECT<b> statement
    /// </summary>
    /// <param name="selectBuilder">The SelectBuilder containing the fields and criteria to query</param>
    /// <returns>The SQL Expression genereted</returns>
    public override string Process(SelectBuilder selectBuilder)
    {
      // If there is no offset (we are not paginating) allow the default processing to handle it.
      if (selectBuilder.Select.Offset <= 0)
        return base.Process(selectBuilder);
      else
        return ProcessSelectBuilderWithOffset(selectBuilder);
    }

    /// <summary>
    /// Generates the Sql for a paged select operation, numbering the rows with ROW_NUMBER inside a common table expression
    /// </summary>
    /// <param name="selectBuilder">The SelectBuilder containing the fields, criteria and offset to query</param>
    /// <returns>The SQL Expression genereted</returns>
    private string ProcessSelectBuilderWithOffset(SelectBuilder selectBuilder)
    {
      // Row numbers start at 1, so offset 10 keeps rows from 11 onward.
      int offset = selectBuilder.Select.Offset;
      int lowerRowLimit = offset + 1;

      // The order is cloned so the fallback ordering added below never changes the caller's
      // builder.
      OrderByClause selectOrderBy = (OrderByClause) selectBuilder.OrderBy.Clone();
      if (selectOrderBy.Fields.Count == 0)
      {
        // Without order by, the ROW_NUMBER window funcition doesn't work:
        // Ordering by a constant value CURRENT_TIMESTAMP seems to do the trick
        // and it should't alter the data (NULL would work too, but CURRENT_TIMESTAMP is semantically better)
        selectOrderBy.Fields.Add("CURRENT_TIMESTAMP");
      }

      string orderByClause = selectOrderBy.ToString();

      string rowNumberOver = string.Format("ROW_NUMBER() OVER({0})", orderByClause);

      SqlField rowNumberField = new SqlField(rowNumberOver + " as RowNumber");

      string cteName = "[__pagedQuery__]";

      // The inner query numbers every row; limit, offset and order are removed here and applied by
      // the outer query instead.
      SelectBuilder innerSelectBuilder = (SelectBuilder) selectBuilder.Clone();
      innerSelectBuilder.Fields.Insert(0, rowNumberField);
      innerSelectBuilder.Select.Limit = -1;
      // Without this reset the inner base.Process call would see an offset again.
      innerSelectBuilder.Select.Offset = 0; // reset offset, without this all data will be lost
      // The order already lives in the OVER clause.
      innerSelectBuilder.OrderBy.Fields.Clear();

      SelectBuilder outerSelectBuilder = new SelectBuilder();
      outerSelectBuilder.TableName = cteName;
      outerSelectBuilder.Fields.Add("*");
      outerSelectBuilder.Where.Filters.Add("RowNumber", SqlOperator.GreaterOrEqual, lowerRowLimit);

      if (selectBuilder.Select.Limit >= 0)
      {
        // Check for overflow!!!
        int upperRowLimit = offset + selectBuilder.Select.Limit;
        if (upperRowLimit < 0) { upperRowLimit = int.MaxValue; } // Overflow
        outerSelectBuilder.Where.Filters.Add("RowNumber", SqlOperator.LessOrEqual, upperRowLimit);
      }
      // The page keeps the requested order, which the row numbers follow.
      outerSelectBuilder.OrderFields.Add("RowNumber");

      string preQuery = base.Process(innerSelectBuilder); // base is needed: Process should generate a row list in this case
      string query = base.Process(outerSelectBuilder); // base is needed: Process should generate a row list in this case

      StringBuilder queryBuilder = new StringBuilder();
      // Output shape: WITH [__pagedQuery__] AS (inner query) followed by the outer select on
      // RowNumber.
      queryBuilder.AppendFormat("WITH {0} AS (\n", cteName);
      queryBuilder.Append(preQuery);
      queryBuilder.Append(")\n");
      queryBuilder.Append(query);

      return queryBuilder.ToString();
    }
  }
}
