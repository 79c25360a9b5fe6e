using System;

namespace Syvalio.QueryBuilder
{
  /// <summary>
  /// Uses the same table and field-value data as an insert, but renders an UPDATE.
  /// </summary>
  public class UpdateClause : InsertClause
  {
    #region Constructor
    public UpdateClause()
    {
    }

    /// <summary>
    /// Initializes an instance of the UpdateClause class
    /// </summary>
    /// <param name="tableName">The name of the table to perform the update on</param>
    public UpdateClause(string tableName)
      : base(tableName)
    { }
    /// <summary>
    /// Initializes an instance of the UpdateClause class
    /// </summary>
    /// <param name="tableName">The name of the table to perefor the update on.</param>
    /// <param name="fieldValues">A collections of field and values to update</param>
    public UpdateClause(string tableName, SqlFieldValueCollection fieldValues) 
      : base(tableName, fieldValues)
    { }

    /// <summary>
    /// Initializes an instance of the UpdateClause class
    /// </summary>
    /// <param name="fieldValues">A collection of fields and values to update</param>
    public UpdateClause(SqlFieldValueCollection fieldValues) 
      : base(fieldValues)
    { }
    #endregion

    public override string ToString()
    {
      // Fails on a null or empty table name before anything is emitted.
      if (this.TableName == null || this.TableName.Length == 0)
        throw new ArgumentNullException("TableName", "TableName cannot be empty");

      return QueryProcessor.Current.Process(this);
    }

    public override object Clone()
    {
      UpdateClause clone = new UpdateClause();
      clone.TableName = this.TableName;

      // Copies by field name; whether the values themselves are copied depends on what the
      // collection stores.
      foreach (string field in this.FieldValues.Fields)
      {
        clone.FieldValues.Add(field, FieldValues[field]);
      }

      return clone;
    }


  }
}
