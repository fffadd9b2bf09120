// Stand-in for iText 7's iText.Layout.Element.BlockElement<T>: margins, padding and width of a block.
using iText.Layout.Properties;

namespace iText.Layout.Element
{
    /// <summary>
    /// Only cells use padding and only tables use width here, unlike iText.
    /// </summary>
    public abstract class BlockElement<T> : ElementPropertyContainer<T>, IBlockElement where T : BlockElement<T>
    {
        public T SetMarginTop(float value)
        {
            Props.MarginTop = value;
            return (T)this;
        }

        public T SetMarginBottom(float value)
        {
            Props.MarginBottom = value;
            return (T)this;
        }

        public T SetPadding(float padding)
        {
            Props.Padding = padding;
            return (T)this;
        }

        public T SetWidth(UnitValue width)
        {
            Props.Width = width;
            return (T)this;
        }
    }
}
