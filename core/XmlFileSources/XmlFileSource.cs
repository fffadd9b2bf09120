using System;

namespace Peltafen.Compliance.XmlFileSources
{
    /// <summary>
    /// The manifest of the sources the program ships with.
    /// </summary>
    public static class XmlFileSource
    {
        public static XmlFileSourceManifest GetManifest()
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }
    }
}
