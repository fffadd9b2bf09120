/*
 * Entity of one evaluation. It holds who ran it and when, its result ids, the subject data, the
 * online search settings and the links of batch candidate evaluations. GetLastAsync finds the
 * latest evaluation of a document number. It resolves its own unit of work manager and repository
 * from the IoC container, so it can be called without injection, but it must run inside an active
 * unit of work to know the tenant.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// One evaluation (search) of a tenant user, with its header data. Matches, bulletins and the
    /// stored request JSON hang off it by EvaluationId.
    /// </summary>
    public class Evaluation : AuditedEntity<long>
    {
        /// <summary>
        /// TenantId is a plain int and the class has no tenant interface, so queries must filter it
        /// themselves, as GetLastAsync does.
        /// </summary>
        public int TenantId { get; set; }
        public long UserId { get; set; }
        public string UserName { get; set; }
        public DateTime EvaluatedOn { get; set; }
        /// <summary>
        /// A plain flag; the class does not implement ISoftDelete, so rows flagged here are not
        /// hidden by ABP's soft delete filter.
        /// </summary>
        public bool IsDeleted { get; set; }

        public int? ServiceKindId { get; set; }
        /// <summary>
        /// Name of the service kind, filled by the services when listing; not stored.
        /// </summary>
        [NotMapped]
        public string ServiceKind { get; set; }

        public int? SubjectTypeId { get; set; }
        /// <summary>
        /// The final, system and user result ids are nullable and stay null until a result is set.
        /// </summary>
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
        public string PdfFileId { get; set; }
        public long[] BulletinIds { get; set; }
        public string ExcelData { get; set; }
        public string[] MaterialKindNames { get; set; }
        public int MatchesCount { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new evaluation can take requested services without a null
        /// check.
        /// </summary>
        public ICollection<EvaluationRequestedService> Services { get; set; } = new List<EvaluationRequestedService>();

        /// <summary>
        /// HasComment and CommentCount are not stored; after a load they are false and 0 until code
        /// sets them.
        /// </summary>
        [NotMapped]
        public bool HasComment { get; set; }
        [NotMapped]
        public int CommentCount { get; set; }

        // Online evaluation (search) data.
        public string CompanyName { get; set; }
        public string[] RelatedItems { get; set; }
        public int MinimumRate { get; set; }
        public string DeviceId { get; set; }
        public string TimeZone { get; set; }
        public string RequesterAddress { get; set; }
        public long DurationInMilliseconds { get; set; }
        public string SearchCriteria { get; set; }
        public int ExactMatching { get; set; }
        public string[] LabelNames { get; set; }
        public int? CacheExpirationYears { get; set; }
        public int? HostId { get; set; }
        public long? SearchConfigurationId { get; set; }
        public string QueryLabels { get; set; }
        public string DocumentType { get; set; }
        public string DocumentNumber { get; set; }
        public string Gender { get; set; }
        public string FullAddress { get; set; }
        public string FiscalId { get; set; }
        public string NationalityText { get; set; }
        public int? NationalityId { get; set; }
        public int RowsNumber { get; set; }
        public int RowsNumberPEP { get; set; }

        // Batch (candidate) evaluations.
        public int CandidatTenantId { get; set; }
        public long? CandidatClientId { get; set; }
        public long? PreviousEvaluationId { get; set; }

        /// <summary>
        /// Foreign key of EvaluationClobData below, the row holding the request data; null when
        /// there is none.
        /// </summary>
        public long? EvaluationClobDataId { get; set; }
        public EvaluationClobData EvaluationClobData { get; set; }

        /// <summary>
        /// The last evaluation of the subject with the given document number, within the tenant of the current unit of work.
        /// </summary>
        public static async Task<Evaluation> GetLastAsync(string idToCheck)
        {
            // Both services are resolved as disposables and released by the using blocks when the
            // method returns.
            using (var unitOfWorkManager = IocManager.Instance.ResolveAsDisposable<IUnitOfWorkManager>())
            using (var repository = IocManager.Instance.ResolveAsDisposable<IRepository<Evaluation, long>>())
            {
                // The tenant comes from the current unit of work, so the caller must run inside
                // one.
                var tenantId = unitOfWorkManager.Object.Current.GetTenantId();
                // Ordering by Id descending makes FirstOrDefaultAsync take the most recently
                // inserted row for that DocumentNumber; rows 10 and 12 for the same number return
                // row 12, and no match returns null.
                return await repository.Object.GetAll()
                    .Where(e => e.DocumentNumber == idToCheck && e.TenantId == tenantId)
                    .OrderByDescending(e => e.Id)
                    .FirstOrDefaultAsync();
            }
        }
    }
}
