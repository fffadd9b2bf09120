/*
 * Fluent helpers over iText layout elements, plus page numbering. SetCounterX registers a
 * PageCounter on the PDF document's END_PAGE event, so each page gets its number drawn as it is
 * finished.
 */
using System;
using iText.Kernel.Colors;
using iText.Kernel.Events;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace Peltafen.Compliance.Pdf
{
    /// <summary>
    /// Fluent helpers for building iText layout elements.
    /// </summary>
    public static class DocExtensions
    {
        public static Cell Set(this Cell cell, TextAlignment alignment)
        {
            return cell.SetTextAlignment(alignment);
        }

        public static Cell SetPaddingAll(this Cell cell, float padding)
        {
            return cell.SetPadding(padding);
        }

        public static T AddFontColor<T>(this T element, Color color) where T : ElementPropertyContainer<T>
        {
            return element.SetFontColor(color);
        }

        /// <summary>
        /// Runs the action on the element and returns that same element, so setup with side effects
        /// can sit inside a fluent chain.
        /// </summary>
        public static T Apply<T>(this T element, Action<T> action)
        {
            action(element);
            return element;
        }

        /// <summary>
        /// Numbers the document's pages; <paramref name="number"/> gives the printed number of a
        /// page from its zero-based index.
        /// </summary>
        public static void SetCounterX(this Document document, Func<int, int> number)
        {
            // Each call adds another handler, so calling it twice draws two numbers on every page.
            document.GetPdfDocument().AddEventHandler(PdfDocumentEvent.END_PAGE, new PageCounter(number));
        }

        private class PageCounter : IEventHandler
        {
            private readonly Func<int, int> number;

            public PageCounter(Func<int, int> number)
            {
                this.number = number;
            }

            public void HandleEvent(Event currentEvent)
            {
                var ev = (PdfDocumentEvent)currentEvent;
                var page = ev.GetPage();
                // GetPageNumber is one-based, so subtracting one gives the zero-based index the
                // callback expects. For example, with number = i => i + 3, the third page prints
                // 5.
                var text = number(ev.GetDocument().GetPageNumber(page) - 1).ToString();
                var font = Resource.NotoSans;
                // Draws the number in 9-point NotoSans, centred horizontally. The x position is
                // half of the page width left over after the text's width, and y is 20 points
                // above the bottom edge.
                new PdfCanvas(page).BeginText().SetFontAndSize(font, 9)
                    .MoveText((page.GetPageSize().GetWidth() - font.GetWidth(text, 9)) / 2, 20).ShowText(text).EndText();
            }
        }
    }
}
