// Stand-in for iText 7's iText.Layout.Properties.TextAlignment: alignment of the lines of text in an element.
namespace iText.Layout.Properties
{
    public enum TextAlignment
    {
        LEFT,
        CENTER,
        RIGHT,
    }
}
