using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Syvalio.QueryBuilder
{
  /// <summary>
  /// Fields parsed from text or given as objects; null text throws.
  /// </summary>
  public class SqlFieldCollection : Collection<SqlField>, ICloneable
  {

    /// <summary>
    /// Cretes a new instance of the SqlFieldlCollection class
    /// </summary>
    public SqlFieldCollection()
      : base()
    {
    }

    /// <summary>
    /// Cretes a new instance of the SqlFieldCollection class with the specified fields expression
    /// </summary>
    /// <param name="fieldsExpression">An fields expression in the form expression1 [,.... expressionN].
    /// Items can be separeted by comma</param>
    public SqlFieldCollection(string fieldsExpression)
      : base()
    {
      AddRange(fieldsExpression);
    }

    public SqlField Add(string expression)
    {
      SqlField column = new SqlField(expression);
      this.Add(column);
      return column;
    }

    public SqlField Add(string expression, string alias)
    {
      SqlField column = new SqlField(expression, alias);
      this.Add(column);
      return column;
    }

    public SqlField Add(string expression, string alias, string tableName)
    {
      SqlField column = new SqlField(expression, alias, tableName);
      this.Add(column);
      return column;
    }

    public void AddRange(string fieldExpressions)
    {
      if (fieldExpressions == null)
        throw new ArgumentNullException("fieldExpressions");

      // Splitting on commas breaks up expressions that contain commas themselves.
      string[] expressions = fieldExpressions.Split(',');
      AddRange(expressions);
    }

    public void AddRange(IEnumerable<string> collection)
    {
      foreach (string item in collection)
      {
        SqlField column = new SqlField(item);
        this.Add(column);
      }
    }

    /// <summary>
    /// Adds the given instances, not copies, so changes to them show in this collection.
    /// </summary>
    public void AddRange(IEnumerable<SqlField> collection)
    {
      foreach (SqlField item in collection)
      {
        this.Add(item);
      }
    }

    /// <summary>
    /// Determines whether the collection contains a field with the specified expression
    /// </summary>
    public bool Contains(string value)
    {
      if (value == null)
        return false;

      foreach (SqlField field in this.Items)
      {
        // Compares the rendered field text case-insensitively, so "a.Col" matches "A.COL" but not
        // a different alias.
        if (field.ToString().ToLower(CultureInfo.InvariantCulture) == value.ToLower(CultureInfo.InvariantCulture))
          return true;
      }

      return false;
    }

    public override string ToString()
    {
      return QueryProcessor.Current.Process(this);
    }

    public object Clone()
    {
      SqlFieldCollection collection = new SqlFieldCollection();

      // Each field is cloned for the copy.
      foreach (SqlField item in this.Items)
      {
        collection.Add((SqlField)item.Clone());
      }

      return collection;
    }
  }
}
