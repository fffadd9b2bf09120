/*
 * Holds the values the search form starts with.
 */
namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// Initial state of the search form.
    /// </summary>
    public class SearchViewModel
    {
        public int TenantId { get; set; }

        public int MaxResultCount { get; set; }

        public string FullName { get; set; }

        public string DocumentType { get; set; }

        public string DocumentNumber { get; set; }

        /// <summary>
        /// ExactMatching is an int rather than a bool, and is paired with MinimumRate.
        /// </summary>
        public int ExactMatching { get; set; }

        public int MinimumRate { get; set; }

        /// <summary>
        /// This is null when no nationality is set; NationalityText holds the shown name.
        /// </summary>
        public int? NationalityId { get; set; }

        public string Gender { get; set; }

        public string FullAddress { get; set; }

        public string FiscalId { get; set; }

        /// <summary>
        /// These two fields hold separate row counts, one of them for PEP results.
        /// </summary>
        public int RowsNumber { get; set; }

        public int RowsNumberPEP { get; set; }

        public string NationalityText { get; set; }

        /// <summary>
        /// IsTaxIdVisible decides whether the tax id field is shown on the form.
        /// </summary>
        public bool IsTaxIdVisible { get; set; }
    }
}
