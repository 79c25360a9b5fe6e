/*
 * Holds the parts of a select list: the fields, a DISTINCT flag, the found-rows flag and the
 * paging values. It renders them through the shared QueryProcessor.Current, so the text follows
 * the configured dialect. Fields is created on first access, and Clone copies every setting into a
 * new clause.
 */
using System;

namespace Syvalio.QueryBuilder
{
    public class SelectClause : ICloneable
    {
        #region Fields 

        private bool enableCalculateFoundRows;
        /// <summary>
        /// -1 means no limit; the MySQL processor tests Limit &gt; 0, so zero also adds no LIMIT.
        /// </summary>
        private int limit = -1;
        private int offset;
        private SelectionTypes selectionType;
        private SqlFieldCollection selectList;

        #endregion

        #region Constructors

        public SelectClause()
        {
        }

        /// <summary>
        /// Splits on commas and adds each trimmed piece to Fields, so "id, name AS n" gives two
        /// entries. An empty string still passes one empty piece to Add.
        /// </summary>
        public SelectClause(string commaSeparatedFields) : this()
        {
            if (commaSeparatedFields == null)
            {
                throw new ArgumentNullException("commaSeparatedFields");
            }

            string trimmedFieldList = commaSeparatedFields.Trim();
            string[] fields = trimmedFieldList.Split(',');

            foreach (string item in fields)
            {
                this.Fields.Add(item.Trim());
            }
        }

        #endregion

        #region Properties

        public SelectionTypes SelectionType
        {
            get { return this.selectionType; }
            set
            {
                if (this.selectionType != value)
                {
                    this.selectionType = value;
                }
            }
        }

        public int Limit
        {
            get
            {
                return this.limit;
            }
            set
            {
                if (this.limit != value)
                {
                    this.limit = value;
                }
            }
        }

        /// <summary>
        /// Rows to skip, where 0 means none. On MySQL a positive offset without a limit still
        /// pages, through the processor's maximal LIMIT.
        /// </summary>
        public int Offset
        {
            get
            {
                return this.offset;
            }
            set
            {
                this.offset = value;
            }
        }

        /// <summary>
        /// When set, the MySQL select list starts with SQL_CALC_FOUND_ROWS.
        /// </summary>
        public bool EnableCalculateFoundRows
        {
            get
            {
                return this.enableCalculateFoundRows;
            }
            set
            {
                this.enableCalculateFoundRows = value;
            }
        }

        public SqlFieldCollection Fields
        {
            get
            {
                if (this.selectList == null)
                {
                    this.selectList = new SqlFieldCollection();
                }

                return this.selectList;
            }            
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            return QueryProcessor.Current.Process(this);
        }

        #endregion

        #region ICloneable Members
        /// <summary>
        /// The field list is passed through its own Clone rather than shared by reference. A clause
        /// whose Fields was never read keeps a null list, which the copy builds on first access.
        /// </summary>
        public object Clone()
        {
            SelectClause newSelectClause = new SelectClause();
            newSelectClause.SelectionType = this.SelectionType;
            newSelectClause.selectList = this.selectList != null ? (SqlFieldCollection)this.selectList.Clone() : null;
            newSelectClause.limit = this.limit;
            newSelectClause.offset = this.offset;
            newSelectClause.enableCalculateFoundRows = this.enableCalculateFoundRows;
            return newSelectClause;
        }

        #endregion
    }
}
