/*
 * Host-side synchronization that copies the host's bulletin terms, and then its countries with
 * their regions, into every tenant. It runs in the current unit of work or begins its own, loads
 * the host rows once, and switches the unit of work to each tenant in turn. Any row whose code the
 * tenant lacks is added as a tenant clone, then inserted and passed to PhicalDeleteAsync through
 * the same repository that serves both host and tenant reads. Existing tenant rows are never
 * changed, apart from a country gaining its region.
 */
using Abp.Domain.Repositories;
using Abp.MultiTenancy;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;
using Peltafen.Compliance.Data.InfoServices;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.LdiModule
{
    [MultiTenancySide(MultiTenancySides.Host)]
    public partial class LdiBulletinsSyncronizationService : IHostDataSyncronizationService
    {
        /// <summary>
        /// Terms are synchronized before countries, and each step begins its own unit of work only
        /// when none is active.
        /// </summary>
        public async Task SyncronizeAcrossDatabasesAsync()
        {
            await SyncronizeHostBulletinsTermsAcrossDatabasesAsync();
            await SyncronizeHostBulletinsCountriesAcrossDatabasesAsync();
        }

        public async Task SyncronizeHostBulletinsCountriesAcrossDatabasesAsync()
        {
            // A unit of work is begun only when none is current. Otherwise uow stays null, and the
            // caller's unit of work must complete the changes.
            using var uow = UnitOfWorkManager.Current == null ? UnitOfWorkManager.Begin() : null;

            // Host countries are read before any tenant switch, with their related region loaded
            // so it can be cloned later.
            var hostAllCountries = await HostBulletinsCountryRepository.GetAllIncluding(c => c.RelatedCountryRegion).ToListAsync();

            foreach (var tenant in TenantManager.Tenants.ToList())
            {
                // Inside this scope, repository queries return the given tenant's rows, and the
                // previous tenant is restored when the block ends.
                using (CurrentUnitOfWork.SetTenantId(tenant.Id))
                {
                    var tenantAllCountries = await HostBulletinsCountryRepository.GetAll().ToListAsync();
                    var tenantAllCountryRegions = await HostBulletinsCountryRegionRepository.GetAll().ToListAsync();

                    foreach (var country in hostAllCountries)
                    {
                        // Countries are matched by Code, and SingleOrDefault throws if a tenant
                        // holds the same code twice.
                        var foundCountry = tenantAllCountries.SingleOrDefault(c => c.Code == country.Code);

                        if (foundCountry == null)
                        {
                            foundCountry = country.CloneAsTenant(tenant.Id);
                            // Adding the clone to the in-memory list keeps the rest of this
                            // tenant's pass in step with the database.
                            tenantAllCountries.Add(foundCountry);

                            // InsertAndGetIdAsync gives the clone its Id before the region copy
                            // below points its CountryId at it.
                            await HostBulletinsCountryRepository.InsertAndGetIdAsync(foundCountry);
                            await HostBulletinsCountryRepository.PhicalDeleteAsync(foundCountry, false);
                        }

                        // The region lookup uses the tenant country's Id, so a country inserted
                        // just now has no region yet and receives a copy when the host country has
                        // one.
                        var tenantCountryRegion = tenantAllCountryRegions.SingleOrDefault(c => c.CountryId == foundCountry.Id);

                        // The tenant's region copy belongs to the tenant's country copy.
                        if (tenantCountryRegion == null && country.RelatedCountryRegion != null)
                        {
                            tenantCountryRegion = country.RelatedCountryRegion.CloneAsTenant(tenant.Id);
                            tenantCountryRegion.CountryId = foundCountry.Id;
                            foundCountry.RelatedCountryRegion = tenantCountryRegion;
                            tenantAllCountryRegions.Add(tenantCountryRegion);

                            // The country is updated to reference its new region before the region
                            // itself is inserted.
                            await HostBulletinsCountryRepository.UpdateAsync(foundCountry);


                            await HostBulletinsCountryRegionRepository.InsertAsync(tenantCountryRegion);
                            await HostBulletinsCountryRegionRepository.PhicalDeleteAsync(tenantCountryRegion, false);
                        }
                    }
                }
            }

            if (uow != null)
                await uow.CompleteAsync();
        }

        /// <summary>
        /// Runs the same pass for terms: they are matched by Code per tenant, and missing ones are
        /// cloned, inserted and passed to PhicalDeleteAsync, while existing tenant terms are left
        /// untouched.
        /// </summary>
        public async Task SyncronizeHostBulletinsTermsAcrossDatabasesAsync()
        {
            using var uow = UnitOfWorkManager.Current == null ? UnitOfWorkManager.Begin() : null;

            var hostAllTerms = await HostBulletinsTermRepository.GetAll().ToListAsync();

            foreach (var tenant in TenantManager.Tenants.ToList())
            {
                using (CurrentUnitOfWork.SetTenantId(tenant.Id))
                {
                    // This read runs inside the tenant scope, so it returns that tenant's terms
                    // and not the host's.
                    var tenantAllTerms = await HostBulletinsTermRepository.GetAll().ToListAsync();

                    foreach (var hostTerm in hostAllTerms)
                    {
                        var foundHostTerm = tenantAllTerms.SingleOrDefault(m => m.Code == hostTerm.Code);

                        if (foundHostTerm == null)
                        {
                            foundHostTerm = hostTerm.CloneAsTenant(tenant.Id);
                            tenantAllTerms.Add(foundHostTerm);

                            await HostBulletinsTermRepository.InsertAsync(foundHostTerm);
                            await HostBulletinsTermRepository.PhicalDeleteAsync(foundHostTerm, false);
                        }
                    }
                }
            }

            // A unit of work is completed here only if this method began it.
            if (uow != null)
                await uow.CompleteAsync();
        }
    }
}
