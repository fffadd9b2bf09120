/*
 * Building blocks for the evaluation PDF exporter, made with iText: text paragraphs in NotoSans at
 * the shared size, line lists as divs, an evaluation history table, and a handler that writes a
 * header on the page it is given. Most blocks are plain text or empty, and the list and table
 * builders accept a null input.
 */
using System.Collections.Generic;
using iText.Kernel.Events;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout.Element;
using Peltafen.Compliance.LdiModule.Core.Constants;
using Peltafen.Compliance.Pdf;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    internal partial class LdiEvaluationExporterService
    {
        // The module keeps no worker data of its own: every member draws what its caller hands in.
        private string GetQrDataFor(LdiEvaluationInput input) => $"{input.WorkerRequest.CustomId}|{input.WorkerId}|{input.WorkerRequestId}";

        /// <summary>
        /// The lines of the colour vision test list: none, as the module stores no test results.
        /// </summary>
        private string[] GetWorker2013CoapasColorVisionTestData(long workerId, long workerRequestId) => new string[0];

        /// <summary>
        /// Empty paragraphs, so the icon and the mandatory text add nothing visible.
        /// </summary>
        private Paragraph BuildAlligmentIcon() => new Paragraph();

        private Paragraph BuildMandatoryText() => new Paragraph();

        /// <summary>
        /// A null worker gives a single space, since both names become empty.
        /// </summary>
        private Paragraph BuildWorkerText(WorkerBasicData worker) => Text($"{worker?.Name} {worker?.LastName}");

        /// <summary>
        /// The request must not be null; a null Created date leaves the text ending in " - ".
        /// </summary>
        private Paragraph BuildRequestText(WorkerRequest request) => Text($"{request.CustomId} - {request.Created?.ConvertToDateString()}");

        private Paragraph BuildConclusionText(string conclusion) => Text(conclusion);

        private Paragraph BuildBloodTypeText(string bloodType) => Text(bloodType);

        // No QR code package is used here: the icon carries its data as text.
        private Paragraph BuildQRCodeIcon(string qrData) => Text(qrData);

        private IBlockElement BuildFutbolModalitiesText(string[] modalities) => List(modalities);

        private IBlockElement BuildBoxersTestList(string[] tests) => List(tests);

        private IBlockElement BuildSwimmersTestList(string[] tests) => List(tests);

        private IBlockElement BuildCoapasColorVisionTestListNew(string[] data) => List(data);

        private Table BuildEvaluationHistoryList(List<Evaluation> evaluations)
        {
            // Three columns, the middle one twice as wide, holding the date, the name and the
            // final result id.
            var table = new Table(new float[] { 1, 2, 1 }).UseAllAvailableWidth().SetFontSize(IneaTextDefinitions.Size);
            // A null list gives a table with no rows; a missing name falls back to the search
            // criteria, and a null result id gives an empty cell through Text.
            foreach (var evaluation in evaluations ?? new List<Evaluation>())
                table.AddCell(new Cell().Add(Text(evaluation.EvaluatedOn.ConvertToDateString())))
                    .AddCell(new Cell().Add(Text(evaluation.Name ?? evaluation.SearchCriteria)))
                    .AddCell(new Cell().Add(Text(evaluation.FinalResultId?.ToString())));
            return table;
        }

        /// <summary>
        /// All text passes through here, so null text becomes an empty paragraph in the shared font
        /// and size.
        /// </summary>
        private static Paragraph Text(string text) => new Paragraph(text ?? string.Empty).SetFont(Resource.NotoSans).SetFontSize(IneaTextDefinitions.Size);

        private static Div List(string[] lines)
        {
            var div = new Div();
            foreach (var line in lines ?? new string[0])
                div.Add(Text(line));
            return div;
        }

        private partial class OnLineEvaluationExporterPdfEventHandler
        {
            private readonly PdfDocument document;
            private readonly string header;

            public OnLineEvaluationExporterPdfEventHandler(PdfDocument document, string header)
            {
                this.document = document;
                this.header = header;
            }

            /// <summary>
            /// Writes the header (its carriage returns as spaces) at the top of the page.
            /// </summary>
            public void HandleEvent(Event currentEvent)
            {
                var page = ((PdfDocumentEvent)currentEvent).GetPage();
                // Writes 36 points from the left and 30 points below the top of the page, once for
                // each event the handler receives.
                new PdfCanvas(page).BeginText().SetFontAndSize(Resource.NotoSans, IneaTextDefinitions.Size)
                    .MoveText(36, page.GetPageSize().GetTop() - 30).ShowText(header.Replace('\r', ' ')).EndText();
            }
        }
    }
}
