/*
 * Wraps the array of Pack Argentina DC records returned by a lookup.
 */
namespace Peltafen.Compliance.LdiModule.Search
{
    public class PackArgentinaDCOutput
    {
        public PackArgentinaDCDto[] Data { get; set; }
    }
}
