/*
 * Exposes the API key usage wallets of the current unit of work as a query, and lets callers write
 * pending changes before that unit completes.
 */
using System.Linq;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// The LDI API data of the current unit of work.
    /// </summary>
    public class LdiRepository : ITransientDependency
    {
        private readonly IRepository<ApiKeyUsageWallet, long> walletRepository;
        private readonly IUnitOfWorkManager unitOfWorkManager;

        public LdiRepository(IRepository<ApiKeyUsageWallet, long> walletRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            this.walletRepository = walletRepository;
            this.unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// Returns a deferred query, so nothing is read until the caller enumerates it. Filters the
        /// caller adds become part of that query.
        /// </summary>
        public IQueryable<ApiKeyUsageWallet> ApiKeyUsageWallets => walletRepository.GetAll();

        public void Save()
        {
            // Needs an active unit of work. It writes that unit's pending changes now, while
            // committing is left to the unit itself.
            unitOfWorkManager.Current.SaveChanges();
        }
    }
}
