// Part of the iText 7 stand-in: blocks laid out by MigraDoc on their own, to be measured and drawn at a given place
// (fixed positions, layout Canvas, TableRenderer.Layout).
using System;
using System.Collections.Generic;
using iText.Layout.Element;
using PdfSharpCore.Drawing;
using M = MigraDocCore.DocumentObjectModel;

namespace iText.StandIn
{
    internal sealed class LayoutBox
    {
        private readonly MigraDocCore.Rendering.DocumentRenderer renderer;

        internal LayoutBox(double width, Action<M.DocumentElements> fill)
        {
            var document = MigraDocLayout.NewDocument(width, MigraDocLayout.MeasureHeight, 0, 0, 0, 0);
            fill(document.LastSection.Elements);
            renderer = new MigraDocCore.Rendering.DocumentRenderer(document);
            renderer.PrepareDocument();
            foreach (var info in renderer.GetRenderInfoFromPage(1))
            {
                var area = info.LayoutInfo.ContentArea;
                Width = Math.Max(Width, area.Width.Point);
                Height = Math.Max(Height, area.Y.Point + area.Height.Point);
            }
        }

        /// <summary>
        /// Width and height in points that the content takes, from the top-left corner of the box.
        /// </summary>
        internal double Width { get; }

        internal double Height { get; }

        internal static LayoutBox Of(IEnumerable<IElement> elements, TextStyle style, double width) =>
            new LayoutBox(width, target =>
            {
                foreach (var element in elements)
                    MigraDocLayout.AddBlock(element, target, style, width, false);
            });

        /// <summary>
        /// Draws the content with the box's top-left corner at (x, top), in XGraphics coordinates.
        /// </summary>
        internal void Draw(XGraphics graphics, double x, double top)
        {
            var state = graphics.Save();
            graphics.TranslateTransform(x, top);
            renderer.RenderPage(graphics, 1);
            graphics.Restore(state);
        }
    }
}
