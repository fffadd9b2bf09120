using System;
using Peltafen.Compliance.LdiModule;

namespace Peltafen.Compliance.Dependency
{
    /// <summary>
    /// Makes the HTTP clients that call a host source.
    /// </summary>
    public class HttpClientService
    {
        public SourceHttpClient CreateForSource(HostSourceDto source, LdiModule.SearchEngines.Packs.Ecuador.Sources.ProcesosPenales.Uri uri)
        {
            throw new NotImplementedException("Outside search services");
        }

        public SourceHttpClient CreateForSource(HostSourceDto source, LdiModule.SearchEngines.Packs.Ecuador.Sources.ProcesosJudiciales.Uri uri)
        {
            throw new NotImplementedException("Outside search services");
        }
    }
}
