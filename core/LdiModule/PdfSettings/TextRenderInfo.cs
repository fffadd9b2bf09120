namespace Peltafen.Compliance.LdiModule.PdfSettings
{
    /// <summary>
    /// How a cell's text is underlined: the dash pattern (dash, gap, ...) of its line.
    /// </summary>
    public class TextRenderInfo
    {
        public TextRenderInfo(float[] dashArray)
        {
            DashArray = dashArray;
        }

        public float[] DashArray { get; }
    }
}
