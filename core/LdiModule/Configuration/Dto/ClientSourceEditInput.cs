/*
 * Edit input for a client source by its int Id, carrying its HostSourceAuth and HostSourceDownload
 * settings.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Configuration.Dto
{
    public class ClientSourceEditInput : EntityDto
    {
        public HostSourceAuth Auth { get; set; }

        public HostSourceDownload Download { get; set; }
    }
}
