/*
 * Time zone service contract with no members of its own.
 */
namespace Peltafen.Compliance.Timing
{
    public interface ITimeZoneService
    {
    }
}
