/*
 * Shared RGB colors for the PDF documents. They are get-only statics, so every document uses the
 * same Color instances.
 */
using iText.Kernel.Colors;

namespace Peltafen.Compliance.Pdf
{
    /// <summary>
    /// Colors of the project's PDF documents.
    /// </summary>
    public static class DocColors
    {
        public static Color PrimaryBack { get; } = new DeviceRgb(0, 51, 102);
        public static Color PrimaryFont { get; } = new DeviceRgb(64, 64, 64);
        public static Color ChartRed { get; } = new DeviceRgb(204, 0, 0);
        public static Color Orange { get; } = new DeviceRgb(255, 140, 0);
    }
}
