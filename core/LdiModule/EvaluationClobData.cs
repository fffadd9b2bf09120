/*
 * Entity of an evaluation's stored request data, with the occupation area and candidate client
 * name kept beside it. GetByIdAsync loads one row by id from a repository that it resolves from
 * the IoC container itself, so it needs no injection.
 */
using Abp.Domain.Entities;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// The JSON of an evaluation's request, stored under the evaluation's own Id.
    /// </summary>
    public class EvaluationClobData : Entity<long>
    {
        public int TenantId { get; set; }
        public string Data { get; set; }
        public OccupationAreaType? OccupationAreaType { get; set; }
        public string CandidatClientName { get; set; }

        public static async Task<EvaluationClobData> GetByIdAsync(long id)
        {
            // The repository is resolved as a disposable and released by the using block after the
            // read.
            using (var repository = IocManager.Instance.ResolveAsDisposable<IRepository<EvaluationClobData, long>>())
            {
                // Returns null when no row has that id, where ABP's GetAsync would throw.
                return await repository.Object.FirstOrDefaultAsync(id);
            }
        }
    }
}
