// Stand-in for iText 7's iText.Layout.Element.Text: a run of text inside a paragraph.
namespace iText.Layout.Element
{
    public class Text : ElementPropertyContainer<Text>, ILeafElement
    {
        public Text(string text)
        {
            Content = text;
        }

        internal string Content { get; }
    }
}
