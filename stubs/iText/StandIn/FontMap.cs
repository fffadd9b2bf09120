// Part of the iText 7 stand-in: maps iText font names to fonts installed here (Helvetica has no font file, so DejaVu Sans;
// Korean text NanumGothic).
using System;
using System.IO;
using System.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace iText.StandIn
{
    internal static class FontMap
    {
        internal const string Sans = "DejaVu Sans";

        private const string NotoSans = "Noto Sans";
        private const string NotoSansFile = "/usr/share/fonts/truetype/noto/NotoSans-Regular.ttf";

        /// <summary>
        /// "Helvetica", "Helvetica-Bold", a family name or a font file name: Noto names give Noto Sans when it is installed
        /// (fonts-noto-core), everything else DejaVu Sans (fonts-dejavu-core); a name with "Bold" gives the bold face.
        /// </summary>
        internal static (string Family, bool Bold) Resolve(string name)
        {
            name ??= string.Empty;
            var bold = name.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0;
            var noto = name.IndexOf("Noto", StringComparison.OrdinalIgnoreCase) >= 0 && File.Exists(NotoSansFile);
            return (noto ? NotoSans : Sans, bold);
        }

        private const string Hangul = "NanumGothic";
        private const string HangulFile = "/usr/share/fonts/truetype/nanum/NanumGothic.ttf";

        /// <summary>
        /// Neither DejaVu Sans nor Noto Sans has Hangul: text with Korean letters takes NanumGothic (fonts-nanum) when it is installed.
        /// </summary>
        internal static string For(string family, string text) =>
            text != null && text.Any(c => c >= '\u1100' && c <= '\u11FF' || c >= '\u3130' && c <= '\u318F' || c >= '\uAC00' && c <= '\uD7A3')
                && File.Exists(HangulFile) ? Hangul : family;

        internal static XFont ToXFont(string family, bool bold, double size) =>
            new XFont(family, size, bold ? XFontStyle.Bold : XFontStyle.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
    }
}
