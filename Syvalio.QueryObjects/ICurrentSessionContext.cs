/*
 * Lets SessionFactory ask an implementation for the Session that is current for the caller.
 */
using System.Data.Common;

namespace Syvalio.QueryObjects
{
    public interface ICurrentSessionContext
    {
        Session CurrentSession();
    }
}
