using iText.Kernel.Geom;

namespace Peltafen.Compliance.Pdf
{
    /// <summary>
    /// Sizes of page rectangles, in points.
    /// </summary>
    public static class Units
    {
        public static float H(Rectangle rectangle) => rectangle.GetHeight();

        public static float W(Rectangle rectangle) => rectangle.GetWidth();
    }
}
