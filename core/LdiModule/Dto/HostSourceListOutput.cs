/*
 * A host source in a list. It has the same fields as HostSourceEditInput, except the kind is a
 * whole HostSourceKindDto and there is no parent.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Dto
{
    public class HostSourceListOutput : EntityDto
    {
        public string Name { get; set; }

        public string SourceName { get; set; }

        public string FriendlyName { get; set; }

        public string Label { get; set; }

        public int Order { get; set; }

        public bool Enabled { get; set; }

        public HostSourceKindDto Kind { get; set; }
    }
}
