// Stand-in for iText 7's iText.Kernel.Colors.ColorConstants: the named colours the code uses.
namespace iText.Kernel.Colors
{
    public static class ColorConstants
    {
        public static readonly Color LIGHT_GRAY = new DeviceRgb(192, 192, 192);
    }
}
