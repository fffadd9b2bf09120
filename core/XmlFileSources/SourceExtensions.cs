using Peltafen.Compliance.LdiModule;

namespace Peltafen.Compliance.XmlFileSources
{
    public static class SourceExtensions
    {
        /// <summary>
        /// Pass phrase of the access keys made for manifest sources.
        /// </summary>
        public const string Secret = "Peltafen.Compliance.HostSource.AccessKey";

        /// <summary>
        /// Copies a manifest source onto a host source, all but its kind.
        /// </summary>
        public static void CopyFrom(this HostSource source, XmlFileSourceItem item)
        {
            source.Name = item.Name;
            source.SourceName = item.SourceName;
            source.FriendlyName = item.FriendlyName;
            source.Label = item.Label;
            source.Order = item.Order;
            source.AccessKey = item.AccessKey;
            source.Enabled = true;
        }
    }
}
