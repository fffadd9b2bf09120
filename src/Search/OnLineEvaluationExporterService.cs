/*
 * Renders a PDF 1.3 file with full compression through iText into a MemoryStream and returns its
 * bytes. The nested using blocks close the layout document, the PDF document and the writer before
 * the stream is copied, so the returned bytes hold a finished file.
 */
using iText.IO.Font.Constants;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using System.IO;
using Layout = iText.Layout;

namespace Peltafen.Compliance.LdiModule.Search
{
    internal class OnLineEvaluationExporterService
    {
        public byte[] ExportToPdf(OnLineEvaluationInput input)
        {
            using (var output = new MemoryStream())
            {
                var writerProperties = new WriterProperties()
                    .SetPdfVersion(PdfVersion.PDF_1_3)
                    .SetFullCompressionMode(true);

                using (var writer = new PdfWriter(output, writerProperties))
                {
                    using (var pdfDocument = new PdfDocument(writer))
                    {
                        pdfDocument.AddEventHandler(PdfDocumentEvent.START_PAGE, new OnLineEvaluationExporterPdfEventHandler());

                        using (var document = new Layout.Document(pdfDocument))
                        {
                            var pageSize = pdfDocument.GetDefaultPageSize();

                            // SetFixedPosition puts the paragraph 36 points in from the page's
                            // left edge and 36 points above the bottom, with the page width minus
                            // 72 as its width; on a 595-point-wide page it spans 523 points,
                            // leaving 36 on each side.
                            var paragraph = new Layout.Element.Paragraph("Esto es un pueba")
                                .SetFont(PdfFontFactory.CreateFont(StandardFonts.HELVETICA_BOLD))
                                .SetFontSize(28)
                                .SetFixedPosition(pageSize.GetX() + 36, 36, pageSize.GetWidth() - 72);

                            document.Add(paragraph);
                        }
                    }
                }

                return output.ToArray();
            }
        }

        private class OnLineEvaluationExporterPdfEventHandler : IEventHandler
        {
            public void HandleEvent(Event currentEvent)
            {

            }
        }
    }
}
