// Part of the iText 7 stand-in: the properties set on a layout element, read when it is laid out with MigraDoc.
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Layout.Borders;
using iText.Layout.Properties;

namespace iText.StandIn
{
    internal sealed class ElementProps
    {
        internal PdfFont Font;
        internal float? FontSize;
        internal Color FontColor;
        internal bool Bold;
        internal TextAlignment? TextAlignment;
        internal HorizontalAlignment? HorizontalAlignment;
        internal Color Background;
        internal bool BorderSet;
        internal Border Border;
        internal float? MarginTop;
        internal float? MarginBottom;
        internal float? Padding;
        internal UnitValue Width;
        internal bool Fixed;
        internal float Left;
        internal float Bottom;
        internal float? FixedWidth;
    }
}
