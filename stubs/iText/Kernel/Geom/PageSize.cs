// Stand-in for iText 7's iText.Kernel.Geom.PageSize: a page rectangle in PDF points.
namespace iText.Kernel.Geom
{
    public class PageSize : Rectangle
    {
        public static readonly PageSize A4 = new PageSize(595, 842);

        public PageSize(float width, float height) : base(0, 0, width, height)
        {
        }

        public PageSize(Rectangle box) : base(box.GetX(), box.GetY(), box.GetWidth(), box.GetHeight())
        {
        }
    }
}
