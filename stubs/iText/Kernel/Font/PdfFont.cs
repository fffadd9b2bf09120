// Stand-in for iText 7's iText.Kernel.Font.PdfFont: a font face (family and weight) without a size, measured with PdfSharpCore.
using iText.StandIn;
using PdfSharpCore.Drawing;

namespace iText.Kernel.Font
{
    public class PdfFont
    {
        internal PdfFont(string family, bool bold)
        {
            Family = family;
            Bold = bold;
        }

        internal string Family { get; }

        internal bool Bold { get; }

        public float GetWidth(string text, float fontSize)
        {
            var measure = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);
            return (float)measure.MeasureString(text ?? string.Empty, ToXFont(fontSize, text)).Width;
        }

        internal XFont ToXFont(double size, string text = null) => FontMap.ToXFont(FontMap.For(Family, text), Bold, size);
    }
}
