// Stand-in for iText 7's iText.Kernel.Pdf.Canvas.PdfCanvasConstants: the line cap styles.
namespace iText.Kernel.Pdf.Canvas
{
    public static class PdfCanvasConstants
    {
        public static class LineCapStyle
        {
            public const int ROUND = 1;
        }
    }
}
