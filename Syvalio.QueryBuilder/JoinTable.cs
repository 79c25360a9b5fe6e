/*
 * Models one joined table: a join type, an inner TableSource naming the joined table, and a
 * SearchCondition whose filters form the join condition. Although it derives from TableSource, its
 * TableName reads and writes the inner TableSource, and rendering goes straight to
 * QueryProcessor.Current. The inner source and the condition are both created on first access,
 * with the condition's filters defaulting to the Complex expression type.
 */
using System;

namespace Syvalio.QueryBuilder
{
    public class JoinTable : TableSource, ICloneable
    {
        public JoinTable()
            : this(JoinTypes.Inner, (String)null, (String)null)
        {
        }

        public JoinTable(String tableSource)
            : this(JoinTypes.Inner, tableSource, (String)null)
        {
        }

        public JoinTable(JoinTypes joinType)
            : this(joinType, (String)null, (String)null)
        {
        }
        
        public JoinTable(JoinTypes joinType, String tableSource)
            : this(joinType, tableSource, (String)null)
        {
        }

        public JoinTable(String tableSource, String joinCondition)
            : this(JoinTypes.Inner, tableSource, joinCondition)
        {
        }

        /// <summary>
        /// A non-null table text goes through the parsing TableSource constructor; a non-null
        /// condition is added as a filter, which first creates the SearchCondition with its Complex
        /// default.
        /// </summary>
        public JoinTable(JoinTypes joinType, String tableSource, String joinCondition)
        {
            this.joinType = joinType;
            if (tableSource != null)
            {
                TableSource = new TableSource(tableSource);
            }
            if (joinCondition != null)
            {
                Filters.Add(joinCondition);
            }
        }

        public JoinTypes JoinType
        {
            get
            {
                return joinType;
            }
            set
            {
                joinType = value;
            }
        }

        public TableSource TableSource
        {
            get
            {
                if (tableSource == null)
                {
                    tableSource = new TableSource();
                }
                return tableSource;
            }
            set
            {
                tableSource = value;
            }
        }

        public override String TableName
        {
            get
            {
                return TableSource.TableName;
            }
            set
            {
                TableSource.TableName = value;
            }
        }

        public SearchCondition SearchCondition
        {
            get
            {
                if (searchCondition == null)
                {
                    searchCondition = new SearchCondition();
                    searchCondition.Filters.DefaultExpressionType = ExpressionType.Complex;
                }

                return searchCondition;
            }
            set
            {
                this.searchCondition = value;
            }
        }

        public SearchFiltersCollection Filters
        {
            get
            {
                return SearchCondition.Filters;
            }
        }

        /// <summary>
        /// Forwards to SearchCondition.ExternalUnion, creating the condition if it is still
        /// missing.
        /// </summary>
        public FilterUnion Union
        {
            get
            {
                return SearchCondition.ExternalUnion;
            }
            set
            {
                SearchCondition.ExternalUnion = value;
            }
        }

        /// <summary>
        /// Overrides the base method, so the base null-name check does not apply to join tables.
        /// </summary>
        public override String GetTableSourceExpression()
        {
            return QueryProcessor.Current.Process(this);
        }

        /// <summary>
        /// Declared with new, so a call through a TableSource-typed reference runs
        /// TableSource.Clone and returns a plain TableSource; calls through ICloneable reach this
        /// one because the class restates the interface. Reading the getters creates the inner
        /// source and condition on the original if missing.
        /// </summary>
        public new Object Clone()
        {
            JoinTable jt = new JoinTable();
            jt.joinType = joinType;
            jt.tableSource = (TableSource)TableSource.Clone();
            jt.searchCondition = (SearchCondition)SearchCondition.Clone();

            return jt;
        }

        private JoinTypes joinType = JoinTypes.Inner;
        private TableSource tableSource = null;
        private SearchCondition searchCondition = null;
    }
}
