/*
 * Loads and saves the Elasticsearch connection settings at application level, one setting key per
 * member of the edit DTO. The getter reads each stored string and parses the SSL flag and the
 * port. The updater writes every member back as text in a form the getter parses. Both methods
 * name the same nine keys, so a new member needs its key in both.
 */
using System.Threading.Tasks;
using Peltafen.Compliance.SettingsModels;

namespace Peltafen.Compliance.LdiModule.Settings
{
    public partial class LdiSettingsApplicationService
    {
        private async Task<ElasticSearchSettingsEditDto> GetElasticSearchSettings()
        {
            // A missing or unreadable UseSSL value gives false, and an unreadable port gives 0.
            // For example, "9200" gives 9200, while an empty or null string gives 0.
            return new ElasticSearchSettingsEditDto
            {
                Host = await SettingManager.GetSettingValueForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.HostKey),
                UseSSL = bool.TryParse(await SettingManager.GetSettingValueForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.UseSSL), out var useSsl) && useSsl,
                Port = int.TryParse(await SettingManager.GetSettingValueForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.PortKey), out var port) ? port : 0,
                PathSearch = await SettingManager.GetSettingValueForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.PathKeySearch),
                PathRelatedItems = await SettingManager.GetSettingValueForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.PathKeyRelatedItems),
                ApiKeyName = await SettingManager.GetSettingValueForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.ApiKeyName),
                ApiKeyValue = await SettingManager.GetSettingValueForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.ApiKeyValue),
                Database = await SettingManager.GetSettingValueForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.DatabaseKey),
                DatabaseIGJ = await SettingManager.GetSettingValueForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.DatabaseKeyIGJ)
            };
        }

        private async Task UpdateElasticSearchSettings(ElasticSearchSettingsEditDto input)
        {
            await SettingManager.ChangeSettingForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.HostKey, input.Host);
            // This is written lower-case, as true or false; bool.TryParse in the getter ignores
            // case, so either form reads back the same.
            await SettingManager.ChangeSettingForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.UseSSL, input.UseSSL.ToString().ToLowerInvariant());
            // A port of 0, as the getter gives for an unreadable value, is stored as "0" and from
            // then on reads back as 0.
            await SettingManager.ChangeSettingForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.PortKey, input.Port.ToString());
            await SettingManager.ChangeSettingForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.PathKeySearch, input.PathSearch);
            await SettingManager.ChangeSettingForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.PathKeyRelatedItems, input.PathRelatedItems);
            await SettingManager.ChangeSettingForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.ApiKeyName, input.ApiKeyName);
            await SettingManager.ChangeSettingForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.ApiKeyValue, input.ApiKeyValue);
            await SettingManager.ChangeSettingForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.DatabaseKey, input.Database);
            await SettingManager.ChangeSettingForApplicationAsync(ComplianceSettings.Ldi.ElasticSearch.DatabaseKeyIGJ, input.DatabaseIGJ);
        }
    }
}
