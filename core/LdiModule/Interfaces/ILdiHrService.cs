using System.Threading.Tasks;
using Peltafen.Compliance.LdiModule.Batch;

namespace Peltafen.Compliance.LdiModule.Interfaces
{
    /// <summary>
    /// Refreshes the data of sources held in Elasticsearch.
    /// </summary>
    public interface ILdiHrService
    {
        Task EjecutarProceso(SourceType[] sources, TipoProceso tipoProceso);
    }
}
