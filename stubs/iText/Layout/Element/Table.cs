// Stand-in for iText 7's iText.Layout.Element.Table: cells filled in row by row; column widths are shares of the table width,
// which is the whole available width unless SetWidth says otherwise.
using System.Collections.Generic;
using System.Linq;
using iText.Layout.Properties;

namespace iText.Layout.Element
{
    public class Table : BlockElement<Table>
    {
        public Table(float[] pointColumnWidths)
        {
            ColumnWeights = pointColumnWidths.ToArray();
        }

        public Table(UnitValue[] columnWidths)
        {
            ColumnWeights = columnWidths.Select(w => w.Value).ToArray();
        }

        public Table(int numColumns)
        {
            ColumnWeights = Enumerable.Repeat(1f, numColumns).ToArray();
        }

        internal float[] ColumnWeights { get; }

        internal List<Cell> Cells { get; } = new List<Cell>();

        public Table AddCell(Cell cell)
        {
            Cells.Add(cell);
            return this;
        }

        public Table UseAllAvailableWidth()
        {
            return SetWidth(UnitValue.CreatePercentValue(100));
        }
    }
}
