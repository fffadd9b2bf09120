// Part of the iText 7 stand-in: turns layout elements (Paragraph, Table, Cell, Div, Image, AreaBreak) into MigraDoc objects.
using System;
using System.Collections.Generic;
using System.Linq;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using M = MigraDocCore.DocumentObjectModel;
using MT = MigraDocCore.DocumentObjectModel.Tables;
using ImageSource = MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource;

namespace iText.StandIn
{
    /// <summary>
    /// Turns iText layout elements into MigraDoc document objects. AddBlock dispatches on the
    /// element type and is re-entered from AddChildren, AddParagraph and BuildTable for nested
    /// content, passing down a TextStyle that each level narrows with its own properties. Margins
    /// become fixed-height spacer paragraphs, and a table inside a cell goes into a text frame
    /// measured by LayoutBox.
    /// </summary>
    internal static class MigraDocLayout
    {
        /// <summary>
        /// Height of the page used to measure a block outside the page flow (the largest page PDF allows).
        /// </summary>
        internal const double MeasureHeight = 14400;

        private const float CellPadding = 2;
        private static readonly Border CellBorder = new SolidBorder(0.5f);

        static MigraDocLayout()
        {
            if (ImageSource.ImageSourceImpl == null)
                ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
        }

        /// <summary>
        /// A MigraDoc document with one section of the given page size and margins, in points.
        /// </summary>
        internal static M.Document NewDocument(double width, double height, double top, double right, double bottom, double left)
        {
            var document = new M.Document();
            TextStyle.Root.ApplyTo(document.Styles[M.StyleNames.Normal].Font);
            var setup = document.AddSection().PageSetup;
            setup.PageWidth = M.Unit.FromPoint(width);
            setup.PageHeight = M.Unit.FromPoint(height);
            setup.TopMargin = M.Unit.FromPoint(top);
            setup.RightMargin = M.Unit.FromPoint(right);
            setup.BottomMargin = M.Unit.FromPoint(bottom);
            setup.LeftMargin = M.Unit.FromPoint(left);
            return document;
        }

        internal static ElementProps PropsOf(IElement element) => element switch
        {
            Paragraph p => p.Props,
            Table t => t.Props,
            Cell c => c.Props,
            Div d => d.Props,
            Image i => i.Props,
            Text t => t.Props,
            _ => new ElementProps(),
        };

        /// <summary>
        /// Adds the element to <paramref name="target"/>, <paramref name="width"/> points wide. Inside a table cell
        /// (<paramref name="inCell"/>) a table goes into a text frame, as MigraDoc draws no table directly in a cell.
        /// </summary>
        internal static void AddBlock(IElement element, M.DocumentElements target, TextStyle parent, double width, bool inCell,
            HorizontalAlignment? align = null)
        {
            switch (element)
            {
                case Paragraph paragraph:
                    AddParagraph(paragraph, target, parent, width, inCell);
                    break;
                case Table table:
                    Spacer(target, table.Props.MarginTop);
                    if (inCell)
                    {
                        var box = new LayoutBox(width, inner => BuildTable(inner.AddTable(), table, parent, width, align));
                        var frame = target.AddTextFrame();
                        frame.Width = M.Unit.FromPoint(width);
                        frame.Height = M.Unit.FromPoint(box.Height);
                        BuildTable(frame.AddTable(), table, parent, width, align);
                    }
                    else
                    {
                        BuildTable(target.AddTable(), table, parent, width, align);
                    }

                    Spacer(target, table.Props.MarginBottom);
                    break;
                case Div div:
                    // Background and border set on a Div are not drawn here, though iText draws
                    // them.
                    AddChildren(div.Props, div.Children, target, parent, width, inCell, align);
                    break;
                case Cell cell:
                    AddChildren(cell.Props, cell.Children, target, parent, width, inCell, align);
                    break;
                case Image image:
                    AddImage(NewParagraph(target, parent.With(image.Props), image.Props), image);
                    break;
                case Text text:
                    AddText(NewParagraph(target, parent, text.Props), parent.With(text.Props), text.Content);
                    break;
                case AreaBreak:
                    // MigraDoc drops a page break with nothing before it on the page; a hair-thin line keeps the page.
                    if (target.Count == 0 || target[target.Count - 1] is M.PageBreak)
                        Spacer(target, 0.1);
                    target.AddPageBreak();
                    break;
            }
        }

