/*
 * Switch for result cache expiration; Disabled is zero and therefore the default.
 */
namespace Peltafen.Compliance.SettingsModels
{
    public enum ResultCacheExpirationManagement
    {
        Disabled,
        Enabled
    }
}
