using System;
using iText.Kernel.Colors;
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
            throw new NotImplementedException("PDF documents");
        }
    }
}
