/*
 * Intervention kinds; Query has the explicit value 1, so the value 0 names no member.
 */
namespace Peltafen.Compliance.LdiModule
{
    public enum Interventions
    {
        Query = 1
    }
}
