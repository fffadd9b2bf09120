// Stand-in for iText 7's iText.Kernel.Pdf.PdfDocument: a PdfSharpCore document that is written to the PdfWriter when it closes,
// or one opened from a PdfReader to copy pages from.
using System;
using System.Collections.Generic;
using System.Linq;
using iText.Kernel.Events;
using iText.Kernel.Geom;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf.IO;

namespace iText.Kernel.Pdf
{
    public class PdfDocument : IDisposable
    {
        private readonly PdfWriter writer;
        private readonly List<PdfPage> pages = new List<PdfPage>();
        private readonly Dictionary<string, List<IEventHandler>> handlers = new Dictionary<string, List<IEventHandler>>();
        private PageSize defaultPageSize = PageSize.A4;
        private bool closed;

        public PdfDocument(PdfWriter writer)
        {
            this.writer = writer;
            Document = new PdfSharpCore.Pdf.PdfDocument();
        }

        public PdfDocument(PdfReader reader)
        {
            Document = PdfSharpCore.Pdf.IO.PdfReader.Open(reader.Filename, PdfDocumentOpenMode.Import);
            pages.AddRange(Document.Pages.Cast<PdfSharpCore.Pdf.PdfPage>().Select(p => new PdfPage(this, p)));
        }

        internal PdfSharpCore.Pdf.PdfDocument Document { get; }

        /// <summary>
        /// Set by a layout Document on this PdfDocument: lays its content out into pages before the file is written.
        /// </summary>
        internal Action BeforeClose { get; set; }

        public PdfPage AddNewPage() => AddNewPage(defaultPageSize);

        public PdfPage AddNewPage(PageSize pageSize)
        {
            var inner = Document.AddPage();
            inner.Width = XUnit.FromPoint(pageSize.GetWidth());
            inner.Height = XUnit.FromPoint(pageSize.GetHeight());
            var page = new PdfPage(this, inner);
            pages.Add(page);
            Raise(PdfDocumentEvent.START_PAGE, page);
            return page;
        }

        public PdfDocumentInfo GetDocumentInfo() => new PdfDocumentInfo(Document.Info);

        public int GetNumberOfPages() => pages.Count;

        public int GetPageNumber(PdfPage page) => pages.IndexOf(page) + 1;

        public void SetDefaultPageSize(PageSize pageSize)
        {
            defaultPageSize = pageSize;
        }

        public PageSize GetDefaultPageSize() => defaultPageSize;

        public void AddEventHandler(string type, IEventHandler handler)
        {
            if (!handlers.TryGetValue(type, out var list))
                handlers[type] = list = new List<IEventHandler>();
            list.Add(handler);
        }

        // PdfSharpCore writes no structure tree, so the document stays untagged.
        public PdfDocument SetTagged() => this;

        /// <summary>
        /// Lays out an attached layout Document, raises END_PAGE for every page, and writes the PDF to the writer
        /// (closing its stream unless SetCloseStream(false)). A document opened from a reader is just released.
        /// </summary>
        public void Close()
        {
            if (closed)
                return;
            closed = true;
            if (writer == null)
            {
                Document.Dispose();
                return;
            }

            BeforeClose?.Invoke();
            foreach (var page in pages.ToList())
                Raise(PdfDocumentEvent.END_PAGE, page);
            foreach (var page in pages)
                page.CloseGraphics();

            if (writer.Properties.Version != null)
                Document.Version = writer.Properties.Version.Number;
            if (writer.Properties.FullCompression)
                Document.Options.CompressContentStreams = true;
            Document.Save(writer.Stream, false);
            writer.Close();
        }

        public void Dispose() => Close();

        internal void AddCopiedPage(PdfSharpCore.Pdf.PdfPage source)
        {
            pages.Add(new PdfPage(this, Document.AddPage(source)));
        }

        private void Raise(string type, PdfPage page)
        {
            if (!handlers.TryGetValue(type, out var list))
                return;
            foreach (var handler in list.ToList())
                handler.HandleEvent(new PdfDocumentEvent(page));
        }
    }
}