        private static void AddChildren(ElementProps props, List<IElement> children, M.DocumentElements target, TextStyle parent,
            double width, bool inCell, HorizontalAlignment? align)
        {
            var style = parent.With(props);
            Spacer(target, props.MarginTop);
            foreach (var child in children)
                AddBlock(child, target, style, width, inCell, props.HorizontalAlignment ?? align);
            Spacer(target, props.MarginBottom);
        }

        /// <summary>
        /// Runs and images go into MigraDoc paragraphs; a block inside the paragraph (a table) ends the current one and
        /// is placed after it, aligned as the paragraph is.
        /// </summary>
        private static void AddParagraph(Paragraph paragraph, M.DocumentElements target, TextStyle parent, double width, bool inCell)
        {
            var style = parent.With(paragraph.Props);
            M.Paragraph current = null;
            foreach (var child in paragraph.Children)
            {
                switch (child)
                {
                    case Text text:
                        current ??= NewParagraph(target, style, paragraph.Props);
                        AddText(current, style.With(text.Props), text.Content);
                        break;
                    case Image image:
                        current ??= NewParagraph(target, style, paragraph.Props);
                        AddImage(current, image);
                        break;
                    default:
                        current = null;
                        AddBlock(child, target, style, width, inCell, paragraph.Props.HorizontalAlignment ?? ToHorizontal(style.Alignment));
                        break;
                }
            }

            // An empty paragraph keeps only its margins.
            if (paragraph.Children.Count == 0)
                Spacer(target, (paragraph.Props.MarginTop ?? 0) + (paragraph.Props.MarginBottom ?? 0));
        }

        private static M.Paragraph NewParagraph(M.DocumentElements target, TextStyle style, ElementProps props)
        {
            var paragraph = target.AddParagraph();
            var format = paragraph.Format;
            style.ApplyTo(format.Font);
            format.Alignment = style.Alignment switch
            {
                TextAlignment.CENTER => M.ParagraphAlignment.Center,
                TextAlignment.RIGHT => M.ParagraphAlignment.Right,
                _ => M.ParagraphAlignment.Left,
            };
            format.SpaceBefore = M.Unit.FromPoint(props.MarginTop ?? 0);
            format.SpaceAfter = M.Unit.FromPoint(props.MarginBottom ?? 0);
            if (props.Background != null)
                format.Shading.Color = props.Background.ToMigraDoc();
            if (props.BorderSet && props.Border != null)
                ApplyBorder(format.Borders, props.Border);
            return paragraph;
        }

