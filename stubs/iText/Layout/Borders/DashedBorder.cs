// Stand-in for iText 7's iText.Layout.Borders.DashedBorder: a dashed black line border.
namespace iText.Layout.Borders
{
    public class DashedBorder : Border
    {
        public DashedBorder(float width) : base(width)
        {
        }
    }
}
