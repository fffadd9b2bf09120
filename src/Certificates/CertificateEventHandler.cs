using iText.Kernel.Events;
using Peltafen.Compliance.Pdf;
using static Peltafen.Compliance.Pdf.DocColors;

namespace Peltafen.Compliance.LdiModule.Certificates
{
    /// <summary>
    /// On every page, paints a filled band near the top, drawn underneath the page content.
    /// </summary>
    public class CertificateEventHandler : IEventHandler
    {
        public void HandleEvent(Event currentEvent)
        {
            const float tmargin = 9;
            // The band runs from 9 to 40 units below the top edge, across the full page width.
            const float ysize = 31;
            var ev = (PdfDocumentEvent)currentEvent;
            var pdfCanvas = new iText.Kernel.Pdf.Canvas.PdfCanvas(
                ev.GetPage().NewContentStreamBefore(), ev.GetPage().GetResources(), ev.GetDocument());
            // The colour is set before the path, and the state saved around it, so the band colour
            // does not carry into the page content drawn afterwards.
            pdfCanvas.SaveState().SetFillColor(PrimaryBack)
                .Rectangle(0, Units.H(ev.GetPage().GetPageSize()) - tmargin - ysize,
                                Units.W(ev.GetPage().GetPageSize()), ysize)
                .Fill()
                .RestoreState();
        }
    }
}
