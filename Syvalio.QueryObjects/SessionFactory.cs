/*
 * Creates sessions and exposes the current one. The constructor builds a ManagedWebSessionContext
 * bound to this factory, and GetCurrentSession defers to it. OpenSession wraps a given connection;
 * with none, the session creates its own on Connect. The Factory property of the returned session
 * is left unset.
 */
using System;
using System.Data.Common;
using System.Security.Permissions;

namespace Syvalio.QueryObjects
{

    public class SessionFactory
    {
        [NonSerialized]
        private readonly ICurrentSessionContext currentSessionContext;

        public SessionFactory()
        {
            currentSessionContext = BuildCurrentSessionContext();
        }

        private ICurrentSessionContext BuildCurrentSessionContext()
        {
            return new ManagedWebSessionContext(this);
        }

        public Session GetCurrentSession()
        {
            if (currentSessionContext == null)
            {
                throw new QueryObjectsException("No CurrentSessionContext configured");
            }
            return currentSessionContext.CurrentSession();
        }

        public Session OpenSession()
        {
            return OpenSession(null);
        }

        public Session OpenSession(DbConnection connection)
        {
            return new Session(connection);
        }
    }
}
