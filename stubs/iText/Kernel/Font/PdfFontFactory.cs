// Stand-in for iText 7's iText.Kernel.Font.PdfFontFactory: creates a PdfFont for a standard font name or font file name.
using iText.IO.Font.Constants;
using iText.StandIn;

namespace iText.Kernel.Font
{
    public static class PdfFontFactory
    {
        public static PdfFont CreateFont() => CreateFont(StandardFonts.HELVETICA);

        public static PdfFont CreateFont(string fontProgram)
        {
            var (family, bold) = FontMap.Resolve(fontProgram);
            return new PdfFont(family, bold, fontProgram == StandardFonts.HELVETICA || fontProgram == StandardFonts.HELVETICA_BOLD);
        }

        /// <summary>
        /// A font with an encoding: a font file in Identity-H shows every character that the file has.
        /// </summary>
        public static PdfFont CreateFont(string fontProgram, string encoding) => CreateFont(fontProgram);
    }
}
