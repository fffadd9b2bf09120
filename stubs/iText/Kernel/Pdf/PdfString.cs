// Stand-in for iText 7's iText.Kernel.Pdf.PdfString: a text value.
namespace iText.Kernel.Pdf
{
    public class PdfString
    {
        private readonly string value;

        public PdfString(string value)
        {
            this.value = value;
        }

        public string ToUnicodeString() => value;
    }
}
