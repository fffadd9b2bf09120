using Abp.Dependency;
using Abp.Threading;
using Peltafen.Compliance.LdiModule;
using Peltafen.Compliance.LdiModule.SearchEngines;
using Peltafen.Compliance.LdiModule.SearchEngines.SettingsModels;

namespace Peltafen.Compliance.SettingsModels
{
    /// <summary>
    /// The settings stores of the LDI API: outside-service endpoints and the legal-records
    /// ("consultation machine") settings.
    /// </summary>
    public class LdiSettingsRepository : ITransientDependency
    {
        private readonly LdiExternalServicesSettingsService externalServicesSettingsService;

        public LdiSettingsRepository(ExternalServicesSettingsRepository externalServicesSettingsRepository, LdiExternalServicesSettingsService externalServicesSettingsService)
        {
            ExternalServices_SettingsRepository = externalServicesSettingsRepository;
            this.externalServicesSettingsService = externalServicesSettingsService;
        }

        public ExternalServicesSettingsRepository ExternalServices_SettingsRepository { get; }

        public ConsultationMachineSettings LegalRecordsSettings => new ConsultationMachineSettings
        {
            Endpoint = AsyncHelper.RunSync(() => externalServicesSettingsService.GetExternalServiceSettings(LdiServiceNames.EcuadorEndpoint))
        };
    }
}
