/*
 * Entity of one match found by an evaluation, linked by EvaluationId and TenantId. It keeps the
 * raw search hit as JSON in Entry, many flattened fields of the matched record, and the batch
 * candidate fields. GetAllListAsync rebuilds Hit objects for an evaluation by deserializing Entry
 * alone. It takes no notice of the flattened fields, so only Entry must stay a valid Hit JSON for
 * it to work.
 */
using System;
using Abp.Domain.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Newtonsoft.Json;
using Peltafen.Compliance.LdiModule.SearchEngines;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// One match (hit) of an evaluation.
    /// </summary>
    public class EvaluationMatch : Entity<long>
    {
        public long EvaluationId { get; set; }
        /// <summary>
        /// The class has no tenant interface, so queries filter TenantId themselves, as
        /// GetSourcesAsync in LdiEvaluationMatchResult does.
        /// </summary>
        public int TenantId { get; set; }

        /// <summary>
        /// JSON of the search hit.
        /// </summary>
        public string Entry { get; set; }
        /// <summary>
        /// Newline-separated JSON arrays of the matched terms.
        /// </summary>
        public string TermTexts { get; set; }
        public string Motto { get; set; }

        /// <summary>
        /// The source of the match. Only its SourceName is stored; a string converts to it.
        /// </summary>
        public HostSourceDto Source { get; set; }
        public string SourceId { get; set; }
        public DateTime? SourceUtcTime { get; set; }

        public HostKind HostKind { get; set; }
        public DateTime? PrimaryDate { get; set; }
        public DateTime? SecundaryDate { get; set; }
        public string Biography { get; set; }
        public string AlternativeKind { get; set; }
        public string Name { get; set; }
        public string TaxId { get; set; }
        public string ListName { get; set; }
        public EvaluationMatchResult MatchResult { get; set; }
        public EvaluationMatchAttributes Attributes { get; set; }

        public string Address { get; set; }
        public DateTime? BirthDate { get; set; }
        public string BirthPlace { get; set; }
        public long? BulletinId { get; set; }
        public string Category { get; set; }
        public string Code { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentType { get; set; }
        public string EntityType { get; set; }
        public DateTime? EstablishmentDate { get; set; }
        public string FullName { get; set; }
        public string Justification { get; set; }
        public string Label { get; set; }
        public string Logo { get; set; }
        public string MatchReasons { get; set; }
        public string CategoryIcon { get; set; }
        public string CurrentUserName { get; set; }
        public string[] RelatedItems { get; set; }
        public DateTime? CurrentUserUtcTime { get; set; }
        public string Nationality { get; set; }
        public string Positions { get; set; }
        public string QueryLabels { get; set; }
        public int Rate { get; set; }
        public string Result { get; set; }
        public string Severity { get; set; }
        public string Customer { get; set; }
        public string CustomerType { get; set; }
        public string CreditName { get; set; }
        public string CreditType { get; set; }
        public string TributaryId { get; set; }
        public DateTime? FavoriteTime { get; set; }
        public string EmailAddress { get; set; }
        public string EntitySource { get; set; }
        public string EntitySourceId { get; set; }
        public bool IsPep { get; set; }
        public string LastName { get; set; }
        public string MaternalLastName { get; set; }
        public string KnownAs { get; set; }
        public string IgjPersonId { get; set; }
        public string IgjSociedadId { get; set; }
        public string Title { get; set; }

        // Batch (candidate) data.
        public long? CandidatExtClientId { get; set; }
        public string CandidatBirthName { get; set; }
        public string CandidatReportedName { get; set; }

        /// <summary>
        /// The hits stored with the matches of an evaluation.
        /// </summary>
        public static async Task<List<Hit>> GetAllListAsync(long evaluationId)
        {
            // The repository is resolved as a disposable and released by the using block once the
            // list is built.
            using (var repository = IocManager.Instance.ResolveAsDisposable<IRepository<EvaluationMatch, long>>())
            {
                // Loads every match of the evaluation into memory in one query before any
                // deserializing.
                var matches = await repository.Object.GetAllListAsync(m => m.EvaluationId == evaluationId);

                // Gives one Hit per match in the order the repository returned them, and an empty
                // list when the evaluation has no matches. Each Entry must hold Hit JSON, since
                // JsonConvert throws on a null Entry.
                return matches.Select(m => JsonConvert.DeserializeObject<Hit>(m.Entry)).ToList();
            }
        }
    }
}
