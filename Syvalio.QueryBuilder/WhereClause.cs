/*
 * Wraps a SearchCondition for the WHERE part. Filters, Union and Negative forward to it, so
 * reading any of them creates the condition on first use.
 */
using System;

namespace Syvalio.QueryBuilder
{
  /// <summary>
  /// Used to build a <b>WHERE</b> clause based in multiple filters
  /// </summary>
  public class WhereClause : ICloneable
  {
    private SearchCondition searchCondition;

    /// <summary>
    /// A collection of filters ordered by precedence
    /// </summary>
    public SearchCondition SearchCondition
    {
      get
      {
        // Also created again after the setter stores null. Filters here default to Unknown,
        // whereas HavingClause sets Complex.
        if (searchCondition == null)
        {
          searchCondition = new SearchCondition();
          searchCondition.Filters.DefaultExpressionType = ExpressionType.Unknown;
        }

        return searchCondition;
      }
      set { searchCondition = value;}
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
      WhereClause clone = new WhereClause();
      // Deep copies the condition, including its negation and unions, so later edits to the clone
      // leave this clause untouched.
      clone.searchCondition = (SearchCondition)this.SearchCondition.Clone();
      return clone;
    }
  }
}
