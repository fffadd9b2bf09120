/*
 * Edit input for a source kind: its name and the group it belongs to.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Dto
{
    public class HostSourceKindEditInput : EntityDto
    {
        public string Name { get; set; }

        public int GroupId { get; set; }
    }
}
