/*
 * Describes a select-list column or expression with an optional alias and table name. The one- and
 * two-argument constructors let the current processor parse the text into these parts, and the
 * three-argument one stores them as given. ToString renders through the processor.
 */
using System;

namespace Syvalio.QueryBuilder
{
  public class SqlField : ICloneable
  {
    private string columnNameOrExpression;
    private string fieldAlias;
    private string tableName;

    public SqlField(string columnNameOrExpression, string fieldAlias, string tableName)
    {
      this.TableName = tableName;
      this.ColumnNameOrExpression = columnNameOrExpression;
      this.Alias = fieldAlias;
    }

    public SqlField(string columnNameOrExpression, string fieldAlias)
    {
      QueryProcessor.Current.Parse(this, columnNameOrExpression, fieldAlias);
    }

    public SqlField(string columnNameOrExpression)
    {
      QueryProcessor.Current.Parse(this, columnNameOrExpression);
    }

    public SqlField()
    {
    }

    public string TableName
    {
      get { return tableName; }
      set { tableName = value; }
    }

    public string ColumnNameOrExpression
    {
      get { return columnNameOrExpression; }
      set { columnNameOrExpression = value; }
    }

    public string Alias
    {
      get { return fieldAlias; }
      set
      {
        // Surrounding spaces are trimmed, and null is kept as null instead of becoming an empty
        // string.
        if (value != null)
          fieldAlias = value.Trim();
        else
          fieldAlias = null;
      }
    }

    public override string ToString()
    {
      return QueryProcessor.Current.Process(this);
    }

    public object Clone()
    {
      // Copies the three parts directly instead of parsing again, so the clone matches even when
      // the source was built from parsed text.
      SqlField field = new SqlField();
      field.Alias = this.Alias;
      field.ColumnNameOrExpression = this.ColumnNameOrExpression;
      field.TableName = this.TableName;

      return field;
    }
  }
}
