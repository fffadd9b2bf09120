/*
 * Gathers the options of a certificate for one stored evaluation.
 */
using System;
using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// Request of a certificate for a stored evaluation, with the data the certificate prints.
    /// </summary>
    public class CertificateInput
    {
        /// <summary>
        /// The Id of the stored evaluation the certificate is made for.
        /// </summary>
        public long Id { get; set; }
        public string Name { get; set; }
        public LocType LocType { get; set; }
        /// <summary>
        /// Both of these lists may hold several entries; each entry is one value of its enum.
        /// </summary>
        public List<GovernmentDataTypeFinancial> Financial { get; set; }
        public List<GovernmentDataTypeRiskiness> Riskiness { get; set; }
        public bool UnexpectedSearches { get; set; }
        public OccupationAreaType OccupationAreaType { get; set; }
        public string Initials { get; set; }
        public ComplianceReportType ComplianceReportType { get; set; }
        public string Institution { get; set; }
        /// <summary>
        /// This is nullable, so a certificate can be asked for without a process date.
        /// </summary>
        public DateTime? SuitabilityProcessDate { get; set; }
        public string GroupCompany { get; set; }
    }
}
