/*
 * Lets a tenant read and change its own user and portfolio limits, which are kept as tenant
 * feature values. GetAllSettings reads both values as strings and converts them to int.
 * UpdateAllSettings writes them back as strings for the current session's tenant.
 */
using System;
using System.Threading.Tasks;
using Abp.Application.Features;
using Abp.Authorization;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Peltafen.Compliance.Features;
using Peltafen.Compliance.SettingsModels;

namespace Peltafen.Compliance.LdiModule.Settings
{
    [AbpAuthorize("Ldi.Tenant.Ui", "Ldi.Tenant.Ui.Config")]
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public class LdiTenantSettingsApplicationService : LdiApplicationServiceBase, ILdiTenantSettingsApplicationService
    {

        public async Task<LdiTenantSettingsEditDto> GetAllSettings()
        {
            return new LdiTenantSettingsEditDto()
            {
                MaximumUsers = Convert.ToInt32(await this.FeatureChecker.GetValueAsync(AppFeatures.MaxUserCount)),
                MaximumPortfolios = Convert.ToInt32(await this.FeatureChecker.GetValueAsync(AppFeatures.MaxPortfolioCount))
            };
        }

        public async Task UpdateAllSettings(LdiTenantSettingsEditDto input)
        {
            var tenantId = this.AbpSession.GetTenantId();

            await this.TenantManager.SetFeatureValueAsync(tenantId, AppFeatures.MaxUserCount, input.MaximumUsers.ToString());

            await this.TenantManager.SetFeatureValueAsync(tenantId, AppFeatures.MaxPortfolioCount, input.MaximumPortfolios.ToString());
        }
    }
}
