// Stand-in for iText 7's iText.Layout.Canvas: lays blocks out, one below the other, from the top of a rectangle on a PdfCanvas's page.
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;
using iText.Layout.Element;
using iText.StandIn;

namespace iText.Layout
{
    public class Canvas
    {
        private readonly PdfCanvas pdfCanvas;
        private readonly Rectangle rootArea;
        private double used;

        public Canvas(PdfCanvas pdfCanvas, Rectangle rootArea)
        {
            this.pdfCanvas = pdfCanvas;
            this.rootArea = rootArea;
        }

        public Canvas Add(IBlockElement element)
        {
            var box = LayoutBox.Of(new IElement[] { element }, TextStyle.Root, rootArea.GetWidth());
            box.Draw(pdfCanvas.Graphics, rootArea.GetX(), pdfCanvas.Page.Height - rootArea.GetTop() + used);
            used += box.Height;
            return this;
        }

        // Each block is drawn when added.
        public void Close()
        {
        }
    }
}
