using Abp.Configuration;
using System.Collections.Generic;
using Abp.Localization;
using Abp.Extensions;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Defines no settings for this module.
    /// </summary>
    public class LdiSettingsProvider : SettingProvider
    {
        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context)
        {
            return new SettingDefinition[]
            {
            };
        }
    }
}
