// Stand-in for iText 7's iText.Kernel.Pdf.PdfReader: names the PDF file that a PdfDocument opens for reading (pages to merge).
namespace iText.Kernel.Pdf
{
    public class PdfReader
    {
        public PdfReader(string filename)
        {
            Filename = filename;
        }

        internal string Filename { get; }
    }
}
