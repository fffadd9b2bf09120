using iText.IO.Font;
using iText.Kernel.Font;

namespace Peltafen.Compliance.Pdf
{
    /// <summary>
    /// Fonts of the project's PDF documents (Debian's fonts-noto-core; fonts-nanum for Korean text).
    /// </summary>
    public static class Resource
    {
        public const string NotoSansPath = "/usr/share/fonts/truetype/noto/NotoSans-Regular.ttf";
        public const string NotoSansBoldPath = "/usr/share/fonts/truetype/noto/NotoSans-Bold.ttf";
        public const string NanumGothicPath = "/usr/share/fonts/truetype/nanum/NanumGothic.ttf";
        public const string NanumGothicBoldPath = "/usr/share/fonts/truetype/nanum/NanumGothicBold.ttf";

        /// <summary>
        /// A new Noto Sans font on every call, as a font belongs to one document.
        /// </summary>
        public static PdfFont NotoSans => PdfFontFactory.CreateFont(NotoSansPath);

        public static PdfFont NotoSansBold => PdfFontFactory.CreateFont(NotoSansBoldPath);

        /// <summary>
        /// A new NanumGothic font for Korean text, which the standard Helvetica fonts cannot show: embedded with
        /// Identity-H encoding.
        /// </summary>
        public static PdfFont NanumGothic => PdfFontFactory.CreateFont(NanumGothicPath, PdfEncodings.IDENTITY_H);

        public static PdfFont NanumGothicBold => PdfFontFactory.CreateFont(NanumGothicBoldPath, PdfEncodings.IDENTITY_H);
    }
}
