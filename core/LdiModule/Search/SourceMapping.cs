/*
 * Pairs a source name with the text of its URLs.
 */
namespace Peltafen.Compliance.LdiModule.Search
{
    public class SourceMapping
    {
        public string SourceName { get; set; }

        public string SourceUrls { get; set; }
    }
}
