// Stand-in for iText 7's iText.Layout.Layout.LayoutResult: the area an element took when laid out.
namespace iText.Layout.Layout
{
    public class LayoutResult
    {
        private readonly LayoutArea occupiedArea;

        internal LayoutResult(LayoutArea occupiedArea)
        {
            this.occupiedArea = occupiedArea;
        }

        public LayoutArea GetOccupiedArea() => occupiedArea;
    }
}
