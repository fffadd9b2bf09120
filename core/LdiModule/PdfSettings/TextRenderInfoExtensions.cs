using System;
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
            throw new NotImplementedException("PDF documents");
        }
    }
}
