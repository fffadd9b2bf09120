// Stand-in for iText 7's iText.Layout.ElementPropertyContainer<T>: the fluent setters shared by Document and the layout elements.
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Layout.Borders;
using iText.Layout.Properties;
using iText.StandIn;

namespace iText.Layout
{
    public abstract class ElementPropertyContainer<T> where T : ElementPropertyContainer<T>
    {
        internal ElementProps Props { get; } = new ElementProps();

        public T SetFont(PdfFont font)
        {
            Props.Font = font;
            return (T)this;
        }

        public T SetFontSize(float fontSize)
        {
            Props.FontSize = fontSize;
            return (T)this;
        }

        public T SetFontColor(Color fontColor)
        {
            Props.FontColor = fontColor;
            return (T)this;
        }

        public T SetBold()
        {
            Props.Bold = true;
            return (T)this;
        }

        public T SetTextAlignment(TextAlignment? alignment)
        {
            Props.TextAlignment = alignment;
            return (T)this;
        }

        public T SetHorizontalAlignment(HorizontalAlignment? horizontalAlignment)
        {
            Props.HorizontalAlignment = horizontalAlignment;
            return (T)this;
        }

        public T SetBackgroundColor(Color backgroundColor)
        {
            Props.Background = backgroundColor;
            return (T)this;
        }

        public T SetBorder(Border border)
        {
            Props.BorderSet = true;
            Props.Border = border;
            return (T)this;
        }

        /// <summary>
        /// Places the element on the current page with its bottom-left corner at (left, bottom), outside the flow.
        /// </summary>
        public T SetFixedPosition(float left, float bottom, float width)
        {
            SetFixed(left, bottom, width);
            return (T)this;
        }

        /// <summary>
        /// As <see cref="SetFixedPosition(float, float, float)"/>; a null width reaches to the right margin.
        /// </summary>
        public T SetFixedPosition(float left, float bottom, UnitValue width)
        {
            SetFixed(left, bottom, width?.Value);
            return (T)this;
        }

        private void SetFixed(float left, float bottom, float? width)
        {
            Props.Fixed = true;
            Props.Left = left;
            Props.Bottom = bottom;
            Props.FixedWidth = width;
        }
    }
}
