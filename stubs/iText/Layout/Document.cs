// Stand-in for iText 7's iText.Layout.Document: collects the elements added to it and, when closed, lays them out with MigraDoc
// into new pages of the PdfDocument (raising START_PAGE for each), draws fixed-position elements, then closes the PdfDocument.
using System;
using System.Collections.Generic;
using System.Linq;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout.Element;
using iText.Layout.Renderer;
using iText.StandIn;
using M = MigraDocCore.DocumentObjectModel;

namespace iText.Layout
{
    public class Document : ElementPropertyContainer<Document>, IDisposable
    {
        private readonly PdfDocument pdfDocument;
        private readonly PageSize pageSize;
        private readonly List<IElement> flow = new List<IElement>();
        private readonly List<(IElement Element, int FlowIndex)> fixedElements = new List<(IElement, int)>();
        private float topMargin = 36;
        private float rightMargin = 36;
        private float bottomMargin = 36;
        private float leftMargin = 36;
        private bool laidOut;

        public Document(PdfDocument pdfDoc) : this(pdfDoc, null)
        {
        }

        /// <summary>
        /// Without a page size the PdfDocument's default page size at closing time is used.
        /// </summary>
        public Document(PdfDocument pdfDoc, PageSize pageSize)
        {
            pdfDocument = pdfDoc;
            this.pageSize = pageSize;
            if (pageSize != null)
                pdfDoc.SetDefaultPageSize(pageSize);
            pdfDoc.BeforeClose = LayOut;
        }

        public PdfDocument GetPdfDocument() => pdfDocument;

        public Document Add(IBlockElement element) => AddElement(element);

        public Document Add(Image image) => AddElement(image);

        public Document Add(AreaBreak areaBreak)
        {
            flow.Add(areaBreak);
            return this;
        }

        public void SetMargins(float topMargin, float rightMargin, float bottomMargin, float leftMargin)
        {
            this.topMargin = topMargin;
            this.rightMargin = rightMargin;
            this.bottomMargin = bottomMargin;
            this.leftMargin = leftMargin;
        }

        /// <summary>
        /// Each call builds a new renderer over the elements added so far. iText's Document keeps a
        /// single DocumentRenderer and returns that one.
        /// </summary>
        public IRenderer GetRenderer() => new RootRenderer(TextStyle.Root.With(Props), flow);

        public void Close()
        {
            LayOut();
            pdfDocument.Close();
        }

        public void Dispose() => Close();

        private Document AddElement(IElement element)
        {
            if (MigraDocLayout.PropsOf(element).Fixed)
                fixedElements.Add((element, flow.Count));
            else
                flow.Add(element);
            return this;
        }

        /// <summary>
        /// Pages are created only here, when the document is closed. iText's Document instead lays
        /// out each element, and adds the pages it needs, as the element is added. So until Close
        /// the PdfDocument holds no pages from this Document.
        /// </summary>
        private void LayOut()
        {
            if (laidOut)
                return;
            laidOut = true;

            var size = pageSize ?? pdfDocument.GetDefaultPageSize();
            var width = size.GetWidth();
            var height = size.GetHeight();
            var style = TextStyle.Root.With(Props);
            var document = MigraDocLayout.NewDocument(width, height, topMargin, rightMargin, bottomMargin, leftMargin);
            var elements = document.LastSection.Elements;
            var produced = new List<M.DocumentObject[]>();
            foreach (var element in flow)
            {
                var start = elements.Count;
                MigraDocLayout.AddBlock(element, elements, style, width - leftMargin - rightMargin, false);
                produced.Add(Enumerable.Range(start, elements.Count - start).Select(i => elements[i]).ToArray());
            }

            var renderer = new MigraDocCore.Rendering.DocumentRenderer(document);
            renderer.PrepareDocument();
            var flowPages = renderer.FormattedDocument.PageCount;
            var pageOf = new Dictionary<M.DocumentObject, int>();
            for (var number = 1; number <= flowPages; number++)
            {
                foreach (var item in renderer.GetDocumentObjectsFromPage(number))
                    pageOf[item] = number;
            }

            var placed = fixedElements.Select(f => (f.Element, Page: PageAt(f.FlowIndex, produced, pageOf))).ToList();
            var pageCount = Math.Max(flowPages, placed.Select(f => f.Page).DefaultIfEmpty(0).Max());
            for (var number = 1; number <= pageCount; number++)
            {
                var page = pdfDocument.AddNewPage(size);
                if (number <= flowPages)
                    renderer.RenderPage(page.Graphics(false), number);
                foreach (var (element, _) in placed.Where(f => f.Page == number))
                {
                    var props = MigraDocLayout.PropsOf(element);
                    var box = LayoutBox.Of(new[] { element }, style, Math.Max(props.FixedWidth ?? width - props.Left - rightMargin, 1));
                    box.Draw(page.Graphics(false), props.Left, height - props.Bottom - box.Height);
                }
            }
        }

        /// <summary>
        /// The page the flow is on after its first <paramref name="flowIndex"/> elements: the last page of the latest
        /// element laid out, plus one for each AreaBreak after it.
        /// </summary>
        private int PageAt(int flowIndex, List<M.DocumentObject[]> produced, Dictionary<M.DocumentObject, int> pageOf)
        {
            var breaks = 0;
            for (var i = flowIndex - 1; i >= 0; i--)
            {
                if (flow[i] is AreaBreak)
                {
                    breaks++;
                    continue;
                }

                var pages = produced[i].Where(pageOf.ContainsKey).Select(o => pageOf[o]).ToList();
                if (pages.Count > 0)
                    return pages.Max() + breaks;
            }

            return 1 + breaks;
        }
    }
}
