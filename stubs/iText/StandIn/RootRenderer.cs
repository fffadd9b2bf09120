// Part of the iText 7 stand-in: what Document.GetRenderer() returns; gives child renderers the document's font settings.
using System.Collections.Generic;
using iText.Kernel.Geom;
using iText.Layout.Element;
using iText.Layout.Layout;
using iText.Layout.Renderer;

namespace iText.StandIn
{
    internal sealed class RootRenderer : IRenderer
    {
        private readonly IReadOnlyList<IElement> elements;

        internal RootRenderer(TextStyle style, IReadOnlyList<IElement> elements)
        {
            Style = style;
            this.elements = elements;
        }

        internal TextStyle Style { get; }

        public IRenderer SetParent(IRenderer parent) => this;

        public IRenderer GetNextRenderer() => this;

        /// <summary>
        /// Measures the document's content added so far, in one column as wide as the area.
        /// </summary>
        public LayoutResult Layout(LayoutContext layoutContext)
        {
            var area = layoutContext.GetArea();
            var bbox = area.GetBBox();
            var box = LayoutBox.Of(elements, Style, bbox.GetWidth());
            var occupied = new Rectangle(bbox.GetX(), bbox.GetTop() - (float)box.Height, (float)box.Width, (float)box.Height);
            return new LayoutResult(new LayoutArea(area.GetPageNumber(), occupied));
        }
    }
}
