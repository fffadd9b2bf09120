using Abp.Runtime.Session;

namespace Peltafen.Compliance.MultiTenancy
{
    public static class MultiTenancyHelper
    {
        /// <summary>
        /// The tenant of the session; throws when there is none.
        /// </summary>
        public static int GetTenantId(IAbpSession session)
        {
            return session.GetTenantId();
        }
    }
}
