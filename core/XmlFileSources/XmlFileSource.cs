/*
 * Reads the embedded XmlFileSource.xml manifest. As a side effect, every Kind element is
 * registered with HostSourceKind. Every Source element becomes an item of the returned manifest.
 */
using System.Linq;
using System.Xml.Linq;
using Peltafen.Compliance.LdiModule;

namespace Peltafen.Compliance.XmlFileSources
{
    /// <summary>
    /// The manifest of the sources the program ships with.
    /// </summary>
    public static class XmlFileSource
    {
        /// <summary>
        /// Reads the manifest shipped in this assembly; its kinds join <see cref="HostSourceKind.Snapshot"/>.
        /// </summary>
        public static XmlFileSourceManifest GetManifest()
        {
            // A missing resource gives a null stream, and XDocument.Load then throws.
            using var stream = typeof(XmlFileSource).Assembly.GetManifestResourceStream("XmlFileSource.xml");
            var root = XDocument.Load(stream).Root;

            // The kinds are registered again on every call of this method.
            foreach (var kind in root.Elements("Kind"))
                HostSourceKind.Register(new HostSourceKind { Id = (int)kind.Attribute("Id"), Name = (string)kind.Attribute("Name") });

            // Every Kind element's Id and every Source element's Kind use the explicit int
            // conversion, which throws when the attribute is missing. Only Order falls back, to 0.
            // Missing string attributes become null.
            return new XmlFileSourceManifest
            {
                Items = root.Elements("Source").Select(x => new XmlFileSourceItem
                {
                    Name = (string)x.Attribute("Name"),
                    SourceName = (string)x.Attribute("SourceName"),
                    FriendlyName = (string)x.Attribute("FriendlyName"),
                    Label = (string)x.Attribute("Label"),
                    Order = (int?)x.Attribute("Order") ?? 0,
                    Kind = (int)x.Attribute("Kind"),
                    AccessKey = (string)x.Attribute("AccessKey")
                }).ToList()
            };
        }
    }
}
