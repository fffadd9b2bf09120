// Stand-in for iText 7's iText.Layout.Element.Div: a group of blocks that share the properties set on it.
using System.Collections.Generic;

namespace iText.Layout.Element
{
    public class Div : BlockElement<Div>
    {
        internal List<IElement> Children { get; } = new List<IElement>();

        public Div Add(IBlockElement element)
        {
            Children.Add(element);
            return this;
        }
    }
}
