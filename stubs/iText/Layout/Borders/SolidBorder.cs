// Stand-in for iText 7's iText.Layout.Borders.SolidBorder: a solid black line border (a cell's default, 0.5 pt).

namespace iText.Layout.Borders
{
    public class SolidBorder : Border
    {
        public SolidBorder(float width) : base(width)
        {
        }
    }
}
