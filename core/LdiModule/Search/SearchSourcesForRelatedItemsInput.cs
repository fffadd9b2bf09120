namespace Peltafen.Compliance.LdiModule.Search
{
    public class SearchSourcesForRelatedItemsInput
    {
        /// <summary>
        /// Names of the relatives and companies of the subject.
        /// </summary>
        public string[] RelatedItems { get; set; }

        public int MaxResultCount { get; set; }
    }
}
