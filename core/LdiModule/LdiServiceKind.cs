using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Service kind (서비스 형태) of an evaluation.
    /// </summary>
    public class LdiServiceKind : Entity<int>
    {
        public string Name { get; set; }

        /// <summary>
        /// The service kind of an evaluation, the row of its ServiceKindId, else derived from the evaluation
        /// itself (its id as the name); never null.
        /// </summary>
        public static LdiServiceKind GetByEvaluationServiceId(Evaluation evaluation)
        {
            using (var repository = IocManager.Instance.ResolveAsDisposable<IRepository<LdiServiceKind>>())
            {
                return repository.Object.FirstOrDefault(x => x.Id == evaluation.ServiceKindId)
                    ?? new LdiServiceKind { Id = evaluation.ServiceKindId ?? 0, Name = evaluation.ServiceKindId?.ToString() ?? string.Empty };
            }
        }
    }
}
