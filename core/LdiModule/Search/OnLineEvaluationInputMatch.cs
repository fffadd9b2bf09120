/*
 * Holds one match of an online evaluation. It keeps the search engine's Hit beside flat fields
 * holding the person or entity data, the source and its time, the credit data and the user's notes
 * on the match.
 */
using System;
using Peltafen.Compliance.LdiModule.SearchEngines;

namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// One match of an online evaluation, with the fields stored on EvaluationMatch.
    /// </summary>
    public class OnLineEvaluationInputMatch
    {
        public long Id { get; set; }

        public string[] LabelNames { get; set; }

        /// <summary>
        /// The Hit as the search engine returned it; the fields below are kept as separate values.
        /// </summary>
        public Hit Hit { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// Dates here are nullable, so a missing date stays null rather than falling back to a
        /// default.
        /// </summary>
        public DateTime? BirthDate { get; set; }

        public string BirthPlace { get; set; }

        /// <summary>
        /// This is null when the match does not come from a bulletin.
        /// </summary>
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

        /// <summary>
        /// Unlike the other times here, these two are named as UTC.
        /// </summary>
        public DateTime? CurrentUserUtcTime { get; set; }

        public string Nationality { get; set; }

        public string Positions { get; set; }

        public string QueryLabels { get; set; }

        /// <summary>
        /// Rate is a whole number, and Severity and Result are kept as free text.
        /// </summary>
        public int Rate { get; set; }

        public string Result { get; set; }

        public string Severity { get; set; }

        public string Source { get; set; }

        public string SourceId { get; set; }

        public DateTime? SourceUtcTime { get; set; }

        public string Customer { get; set; }

        public string CustomerType { get; set; }

        public string CreditName { get; set; }

        public string CreditType { get; set; }

        public string TributaryId { get; set; }

        public DateTime? FavoriteTime { get; set; }

        public string EmailAddress { get; set; }

        public string EntitySource { get; set; }

        public string EntitySourceId { get; set; }

        /// <summary>
        /// IsPep is a plain bool, so a match that does not send it reads as false.
        /// </summary>
        public bool IsPep { get; set; }

        public string LastName { get; set; }

        public string MaternalLastName { get; set; }

        public string KnownAs { get; set; }

        public string IgjPersonId { get; set; }

        public string IgjSociedadId { get; set; }

        public string Title { get; set; }

        // Batch alert treatment: the stored match it updates and the names to write.
        public string IdExternal { get; set; }

        /// <summary>
        /// Of these two ids, only this one is nullable; IdInternal reads 0 when it is not sent.
        /// </summary>
        public long? IdReportedClient { get; set; }

        public string BirthName { get; set; }

        public string ReportedName { get; set; }

        public long IdInternal { get; set; }
    }
}
