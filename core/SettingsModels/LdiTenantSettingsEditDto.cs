/*
 * Per-tenant LDI limits form: maximum users and maximum portfolios.
 */
namespace Peltafen.Compliance.SettingsModels
{
    public class LdiTenantSettingsEditDto
    {
        public int MaximumUsers { get; set; }

        public int MaximumPortfolios { get; set; }
    }
}
