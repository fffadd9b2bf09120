using System;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Dependency;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// The endpoints of the outside search services, by service name (LdiServiceNames).
    /// </summary>
    public class LdiExternalServicesSettingsService : ITransientDependency
    {
        private readonly ISettingManager settingManager;

        public LdiExternalServicesSettingsService(ISettingManager settingManager)
        {
            this.settingManager = settingManager;
        }

        /// <summary>
        /// Name of the setting that holds the given part (Host, UseSSL, Port, Path, Username, Password) of a service's endpoint.
        /// </summary>
        public static string SettingName(string serviceName, string part) => $"App.Ldi.{serviceName}.{part}";

        public async Task<ExternalServiceEndpoint> GetExternalServiceSettings(string name)
        {
            return new ExternalServiceEndpoint
            {
                Host = await settingManager.GetSettingValueAsync(SettingName(name, "Host")),
                UseSSL = Boolean.Parse(await settingManager.GetSettingValueAsync(SettingName(name, "UseSSL"))),
                Port = Int32.Parse(await settingManager.GetSettingValueAsync(SettingName(name, "Port"))),
                Path = await settingManager.GetSettingValueAsync(SettingName(name, "Path")),
                Username = await settingManager.GetSettingValueAsync(SettingName(name, "Username")),
                Password = await settingManager.GetSettingValueAsync(SettingName(name, "Password"))
            };
        }
    }
}
