/*
 * Filter for TPL portfolio usage; its only value, All, is zero.
 */
namespace Peltafen.Compliance.LdiModule.Usage
{
    public enum TplPortfolioType
    {
        All = 0
    }
}
