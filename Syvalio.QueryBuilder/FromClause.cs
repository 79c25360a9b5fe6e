/*
 * Describes the FROM part of a query: one main table source with an optional alias, plus a lazily
 * created list of joins, rendered by the current processor.
 */
using System;

namespace Syvalio.QueryBuilder
{
  public class FromClause : ICloneable
  {
    private TableSource mainTableSource;
    private JoinTableCollection tableSources;

    public string TableName
    {
      get { return mainTableSource.TableName; }
      set { mainTableSource.TableName = value; }
    }

    public string Alias
    {
      get { return mainTableSource.Alias; }
      set { mainTableSource.Alias = value; }
    }

    internal TableSource MainTableSource
    {
      get { return mainTableSource; }
    }

    /// <summary>
    /// Created on first access, so callers can add joins without a null check.
    /// </summary>
    public JoinTableCollection Joins
    {
      get
      {
        if (tableSources == null)
          tableSources = new JoinTableCollection();
        
        return tableSources;
      }
    }

    public FromClause(string tableName, string alias)
    {
      mainTableSource = new TableSource(tableName, alias);
    }

    public FromClause(string tableName)
    {
      mainTableSource = new TableSource(tableName);
    }

    public FromClause()
    {
      mainTableSource = new TableSource();
    }

    public override string ToString()
    {
      // A missing or empty table name fails here, before the processor sees the clause.
      if (string.IsNullOrEmpty(mainTableSource.TableName))
        throw new ArgumentNullException("TableName", "Table cannot be null");

      return QueryProcessor.Current.Process(this);
    }

    public object Clone()
    {
      FromClause clone = new FromClause();
      // Reading Joins creates the list if it is absent, so the clone always has a join collection;
      // each join and the main source are cloned.
      clone.tableSources = (JoinTableCollection) this.Joins.Clone();
      clone.mainTableSource = (TableSource) this.mainTableSource.Clone();
      return clone;
    }
  }
}
