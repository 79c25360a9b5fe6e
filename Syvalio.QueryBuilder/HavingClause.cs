/*
 * Wraps a SearchCondition for the HAVING part. Filters, Union and Negative all forward to it, so
 * touching any of them creates the condition.
 */
using System;

namespace Syvalio.QueryBuilder
{
  /// <summary>
  /// Used to build a 'HAVING' clause based in multiple filters
  /// </summary>
  public class HavingClause : ICloneable
  {
    private SearchCondition searchCondition;

    /// <summary>
    /// A collection of filters ordered by precedence
    /// </summary>
    public SearchCondition SearchCondition
    {
      get
      {
        // Created lazily, and created again after the setter stores null. Filters here default to
        // Complex, while WhereClause uses Unknown.
        if (searchCondition == null)
        {
          searchCondition = new SearchCondition();
          this.searchCondition.Filters.DefaultExpressionType = ExpressionType.Complex;
        }

        return searchCondition;
      }
      set { searchCondition = value; }
    }

    public SearchFiltersCollection Filters
    {
      get { return this.SearchCondition.Filters; }
    }

    public FilterUnion Union
    {
      get { return this.SearchCondition.DefaultFiltersUnion; }
      set { this.SearchCondition.DefaultFiltersUnion = value; }
    }

    public bool Negative
    {
      get { return this.SearchCondition.Negative; }
      set { this.SearchCondition.Negative = value; }
    }


    public override string ToString()
    {
      return QueryProcessor.Current.Process(this);
    }

    public object Clone()
    {
      HavingClause clone = new HavingClause();
      // Deep copies through SearchCondition.Clone, so filters added to the clone do not reach the
      // original.
      clone.searchCondition = (SearchCondition)this.SearchCondition.Clone();
      return clone;
    }
  }
}
