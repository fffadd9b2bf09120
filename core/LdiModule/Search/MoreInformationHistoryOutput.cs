/*
 * Wraps the array of history records returned by a lookup.
 */
namespace Peltafen.Compliance.LdiModule.Search
{
    public class MoreInformationHistoryOutput
    {
        public MoreInformationHistoryDto[] Data { get; set; }
    }
}
