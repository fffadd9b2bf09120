/*
 * Typed handles on the two timeout settings, keyed by the same names that ElasticSearchSettings
 * reads as integers.
 */
namespace Peltafen.Compliance.SettingsModels
{
    /// <summary>
    /// Time limits of the searches.
    /// </summary>
    public class ExecutionSettings
    {
        public SettingValue<int> SearchTimeout { get; } = new SettingValue<int>(ComplianceSettings.Ldi.Execution.SearchTimeout);

        public SettingValue<int> ShowTimeout { get; } = new SettingValue<int>(ComplianceSettings.Ldi.Execution.ShowTimeout);
    }
}
