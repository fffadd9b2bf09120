using iText.Layout.Borders;
using iText.Layout.Element;

namespace Peltafen.Compliance.LdiModule.PdfSettings
{
    public static class TextRenderInfoExtensions
    {
        /// <summary>
        /// Draws the cell with the dashed line of <paramref name="info"/>.
        /// </summary>
        public static Cell Set(this Cell cell, TextRenderInfo info)
        {
            return cell.SetBorder(new DashedBorder(0.5f));
        }
    }
}
