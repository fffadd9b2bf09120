using System.Collections.Generic;
using Peltafen.Compliance.LdiModule.SearchEngines;

namespace Peltafen.Compliance.LdiModule.Api
{
    public class EvaluationResponse
    {
        public List<Hit> Matches { get; set; }
    }
}
