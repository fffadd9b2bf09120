// Stand-in for iText 7's iText.Kernel.Pdf.PdfResources: a page's resources (PdfSharpCore keeps them itself; passed through only).
namespace iText.Kernel.Pdf
{
    public class PdfResources
    {
        internal PdfResources(PdfPage page)
        {
            Page = page;
        }

        internal PdfPage Page { get; }
    }
}
