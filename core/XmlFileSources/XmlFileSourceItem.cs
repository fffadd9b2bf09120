namespace Peltafen.Compliance.XmlFileSources
{
    /// <summary>
    /// A source of the manifest.
    /// </summary>
    public class XmlFileSourceItem
    {
        public string Name { get; set; }

        public string SourceName { get; set; }

        public string FriendlyName { get; set; }

        public string Label { get; set; }

        public int Order { get; set; }

        /// <summary>
        /// Id of the source's kind.
        /// </summary>
        public int Kind { get; set; }

        public string AccessKey { get; set; }
    }
}
