namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// A search preset offered for selection.
    /// </summary>
    public class SearchConfigurationOption
    {
        public long Value { get; set; }

        public string Name { get; set; }

        public bool IsEnabled { get; set; }

        public HostSource[] DisabledSources { get; set; }
    }
}
