// Stand-in for iText 7's iText.Kernel.Font.PdfFont: a font face (family and weight) without a size, measured with PdfSharpCore.
using System.Linq;
using iText.StandIn;
using PdfSharpCore.Drawing;

namespace iText.Kernel.Font
{
    public class PdfFont
    {
        internal PdfFont(string family, bool bold, bool standard = false)
        {
            Family = family;
            Bold = bold;
            Standard = standard;
        }

        internal string Family { get; }

        internal bool Bold { get; }

        /// <summary>
        /// A standard Type 1 font (Helvetica) in WinAnsi encoding, as iText makes it.
        /// </summary>
        internal bool Standard { get; }

        /// <summary>
        /// The characters that the font's encoding has: like iText, a standard font drops the ones outside WinAnsi (Hangul,
        /// for one), which are then neither drawn nor measured.
        /// </summary>
        internal string Encodable(string text) => Standard && text != null
            ? new string(text.Where(c => c < 0x80 || c >= 0xA0 && c <= 0xFF || "€‚ƒ„…†‡ˆ‰Š‹ŒŽ‘’“”•–—˜™š›œžŸ".IndexOf(c) >= 0).ToArray())
            : text;

        public float GetWidth(string text, float fontSize)
        {
            var measure = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);
            text = Encodable(text);
            return (float)measure.MeasureString(text ?? string.Empty, ToXFont(fontSize, text)).Width;
        }

        internal XFont ToXFont(double size, string text = null) => FontMap.ToXFont(FontMap.For(Family, text), Bold, size);
    }
}
