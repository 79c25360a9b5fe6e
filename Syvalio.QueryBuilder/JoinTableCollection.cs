/*
 * Collects the joins of a FROM clause. Each Add overload builds a JoinTable, appends it and
 * returns it so callers can keep configuring the join.
 */
using System;
using System.Collections.ObjectModel;

namespace Syvalio.QueryBuilder
{
  public class JoinTableCollection : Collection<JoinTable>, ICloneable
  {
    public JoinTable Add(string tableName, string joinCondition)
    {
      JoinTable join = new JoinTable(tableName, joinCondition);
      this.Add(join);
      return join;
    }

    public JoinTable Add(JoinTypes joinType, string tableSource, string joinCondition)
    {
      JoinTable join = new JoinTable(joinType, tableSource, joinCondition);
      this.Add(join);
      return join;
    }

    /// <summary>
    /// Without a join type the join is Inner. The condition becomes one SearchFilter whose right
    /// side is marked Complex, so it is rendered without the type guessing that an Unknown type
    /// would start.
    /// </summary>
    public JoinTable Add(string tableSource, object leftExpression, SqlOperator compareOperator, object rightExpression)
    {
      JoinTable join = new JoinTable(JoinTypes.Inner, tableSource);     
      join.Filters.Add(new SearchFilter(leftExpression, compareOperator, rightExpression, ExpressionType.Complex));
      this.Add(join);
      return join;
    }

    public JoinTable Add(JoinTypes joinType, string tableSource, object leftExpression, SqlOperator compareOperator, object rightExpression)
    {
      JoinTable join = new JoinTable(joinType, tableSource);
      join.Filters.Add(new SearchFilter(leftExpression, compareOperator, rightExpression, ExpressionType.Complex));
      this.Add(join);
      return join;
    }

    public object Clone()
    {
      // Each join is cloned, so the copy shares no JoinTable instances with the original.
      JoinTableCollection clone = new JoinTableCollection();

      foreach (JoinTable item in this.Items)
      {
        clone.Add((JoinTable)item.Clone());
      }

      return clone;
    }
  }
}
