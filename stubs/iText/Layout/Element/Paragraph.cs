// Stand-in for iText 7's iText.Layout.Element.Paragraph: text runs and images, and blocks (a table) placed in its flow.
using System.Collections.Generic;

namespace iText.Layout.Element
{
    public class Paragraph : BlockElement<Paragraph>
    {
        public Paragraph()
        {
        }

        public Paragraph(string text)
        {
            Add(text);
        }

        internal List<IElement> Children { get; } = new List<IElement>();

        public Paragraph Add(string text)
        {
            Children.Add(new Text(text));
            return this;
        }

        public Paragraph Add(ILeafElement element)
        {
            Children.Add(element);
            return this;
        }

        public Paragraph Add(IBlockElement element)
        {
            Children.Add(element);
            return this;
        }
    }
}
