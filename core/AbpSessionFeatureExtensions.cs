using System.Threading.Tasks;
using Abp.Application.Features;
using Abp.Dependency;
using Abp.Runtime.Session;

namespace Peltafen.Compliance
{
    public static class AbpSessionFeatureExtensions
    {
        /// <summary>
        /// Whether the feature is enabled for the session's tenant; false for the host.
        /// </summary>
        public static async Task<bool> HasFeatureAsync(this IAbpSession session, string featureName)
        {
            if (session.TenantId == null)
                return false;

            var featureChecker = IocManager.Instance.Resolve<IFeatureChecker>();
            return await featureChecker.IsEnabledAsync(session.TenantId.Value, featureName);
        }
    }
}
