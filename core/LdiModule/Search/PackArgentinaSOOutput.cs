/*
 * Wraps the array of Pack Argentina SO records returned by a lookup.
 */
namespace Peltafen.Compliance.LdiModule.Search
{
    public class PackArgentinaSOOutput
    {
        public PackArgentinaSODto[] Data { get; set; }
    }
}
