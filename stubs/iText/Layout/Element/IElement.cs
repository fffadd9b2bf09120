// Stand-in for iText 7's iText.Layout.Element.IElement: any layout element.
namespace iText.Layout.Element
{
    public interface IElement
    {
    }
}
