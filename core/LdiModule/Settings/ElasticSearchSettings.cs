/*
 * Builds a tenant's search settings by reading tenant setting values and one feature flag through
 * ABP's setting manager and feature checker. A local helper assembles each endpoint from five
 * setting keys. The main and corporate endpoints share the host, SSL and port keys and differ only
 * in path and index. The third endpoint uses the Argentina pack's keys and has no index or API
 * key.
 */
using System.Threading.Tasks;
using Abp.Application.Features;
using Abp.Configuration;
using Abp.Dependency;

namespace Peltafen.Compliance.LdiModule.Settings
{
    public static class ElasticSearchSettings
    {
        /// <summary>
        /// Reads the search settings of the tenant.
        /// </summary>
        public static async Task<ElasticSeachSettings> CreateAsync(int tenantId)
        {
            // Both services are resolved as disposables and released when the method returns, so
            // nothing built here should keep a reference to them.
            using (var settingManager = IocManager.Instance.ResolveAsDisposable<ISettingManager>())
            using (var featureChecker = IocManager.Instance.ResolveAsDisposable<IFeatureChecker>())
            {
                Task<string> Get(string name) => settingManager.Object.GetSettingValueForTenantAsync(name, tenantId);

                // Passing a null indexKey skips the index read and both API key reads, leaving
                // those three properties null.
                async Task<ExternalServiceEndpoint> Endpoint(string hostKey, string useSslKey, string portKey, string pathKey, string indexKey)
                {
                    // Unparsable values fall back instead of throwing. UseSSL is true only for
                    // text that bool.TryParse reads as true, and a port such as "abc" or an empty
                    // value becomes 0. The reads run one after another in declaration order.
                    return new ExternalServiceEndpoint
                    {
                        Host = await Get(hostKey),
                        UseSSL = bool.TryParse(await Get(useSslKey), out var useSsl) && useSsl,
                        Port = int.TryParse(await Get(portKey), out var port) ? port : 0,
                        Path = await Get(pathKey),
                        ApiKeyName = indexKey == null ? null : await Get(ComplianceSettings.Ldi.ElasticSearch.ApiKeyName),
                        ApiKeyValue = indexKey == null ? null : await Get(ComplianceSettings.Ldi.ElasticSearch.ApiKeyValue),
                        Index = indexKey == null ? null : await Get(indexKey)
                    };
                }

                // Both timeouts default to 0 when the setting is not an integer.
                // ClassificationMode and UseRegex are fixed values, not settings.
                return new ElasticSeachSettings
                {
                    ClassificationMode = NameSearchModes.Hits,
                    TimeMatchAll = int.TryParse(await Get(ComplianceSettings.Ldi.Execution.SearchTimeout), out var searchTimeout) ? searchTimeout : 0,
                    TimeShow = int.TryParse(await Get(ComplianceSettings.Ldi.Execution.ShowTimeout), out var showTimeout) ? showTimeout : 0,
                    UseAllFields = await featureChecker.Object.IsEnabledAsync(tenantId, "App.Ldi.SearchWithAllFields"),
                    UseRegex = false,
                    Main = await Endpoint(ComplianceSettings.Ldi.ElasticSearch.HostKey, ComplianceSettings.Ldi.ElasticSearch.UseSSL,
                        ComplianceSettings.Ldi.ElasticSearch.PortKey, ComplianceSettings.Ldi.ElasticSearch.PathKeySearch, ComplianceSettings.Ldi.ElasticSearch.DatabaseKey),
                    Corporate = await Endpoint(ComplianceSettings.Ldi.ElasticSearch.HostKey, ComplianceSettings.Ldi.ElasticSearch.UseSSL,
                        ComplianceSettings.Ldi.ElasticSearch.PortKey, ComplianceSettings.Ldi.ElasticSearch.PathKeyRelatedItems, ComplianceSettings.Ldi.ElasticSearch.DatabaseKeyIGJ),
                    Host = await Endpoint(ComplianceSettings.PackArgentina.HostKey, ComplianceSettings.PackArgentina.UseSSL,
                        ComplianceSettings.PackArgentina.PortKey, ComplianceSettings.PackArgentina.PathKey, null)
                };
            }
        }
    }
}
