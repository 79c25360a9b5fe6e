using System.Web;

namespace Syvalio.QueryObjects
{
    /// <summary>
    /// Keeps one Session per factory in the current web request (HttpContext.Current.Items, keyed
    /// by the factory); the first call in a request opens it with the factory's OpenSession.
    /// </summary>
    public class ManagedWebSessionContext : ICurrentSessionContext
    {
        private readonly SessionFactory factory;

        public ManagedWebSessionContext(SessionFactory factory)
        {
            this.factory = factory;
        }

        public Session CurrentSession()
        {
            Session session = (Session)HttpContext.Current.Items[factory];
            if (session == null)
            {
                session = factory.OpenSession();
                session.Factory = factory;
                HttpContext.Current.Items[factory] = session;
            }
            return session;
        }
    }
}
