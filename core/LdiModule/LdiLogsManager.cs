using Abp.Dependency;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Writes the LDI transactions of API calls and charges the API key wallets.
    /// </summary>
    public class LdiLogsManager : ITransientDependency
    {
        public LdiLogsManager(ApiKeyUsageWalletTransactionManager apiKeyUsageWalletTransactionManager)
        {
            _apiKeyUsageWalletTransactionManager = apiKeyUsageWalletTransactionManager;
        }

        public ApiKeyUsageWalletTransactionManager _apiKeyUsageWalletTransactionManager { get; }

        /// <summary>
        /// Inserts the transaction (with its service transactions) and saves, so its Id is known.
        /// </summary>
        public static void AddTransaction(LdiTransaction ldiTransaction)
        {
            using (var repository = IocManager.Instance.ResolveAsDisposable<IRepository<LdiTransaction, long>>())
            {
                repository.Object.InsertAndGetId(ldiTransaction);
            }
        }

        /// <summary>
        /// Links the transaction to an existing API key.
        /// </summary>
        public static void AddApiKeyUsageToTransaction(ApiKeyUsage apiKeyUsage, LdiTransaction ldiTransaction)
        {
            ldiTransaction.ApiKeyUsageId = apiKeyUsage.Id;
        }
    }
}
