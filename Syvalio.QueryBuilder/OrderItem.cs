/*
 * Represents one ORDER BY entry: a SqlField paired with a direction. The string constructor splits
 * a trailing ASC or DESC word from the column text, and the other constructors take the direction
 * as an enum or as text. ToString renders the field without its alias, followed by the upper-case
 * direction.
 */
using System;
using System.Globalization;

namespace Syvalio.QueryBuilder
{
  public class OrderItem : ICloneable
  {
    private OrderDirection orderDirection;
    private SqlField sqlField;

    public OrderItem(string expression)
    {
      if (expression == null)
        throw new ArgumentNullException("expression");

      string sql = expression.Trim();
      // Upper-cased with the invariant culture so the suffix test ignores case, while sql keeps
      // the original casing for the column text.
      string sqlUpper = sql.ToUpper(CultureInfo.InvariantCulture);

      string sqlColumn;
      OrderDirection direction = OrderDirection.Asc;

      // Only a separate word is a direction: "price desc" gives "price " with Desc, while
      // "UnitDesc" stays a column name.
      if (sqlUpper.EndsWith(" DESC"))
      {
        sqlColumn = sql.Substring(0, sql.Length - 4);

        direction = OrderDirection.Desc;
      }
      else if (sqlUpper.EndsWith(" ASC"))
      {
        // For example, "Name asc" has 8 characters; dropping the last 3 keeps "Name " with Asc.
        // Text with no suffix keeps the default Asc.
        sqlColumn = sql.Substring(0, sql.Length - 3);

        direction = OrderDirection.Asc;
      }
      else
      {
        sqlColumn = sql;
      }

      SqlField field = new SqlField(sqlColumn);
      this.Field = field;
      this.Direction = direction;
    }

    public OrderItem(SqlField sqlField, OrderDirection orderDirection)
    {
      this.Field = sqlField;
      this.Direction = orderDirection;
    }

    public OrderItem(SqlField sqlField, string orderDirection)
    {
      if (orderDirection == null)
        throw new ArgumentNullException("orderDirection");

      orderDirection = orderDirection.Trim();

      this.Field = sqlField;

      // The input is trimmed first, so " desc " matches; any other word, including an empty
      // string, throws ArgumentException.
      if (string.Compare(orderDirection, "ASC", true) == 0)
        this.Direction = OrderDirection.Asc;
      else if (string.Compare(orderDirection, "DESC", true) == 0)
        this.Direction = OrderDirection.Desc;
      else
        throw new ArgumentException("Valid order directions are ASC or DESC", orderDirection);

    }

    public OrderItem(string expression, string orderDirection)
      : this(new SqlField(expression), orderDirection)
    { }
    /// <summary>
    /// The enum's name, Asc or Desc, goes through the text constructor, whose case-insensitive
    /// compare accepts it.
    /// </summary>
    public OrderItem(string expression, OrderDirection orderDirection)
      : this(expression, orderDirection.ToString())
    { }

    public OrderItem(SqlField sqlField)
      : this(sqlField, OrderDirection.Asc)
    {
    }

    public SqlField Field
    {
      get { return sqlField; }
      set { sqlField = value; }
    }

    public OrderDirection Direction
    {
      get { return orderDirection; }
      set { orderDirection = value; }
    }

    public override string ToString()
    {
      SqlField clone = (SqlField)this.sqlField.Clone();
      clone.Alias = null; // Alias must not be in the order by clause
      string field = clone.ToString();

      // A field that renders blank yields an empty string instead of a lone direction word.
      if (string.IsNullOrEmpty(field.Trim()))
        return "";

      return clone.ToString() + " " + this.orderDirection.ToString().ToUpper(CultureInfo.InvariantCulture);
    }

    public object Clone()
    {
      return new OrderItem((SqlField)this.sqlField.Clone(), this.Direction);
    }
  }
}
