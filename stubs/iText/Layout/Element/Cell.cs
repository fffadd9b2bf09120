// Stand-in for iText 7's iText.Layout.Element.Cell: a table cell (0.5 pt black border and 2 pt padding unless set) spanning rows and columns.
using System.Collections.Generic;

namespace iText.Layout.Element
{
    public class Cell : BlockElement<Cell>
    {
        public Cell() : this(1, 1)
        {
        }

        public Cell(int rowspan, int colspan)
        {
            Rowspan = System.Math.Max(1, rowspan);
            Colspan = System.Math.Max(1, colspan);
        }

        internal int Rowspan { get; }

        internal int Colspan { get; }

        internal List<IElement> Children { get; } = new List<IElement>();

        public Cell Add(IBlockElement element)
        {
            Children.Add(element);
            return this;
        }
    }
}
