using System;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Service kind (서비스 형태) of an evaluation.
    /// </summary>
    public class LdiServiceKind : Entity<int>
    {
        public string Name { get; set; }

        /// <summary>
        /// The service kind of an evaluation, derived from the evaluation itself; never null.
        /// </summary>
        public static LdiServiceKind GetByEvaluationServiceId(Evaluation evaluation)
        {
            throw new NotImplementedException("Online evaluations");
        }
    }
}
