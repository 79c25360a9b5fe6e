/*
 * Says how a key gets its value: Identity, which PrimaryKeyAttribute uses by default, or Assigned.
 */
namespace Syvalio.QueryObjects
{
    public enum PrimaryKeyType
    {
        Identity,
        Assigned
    }
}
