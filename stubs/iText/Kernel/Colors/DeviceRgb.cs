// Stand-in for iText 7's iText.Kernel.Colors.DeviceRgb: a colour from 0-255 red, green and blue values.
namespace iText.Kernel.Colors
{
    public class DeviceRgb : Color
    {
        public DeviceRgb(int r, int g, int b) : base(r, g, b)
        {
        }
    }
}
