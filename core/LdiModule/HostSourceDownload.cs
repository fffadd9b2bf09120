namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Where and how the data of a client source is downloaded.
    /// </summary>
    public class HostSourceDownload
    {
        public string Url { get; set; }

        public string Format { get; set; }
    }
}
