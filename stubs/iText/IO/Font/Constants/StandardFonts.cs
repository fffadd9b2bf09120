// Stand-in for iText 7's iText.IO.Font.Constants.StandardFonts: the standard font names; PdfFontFactory maps them to a system font.
namespace iText.IO.Font.Constants
{
    public static class StandardFonts
    {
        public const string HELVETICA = "Helvetica";

        public const string HELVETICA_BOLD = "Helvetica-Bold";
    }
}
