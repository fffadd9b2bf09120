/*
 * Holds the request of a source search by name or document number.
 */
namespace Peltafen.Compliance.LdiModule.Search
{
    public class SearchSourcesInput
    {
        public string FullName { get; set; }

        public string DocumentNumber { get; set; }

        public int MaxResultCount { get; set; }
    }
}
