namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// The data preset of a host source: which group of the certificate it is shown in.
    /// </summary>
    public class HostSourceDataPresetDto
    {
        public HostSourceDataPresetKind Id { get; set; }
        public string Name { get; set; }
    }
}
