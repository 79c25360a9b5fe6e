using System;
using System.Text;

namespace Syvalio.QueryBuilder
{
  /// <summary>
  /// Generates SQL expressions using MsSql 2000 compatible syntax.
  /// <seealso cref="MsSql2005Processor"/>
  /// </summary>
  class MsSql2000Processor : QueryProcessor
  {
    /// <summary>
    /// Gets the parameter token, used to denote a parameter inside an expression
    /// </summary>
    public override string ParameterToken
    {
      get
      {
        return "@";
      }
    }

    public override string StartingQuoteToken
    {
      get
      {
        return "[";
      }
    }

    public override string EndingQuoteToken
    {
      get
      {
        return "]";
      }
    }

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
      // Paging needs ROW_NUMBER, which this dialect lacks, so a positive offset is rejected rather
      // than silently ignored.
      if (selectClause.Offset > 0) { throw new InvalidOperationException("Offset not supported by this dialect"); }
      if (selectClause.EnableCalculateFoundRows) { throw new InvalidOperationException("Calculate found rows not supported by this dialect"); }
      #endregion

      return ProcessSelectClause(selectClause);
    }

    /// <summary>
    /// Builds only the SELECT keyword list; static so the 2005 dialect reuses it after its own
    /// validation.
    /// </summary>
    protected static string ProcessSelectClause(SelectClause selectClause)
    {
      StringBuilder selectBuilder = new StringBuilder();

      selectBuilder.Append("SELECT ");
      if (selectClause.SelectionType == SelectionTypes.Distinct)
        selectBuilder.Append("DISTINCT ");

      // A negative limit means no row cap; zero is kept and emits TOP 0, which returns no rows.
      if (selectClause.Limit >= 0)
      {
        selectBuilder.Append("TOP ");
        selectBuilder.Append(selectClause.Limit);
        selectBuilder.Append(" ");
      }

      // With no fields listed the query selects every column.
      if (selectClause.Fields.Count > 0)
        selectBuilder.Append(selectClause.Fields.ToString());
      else
        selectBuilder.Append("*");

      return selectBuilder.ToString();
    }

    /// <summary>
    /// Generates a SQL <b>SELECT<b> statement
    /// </summary>
    /// <param name="selectBuilder">The SelectBuilder containing the fields and criteria to query</param>
    /// <returns>The SQL Expression genereted</returns>
    public override string Process(SelectBuilder selectBuilder)
    {
      // Select and From are passed as required, the remaining clauses as optional, and the order
      // of these calls is the order of the emitted SQL.
      StringBuilder queryBuilder = new StringBuilder();

      AppendQueryExpression("Select", selectBuilder.Select.ToString(), queryBuilder, true);
      AppendQueryExpression("From", selectBuilder.From.ToString(), queryBuilder, true);
      AppendQueryExpression("Where", selectBuilder.Where.ToString(), queryBuilder, false);
      AppendQueryExpression("GroupBy", selectBuilder.GroupBy.ToString(), queryBuilder, false);
      AppendQueryExpression("Having", selectBuilder.Having.ToString(), queryBuilder, false);
      AppendQueryExpression("OrderBy", selectBuilder.OrderBy.ToString(), queryBuilder, false);

      return queryBuilder.ToString();
    }
  }
}
