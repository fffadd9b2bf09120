/*
 * Lets the host read and update its settings as one DTO whose only section is Elastic search:
 * GetAllSettings awaits GetElasticSearchSettings, and UpdateAllSettings passes input.Elastic to
 * UpdateElasticSearchSettings.
 */
using System;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.MultiTenancy;
using Peltafen.Compliance.SettingsModels;

namespace Peltafen.Compliance.LdiModule.Settings
{
    [AbpAuthorize("Ldi.Host", "Ldi.Host.Settings")]
    [MultiTenancySide(MultiTenancySides.Host)]
    public partial class LdiSettingsApplicationService : LdiApplicationServiceBase, ILdiSettingsApplicationService
    {

        public async Task<LdiSettingsEditDto> GetAllSettings()
        {
            return new LdiSettingsEditDto()
            {
                Elastic = await GetElasticSearchSettings()
            };
        }

        public async Task UpdateAllSettings(LdiSettingsEditDto input)
        {
            // A null input throws here before any update is made.
            await this.UpdateElasticSearchSettings(input.Elastic);
        }
    }
}
