using Abp.Configuration;
using Abp.Dependency;

namespace Peltafen.Compliance.SettingsModels
{
    public class CacheExpirationManagementSettings
    {
        /// <summary>
        /// Whether evaluation results are kept for their cache expiration time.
        /// </summary>
        public ResultCacheExpirationManagement Management =>
            IocManager.Instance.Resolve<ISettingManager>().GetSettingValue<bool>(ComplianceSettings.Ldi.CacheExpirationManagement)
                ? ResultCacheExpirationManagement.Enabled
                : ResultCacheExpirationManagement.Disabled;
    }
}
