// Stand-in for iText 7's iText.Layout.Element.AreaBreak: the content after it starts on a new page.
namespace iText.Layout.Element
{
    public class AreaBreak : IElement
    {
    }
}
