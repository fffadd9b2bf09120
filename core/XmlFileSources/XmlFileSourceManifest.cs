/*
 * Manifest of the shipped sources; its item list starts empty rather than null.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.XmlFileSources
{
    public class XmlFileSourceManifest
    {
        public List<XmlFileSourceItem> Items { get; set; } = new List<XmlFileSourceItem>();
    }
}
