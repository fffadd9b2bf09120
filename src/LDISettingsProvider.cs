/*
 * Registers the module's setting definitions and their default text values with the ABP settings
 * framework, which collects them through GetSettingDefinitions; nothing here reads them. The list
 * covers a tax-id display flag, a cache flag and two timeout values. It then holds groups of host,
 * SSL, port, path and credential entries for an ElasticSearch connection and several outside
 * services.
 */
using Abp.Configuration;
using System.Collections.Generic;
using Abp.Localization;
using Abp.Extensions;
using Peltafen.Compliance.LdiModule.SearchEngines;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Defines the settings this module reads, with their defaults; the outside endpoints point at this machine.
    /// </summary>
    public class LdiSettingsProvider : SettingProvider
    {
        /// <summary>
        /// Every default is text that its reader parses, so values such as "false" and "30000" must
        /// stay parseable as the types those readers expect. An empty string stands for no path,
        /// key name or key value. Only the first four definitions pass SettingScopes.All. The
        /// others take the SettingDefinition constructor's default scope, so they can be changed
        /// only at the levels that default allows.
        /// </summary>
        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context)
        {
            // Most groups share one layout of host, UseSSL, port, path, username and password. The
            // Gafi group has no port entry and carries the port inside its host text instead. The
            // last six names are not constants: LdiExternalServicesSettingsService.SettingName
            // builds them from the Ecuador endpoint name and a suffix such as "Host", so a reader
            // must build the same name to reach these defaults. ElasticSearch keeps two database
            // defaults, "ldi" and "igj".
            return new SettingDefinition[]
            {
                new SettingDefinition(ComplianceSettings.Components.ShowTaxId, "true", scopes: SettingScopes.All),
                new SettingDefinition(ComplianceSettings.Ldi.CacheExpirationManagement, "false", scopes: SettingScopes.All),
                new SettingDefinition(ComplianceSettings.Ldi.Execution.SearchTimeout, "30000", scopes: SettingScopes.All),
                new SettingDefinition(ComplianceSettings.Ldi.Execution.ShowTimeout, "30000", scopes: SettingScopes.All),
                new SettingDefinition(ComplianceSettings.Ldi.ElasticSearch.HostKey, "127.0.0.1"),
                new SettingDefinition(ComplianceSettings.Ldi.ElasticSearch.UseSSL, "false"),
                new SettingDefinition(ComplianceSettings.Ldi.ElasticSearch.PortKey, "9200"),
                new SettingDefinition(ComplianceSettings.Ldi.ElasticSearch.PathKeySearch, ""),
                new SettingDefinition(ComplianceSettings.Ldi.ElasticSearch.PathKeyRelatedItems, ""),
                new SettingDefinition(ComplianceSettings.Ldi.ElasticSearch.ApiKeyName, ""),
                new SettingDefinition(ComplianceSettings.Ldi.ElasticSearch.ApiKeyValue, ""),
                new SettingDefinition(ComplianceSettings.Ldi.ElasticSearch.DatabaseKey, "ldi"),
                new SettingDefinition(ComplianceSettings.Ldi.ElasticSearch.DatabaseKeyIGJ, "igj"),
                new SettingDefinition(ComplianceSettings.Ldi.Bulletins.HostKey, "127.0.0.1"),
                new SettingDefinition(ComplianceSettings.Ldi.Bulletins.UseSSL, "false"),
                new SettingDefinition(ComplianceSettings.Ldi.Bulletins.PortKey, "8090"),
                new SettingDefinition(ComplianceSettings.Ldi.Bulletins.PathKey, ""),
                new SettingDefinition(ComplianceSettings.Ldi.Bulletins.Username, "ldi"),
                new SettingDefinition(ComplianceSettings.Ldi.Bulletins.Password, "ldi"),
                new SettingDefinition(ComplianceSettings.Ldi.Gafi.HostKey, "127.0.0.1:8090"),
                new SettingDefinition(ComplianceSettings.Ldi.Gafi.UseSSL, "false"),
                new SettingDefinition(ComplianceSettings.Ldi.Gafi.PathKey, ""),
                new SettingDefinition(ComplianceSettings.Ldi.Gafi.Username, "ldi"),
                new SettingDefinition(ComplianceSettings.Ldi.Gafi.Password, "ldi"),
                new SettingDefinition(ComplianceSettings.PackArgentina.HostKey, "127.0.0.1"),
                new SettingDefinition(ComplianceSettings.PackArgentina.UseSSL, "false"),
                new SettingDefinition(ComplianceSettings.PackArgentina.PortKey, "8090"),
                new SettingDefinition(ComplianceSettings.PackArgentina.PathKey, ""),
                new SettingDefinition(ComplianceSettings.PackArgentina.Username, "ldi"),
                new SettingDefinition(ComplianceSettings.PackArgentina.Password, "ldi"),
                new SettingDefinition(ComplianceSettings.PackArgentinaDC.HostKey, "127.0.0.1"),
                new SettingDefinition(ComplianceSettings.PackArgentinaDC.UseSSL, "false"),
                new SettingDefinition(ComplianceSettings.PackArgentinaDC.PortKey, "8090"),
                new SettingDefinition(ComplianceSettings.PackArgentinaDC.PathKey, ""),
                new SettingDefinition(ComplianceSettings.PackArgentinaDC.Username, "ldi"),
                new SettingDefinition(ComplianceSettings.PackArgentinaDC.Password, "ldi"),
                new SettingDefinition(ComplianceSettings.PackArgentinaSO.HostKey, "127.0.0.1"),
                new SettingDefinition(ComplianceSettings.PackArgentinaSO.UseSSL, "false"),
                new SettingDefinition(ComplianceSettings.PackArgentinaSO.PortKey, "8090"),
                new SettingDefinition(ComplianceSettings.PackArgentinaSO.PathKey, ""),
                new SettingDefinition(ComplianceSettings.PackArgentinaSO.Username, "ldi"),
                new SettingDefinition(ComplianceSettings.PackArgentinaSO.Password, "ldi"),
                new SettingDefinition(LdiExternalServicesSettingsService.SettingName(LdiServiceNames.EcuadorEndpoint, "Host"), "127.0.0.1"),
                new SettingDefinition(LdiExternalServicesSettingsService.SettingName(LdiServiceNames.EcuadorEndpoint, "UseSSL"), "false"),
                new SettingDefinition(LdiExternalServicesSettingsService.SettingName(LdiServiceNames.EcuadorEndpoint, "Port"), "8090"),
                new SettingDefinition(LdiExternalServicesSettingsService.SettingName(LdiServiceNames.EcuadorEndpoint, "Path"), ""),
                new SettingDefinition(LdiExternalServicesSettingsService.SettingName(LdiServiceNames.EcuadorEndpoint, "Username"), "ldi"),
                new SettingDefinition(LdiExternalServicesSettingsService.SettingName(LdiServiceNames.EcuadorEndpoint, "Password"), "ldi")
            };
        }
    }
}
