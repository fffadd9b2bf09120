using iText.Kernel.Events;
using iText.Kernel.Pdf;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    /// <summary>
    /// Writes the document information (the producer) of the exported evaluation documents.
    /// </summary>
    public class PdfDocumentInfoGenerator : IEventHandler
    {
        private static readonly PdfDocumentInfoGenerator instance = new PdfDocumentInfoGenerator();

        /// <summary>
        /// The event on which the information is written.
        /// </summary>
        public static string Type { get; } = PdfDocumentEvent.START_PAGE;

        public static PdfDocumentInfoGenerator get()
        {
            return instance;
        }

        public WriterProperties getPdfWriterProperties()
        {
            return new WriterProperties().SetFullCompressionMode(true);
        }

        public void HandleEvent(Event currentEvent)
        {
            ((PdfDocumentEvent)currentEvent).GetDocument().GetDocumentInfo().SetProducer(typeof(PdfDocumentInfoGenerator).Assembly.GetName().Name);
        }
    }
}
