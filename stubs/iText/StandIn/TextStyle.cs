// Part of the iText 7 stand-in: the text properties that pass from Document/Table/Cell/Div down to paragraphs and runs.
using iText.Kernel.Colors;
using iText.Layout.Properties;

namespace iText.StandIn
{
    internal sealed class TextStyle
    {
        /// <summary>
        /// iText's defaults: Helvetica (here DejaVu Sans) 12 pt, black, left aligned.
        /// </summary>
        internal static readonly TextStyle Root = new TextStyle { Family = FontMap.Sans, Size = 12 };

        internal string Family { get; private set; }

        internal bool FontBold { get; private set; }

        internal bool SetBold { get; private set; }

        internal float Size { get; private set; }

        internal Color Color { get; private set; }

        internal TextAlignment? Alignment { get; private set; }

        internal bool Bold => FontBold || SetBold;

        internal TextStyle With(ElementProps props)
        {
            var style = (TextStyle)MemberwiseClone();
            if (props.Font != null)
            {
                style.Family = props.Font.Family;
                style.FontBold = props.Font.Bold;
            }

            style.SetBold |= props.Bold;
            style.Size = props.FontSize ?? Size;
            style.Color = props.FontColor ?? Color;
            style.Alignment = props.TextAlignment ?? Alignment;
            return style;
        }

        internal void ApplyTo(MigraDocCore.DocumentObjectModel.Font font)
        {
            font.Name = Family;
            font.Size = Size;
            font.Bold = Bold;
            font.Color = Color?.ToMigraDoc() ?? MigraDocCore.DocumentObjectModel.Colors.Black;
        }
    }
}
