// Stand-in for iText 7's iText.Layout.Element.ILeafElement: an element placed inside a paragraph's lines (text, image).
namespace iText.Layout.Element
{
    public interface ILeafElement : IElement
    {
    }
}
