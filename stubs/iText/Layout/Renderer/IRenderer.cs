// Stand-in for iText 7's iText.Layout.Renderer.IRenderer: lays an element out in an area to learn the space it takes.
using iText.Layout.Layout;

namespace iText.Layout.Renderer
{
    public interface IRenderer
    {
        IRenderer SetParent(IRenderer parent);

        IRenderer GetNextRenderer();

        LayoutResult Layout(LayoutContext layoutContext);
    }
}
