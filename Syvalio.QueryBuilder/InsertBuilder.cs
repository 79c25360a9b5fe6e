/*
 * Builds an INSERT statement around one InsertClause, which holds the table name and field values.
 * The SaveBuilder overrides for TableName and FieldValues forward to that clause, and ToString
 * hands the whole builder to the current processor.
 */
using System;

namespace Syvalio.QueryBuilder
{
  public class InsertBuilder : SaveBuilder, ICloneable
  {
    #region Constructor

    public InsertBuilder()
    {
    }

    public InsertBuilder(string tableName)
    {
      this.Insert = new InsertClause(tableName);
    }

    public InsertBuilder(string tableName, SqlFieldValueCollection fieldValues)
    {
      this.Insert = new InsertClause(tableName, fieldValues);
    }
    #endregion

    public InsertClause Insert
    {
      get
      {
        // Created on first use, so the parameterless constructor leaves no clause until a member
        // reads it.
        if (insert == null)
          insert = new InsertClause();
        return insert;
      }
      set { insert = value; }
    }

    public override SqlFieldValueCollection FieldValues
    {
      get { return Insert.FieldValues; }
    }

    public override string TableName
    {
      get { return Insert.TableName; }
      set { Insert.TableName = value; }
    }

    public void AddFieldValue(string field, object value)
    {
      this.Insert.FieldValues.Add(field, value);
    }

    public void SetFieldValue(string field, object value)
    {
      // Replaces the value when the field is already present and appends it otherwise, so repeated
      // calls for one field keep a single entry.
      if (this.Insert.FieldValues.ContainsKey(field))
        this.Insert.FieldValues[field] = value;
      else
        this.AddFieldValue(field, value);
    }

    public override string ToString()
    {
      return QueryProcessor.Current.Process(this);
    }

    private InsertClause insert;
    public object Clone()
    {
      InsertBuilder clone = new InsertBuilder();
      clone.insert = (InsertClause) this.Insert.Clone();
      return clone;
    }
  }
}
