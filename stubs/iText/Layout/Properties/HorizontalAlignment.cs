// Stand-in for iText 7's iText.Layout.Properties.HorizontalAlignment: position of a block (e.g. a narrower table) across its area.
namespace iText.Layout.Properties
{
    public enum HorizontalAlignment
    {
        LEFT,
        CENTER,
        RIGHT,
    }
}
