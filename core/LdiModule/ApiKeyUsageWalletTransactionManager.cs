using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.LdiModule
{
    public class ApiKeyUsageWalletTransactionManager : ITransientDependency
    {
        private readonly IRepository<ApiKeyUsageWallet, long> walletRepository;

        public ApiKeyUsageWalletTransactionManager(IRepository<ApiKeyUsageWallet, long> walletRepository)
        {
            this.walletRepository = walletRepository;
        }

        /// <summary>
        /// Adds the amount (negative for a charge) to the credits of the key's wallet for the
        /// service; written with the unit of work.
        /// </summary>
        public async Task UpdateApiKeyUsageWalletBalanceAmount(int apiKeyUsageId, int externalServiceId, int amount, long ldiTransactionId)
        {
            var wallet = await walletRepository.FirstOrDefaultAsync(w => w.ApiKeyUsageId == apiKeyUsageId && w.ExternalServiceId == externalServiceId);

            wallet.NumberOfCredits += amount;
        }
    }
}
