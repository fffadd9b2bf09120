// Stand-in for iText 7's iText.Layout.Element.IBlockElement: an element that takes its own lines (paragraph, table, div, cell).
namespace iText.Layout.Element
{
    public interface IBlockElement : IElement
    {
    }
}
