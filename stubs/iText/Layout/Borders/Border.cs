// Stand-in for iText 7's iText.Layout.Borders.Border: a cell or paragraph border; NO_BORDER (null) removes it.

namespace iText.Layout.Borders
{
    public abstract class Border
    {
        public static readonly Border NO_BORDER = null;

        protected Border(float width)
        {
            Width = width;
        }

        internal float Width { get; }
    }
}
