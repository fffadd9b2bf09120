// Stand-in for iText 7's iText.Kernel.Events.PdfDocumentEvent: START_PAGE when a page is added, END_PAGE for every page when the document closes.
using iText.Kernel.Pdf;

namespace iText.Kernel.Events
{
    public class PdfDocumentEvent : Event
    {
        public const string START_PAGE = "StartPdfPage";

        public const string END_PAGE = "EndPdfPage";

        private readonly PdfPage page;

        internal PdfDocumentEvent(PdfPage page)
        {
            this.page = page;
        }

        public PdfPage GetPage() => page;

        public PdfDocument GetDocument() => page.GetDocument();
    }
}
