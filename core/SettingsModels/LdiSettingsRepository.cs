using Abp.Dependency;
using Peltafen.Compliance.LdiModule.SearchEngines.SettingsModels;

namespace Peltafen.Compliance.SettingsModels
{
    /// <summary>
    /// The settings stores of the LDI API: outside-service endpoints and the legal-records
    /// ("consultation machine") settings.
    /// </summary>
    public class LdiSettingsRepository : ITransientDependency
    {
        public LdiSettingsRepository(ExternalServicesSettingsRepository externalServicesSettingsRepository)
        {
            ExternalServices_SettingsRepository = externalServicesSettingsRepository;
        }

        public ExternalServicesSettingsRepository ExternalServices_SettingsRepository { get; }

        public ConsultationMachineSettings LegalRecordsSettings => new ConsultationMachineSettings();
    }
}
