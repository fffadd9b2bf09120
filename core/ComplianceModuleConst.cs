/*
 * Localization source name shared by AbpLocalizer and the domain service base.
 */
namespace Peltafen.Compliance
{
    public static class ComplianceModuleConst
    {
        public const string LocalizationSourceName = "Compliance";
    }
}
