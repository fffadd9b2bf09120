// Stand-in for iText 7's iText.Layout.Renderer.TableRenderer: measures a table (with its parent's font settings) in a layout area.
using iText.Kernel.Geom;
using iText.Layout.Element;
using iText.Layout.Layout;
using iText.StandIn;

namespace iText.Layout.Renderer
{
    public class TableRenderer : IRenderer
    {
        private readonly Table table;
        private IRenderer parent;

        public TableRenderer(Table modelElement)
        {
            table = modelElement;
        }

        public IRenderer SetParent(IRenderer parent)
        {
            this.parent = parent;
            return this;
        }

        public IRenderer GetNextRenderer() => new TableRenderer(table) { parent = parent };

        /// <summary>
        /// The occupied area is the table's box at the top-left of the given area.
        /// </summary>
        public LayoutResult Layout(LayoutContext layoutContext)
        {
            var area = layoutContext.GetArea();
            var bbox = area.GetBBox();
            var style = (parent as RootRenderer)?.Style ?? TextStyle.Root;
            var box = LayoutBox.Of(new IElement[] { table }, style, bbox.GetWidth());
            var occupied = new Rectangle(bbox.GetX(), bbox.GetTop() - (float)box.Height, (float)box.Width, (float)box.Height);
            return new LayoutResult(new LayoutArea(area.GetPageNumber(), occupied));
        }
    }
}
