/*
 * Abstract base for one search predicate, carrying a negation flag, an external union and a
 * default union for its own filters, and rendering itself through QueryProcessor.Current.
 */
using System;

namespace Syvalio.QueryBuilder
{
    public abstract class SearchPredicate : ICloneable
    {
        public abstract String GetPredicateExpression();

        public abstract Object Clone();

        public Boolean Negative
        {
            get
            {
                return negative;
            }
            set
            {
                negative = value;
            }
        }

        public FilterUnion ExternalUnion
        {
            get
            {
                return externalUnion;
            }
            set
            {
                externalUnion = value;
            }
        }

        public FilterUnion DefaultFiltersUnion
        {
            get
            {
                return defaultFiltersUnion;
            }
            set
            {
                defaultFiltersUnion = value;
            }
        }

        public override String ToString()
        {
            return QueryProcessor.Current.Process(this);
        }

        private FilterUnion externalUnion;
        /// <summary>
        /// Filters start joined with And; ExternalUnion starts at the enum's default value and
        /// Negative at false.
        /// </summary>
        private FilterUnion defaultFiltersUnion = FilterUnion.And;
        private Boolean negative = false;
    }
}
