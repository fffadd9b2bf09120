// Stand-in for iText 7's iText.Kernel.Pdf.PdfVersion: the version written in the PDF header.
namespace iText.Kernel.Pdf
{
    public class PdfVersion
    {
        public static readonly PdfVersion PDF_1_3 = new PdfVersion(13);

        private PdfVersion(int number)
        {
            Number = number;
        }

        /// <summary>
        /// PdfSharpCore's form: 13 for PDF 1.3.
        /// </summary>
        internal int Number { get; }
    }
}
