using System;
using System.Collections.Generic;
using iText.Layout.Element;

namespace Peltafen.Compliance.LdiModule.PdfSettings.Templates
{
    /// <summary>
    /// The card of one group of information sources in the certificate.
    /// </summary>
    public static class CertificateCardTemplate
    {
        public static Cell AddCardCertificate(this Cell cell, List<EvaluationMatch> matches, List<HostSourceDto> sources, string title)
        {
            throw new NotImplementedException("PDF documents");
        }
    }
}
