/*
 * Tells whether a bulletins search found a result or not.
 */
namespace Peltafen.Compliance.LdiModule.Search
{
    public enum BulletinsSearchStatus
    {
        Found,
        NotFound
    }
}
