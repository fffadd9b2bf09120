/*
 * Wraps the array of detail records returned by a lookup.
 */
namespace Peltafen.Compliance.LdiModule.Search
{
    public class MoreInformationOutput
    {
        public MoreInformationDto[] Data { get; set; }
    }
}
