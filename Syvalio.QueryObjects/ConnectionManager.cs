/*
 * An empty class with a parameterless constructor and no state or behaviour.
 */
using System.Data.Common;
using System.Web;


namespace Syvalio.QueryObjects
{
    public class ConnectionManager
    {
        public ConnectionManager()
        {
        }
    }
}
