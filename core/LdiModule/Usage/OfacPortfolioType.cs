/*
 * Filter for OFAC download portfolio usage; its only value, All, is zero.
 */
namespace Peltafen.Compliance.LdiModule.Usage
{
    public enum OfacPortfolioType
    {
        All = 0
    }
}
