/*
 * Read-only response wrapping the given list of sources; the reference is stored as passed, not
 * copied.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.Api
{
    public class GetSourcesResponse
    {
        public GetSourcesResponse(List<HostSource> sources)
        {
            Sources = sources;
        }

        public List<HostSource> Sources { get; }
    }
}
