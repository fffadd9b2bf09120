/*
 * Gives host administrators usage reports that span tenants. Both methods turn off the
 * MayHaveTenant filter for their unit of work, so their queries see rows of every tenant.
 * GetServiceUsageByTenant combines a paged portfolio batch listing with query and error totals
 * from BatchControlRecordRepository. GetTenantsWithLastUsage pages tenants by name and adds each
 * tenant's latest login attempt time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Authorization.Users;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Extensions;
using Abp.Linq.Extensions;
using Abp.MultiTenancy;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule.Batch;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.MultiTenancy.Dto;

namespace Peltafen.Compliance.LdiModule.Usage
{
    [AbpAuthorize("Ldi.Host")]
    [MultiTenancySide(MultiTenancySides.Host)]
    public class LdiServiceUsageApplicationService : LdiApplicationServiceBase, ILdiServiceUsageApplicationService
    {
        private readonly IRepository<Tenant> tenantRepository;
        private readonly IRepository<UserLoginAttempt, long> userLoginAttemptRepository;
        private readonly BatchControlRecordRepository batchControlRecordRepository;

        public LdiServiceUsageApplicationService(
            IRepository<Tenant> tenantRepository,
            IRepository<UserLoginAttempt, long> userLoginAttemptRepository,
            BatchControlRecordRepository batchControlRecordRepository
        )
        {
            this.tenantRepository = tenantRepository;
            this.userLoginAttemptRepository = userLoginAttemptRepository;
            this.batchControlRecordRepository = batchControlRecordRepository;
        }

        [HttpPost]
        public async Task<LdiServiceUsageByTenantOutput> GetServiceUsageByTenant(LdiServiceUsageByTenantInput input)
        {
            var fromDate = input.FromDate;
            var toDate = input.ToDate;

            // A null portfolio-type filter defaults to All, so the repository always gets a value.
            // The change is written into the caller's input object.
            input.OfacDownload ??= OfacPortfolioType.All;
            input.Abi ??= AbiPortfolioType.All;
            input.Tpl ??= TplPortfolioType.All;

            // With the filter off, input.TenantId is the only tenant restriction on both
            // repository calls. Leaving the block restores the filter.
            using (this.CurrentUnitOfWork.DisableFilter(AbpDataFilters.MayHaveTenant))
            {
                // An empty filter string becomes null, so the repository sees a single form for no
                // text filter.
                if (input.Filter.IsNullOrEmpty())
                {
                    input.Filter = null;
                }
                var portfolioBatchUsage = await batchControlRecordRepository.GetPagedPortfolioBatchControlUsageAndCount(fromDate, toDate, input.TenantId, input.OfacDownload, input.Abi, input.Tpl, input.Filter, input.Sort, input.SkipCount, input.MaxResultCount);

                // These totals depend only on the dates and tenant. They ignore the type and text
                // filters and the paging, so they can cover more records than the listed page.
                var serviceUsage = await batchControlRecordRepository.GetServiceUsage(fromDate, toDate, input.TenantId);

                // QueryCounts becomes 0 when the repository returns null. ServiceErrors is passed
                // through as returned.
                return new LdiServiceUsageByTenantOutput
                {
                    PortfolioBatchUsage = portfolioBatchUsage,
                    QueryCounts = serviceUsage.QueryCounts ?? 0,
                    ServiceErrors = serviceUsage.ServiceErrors
                };
            }
        }

        [HttpPost]
        public async Task<PagedResultDto<TenantWithLastUsageDto>> GetTenantsWithLastUsage(TenantWithLastUsageListInput input)
        {
            using (this.CurrentUnitOfWork.DisableFilter(AbpDataFilters.MayHaveTenant))
            {
                var query = tenantRepository.GetAllIncluding(t => t.Edition);
                // Whitespace-only filter text keeps every tenant. Otherwise a tenant matches when
                // any of four text columns contains the text.
                if (!input.Filter.IsNullOrWhiteSpace())
                {
                    query = query.Where(
                            t =>
                                t.TenancyName.Contains(input.Filter)
                                || t.Name.Contains(input.Filter)
                                || t.NotificationEmail.Contains(input.Filter)
                                || t.NotificationSecondaryEmail.Contains(input.Filter)
                    );
                }

                // The count is taken before paging, so TotalCount covers all matches and not only
                // the returned page.
                int count = await query.CountAsync();

                // Ordering by TenancyName before PageBy keeps page contents consistent between
                // requests.
                var resultList = await query
                                .OrderBy(t => t.TenancyName)
                                .PageBy(input)
                                .ToListAsync();

                var result = ObjectMapper.Map<List<TenantWithLastUsageDto>>(resultList);
                // Each tenant on the page costs one query for its newest login attempt, whatever
                // that attempt's result. The disabled filter lets this query see every tenant's
                // attempts. A tenant with no attempts keeps its mapped LastLoginTime.
                foreach (var item in result)
                {
                    var lastLogin = await userLoginAttemptRepository.GetAll().Where(x => x.TenantId == item.Id).OrderByDescending(x => x.CreationTime).FirstOrDefaultAsync();
                    if (lastLogin != null) item.LastLoginTime = lastLogin.CreationTime;
                }

                return new PagedResultDto<TenantWithLastUsageDto>
                {
                    TotalCount = count,
                    Items = result
                };
            }
        }

    }
}
