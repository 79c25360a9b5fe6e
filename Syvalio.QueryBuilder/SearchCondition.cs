using System;

namespace Syvalio.QueryBuilder
{

  /// <summary>
  /// A collection of search filters
  /// Can be used for union/intersect multiple filters in a where clause or a having clause
  /// </summary>
  public class SearchCondition : SearchPredicate, ICloneable
  {
    /// <summary>
    /// Created on first access through Filters.
    /// </summary>
    private SearchFiltersCollection filters;

    public SearchCondition()
    {
    }

    /// <summary>
    /// A collection of filters to be used in a where clause or a having clause
    /// </summary>
    public SearchFiltersCollection Filters
    {
      get
      {
        if (filters == null)
          filters = new SearchFiltersCollection();

        return filters;
      }
    }

    public override string GetPredicateExpression()
    {
      // A nested condition renders as a full filter group.
      return ToString();
    }

    public override string ToString()
    {
      return QueryProcessor.Current.Process(this);
    }

    public override object Clone()
    {
      SearchCondition clone = new SearchCondition();
      clone.Negative = this.Negative;
      clone.ExternalUnion = this.ExternalUnion;
      clone.DefaultFiltersUnion = this.DefaultFiltersUnion;
      // Filters are deep copied, along with the negation, the union to its parent and the union
      // between its own filters.
      clone.filters = (SearchFiltersCollection) this.Filters.Clone();
      return clone;
    }
  }
}
