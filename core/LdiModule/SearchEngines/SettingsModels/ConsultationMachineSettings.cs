namespace Peltafen.Compliance.LdiModule.SearchEngines.SettingsModels
{
    /// <summary>
    /// Settings of the machine that consults a legal-records source.
    /// </summary>
    public class ConsultationMachineSettings
    {
    }
}
