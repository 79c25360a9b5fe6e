/*
 * Assembles a SELECT statement from six clause objects: select, from, where, group by, having and
 * order by. Each clause is created on first read through its property, so unused clauses stay null
 * until something touches them, and flat properties such as Fields, Joins, Filters, Limit and
 * Offset forward into the matching clause. ToString hands the builder to QueryProcessor.Current,
 * and Clone copies it by cloning each clause.
 */
using System;

namespace Syvalio.QueryBuilder
{
    public class SelectBuilder : Builder, ICloneable
    {
        public SelectBuilder()
        {
            
        }
        
        /// <summary>
        /// Goes through the From setter, while the overloads below assign the fields directly;
        /// either way the other clauses stay null until read.
        /// </summary>
        public SelectBuilder(String fromExpression)
            : base()
        {
            From = new FromClause(fromExpression);
        }

        public SelectBuilder(String selectFields, String fromExpression)
            : base()
        {
            select = new SelectClause(selectFields);
            from = new FromClause(fromExpression);
        }

        /// <summary>
        /// Reading Where creates the clause with the Unknown default before the condition is added
        /// to it.
        /// </summary>
        public SelectBuilder(String selectFields, String fromExpression, String whereCondition)
            : base()
        {
            select = new SelectClause(selectFields);
            from = new FromClause(fromExpression);
            Where.Filters.Add(whereCondition);
        }

        public SelectClause Select
        {
            get
            {
                if (select == null)
                {
                    select = new SelectClause();
                }
                return select;
            }
            set
            {
                this.select = value;
            }
        }

        public FromClause From
        {
            get
            {
                if (from == null)
                {
                    from = new FromClause();
                }

                return from;
            }
            set
            {
                from = value;
            }
        }

        /// <summary>
        /// Only a clause created here gets ExpressionType.Unknown as its filters' default; a
        /// WhereClause passed to the setter keeps its own setting, and assigning null makes the
        /// next read create a fresh one.
        /// </summary>
        public WhereClause Where
        {
            get
            {
                if (where == null)
                {
                    where = new WhereClause();
                    where.Filters.DefaultExpressionType = ExpressionType.Unknown;
                }

                return where;
            }
            set
            {
                where = value;
            }
        }

        public GroupByClause GroupBy
        {
            get
            {
                if (groupBy == null)
                {
                    groupBy = new GroupByClause();
                }
                return groupBy;
            }
            set
            {
                this.groupBy = value;
            }
        }

        public HavingClause Having
        {
            get
            {
                if (having == null)
                {
                    having = new HavingClause();
                }
                return having;
            }
            set
            {
                having = value;
            }
        }

        public OrderByClause OrderBy
        {
            get
            {
                if (orderBy == null)
                {
                    orderBy = new OrderByClause();
                }

                return orderBy;
            }
            set
            {
                orderBy = value;
            }
        }

        /// <summary>
        /// These forwarding properties read through the clause getters each time, so they create
        /// the clause if needed, and a collection fetched before its clause is replaced stays
        /// attached to the old clause.
        /// </summary>
        public SqlFieldCollection Fields
        {
            get
            {
                return Select.Fields;
            }
        }

        /// <summary>
        /// Shares its storage with TableName, the FROM clause's table name.
        /// </summary>
        [Obsolete("Use TableName as instead of FromTableName")]
        public String FromTableName
        {
            get
            {
                return TableName;
            }
            set
            {
                TableName = value;
            }
        }

        public override String TableName
        {
            get
            {
                return From.TableName;
            }
            set
            {
                From.TableName = value;
            }
        }

        public String FromTableAlias
        {
            get
            {
                return From.Alias;
            }
            set
            {
                From.Alias = value;
            }
        }

        public JoinTableCollection Joins
        {
            get
            {
                return From.Joins;
            }
        }

        public SearchFiltersCollection Filters
        {
            get
            {
                return Where.Filters;
            }
        }

        public FilterUnion Union
        {
            get
            {
                return Where.Union;
            }
            set
            {
                Where.Union = value;
            }
        }

        public SqlFieldCollection GroupByFields
        {
            get
            {
                return GroupBy.Fields;
            }
        }

        public OrderItemsCollection OrderFields
        {
            get
            {
                return OrderBy.Fields;
            }
        }

        /// <summary>
        /// Limit and Offset live on the SelectClause, so replacing Select also replaces them.
        /// </summary>
        public Int32 Limit
        {
            get
            {
                return Select.Limit;
            }
            set
            {
                Select.Limit = value;
            }
        }

        public Int32 Offset
        {
            get
            {
                return Select.Offset;
            }
            set
            {
                Select.Offset = value;
            }
        }


        public override String ToString()
        {
            return QueryProcessor.Current.Process(this);
        }

        /// <summary>
        /// Each getter call creates the clause on the source when missing, so after cloning both
        /// builders hold all six clauses, even ones never used before.
        /// </summary>
        public Object Clone()
        {
            SelectBuilder sb = new SelectBuilder();
            sb.select = (SelectClause)Select.Clone();
            sb.from = (FromClause)From.Clone();
            sb.where = (WhereClause)Where.Clone();
            sb.groupBy = (GroupByClause)GroupBy.Clone();
            sb.having = (HavingClause)Having.Clone();
            sb.orderBy = (OrderByClause)OrderBy.Clone();

            return sb;
        }

        private SelectClause select = null;
        private FromClause from = null;
        private WhereClause where = null;
        private GroupByClause groupBy = null;
        private HavingClause having = null;
        private OrderByClause orderBy = null;
    }
}
