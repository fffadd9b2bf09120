// Stand-in for iText 7's iText.Kernel.Pdf.WriterProperties: PDF version and compression of the written file.
namespace iText.Kernel.Pdf
{
    public class WriterProperties
    {
        internal PdfVersion Version { get; private set; }

        internal bool FullCompression { get; private set; }

        public WriterProperties SetPdfVersion(PdfVersion version)
        {
            Version = version;
            return this;
        }

        public WriterProperties SetFullCompressionMode(bool fullCompressionMode)
        {
            FullCompression = fullCompressionMode;
            return this;
        }
    }
}
