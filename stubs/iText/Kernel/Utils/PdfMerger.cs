// Stand-in for iText 7's iText.Kernel.Utils.PdfMerger: copies pages of a document opened from a PdfReader into the output document.
using iText.Kernel.Pdf;

namespace iText.Kernel.Utils
{
    public class PdfMerger
    {
        private readonly PdfDocument destination;

        public PdfMerger(PdfDocument destination)
        {
            this.destination = destination;
        }

        /// <summary>
        /// Copies pages fromPage..toPage (1-based, inclusive) of <paramref name="from"/>.
        /// </summary>
        public PdfMerger Merge(PdfDocument from, int fromPage, int toPage)
        {
            for (var i = fromPage; i <= toPage; i++)
                destination.AddCopiedPage(from.Document.Pages[i - 1]);
            return this;
        }
    }
}
