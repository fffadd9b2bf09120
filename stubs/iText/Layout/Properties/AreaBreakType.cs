// Stand-in for iText 7's iText.Layout.Properties.AreaBreakType (the code imports it with `using static`; an AreaBreak always starts a new page here).
namespace iText.Layout.Properties
{
    public enum AreaBreakType
    {
        NEXT_PAGE,
    }
}