        private static void AddText(M.Paragraph paragraph, TextStyle style, string content)
        {
            var run = paragraph.AddFormattedText();
            style.ApplyTo(run.Font);
            run.Font.Name = FontMap.For(run.Font.Name, content);
            var lines = (content ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            for (var i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                    run.AddLineBreak();
                if (lines[i].Length > 0)
                    run.AddText(lines[i]);
            }
        }

        private static void AddImage(M.Paragraph paragraph, Image image)
        {
            var picture = paragraph.AddImage(ImageSource.FromFile(image.Data.Path));
            picture.LockAspectRatio = false;
            picture.Width = M.Unit.FromPoint(image.Width);
            picture.Height = M.Unit.FromPoint(image.Height);
        }

        /// <summary>
        /// Columns share the table width (all of <paramref name="available"/> unless SetWidth) by their given widths;
        /// cells are filled in row by row, skipping slots taken by row or column spans.
        /// </summary>
        private static void BuildTable(MT.Table target, Table table, TextStyle parent, double available, HorizontalAlignment? align)
        {
            var style = parent.With(table.Props);
            var tableWidth = table.Props.Width?.Resolve(available) ?? available;
            var weights = table.ColumnWeights.Select(w => (double)Math.Max(w, 0)).ToArray();
            if (weights.Sum() <= 0)
                weights = weights.Select(_ => 1d).ToArray();
            var total = weights.Sum();
            // iText lays out point column widths at those sizes unless the table is set to fill
            // its area; here they are only proportions, so new Table(new float[] { 100, 300 }) on
            // 200 points gets columns of 50 and 150.
            var widths = weights.Select(w => Math.Max(tableWidth * w / total, 1)).ToArray();
            var columns = widths.Length;
            foreach (var width in widths)
                target.AddColumn(M.Unit.FromPoint(width));
            if (table.Props.Background != null)
                target.Shading.Color = table.Props.Background.ToMigraDoc();
            target.Rows.Alignment = (table.Props.HorizontalAlignment ?? align) switch
            {
                HorizontalAlignment.CENTER => MT.RowAlignment.Center,
                HorizontalAlignment.RIGHT => MT.RowAlignment.Right,
                _ => MT.RowAlignment.Left,
            };

            var taken = new List<bool[]>();
            var placed = new List<(Cell Cell, int Row, int Column, int Colspan)>();
            int row = 0, column = 0;
            foreach (var cell in table.Cells)
            {
                while (true)
                {
                    while (taken.Count <= row)
                        taken.Add(new bool[columns]);
                    if (column >= columns)
                    {
                        row++;
                        column = 0;
                    }
                    else if (taken[row][column])
                    {
                        column++;
                    }
                    else
                    {
                        break;
                    }
                }

                var colspan = Math.Min(cell.Colspan, columns - column);
                for (var r = row; r < row + cell.Rowspan; r++)
                {
                    while (taken.Count <= r)
                        taken.Add(new bool[columns]);
                    for (var c = column; c < column + colspan; c++)
                        taken[r][c] = true;
                }

                placed.Add((cell, row, column, colspan));
                column += colspan;
            }

            // MigraDoc pads by row (top, bottom) and by column (left, right): a row takes its largest cell
            // padding, a column the padding of its first cell.
            var rowPadding = new double[taken.Count];
            var columnPadding = new double?[columns];
            foreach (var _ in taken)
                target.AddRow();
            foreach (var (cell, r, c, colspan) in placed)
            {
                // iText pads each cell by its own value; here a cell can take a neighbour's, since
                // rows use their largest padding and columns their first.
                var padding = cell.Props.Padding ?? CellPadding;
                rowPadding[r] = Math.Max(rowPadding[r], padding);
                columnPadding[c] ??= padding;

                var mcell = target.Rows[r].Cells[c];
                mcell.MergeRight = colspan - 1;
                mcell.MergeDown = Math.Min(cell.Rowspan, taken.Count - r) - 1;
                if (!cell.Props.BorderSet)
                    ApplyBorder(mcell.Borders, CellBorder);
                else if (cell.Props.Border == null)
                    mcell.Borders.Visible = false;
                else
                    ApplyBorder(mcell.Borders, cell.Props.Border);
                if (cell.Props.Background != null)
                    mcell.Shading.Color = cell.Props.Background.ToMigraDoc();

                var cellStyle = style.With(cell.Props);
                var inner = Math.Max(widths.Skip(c).Take(colspan).Sum() - 2 * padding, 1);
                foreach (var child in cell.Children)
                    AddBlock(child, mcell.Elements, cellStyle, inner, true, cell.Props.HorizontalAlignment);
            }

            for (var r = 0; r < taken.Count; r++)
            {
                target.Rows[r].TopPadding = M.Unit.FromPoint(rowPadding[r]);
                target.Rows[r].BottomPadding = M.Unit.FromPoint(rowPadding[r]);
            }

            for (var c = 0; c < columns; c++)
            {
                target.Columns[c].LeftPadding = M.Unit.FromPoint(columnPadding[c] ?? CellPadding);
                target.Columns[c].RightPadding = M.Unit.FromPoint(columnPadding[c] ?? CellPadding);
            }

        }

        private static void ApplyBorder(M.Borders borders, Border border)
        {
            borders.Visible = true;
            borders.Width = M.Unit.FromPoint(border.Width);
            // Borders come out black, with DashedBorder as the only non-solid style, whereas iText
            // draws each border kind in its own pattern and color.
            borders.Color = M.Colors.Black;
            if (border is DashedBorder)
                borders.Style = M.BorderStyle.DashSmallGap;
        }

        private static HorizontalAlignment? ToHorizontal(TextAlignment? alignment) => alignment switch
        {
            TextAlignment.CENTER => HorizontalAlignment.CENTER,
            TextAlignment.RIGHT => HorizontalAlignment.RIGHT,
            _ => null,
        };

        /// <summary>
        /// Vertical space of the given height (a margin), as an empty line of exactly that height.
        /// </summary>
        internal static void Spacer(M.DocumentElements target, double? height)
        {
            if (!(height > 0))
                return;
            var format = target.AddParagraph().Format;
            format.Font.Size = 1;
            format.LineSpacingRule = M.LineSpacingRule.Exactly;
            format.LineSpacing = M.Unit.FromPoint(height.Value);
        }
    }
}
