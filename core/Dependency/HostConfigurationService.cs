using System;
using Peltafen.Compliance.LdiModule;
using Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador;

namespace Peltafen.Compliance.Dependency
{
    /// <summary>
    /// Finds the configured host source that answers a search.
    /// </summary>
    public class HostConfigurationService
    {
        public HostSourceDto FindSource(EcuadorAntecedentesPenalesPackSearchTerms terms)
        {
            throw new NotImplementedException("Outside search services");
        }

        public HostSourceDto FindSource(EcuadorProcesosJudicialesPackSearchTerms terms)
        {
            throw new NotImplementedException("Outside search services");
        }
    }
}
