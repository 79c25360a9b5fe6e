using System;

namespace Syvalio.QueryBuilder
{
    /// <summary>
    /// Represents a DELETE SQL clause.
    /// </summary>
    public class DeleteClause : ICloneable
    {
        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // The clause has no state of its own, so a new, empty instance is a full copy.
            return new DeleteClause();
        }

        #endregion

        /// <summary>
        /// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <returns>A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.</returns>
        public override string ToString()
        {
            // The output text depends on the query processor that is current at the time of the
            // call.
            return QueryProcessor.Current.Process(this);
        }
    }
}
