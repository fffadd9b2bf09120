/*
 * Seeding runs in one unit of work with tenant filters off, and creates in order the Standard
 * edition, the tenant, its missing feature values, an admin for the host and one for the tenant,
 * and an API key for each admin. Every step saves before the next, so the generated edition,
 * tenant and user ids exist for the rows that point at them. A second call finds every row by name
 * or key and inserts nothing.
 */
using Abp.Application.Editions;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Threading;
using Microsoft.Extensions.Configuration;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.LdiModule;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.Web.Host
{
    /// <summary>
    /// Seeds the host, a default tenant on an edition with its feature values, an administrator user for each and
    /// their API keys (all from the "Seed" section of appsettings.json). Rows that exist are kept.
    /// </summary>
    public class SeedData : ITransientDependency
    {
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IRepository<Edition> _editionRepository;
        private readonly IRepository<Tenant> _tenantRepository;
        private readonly IRepository<User, long> _userRepository;
        private readonly IRepository<ApiKeyUsage, long> _apiKeyUsageRepository;

        /// <summary>
        /// Property-injected; Create uses it for feature values, so it must be set before Create
        /// runs.
        /// </summary>
        public TenantManager TenantManager { get; set; }

        public SeedData(IUnitOfWorkManager unitOfWorkManager, IRepository<Edition> editionRepository, IRepository<Tenant> tenantRepository,
            IRepository<User, long> userRepository, IRepository<ApiKeyUsage, long> apiKeyUsageRepository)
        {
            _unitOfWorkManager = unitOfWorkManager;
            _editionRepository = editionRepository;
            _tenantRepository = tenantRepository;
            _userRepository = userRepository;
            _apiKeyUsageRepository = apiKeyUsageRepository;
        }

        public void Create(IConfigurationSection seed)
        {
            using (var uow = _unitOfWorkManager.Begin())
            {
                // Turned off so that every lookup sees the host's rows and those of all tenants,
                // whatever tenant the session has.
                using (_unitOfWorkManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant))
                {
                    var edition = _editionRepository.FirstOrDefault(e => e.Name == "Standard")
                        ?? _editionRepository.Insert(new Edition { Name = "Standard", DisplayName = "Standard" });
                    // Saved now so edition.Id holds a real id before the new tenant references it.
                    _unitOfWorkManager.Current.SaveChanges();

                    // A missing TenantName gives null, which the lookup and the insert then both
                    // use.
                    var tenancyName = seed["TenantName"];
                    var tenant = _tenantRepository.FirstOrDefault(t => t.TenancyName == tenancyName)
                        ?? _tenantRepository.Insert(new Tenant { TenancyName = tenancyName, Name = tenancyName, IsActive = true, EditionId = edition.Id });
                    _unitOfWorkManager.Current.SaveChanges();

                    // Only features that have no value yet are written, so a value changed after
                    // seeding survives the next start; RunSync blocks on each async call because
                    // Create is synchronous.
                    foreach (var feature in seed.GetSection("TenantFeatures").GetChildren())
                        if (AsyncHelper.RunSync(() => TenantManager.GetFeatureValueOrNullAsync(tenant.Id, feature.Key)) == null)
                            AsyncHelper.RunSync(() => TenantManager.SetFeatureValueAsync(tenant.Id, feature.Key, feature.Value));

                    // CreateAdmin(null) gives the host admin, and its null TenantId is copied onto
                    // the host key.
                    CreateApiKey(seed["HostApiKey"], CreateAdmin(null));
                    CreateApiKey(seed["TenantApiKey"], CreateAdmin(tenant.Id));
                }
                uow.Complete();
            }
        }

        private User CreateAdmin(int? tenantId)
        {
            // Matches on TenantId and user name together, so the host admin and the tenant admin
            // are separate rows that share the name.
            var user = _userRepository.FirstOrDefault(u => u.TenantId == tenantId && u.UserName == "admin")
                ?? _userRepository.Insert(new User { TenantId = tenantId, UserName = "admin", Name = "admin", Surname = "admin", EmailAddress = "admin@ldi.local", IsActive = true });
            _unitOfWorkManager.Current.SaveChanges();
            return user;
        }

        private void CreateApiKey(string key, User user)
        {
            // Keys are looked up by value across all tenants, as filters are off, so a key that
            // already exists is left with its current user and is never reassigned.
            if (_apiKeyUsageRepository.FirstOrDefault(k => k.Key == key) == null)
                _apiKeyUsageRepository.Insert(new ApiKeyUsage { Key = key, TenantId = user.TenantId, UserId = user.Id });
            _unitOfWorkManager.Current.SaveChanges();
        }
    }
}
