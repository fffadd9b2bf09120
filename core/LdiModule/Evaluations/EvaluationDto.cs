/*
 * Flat copy of an evaluation's header, result ids, audit times and user ids. AutoMapFrom lets
 * ABP's AutoMapper map an Evaluation to it by matching property names, so a property renamed on
 * either side silently stops being copied.
 */
using System;
using Abp.AutoMapper;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    [AutoMapFrom(typeof(Evaluation))]
    public class EvaluationDto
    {
        public long Id { get; set; }
        public int TenantId { get; set; }
        public long UserId { get; set; }
        public string UserName { get; set; }
        public int? ServiceKindId { get; set; }
        /// <summary>
        /// Maps from the unstored ServiceKind of Evaluation, so it is null unless that name was
        /// filled before mapping.
        /// </summary>
        public string ServiceKind { get; set; }
        public int? SubjectTypeId { get; set; }
        public int? FinalResultId { get; set; }
        public int? SystemResultId { get; set; }
        public int? UserResultId { get; set; }
        public string Sabun { get; set; }
        public string Birthday { get; set; }
        public string BusinessNo { get; set; }
        public string Name { get; set; }
        public string NameTitle { get; set; }
        public string HostCode { get; set; }
        public string HostName { get; set; }
        public DateTime EvaluatedOn { get; set; }
        public string PdfFileId { get; set; }
        /// <summary>
        /// CreationTime through LastModifierUserId come from AuditedEntity, the base class of
        /// Evaluation.
        /// </summary>
        public DateTime CreationTime { get; set; }
        public long? CreatorUserId { get; set; }
        public DateTime? LastModificationTime { get; set; }
        public long? LastModifierUserId { get; set; }
    }
}
