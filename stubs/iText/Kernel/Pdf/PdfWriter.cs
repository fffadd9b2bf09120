// Stand-in for iText 7's iText.Kernel.Pdf.PdfWriter: the stream or file that the PdfDocument is saved to when it closes.
using System;
using System.IO;

namespace iText.Kernel.Pdf
{
    public class PdfWriter : IDisposable
    {
        private bool closeStream = true;
        private bool closed;

        public PdfWriter(Stream os) : this(os, new WriterProperties())
        {
        }

        public PdfWriter(Stream os, WriterProperties properties)
        {
            Stream = os;
            Properties = properties ?? new WriterProperties();
        }

        public PdfWriter(string filename) : this(new FileStream(filename, FileMode.Create, FileAccess.Write))
        {
        }

        internal Stream Stream { get; }

        internal WriterProperties Properties { get; }

        /// <summary>
        /// False keeps the stream open after the document closes.
        /// </summary>
        public void SetCloseStream(bool closeStream)
        {
            this.closeStream = closeStream;
        }

        // PdfSharpCore writes each font and image once anyway and the whole file at save time, so
        // these two options need no work here.
        public PdfWriter SetSmartMode(bool smartMode) => this;

        public PdfWriter SetFlushUnusedObjects(bool flushUnusedObjects) => this;

        public void Dispose() => Close();

        internal void Close()
        {
            if (closed)
                return;
            closed = true;
            if (closeStream)
                Stream.Dispose();
        }
    }
}
