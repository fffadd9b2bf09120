using System.Collections.Generic;
using System.Linq;
using iText.Layout.Element;

namespace Peltafen.Compliance.LdiModule.PdfSettings.Templates
{
    /// <summary>
    /// The card of one group of information sources in the certificate: its title, then each source
    /// with the number of its matches.
    /// </summary>
    public static class CertificateCardTemplate
    {
        public static Cell AddCardCertificate(this Cell cell, List<EvaluationMatch> matches, List<HostSourceDto> sources, string title)
        {
            cell.Add(new Paragraph(title).SetBold().SetFontSize(11));
            foreach (var source in sources)
                cell.Add(new Paragraph($"{source.FriendlyName ?? source.SourceName}: {matches.Count(m => m.Source?.Id == source.Id)}").SetFontSize(9));
            return cell;
        }
    }
}
