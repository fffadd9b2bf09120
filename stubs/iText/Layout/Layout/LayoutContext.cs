// Stand-in for iText 7's iText.Layout.Layout.LayoutContext: the area offered to a renderer.
namespace iText.Layout.Layout
{
    public class LayoutContext
    {
        private readonly LayoutArea area;

        public LayoutContext(LayoutArea area)
        {
            this.area = area;
        }

        public LayoutArea GetArea() => area;
    }
}
