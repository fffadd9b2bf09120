// Stand-in for iText 7's iText.Layout.Layout.LayoutArea: a page number and a rectangle on it.
using iText.Kernel.Geom;

namespace iText.Layout.Layout
{
    public class LayoutArea
    {
        private readonly int pageNumber;
        private readonly Rectangle bBox;

        public LayoutArea(int pageNumber, Rectangle bBox)
        {
            this.pageNumber = pageNumber;
            this.bBox = bBox;
        }

        public int GetPageNumber() => pageNumber;

        public Rectangle GetBBox() => bBox;
    }
}
