/*
 * EF Core entity tying a person, by EntityId, to a batch control run through ControlRecordId, with
 * an alert flag and an optional evaluation result.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// A person evaluated in a batch control run.
    /// </summary>
    public class PersonControlRecord : Entity<long>
    {
        public long ControlRecordId { get; set; }
        [ForeignKey(nameof(ControlRecordId))]
        public virtual BatchControlRecord ControlRecord { get; set; }
        public long EntityId { get; set; }
        public bool HasAlert { get; set; }
        /// <summary>
        /// A nullable foreign key: a person without an evaluation result keeps null here, and the
        /// navigation property stays null.
        /// </summary>
        public long? EvaluationResultId { get; set; }
        [ForeignKey(nameof(EvaluationResultId))]
        public virtual PersonEvaluationResult EvaluationResult { get; set; }
    }
}
