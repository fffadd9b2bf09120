/*
 * Filter for ABI portfolio usage; its only value, All, is zero.
 */
namespace Peltafen.Compliance.LdiModule.Usage
{
    public enum AbiPortfolioType
    {
        All = 0
    }
}
