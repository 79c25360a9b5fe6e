/*
 * Abstract builder that also exposes a read-only field-value collection.
 */
namespace Syvalio.QueryBuilder
{
    public abstract class SaveBuilder : Builder
    {
        public abstract SqlFieldValueCollection FieldValues
        {
            get;
        }
    }
}
