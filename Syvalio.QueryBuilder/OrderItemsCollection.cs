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

      // Each part between commas outside parentheses becomes one item, so a function call with
      // several arguments stays whole; a blank part, as after a trailing comma, adds nothing.
      int depth = 0;
      int start = 0;
      for (int i = 0; i <= orderExpression.Length; i++)
      {
        if (i == orderExpression.Length || (orderExpression[i] == ',' && depth == 0))
        {
          string item = orderExpression.Substring(start, i - start);
          if (item.Trim().Length > 0)
          {
            OrderItem orderItem = new OrderItem(item);
            this.Add(orderItem);
          }
          start = i + 1;
        }
        else if (orderExpression[i] == '(')
          depth++;
        else if (orderExpression[i] == ')')
          depth--;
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
