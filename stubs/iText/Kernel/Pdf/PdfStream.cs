// Stand-in for iText 7's iText.Kernel.Pdf.PdfStream, as a page content stream: drawing on it goes under (before) or over the page content.
namespace iText.Kernel.Pdf
{
    public class PdfStream
    {
        internal PdfStream(PdfPage page, bool before)
        {
            Page = page;
            Before = before;
        }

        internal PdfPage Page { get; }

        internal bool Before { get; }
    }
}
