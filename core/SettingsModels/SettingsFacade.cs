namespace Peltafen.Compliance.SettingsModels
{
    /// <summary>
    /// Typed access to the module's settings, read for the current session through the setting
    /// manager.
    /// </summary>
    public static class SettingsFacade
    {
        public static CacheExpirationManagementSettings CacheExpirationManagement { get; } = new CacheExpirationManagementSettings();

        public static ExecutionSettings ExecutionSettings { get; } = new ExecutionSettings();
    }
}
