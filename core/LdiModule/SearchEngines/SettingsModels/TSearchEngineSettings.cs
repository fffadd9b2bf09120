namespace Peltafen.Compliance.LdiModule.SearchEngines.SettingsModels
{
    /// <summary>
    /// Input of a pack search engine: the document to look up and where its settings sit.
    /// </summary>
    public class TSearchEngineSettings
    {
        public string IdentityDocumentNumber { get; set; }

        public string SettingsRootNode { get; set; }

        public ConsultationMachineSettings ConsultationMachineSettings { get; set; }

        public string AppSettingsRootNode { get; set; }
    }
}
