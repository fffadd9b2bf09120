using Abp.AutoMapper;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// A host source kind as shown to callers.
    /// </summary>
    [AutoMapFrom(typeof(HostSourceKind))]
    public class HostSourceKindDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Hide { get; set; }
    }
}
