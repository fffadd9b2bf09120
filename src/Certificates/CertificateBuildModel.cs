/*
 * Carries everything CertificateService.BuildPdfCertificate reads to render one certificate; the
 * match and source lists start empty and the tenant name starts as an empty string rather than
 * null.
 */
using System.Collections.Generic;
using Peltafen.Compliance.LdiModule.Configuration.Dto;
using Peltafen.Compliance.LdiModule.Search;

namespace Peltafen.Compliance.LdiModule.Certificates
{
    public class CertificateBuildModel
    {
        public string LogoPath { get; set; }
        public CertificateInput Input { get; set; }
        public Evaluation Evaluation { get; set; }
        public EvaluationClobData EvaluationClobData { get; set; }
        public List<EvaluationMatch> Matches { get; set; } = new List<EvaluationMatch>();
        public List<HostSourceDto> Sources { get; set; } = new List<HostSourceDto>();
        public string TenantName { get; set; } = "";
    }
}
