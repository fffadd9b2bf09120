using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Application.Features;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Domain.Repositories;
using Abp.Localization;
using Abp.Timing;
using Abp.UI;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador.DomainAggregates;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// One use of a service by a tenant (table ServiceUsages). The same row serves as the usage
    /// record of the LDI API (written when disposed), as the usage row of an outside service with
    /// its parameters and results, and as the quota check of the UI searches (Increase, then Log).
    /// </summary>
    public class ServiceUsage : Entity<long>, IMustHaveTenant, IHasCreationTime, IDisposable
    {
        private readonly IFeatureChecker featureChecker;
        private readonly string monthlyFeature;
        private readonly string dailyDepletedMessage;
        private readonly string monthlyDepletedMessage;
        private bool pendingRecord;

        public ServiceUsage()
        {
            CreationTime = Clock.Now;
            Parameters = new List<ServiceUsageParameter>();
            JudicialProcesses = new List<judicial_processes>();
        }

        /// <summary>
        /// A usage record of the given code, written to the database when disposed.
        /// </summary>
        public ServiceUsage(int tenantId, string usageCode, string typeLabel)
            : this()
        {
            TenantId = tenantId;
            UsageCode = usageCode;
            TypeLabel = typeLabel;
            pendingRecord = true;
        }

        /// <summary>
        /// A quota-checked use: Increase charges it against the tenant's daily and monthly limits
        /// (edition features), Log writes it.
        /// </summary>
        public ServiceUsage(IFeatureChecker featureChecker, string dailyFeature, string monthlyFeature,
            string dailyDepletedMessage, string monthlyDepletedMessage)
            : this()
        {
            this.featureChecker = featureChecker;
            this.monthlyFeature = monthlyFeature;
            this.dailyDepletedMessage = dailyDepletedMessage;
            this.monthlyDepletedMessage = monthlyDepletedMessage;
            UsageCode = dailyFeature;
        }

        public int TenantId { get; set; }

        public DateTime CreationTime { get; set; }

        public string UsageCode { get; set; }

        public string TypeLabel { get; set; }

        public string ServiceSlug { get; set; }

        public string StringOut { get; set; }

        public string Crime { get; set; }

        /// <summary>
        /// Seconds.
        /// </summary>
        public double ResponseTime { get; set; }

        public bool IsSuccessSearch { get; set; }

        public string Availability { get; set; }

        public ICollection<ServiceUsageParameter> Parameters { get; set; }

        public ICollection<judicial_processes> JudicialProcesses { get; set; }

        /// <summary>
        /// Charges this use: refused with the depleted message once the tenant has used up its
        /// daily or monthly limit of this kind of use.
        /// </summary>
        public async Task Increase()
        {
            var dailyLimit = Convert.ToInt32(await featureChecker.GetValueAsync(UsageCode));
            var monthlyLimit = Convert.ToInt32(await featureChecker.GetValueAsync(monthlyFeature));

            var today = Clock.Now.Date;
            var month = new DateTime(today.Year, today.Month, 1);

            using (var repository = IocManager.Instance.ResolveAsDisposable<IRepository<ServiceUsage, long>>())
            {
                var query = repository.Object.GetAll();

                if (await query.CountAsync(u => u.UsageCode == UsageCode && u.CreationTime >= today) >= dailyLimit)
                    throw new UserFriendlyException(LocalizationHelper.GetString(ComplianceModuleConst.LocalizationSourceName, dailyDepletedMessage));

                if (await query.CountAsync(u => u.UsageCode == UsageCode && u.CreationTime >= month) >= monthlyLimit)
                    throw new UserFriendlyException(LocalizationHelper.GetString(ComplianceModuleConst.LocalizationSourceName, monthlyDepletedMessage));
            }

            pendingRecord = true;
        }

        /// <summary>
        /// Writes the use, if it was charged.
        /// </summary>
        public async Task Log()
        {
            if (!pendingRecord)
                return;

            pendingRecord = false;

            using (var repository = IocManager.Instance.ResolveAsDisposable<IRepository<ServiceUsage, long>>())
            {
                await repository.Object.InsertAsync(this);
            }
        }

        public void Dispose()
        {
            if (!pendingRecord)
                return;

            pendingRecord = false;

            using (var repository = IocManager.Instance.ResolveAsDisposable<IRepository<ServiceUsage, long>>())
            {
                repository.Object.Insert(this);
            }
        }
    }
}
