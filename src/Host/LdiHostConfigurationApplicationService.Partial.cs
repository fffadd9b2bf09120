/*
 * Gives the host configuration service repositories for host sources and for their kinds,
 * addresses, headers, files and sends, plus the unit-of-work manager, next to the synchronization
 * service.
 */
using Abp.Domain.Repositories;
using Abp.Domain.Uow;

namespace Peltafen.Compliance.LdiModule.Host
{
    public partial class LdiHostConfigurationApplicationService
    {
        private readonly IRepository<HostSource> _sources;
        private readonly IRepository<HostSourceKind> _sourceKinds;
        private readonly IRepository<HostSourceAddress> _hosts;
        private readonly IRepository<HostSourceHeader> _headers;
        private readonly IRepository<HostSourceFile> _files;
        private readonly IRepository<HostSourceSend> _sends;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        /// <summary>
        /// The constructor the container uses (it takes the most dependencies).
        /// </summary>
        public LdiHostConfigurationApplicationService(
            LdiSourcesSyncronizationService sourcesSyncronizationService,
            IRepository<HostSource> sources,
            IRepository<HostSourceKind> sourceKinds,
            IRepository<HostSourceAddress> hosts,
            IRepository<HostSourceHeader> headers,
            IRepository<HostSourceFile> files,
            IRepository<HostSourceSend> sends,
            IUnitOfWorkManager unitOfWorkManager)
            : this(sourcesSyncronizationService)
        {
            // The call first chains to the one-argument constructor, which takes the
            // synchronization service, and then stores the repositories here; a service built with
            // that constructor alone leaves them all null.
            _sources = sources;
            _sourceKinds = sourceKinds;
            _hosts = hosts;
            _headers = headers;
            _files = files;
            _sends = sends;
            _unitOfWorkManager = unitOfWorkManager;
        }
    }
}
