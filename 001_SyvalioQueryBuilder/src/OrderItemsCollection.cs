using System;
using System.Collections.ObjectModel;

namespace Syvalio.QueryBuilder
{
  /// <summary>
  /// Order items parsed from text or built from fields; empty input adds nothing.
  /// </summary>
  public class OrderItemsCollection : Collection<OrderItem>, ICloneable
  {
    /// <summary>
    /// Cretes a new instance of the OrderItemsCollection class
    /// </summary>
    public OrderItemsCollection()
      : base()
    {
    }

    /// <summary>
    /// Cretes a new instance of the OrderItemsCollection class with the specified order expression
    /// </summary>
    /// <param name="orderExpression">An order expression in the form expression1 {ASC|DESC} [,.... expressionN {ASC|DESC}].
    /// Items can be separeted by comma</param>
    public OrderItemsCollection(string orderExpression)
      : base()
    {
      AddRange(orderExpression);
    }

    public void AddRange(string orderExpression)
    {
      if (string.IsNullOrEmpty(orderExpression))
        return;

      // Each comma-separated part becomes one item, so a comma inside a function call splits that
      // call apart.
      string[] expressions = orderExpression.Split(',');

      foreach (string item in expressions)
      {
        OrderItem orderItem = new OrderItem(item);
        this.Add(orderItem);      
      }
    }

    public OrderItem Add(string orderExpression)
    {
      // A null or empty expression adds nothing and returns null instead of throwing.
      if (!string.IsNullOrEmpty(orderExpression))
      {
        OrderItem item = new OrderItem(orderExpression);
        this.Add(item);
        return item;
      }
      else
      {
        return null;
      }
    }

    public OrderItem Add(string expression, string orderDirection)
    {
      OrderItem item = new OrderItem(expression, orderDirection);
      this.Add(item);
      return item;
    }
    /// <summary>
    /// String directions accept only ASC or DESC, case-insensitive; anything else throws.
    /// </summary>
    public OrderItem Add(SqlField sqlField, string orderDirection)
    {
      OrderItem item = new OrderItem(sqlField, orderDirection);
      this.Add(item);
      return item;
    }
    public OrderItem Add(SqlField sqlField, OrderDirection orderDirection)
    {
      OrderItem item = new OrderItem(sqlField, orderDirection);
      this.Add(item);
      return item;
    }
    public OrderItem Add(string expression, OrderDirection orderDirection)
    {
      OrderItem item = new OrderItem(expression, orderDirection);
      this.Add(item);
      return item;
    }
    public OrderItem Add(SqlField sqlField)
    {
      OrderItem item = new OrderItem(sqlField);
      this.Add(item);
      return item;
    }

    public override string ToString()
    {
      return QueryProcessor.Current.Process(this);
    }

    public object Clone()
    {
      OrderItemsCollection collection = new OrderItemsCollection();

      // Each item is cloned, so the copy shares no items with the source.
      foreach (OrderItem item in this.Items)
      {
        collection.Add((OrderItem)item.Clone());
      }

      return collection;
    }
  }
}
