/*
 * Serves the tenant-side screens for batch control alerts: reading alerts, their attachments and
 * the evaluations behind them, recording an alert's treatment, and renaming or deleting
 * attachments. Every public method first reads the current tenant id and loads its entity through
 * a query filtered by that id, throwing a plain Exception when nothing matches, so a record of
 * another tenant looks the same as a missing one. Attachments are scoped through alert, then batch
 * control, then TenantId, while evaluations are scoped by CandidatTenantId. Changes go back
 * through the injected repositories, with no shared state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.IO.Extensions;
using Abp.MultiTenancy;
using Abp.Timing;
using Abp.Extensions;
using Abp.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.Dto;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore.Extensions;
using Peltafen.Compliance.LdiModule.Evaluations;
using Peltafen.Compliance.LdiModule.Parsers;
using Peltafen.Compliance.LdiModule.Search;
using Peltafen.Compliance.Storage;

namespace Peltafen.Compliance.LdiModule.Batch
{
    [AbpAuthorize("Ldi.Tenant.Ui")]
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public partial class LdiBatchAlertsApplicationService : LdiApplicationServiceBase, ILdiBatchAlertsApplicationService
    {
        /// <summary>
        /// Used only by the alert, attachment, evaluation, match and tag repositories below it in
        /// this class; the binary object, temp file cache and tag members are stored by the
        /// constructor but not read by any method here.
        /// </summary>
        private readonly IBinaryObjectManager _binaryObjectManager;
        private readonly ITempFileCacheManager _tempFileCacheManager;
        private readonly IRepository<Evaluation, long> _evaluationRepository;
        private readonly IRepository<EvaluationMatch, long> _evaluationMatchRepository;
        private readonly IRepository<SourceKindBatchControlAlert, string> _sourceKindBatchControlAlertRepository;
        private readonly IRepository<SourceKindBatchControlAlertAttachment, long> _sourceKindBatchControlAlertAttachmentRepository;
        private readonly IRepository<Tag, long> _tagRepository;

        public LdiBatchAlertsApplicationService(
            IBinaryObjectManager binaryObjectManager,
            ITempFileCacheManager tempFileCacheManager,
            IRepository<Evaluation, long> evaluationRepository,
            IRepository<EvaluationMatch, long> evaluationMatchRepository,
            IRepository<SourceKindBatchControlAlert, string> sourceKindBatchControlAlertRepository,
            IRepository<SourceKindBatchControlAlertAttachment, long> sourceKindBatchControlAlertAttachmentRepository,
            IRepository<Tag, long> tagRepository
            )
        {
            // Plain assignments; the container supplies every dependency, and no argument is
            // checked for null.
            _binaryObjectManager = binaryObjectManager;
            _tempFileCacheManager = tempFileCacheManager;
            _evaluationRepository = evaluationRepository;
            _evaluationMatchRepository = evaluationMatchRepository;
            _sourceKindBatchControlAlertRepository = sourceKindBatchControlAlertRepository;
            _sourceKindBatchControlAlertAttachmentRepository = sourceKindBatchControlAlertAttachmentRepository;
            _tagRepository = tagRepository;
        }

        [HttpPost]
        public async Task DeleteAlertAttachment(EntityDto<long> input)
        {
            // Attachments carry no tenant id of their own, so the filter reaches it through the
            // owning alert's batch control.
            var tenantId = GetCurrentTenantId();

            var attachment = await _sourceKindBatchControlAlertAttachmentRepository.FirstOrDefaultAsync(f =>
                    f.Id == input.Id && f.SourceKindBatchControlAlert.SourceKindBatchControl
                        .TenantId == tenantId) ??
                             throw new Exception($"attachment {input.Id} not found.");

            await this._sourceKindBatchControlAlertAttachmentRepository.DeleteAsync(attachment);
        }

        [HttpGet]
        public async Task<EvaluationDetailsMatches> GetEvaluationDetailsMatches(long evaluationId)
        {
            // The tenant check uses the evaluation's CandidatTenantId; the match details are then
            // built by GetEvaluationMatchesInternal from the entity already loaded.
            var tenantId = GetCurrentTenantId();

            var eval = await this._evaluationRepository.FirstOrDefaultAsync(f =>
                           f.Id == evaluationId && f.CandidatTenantId == tenantId) ??
                       throw new Exception($"evaluation {evaluationId} not found.");

            return await this.GetEvaluationMatchesInternal(eval);
        }

        [HttpGet]
        public async Task<EvaluationDto[]> GetEvaluationHistory(long fromEvaluationId)
        {
            var tenantId = GetCurrentTenantId();

            var eval = await this._evaluationRepository.FirstOrDefaultAsync(f =>
                           f.Id == fromEvaluationId && f.CandidatTenantId == tenantId) ??
                       throw new Exception($"evaluation {fromEvaluationId} not found.");
            // Collects the starting id plus every ancestor id by following PreviousEvaluationId,
            // one lookup per step. For 30 with previous 20 and 20 with previous 10, affectedIds
            // becomes 30, 20, 10.
            var affectedIds = new List<long>(new[] { eval.Id });
            var findParentId = eval.PreviousEvaluationId;
            while (findParentId != null)
            {
                affectedIds.Add(findParentId.Value);
                // Ancestors are fetched by id alone with no tenant filter; the tenant filter is
                // applied only in the final query.
                var parentEval = await _evaluationRepository.GetAsync(findParentId.Value);
                findParentId = parentEval.PreviousEvaluationId;
            }

            // One query loads the whole chain, so ancestors of another tenant are dropped. The
            // query has no OrderBy, so the array follows database order, not chain order.
            return (from e in await this._evaluationRepository.GetAll().Where(f => affectedIds.Contains(f.Id) && f.CandidatTenantId == tenantId).ToArrayAsync()
                    select ObjectMapper.Map<EvaluationDto>(e)).ToArray();
        }

        /// <summary>
        /// Unlike GetEvaluationHistory, the starting evaluation is left out and results come in
        /// walking order, newest ancestor first.
        /// </summary>
        public async Task<EvaluationDto[]> GetMoreEvaluationHistory(long fromEvaluationId)
        {
            var tenantId = GetCurrentTenantId();

            var eval = await this._evaluationRepository.FirstOrDefaultAsync(f =>
                           f.Id == fromEvaluationId && f.CandidatTenantId == tenantId) ??
                       throw new Exception($"evaluation {fromEvaluationId} not found.");

            var results = new List<EvaluationDto>();

            // The walk continues through ancestors of other tenants but adds only those of the
            // current tenant.
            while (eval.PreviousEvaluationId != null)
            {
                eval = await this._evaluationRepository.GetAsync(eval.PreviousEvaluationId.Value);

                if (eval.CandidatTenantId == tenantId)
                    results.Add(ObjectMapper.Map<EvaluationDto>(eval));
            }

            return results.ToArray();
        }

        [HttpGet]
        public async Task<SourceKindBatchControlAlertDto> GetSourceKindBatchAlert(EntityDto<string> input)
        {
            var tenantId = GetCurrentTenantId();

            // Alerts are scoped through their batch control's TenantId.
            var alert = await this._sourceKindBatchControlAlertRepository.FirstOrDefaultAsync(f =>
                            f.Id == input.Id && f.SourceKindBatchControl.TenantId == tenantId) ??
                        throw new Exception($"alert {input.Id} not found.");
            return ObjectMapper.Map<SourceKindBatchControlAlertDto>(alert);
        }

        [HttpGet]
        public async Task<FileDto> GetSourceKindBatchAlertAttachmentFileDto(EntityDto<long> input)
        {
            var tenantId = GetCurrentTenantId();

            var attachment = await _sourceKindBatchControlAlertAttachmentRepository.FirstOrDefaultAsync(f =>
                    f.Id == input.Id && f.SourceKindBatchControlAlert.SourceKindBatchControl
                        .TenantId == tenantId) ??
                             throw new Exception($"attachment {input.Id} not found.");

            // The stored Content goes through ccAservice.BytesToString, and its result becomes the
            // FileContent of the returned FileDto.
            var content = this.ccAservice.BytesToString
                (attachment.Content);

            return new FileDto
            {
                FileContent = content,
                FileName = attachment.FileName,
                MultipartContentType = attachment.AttachmentMimeType
            };
        }

        [HttpGet]
        public async Task<SourceKindBatchControlAlertAttachmentDto> GetSourceKindBatchAlertAttachmentForEdit(
            EntityDto<long> input)
        {
            var tenantId = GetCurrentTenantId();

            var attach = await _sourceKindBatchControlAlertAttachmentRepository.FirstOrDefaultAsync(f =>
                    f.Id == input.Id && f.SourceKindBatchControlAlert.SourceKindBatchControl
                        .TenantId == tenantId) ??
                         throw new Exception($"attachment {input.Id} not found.");
            return ObjectMapper.Map<SourceKindBatchControlAlertAttachmentDto>(attach);
        }

        [HttpGet]
        public async Task<SourceKindBatchControlAlertAttachmentDto[]> GetSourceKindBatchAlertAttachments(
            string alertId)
        {
            var tenantId = GetCurrentTenantId();

            // Loaded first only to prove the alert belongs to the tenant; an unknown or foreign id
            // throws before any attachment is read.
            var alert = await this._sourceKindBatchControlAlertRepository.FirstOrDefaultAsync(f =>
                            f.Id == alertId && f.SourceKindBatchControl.TenantId == tenantId) ??
                        throw new Exception($"alert {alertId} not found.");

            // Flattens the alert's attachment collection into one array; an alert with no
            // attachments gives an empty array.
            var attachments =
                await this._sourceKindBatchControlAlertRepository
                    .GetAllIncluding(f => f.SourceKindBatchControlAlertAttachments).Where(f => f.Id == alert.Id)
                    .SelectMany(f => f.SourceKindBatchControlAlertAttachments).ToArrayAsyncSafe();

            return ObjectMapper.Map<SourceKindBatchControlAlertAttachmentDto[]>(attachments);
        }

        [HttpPost]
        public async Task<SourceKindBatchControlAlertDto> RegisterAlertTreatment(SourceKindBatchControlAlertInput input)
        {
            var tenantId = GetCurrentTenantId();

            // Scoped through the evaluation's CandidatTenantId rather than the batch control, and
            // includes EvaluationClobData because its CandidatClientName is read below.
            var alert = await this._sourceKindBatchControlAlertRepository
                    .GetAllIncluding(a => a.Evaluation.EvaluationClobData)
                    .Where(f => f.Id == input.Id && f.Evaluation.CandidatTenantId == tenantId)

                    .FirstOrDefaultAsync()
                ?? throw new Exception($"alert {input.Id} not found.");

            var evaluation = alert.Evaluation;

            // Labels and the traceability subject are registered before the alert is saved, so
            // they are sent even if a later step throws.
            this.ccAservice.InsertUpdateLabels(evaluation.CandidatTenantId, evaluation.EvaluationClobData.CandidatClientName, input.Labels);

            this.ccAservice.RegisterTraceabilitySubject(input.ObjectId, evaluation.CandidatTenantId,
                evaluation.EvaluationClobData.CandidatClientName, evaluation.CandidatClientId);

            // An ObjectId of 0 is stored as null rather than as a zero reference.
            alert.ObjectId = input.ObjectId == 0 ? null : input.ObjectId;
            alert.TypeCode = input.TypeCode;
            alert.ReportCheck = input.ReportCheck;
            alert.ContractCheck = input.ContractCheck;
            alert.TreatmentStatus = input.TreatmentStatus;
            alert.TreatmentRetentionDate = input.TreatmentRetentionDate;
            alert.TreatmentConclusionDate = input.TreatmentConclusionDate;

            await this._sourceKindBatchControlAlertRepository.UpdateAsync(alert);

            // Only input matches with a CandidatClientId are kept. The name goes to BirthName when
            // a birth date is present, otherwise to ReportedName, and a null IdInternal becomes 0.
            // For example, NameValue X with a birth date gives BirthName X and ReportedName null.
            foreach (var currentMatch in input.Matches.Where(f => f.CandidatClientId != null)
                .Select(f=>new OnLineEvaluationInputMatch
                {
                    IdExternal = f.IdExternal,
                    IdReportedClient = f.CandidatClientId,
                    BirthName = f.BirthDateValue !=null ? f.NameValue : null,
                    ReportedName = f.BirthDateValue == null ? f.NameValue : null,
                    IdInternal = f.IdInternal ?? 0
                }).ToArray() )
            {
                // A match is updated only when evaluation, client id and internal id all agree;
                // any other input match is silently skipped.
                var storedEvaluationMatch = await this._evaluationMatchRepository.FirstOrDefaultAsync(f =>
                    f.EvaluationId == evaluation.Id &&
                    f.CandidatExtClientId == currentMatch.IdReportedClient &&
                    f.Id == currentMatch.IdInternal);

                if (storedEvaluationMatch == null) continue;

                // For a physical person both names are written, so the one left null in the
                // mapping above clears the stored value. For X with a birth date, the stored birth
                // name becomes X and the reported name becomes null.
                if (alert.TypeCode == EvaluationBatchOrStreamPerson.TypeCdePhysicalPerson)
                {
                    storedEvaluationMatch.CandidatBirthName = currentMatch.BirthName;
                    storedEvaluationMatch.CandidatReportedName = currentMatch.ReportedName;
                }
                else
                {
                    // Other types keep their stored birth name, but the reported name is still
                    // overwritten, so an input with a birth date sets it to null.
                    storedEvaluationMatch.CandidatReportedName = currentMatch.ReportedName;
                }

                await this._evaluationMatchRepository.UpdateAsync(storedEvaluationMatch);
            }

            // Maps the alert as updated in memory; the match changes are not part of the returned
            // DTO.
            return ObjectMapper.Map<SourceKindBatchControlAlertDto>(alert);
        }

        [HttpPost]
        public async Task UpdateAlertAttachment(SourceKindBatchControlAlertAttachmentEditInput input)
        {
            var tenantId = GetCurrentTenantId();

            var attachment = await _sourceKindBatchControlAlertAttachmentRepository.FirstOrDefaultAsync(f =>
                    f.Id == input.AttachmentId && f.SourceKindBatchControlAlert.SourceKindBatchControl
                        .TenantId == tenantId) ??
                             throw new Exception($"attachment {input.AttachmentId} not found.");

            // Only the file name changes; content and MIME type stay as stored.
            attachment.FileName = input.FileName;

            await this._sourceKindBatchControlAlertAttachmentRepository.UpdateAsync(attachment);
        }
    }
}
