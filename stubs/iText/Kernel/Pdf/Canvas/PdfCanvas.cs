// Stand-in for iText 7's iText.Kernel.Pdf.Canvas.PdfCanvas: PDF-style drawing (bottom-left origin, rectangles, text objects)
// done with PdfSharpCore's XGraphics on the page.
using System.Collections.Generic;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using PdfSharpCore.Drawing;

namespace iText.Kernel.Pdf.Canvas
{
    public class PdfCanvas
    {
        private readonly Stack<GraphicsState> saved = new Stack<GraphicsState>();
        private readonly List<XRect> path = new List<XRect>();
        private GraphicsState state = new GraphicsState();
        private PdfFont font;
        private float fontSize;
        private double lineX;
        private double lineY;
        private double textX;

        public PdfCanvas(PdfPage page) : this(page, false)
        {
        }

        public PdfCanvas(PdfStream contentStream, PdfResources resources, PdfDocument document)
            : this(contentStream.Page, contentStream.Before)
        {
        }

        private PdfCanvas(PdfPage page, bool before)
        {
            Page = page;
            Before = before;
        }

        internal PdfPage Page { get; }

        /// <summary>
        /// True when the canvas draws under the page content (NewContentStreamBefore).
        /// </summary>
        internal bool Before { get; }

        internal XGraphics Graphics => Page.Graphics(Before);

        /// <summary>
        /// Saves only the fill colour, stroke colour, line width and line cap. In PDF the font and
        /// font size are part of the graphics state, so iText's RestoreState brings them back.
        /// Here, a font set after SaveState stays in effect after RestoreState.
        /// </summary>
        public PdfCanvas SaveState()
        {
            saved.Push(state.Clone());
            return this;
        }

        public PdfCanvas RestoreState()
        {
            if (saved.Count > 0)
                state = saved.Pop();
            return this;
        }

        public PdfCanvas SetFillColor(Color color)
        {
            state.Fill = color.ToXColor();
            return this;
        }

        public PdfCanvas SetStrokeColor(Color color)
        {
            state.Stroke = color.ToXColor();
            return this;
        }

        public PdfCanvas SetColor(Color color, bool fill) => fill ? SetFillColor(color) : SetStrokeColor(color);

        public PdfCanvas SetLineWidth(float lineWidth)
        {
            state.LineWidth = lineWidth;
            return this;
        }

        public PdfCanvas SetLineCapStyle(int lineCapStyle)
        {
            // Only the round cap survives. Any other style, including projecting square, draws
            // flat butt ends in this stub, whereas iText writes the requested cap style into the
            // content stream.
            state.LineCap = lineCapStyle == PdfCanvasConstants.LineCapStyle.ROUND ? XLineCap.Round : XLineCap.Flat;
            return this;
        }

        /// <summary>
        /// Adds a rectangle to the path; (x, y) is its bottom-left corner.
        /// </summary>
        public PdfCanvas Rectangle(double x, double y, double width, double height)
        {
            path.Add(new XRect(x, Page.Height - y - height, width, height));
            return this;
        }

        public PdfCanvas Fill()
        {
            var brush = new XSolidBrush(state.Fill);
            foreach (var rect in path)
                Graphics.DrawRectangle(brush, rect);
            path.Clear();
            return this;
        }

        public PdfCanvas Stroke()
        {
            var pen = new XPen(state.Stroke, state.LineWidth) { LineCap = state.LineCap };
            foreach (var rect in path)
                Graphics.DrawRectangle(pen, rect);
            path.Clear();
            return this;
        }

        public PdfCanvas BeginText()
        {
            lineX = lineY = textX = 0;
            return this;
        }

        public PdfCanvas EndText() => this;

        public PdfCanvas SetFontAndSize(PdfFont font, float size)
        {
            this.font = font;
            fontSize = size;
            return this;
        }

        /// <summary>
        /// Moves the start of the text line by (x, y).
        /// </summary>
        public PdfCanvas MoveText(double x, double y)
        {
            lineX += x;
            lineY += y;
            textX = lineX;
            return this;
        }

        public PdfCanvas SetTextMatrix(float x, float y)
        {
            lineX = textX = x;
            lineY = y;
            return this;
        }

        /// <summary>
        /// Draws the text with its baseline at the text position, in the fill colour, and moves the position past it.
        /// </summary>
        public PdfCanvas ShowText(string text)
        {
            text = font.Encodable(text);
            var xfont = font.ToXFont(fontSize, text);
            Graphics.DrawString(text, xfont, new XSolidBrush(state.Fill), textX, Page.Height - lineY, XStringFormats.BaseLineLeft);
            textX += Graphics.MeasureString(text, xfont).Width;
            return this;
        }

        private sealed class GraphicsState
        {
            internal XColor Fill = XColors.Black;
            internal XColor Stroke = XColors.Black;
            internal double LineWidth = 1;
            internal XLineCap LineCap = XLineCap.Flat;

            internal GraphicsState Clone() => (GraphicsState)MemberwiseClone();
        }
    }
}
