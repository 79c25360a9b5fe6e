/*
 * Describes a DELETE statement as a FromClause holding the target table and a WhereClause holding
 * its filters, plus an AllowDeleteAll flag, and hands itself to QueryProcessor.Current for
 * rendering in ToString. TableName and Filters are shortcuts into those two clauses. Every
 * constructor funnels into the two-argument one, and the field initializers create both clauses
 * before it runs, so setting TableName there is safe to do.
 */
using System;

namespace Syvalio.QueryBuilder
{
    public class DeleteBuilder : Builder
    {
        public DeleteBuilder() : this((String)null, false) { }

        public DeleteBuilder(String tableName) : this(tableName, false) { }

        public DeleteBuilder(Boolean allowDeleteAll) : this((String)null, allowDeleteAll) { }

        public DeleteBuilder(String tableName, Boolean allowDeleteAll)
        {
            this.TableName = tableName;
            this.AllowDeleteAll = allowDeleteAll;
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

        public Boolean AllowDeleteAll
        {
            get
            {
                return allowDeleteAll;
            }
            set
            {
                allowDeleteAll = value;
            }
        }

        internal DeleteClause DeleteClause
        {
            get
            {
                return deleteClause;
            }
        }

        /// <summary>
        /// Both clauses start non-null; the lazy re-creation here and in Where only matters after a
        /// caller assigns null, which yields a fresh empty clause.
        /// </summary>
        public FromClause From
        {
            get
            {
                if (fromClause == null)
                {
                    fromClause = new FromClause();
                }

                return fromClause;
            }
            set
            {
                fromClause = value;
            }
        }

        public WhereClause Where
        {
            get
            {
                if (whereClause == null)
                {
                    whereClause = new WhereClause();
                }

                return whereClause;
            }
            set
            {
                whereClause = value;
            }
        }

        /// <summary>
        /// Resolved through Where on every read, so a collection fetched before Where is replaced
        /// still belongs to the old clause.
        /// </summary>
        public SearchFiltersCollection Filters
        {
            get
            {
                return Where.Filters;
            }
        }

        public override String ToString()
        {
            return QueryProcessor.Current.Process(this);
        }

        private DeleteClause deleteClause = new DeleteClause();
        private FromClause fromClause = new FromClause();
        private WhereClause whereClause = new WhereClause();
        private Boolean allowDeleteAll = false;
    }
}
