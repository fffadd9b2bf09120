// Stand-in for iText 7's iText.Kernel.Pdf.PdfDocumentInfo: the document information of the PdfSharpCore document (PdfSharpCore
// writes its own Producer, so the producer given here goes into Creator).
namespace iText.Kernel.Pdf
{
    public class PdfDocumentInfo
    {
        private readonly PdfSharpCore.Pdf.PdfDocumentInformation info;

        internal PdfDocumentInfo(PdfSharpCore.Pdf.PdfDocumentInformation info)
        {
            this.info = info;
        }

        public PdfDocumentInfo SetProducer(string producer)
        {
            info.Creator = producer;
            return this;
        }
    }
}
