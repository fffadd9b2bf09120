/*
 * Reads the seed section and works inside a single unit of work with the tenant filters off. For
 * each listed service it makes sure the service, its endpoint and a credit wallet for the seed's
 * API key exist. Only missing rows are inserted, so running it again adds nothing new.
 */
using System.Linq;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Microsoft.Extensions.Configuration;
using Peltafen.Compliance.LdiModule;

namespace Peltafen.Compliance.Web.Host
{
    /// <summary>
    /// Seeds the charged outside services of the LDI API, their endpoint rows and a wallet of credits for the
    /// tenant's API key (the "Seed:ExternalServices" section of appsettings.json). Rows that exist are kept.
    /// </summary>
    public class ExternalServicesSeedData : ITransientDependency
    {
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IRepository<ExternalService> _serviceRepository;
        private readonly IRepository<ExternalServiceEndpoint> _endpointRepository;
        private readonly IRepository<ApiKeyUsageWallet, long> _walletRepository;
        private readonly IRepository<ApiKeyUsage, long> _apiKeyUsageRepository;

        public ExternalServicesSeedData(IUnitOfWorkManager unitOfWorkManager, IRepository<ExternalService> serviceRepository,
            IRepository<ExternalServiceEndpoint> endpointRepository, IRepository<ApiKeyUsageWallet, long> walletRepository,
            IRepository<ApiKeyUsage, long> apiKeyUsageRepository)
        {
            _unitOfWorkManager = unitOfWorkManager;
            _serviceRepository = serviceRepository;
            _endpointRepository = endpointRepository;
            _walletRepository = walletRepository;
            _apiKeyUsageRepository = apiKeyUsageRepository;
        }

        public void Create(IConfigurationSection seed)
        {
            using (var uow = _unitOfWorkManager.Begin())
            {
                using (_unitOfWorkManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant))
                {
                    // The API key is looked up once, and the wallet step reads its Id, so the key
                    // named by TenantApiKey must already exist before seeding.
                    var apiKey = _apiKeyUsageRepository.FirstOrDefault(k => k.Key == seed["TenantApiKey"]);

                    foreach (var entry in seed.GetSection("ExternalServices").GetChildren())
                    {
                        // Services are matched by Slug. An existing service keeps its stored
                        // credit cost even if the seed lists a different CreditsAmountPerUse.
                        var service = _serviceRepository.FirstOrDefault(s => s.Slug == entry["Slug"])
                            ?? _serviceRepository.Insert(new ExternalService { Slug = entry["Slug"], CreditsAmountPerUse = entry.GetValue<int>("CreditsAmountPerUse") });
                        // Saving here gives a newly inserted service its database Id before the
                        // endpoint and wallet rows refer to it.
                        _unitOfWorkManager.Current.SaveChanges();

                        // Endpoints are matched by slug alone, so an endpoint slug already tied to
                        // another service is left unchanged.
                        if (!_endpointRepository.GetAll().Any(e => e.Slug == entry["Endpoint"]))
                            _endpointRepository.Insert(new ExternalServiceEndpoint { Slug = entry["Endpoint"], ExternalServiceId = service.Id });

                        // Wallets are matched by the pair of key and service. Credits come from
                        // TenantCredits only when the wallet is first created, and an existing
                        // wallet's balance is never changed here.
                        if (!_walletRepository.GetAll().Any(w => w.ApiKeyUsageId == apiKey.Id && w.ExternalServiceId == service.Id))
                            _walletRepository.Insert(new ApiKeyUsageWallet { TenantId = apiKey.TenantId, ApiKeyUsageId = apiKey.Id, ExternalServiceId = service.Id, NumberOfCredits = entry.GetValue<int>("TenantCredits") });
                        _unitOfWorkManager.Current.SaveChanges();
                    }
                }
                uow.Complete();
            }
        }
    }
}
