namespace Peltafen.Compliance.LdiModule.ServicesUsages.Rules
{
    public static class ServiceUsages
    {
        /// <summary>
        /// Starts tracking one use of the named service by the tenant.
        /// </summary>
        public static ServiceUsageTracker Initialize(int? tenantId, string serviceName)
        {
            return new ServiceUsageTracker(tenantId, serviceName);
        }
    }
}
