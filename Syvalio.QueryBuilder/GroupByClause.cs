using System;

namespace Syvalio.QueryBuilder
{
  /// <summary>
  /// Group-by fields, created on first access.
  /// </summary>
  public class GroupByClause : ICloneable
  {
    private SqlFieldCollection groupByColumns;

    /// <summary>
    /// Cretes a new instance of the GroupByClause class
    /// </summary>
    public GroupByClause()
    {
    }

    /// <summary>
    /// Cretes a new instance of the GroupByClause class with the specified group by expression
    /// </summary>
    /// <param name="groupByExpression">A group by expression in the form expression1 [,.... expressionN].
    /// Items can be separeted by comma</param>
    public GroupByClause(string groupByExpression)
      : this()
    {
      Fields.AddRange(groupByExpression);
    }

    /// <summary>
    /// Gets the constituent fields to group by
    /// </summary>
    public SqlFieldCollection Fields
    {
      get
      {
        if (groupByColumns == null)
          groupByColumns = new SqlFieldCollection();

        return groupByColumns;
      }
    }

    public override string ToString()
    {
      return QueryProcessor.Current.Process(this);
    }

    public object Clone()
    {
      GroupByClause result = new GroupByClause();
      // The fields are deep copied into the clone.
      result.groupByColumns = (SqlFieldCollection) this.Fields.Clone();
      return result;
    }
  }
}
