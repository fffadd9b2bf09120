/*
 * Transient time zone service registered by ABP convention, adding no members.
 */
using Abp.Dependency;

namespace Peltafen.Compliance.Timing
{
    public class TimeZoneService : ITimeZoneService, ITransientDependency
    {
    }
}
