/*
 * Whether a batch run is PreOnly or Full.
 */
namespace Peltafen.Compliance.LdiModule.Batch
{
    public enum BatchControlType
    {
        PreOnly,
        Full
    }
}
