using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Dependency;

namespace Peltafen.Compliance.SettingsModels
{
    /// <summary>
    /// One setting of the given type, read for the current session.
    /// </summary>
    public class SettingValue<T> where T : struct
    {
        public SettingValue(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Task<T> Get()
        {
            return IocManager.Instance.Resolve<ISettingManager>().GetSettingValueAsync<T>(Name);
        }
    }
}
