/*
 * Holds one shared instance of each helper. Each is created once, when the class is first used,
 * and every caller reuses it afterwards.
 */
namespace Peltafen.Compliance.Dependency
{
    /// <summary>
    /// The shared helpers of the search services.
    /// </summary>
    public static class InstanceResponsibilities
    {
        public static HostConfigurationService HostConfigurationService { get; } = new HostConfigurationService();

        public static HttpClientService HttpClientService { get; } = new HttpClientService();

        public static EcuadorSearchServiceResponsibilities EcuadorSearchServiceResponsibilities { get; } = new EcuadorSearchServiceResponsibilities();
    }
}
