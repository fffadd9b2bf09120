using iText.Kernel.Font;
using iText.Layout;
using iText.Layout.Element;

namespace Peltafen.Compliance.Pdf
{
    /// <summary>
    /// Base of the project's PDF document builders: page margins and Noto Sans fonts.
    /// </summary>
    public abstract class DocBuilder
    {
        /// <summary>
        /// Page margins (top, left, bottom, right) added to each document's own.
        /// </summary>
        protected float T { get; } = 0;
        protected float L { get; } = 36;
        protected float B { get; } = 0;
        protected float R { get; } = 36;

        private PdfFont noto;

        /// <summary>
        /// The regular Noto Sans font of the document being built.
        /// </summary>
        protected PdfFont Noto => noto ??= Resource.NotoSans;

        /// <summary>
        /// A Noto Sans font. iText fonts carry no size, so the size is set on the elements
        /// (SetFontSize) and is not kept here.
        /// </summary>
        protected PdfFont CreateFont(float size, bool bold = false)
        {
            return bold ? Resource.NotoSansBold : Noto;
        }

        /// <summary>
        /// A full-width table with relative column widths, in Noto Sans of the given size.
        /// </summary>
        protected Table CreateTable(float[] widths, float fontSize)
        {
            return new Table(widths).UseAllAvailableWidth().SetFont(Noto).SetFontSize(fontSize);
        }

        /// <summary>
        /// This builder draws no page borders, so the first page has none to disable.
        /// </summary>
        protected void DisableFirstPageBorders(Document document)
        {
        }
    }
}
