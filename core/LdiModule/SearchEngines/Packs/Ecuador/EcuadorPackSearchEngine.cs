using System;
using System.Threading.Tasks;
using Peltafen.Compliance.LdiModule.SearchEngines.SettingsModels;

namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador
{
    /// <summary>
    /// The Ecuador pack searches of the LDI API.
    /// </summary>
    public static class EcuadorPackSearchEngine
    {
        public static EcuadorAntecedentesPenalesPackSearchResult DoAntecedentesPenales(TSearchEngineSettings settings)
        {
            throw new NotImplementedException("Outside search services");
        }

        public static Task<EcuadorProcesosJudicialesPackSearchResult> DoProcesosJudicialesAsync(string identification)
        {
            throw new NotImplementedException("Outside search services");
        }
    }
}
