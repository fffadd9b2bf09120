/*
 * Edit input for a host source. It holds the source's names and label, its display Order and
 * enabled flag, its source kind by KindId and an optional parent source by ParentId.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Dto
{
    public class HostSourceEditInput : EntityDto
    {
        public string Name { get; set; }

        public string SourceName { get; set; }

        public string FriendlyName { get; set; }

        public string Label { get; set; }

        public int Order { get; set; }

        public bool Enabled { get; set; }

        public int KindId { get; set; }

        public int? ParentId { get; set; }
    }
}
