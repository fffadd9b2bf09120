/*
 * Builds PDFs in memory with iText and returns their bytes. ExportToPdf fills a first page with
 * fixed-position blocks (an icon, the mandatory, worker, request and conclusion texts, the blood
 * type and a QR code made from the input), then adds four more sections, each opened by an area
 * break: football modalities, boxers, swimmers and colour-vision data. A page event handler
 * carrying a worker and request header is registered for page start before any content, and for
 * page end only after the first page's blocks are in. ExportEvaluationHistoryToPdf places the
 * worker text and the evaluation history list at fixed positions on one page, with the
 * document-info generator registered as its handler. Both methods close the Document and the
 * PdfDocument before reading the stream.
 */
using iText.IO.Source;
using iText.Kernel.Events;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using System;
using System.IO;
using Peltafen.Compliance.LdiModule.Certificates;
using Peltafen.Compliance.LdiModule.Core.Constants;
using Peltafen.Compliance.LdiModule.Dto;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    internal partial class LdiEvaluationExporterService
    {
        public byte[] ExportToPdf(LdiEvaluationInput input)
        {
            // Assigned inside the using block and returned after it, once the stream has been
            // disposed; the returned byte array stays valid after that.
            byte[] result;

            using (var memoryStream = new MemoryStream())
            {
                // The QR data is worked out before the document is opened; it is used only for the
                // QR code block on the first page.
                var data = GetQrDataFor(input);
                var writerProperties = PdfDocumentInfoGenerator.get().getPdfWriterProperties();
                var writer = new PdfWriter(memoryStream, writerProperties);
                var pdfDocument = new PdfDocument(writer);
                var pageSize = new PageSize(EvaluationPageExportDefinitions.Size);

                pdfDocument.SetDefaultPageSize(pageSize);

                // Created.Value throws InvalidOperationException when Created has no value, so a
                // request without a creation date cannot be exported. The runs of \r characters
                // are passed to the handler as part of the header string.
                var header = $"{input.WorkerBasicData.Name} {input.WorkerBasicData.LastName}\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r" +
                    $"{input.WorkerRequest.CustomId} - {input.WorkerRequest.Created.Value.ConvertToDateString()}\r\r\r\r\r\r\r\r\r\r";

                var eventsHandler = new OnLineEvaluationExporterPdfEventHandler(pdfDocument, header);

                // Registered before the Document is created and before anything is added, so the
                // handler receives the start event for the first page too.
                pdfDocument.AddEventHandler(PdfDocumentEvent.START_PAGE, eventsHandler);

                var document = new Document(pdfDocument);

                // Fetched by worker and request id, separately from the input's own lists, and
                // used only in the last section.
                var data2013 = GetWorker2013CoapasColorVisionTestData(input.WorkerId, input.WorkerRequestId);

                // Positions are in PDF points from the page's lower left, so a larger y is higher
                // on the page. The blocks run down from y 470 to y 250. The conclusion, blood type
                // and QR code share y 250 and sit side by side at RightPosition, RightPosition +
                // 190 and RightPosition + 340.
                document
                    .Add(BuildAlligmentIcon()
                        .SetFixedPosition(EvaluationPageExportDefinitions.RightPosition + 190, 470, null))
                    .Add(BuildMandatoryText()
                        .SetFixedPosition(EvaluationPageExportDefinitions.RightPosition, 405, null))
                    .Add(BuildWorkerText(input.WorkerBasicData)
                        .SetFixedPosition(EvaluationPageExportDefinitions.RightPosition, 360, null))
                    .Add(BuildRequestText(input.WorkerRequest)
                        .SetFixedPosition(EvaluationPageExportDefinitions.RightPosition, 300, null))
                    .Add(BuildConclusionText(input.FinalConclusion)
                        .SetFixedPosition(EvaluationPageExportDefinitions.RightPosition, 250, null))
                    .Add(BuildBloodTypeText(input.WorkerBasicData.BloodType)
                        .SetFixedPosition(EvaluationPageExportDefinitions.RightPosition + 190, 250, null))
                    .Add(BuildQRCodeIcon(data)
                        .SetFixedPosition(EvaluationPageExportDefinitions.RightPosition + 340, 250, null));

                pdfDocument.AddEventHandler(PdfDocumentEvent.END_PAGE, eventsHandler);

                // The font size is set before the lists are added, so it applies to them and not
                // to the first-page blocks. Each AreaBreak starts a new page, so each of the four
                // lists begins on its own page, giving at least five pages.
                document
                    .SetFontSize(IneaTextDefinitions.Size)
                    .Add(new AreaBreak())
                    .Add(BuildFutbolModalitiesText(input.FutbolTestModalities))
                    .Add(new AreaBreak())
                    .Add(BuildBoxersTestList(input.BoxersTestList))
                    .Add(new AreaBreak())
                    .Add(BuildSwimmersTestList(input.SwimmersTestList))
                    .Add(new AreaBreak())
                    .Add(BuildCoapasColorVisionTestListNew(data2013));

                // Both must be closed before ToArray, because the writer only finishes writing the
                // PDF on close; reading the stream earlier gives an incomplete file.
                document.Close();
                pdfDocument.Close();

                result = memoryStream.ToArray();
            }

            return result;
        }

        public byte[] ExportEvaluationHistoryToPdf(EvaluationHistoryBuildModel buildModel)
        {
            byte[] result;

            using (var memoryStream = new MemoryStream())
            {
                var writer = new PdfWriter(memoryStream);
                var pdfDocument = new PdfDocument(writer);

                pdfDocument.SetDefaultPageSize(new PageSize(EvaluationPageExportDefinitions.Size));
                // Unlike ExportToPdf, this method uses the generator as a document event handler
                // rather than taking writer properties from it.
                pdfDocument.AddEventHandler(PdfDocumentInfoGenerator.Type, PdfDocumentInfoGenerator.get());

                var document = new Document(pdfDocument);

                // The worker text spans the whole width from x 0 and is centered; the history list
                // sits 100 points below it, 25 points in from both sides.
                document
                    .Add(BuildWorkerText(buildModel.WorkerBasicData)
                        .SetTextAlignment(iText.Layout.Properties.TextAlignment.CENTER)
                        .SetFixedPosition(0, 525, EvaluationPageExportDefinitions.Size.GetWidth()))
                    .Add(BuildEvaluationHistoryList(buildModel.Evaluations).SetFixedPosition(25, 425, EvaluationPageExportDefinitions.Size.GetWidth() - 50)
                    );

                document.Close();
                pdfDocument.Close();

                result = memoryStream.ToArray();
            }

            return result;
        }

        private partial class OnLineEvaluationExporterPdfEventHandler : IEventHandler
        {
        }
    }
}
