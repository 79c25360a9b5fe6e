using System;

namespace Syvalio.QueryBuilder
{
  /// <summary>
  /// List of order items, rendered by the current processor; an empty list lets paging fall back to
  /// its own ordering.
  /// </summary>
  public class OrderByClause : ICloneable
  {
    private OrderItemsCollection orderItems;

    /// <summary>
    /// Cretes a new instance of the OrderByClause class
    /// </summary>
    public OrderByClause()
    {
      orderItems = new OrderItemsCollection();
    }

    /// <summary>
    /// Cretes a new instance of the OrderByClause class with the specified order expression
    /// </summary>
    /// <param name="orderExpression">An order expression in the form expression1 {ASC|DESC} [,.... expressionN {ASC|DESC}].
    /// Items can be separeted by comma</param>
    public OrderByClause(string orderExpression) : this()
    {
      // A null or empty expression adds no items.
      Fields.AddRange(orderExpression);
    }

    /// <summary>
    /// Gets the constituents fields to order the rows by
    /// </summary>
    public OrderItemsCollection Fields
    {
      get
      {
        if (orderItems == null)
          orderItems = new OrderItemsCollection();

        return orderItems;
      }
    }
    
    public override string ToString()
    {
      return QueryProcessor.Current.Process(this);
    }

    public object Clone()
    {
      OrderByClause result = new OrderByClause();
      // The items are deep copied, so editing a clone leaves the source untouched.
      result.orderItems = (OrderItemsCollection) orderItems.Clone();
      return result;
    }
  }
}
