// Stand-in for iText 7's iText.Kernel.Pdf.PdfPage: a PdfSharpCore page, with the XGraphics that canvases and the layout draw through.
using iText.Kernel.Geom;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace iText.Kernel.Pdf
{
    public class PdfPage
    {
        private readonly PdfDocument document;
        private XGraphics graphics;
        private bool graphicsBefore;

        internal PdfPage(PdfDocument document, PdfSharpCore.Pdf.PdfPage page)
        {
            this.document = document;
            Page = page;
        }

        internal PdfSharpCore.Pdf.PdfPage Page { get; }

        internal double Height => Page.Height.Point;

        public Rectangle GetPageSize() => new Rectangle((float)Page.Width.Point, (float)Page.Height.Point);

        public PdfStream NewContentStreamBefore() => new PdfStream(this, true);

        public PdfStream GetLastContentStream() => new PdfStream(this, false);

        public PdfResources GetResources() => new PdfResources(this);

        public PdfDocument GetDocument() => document;

        /// <summary>
        /// The page's drawing surface, top-left origin in points. <paramref name="before"/> draws under the content
        /// already on the page. One surface is open at a time; switching writes the open one to the page.
        /// </summary>
        internal XGraphics Graphics(bool before)
        {
            if (graphics != null && graphicsBefore == before)
                return graphics;
            CloseGraphics();
            graphics = XGraphics.FromPdfPage(Page, before ? XGraphicsPdfPageOptions.Prepend : XGraphicsPdfPageOptions.Append);
            graphics.MUH = PdfFontEncoding.Unicode;
            graphicsBefore = before;
            return graphics;
        }

        internal void CloseGraphics()
        {
            graphics?.Dispose();
            graphics = null;
        }
    }
}
