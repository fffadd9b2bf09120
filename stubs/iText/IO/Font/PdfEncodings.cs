// Stand-in for iText 7's iText.IO.Font.PdfEncodings: the encoding names that PdfFontFactory takes.
namespace iText.IO.Font
{
    public static class PdfEncodings
    {
        public const string IDENTITY_H = "Identity-H";
    }
}
