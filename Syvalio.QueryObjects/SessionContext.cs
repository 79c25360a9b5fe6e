/*
 * An empty class with a parameterless constructor and no state or behaviour.
 */
namespace Syvalio.QueryObjects
{
    public class SessionContext
    {
        public SessionContext()
        {
        }
    }
}
