using System;
using System.Collections.Generic;
using iText.Kernel.Events;
using iText.Kernel.Pdf;
using iText.Layout.Element;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    internal partial class LdiEvaluationExporterService
    {
        private string GetQrDataFor(LdiEvaluationInput input) => throw new NotImplementedException("PDF documents");

        private string[] GetWorker2013CoapasColorVisionTestData(long workerId, long workerRequestId) => throw new NotImplementedException("PDF documents");

        private Paragraph BuildAlligmentIcon() => throw new NotImplementedException("PDF documents");

        private Paragraph BuildMandatoryText() => throw new NotImplementedException("PDF documents");

        private Paragraph BuildWorkerText(WorkerBasicData worker) => throw new NotImplementedException("PDF documents");

        private Paragraph BuildRequestText(WorkerRequest request) => throw new NotImplementedException("PDF documents");

        private Paragraph BuildConclusionText(string conclusion) => throw new NotImplementedException("PDF documents");

        private Paragraph BuildBloodTypeText(string bloodType) => throw new NotImplementedException("PDF documents");

        private Paragraph BuildQRCodeIcon(string qrData) => throw new NotImplementedException("PDF documents");

        private IBlockElement BuildFutbolModalitiesText(string[] modalities) => throw new NotImplementedException("PDF documents");

        private IBlockElement BuildBoxersTestList(string[] tests) => throw new NotImplementedException("PDF documents");

        private IBlockElement BuildSwimmersTestList(string[] tests) => throw new NotImplementedException("PDF documents");

        private IBlockElement BuildCoapasColorVisionTestListNew(string[] data) => throw new NotImplementedException("PDF documents");

        private Table BuildEvaluationHistoryList(List<Evaluation> evaluations) => throw new NotImplementedException("PDF documents");

        private partial class OnLineEvaluationExporterPdfEventHandler
        {
            public OnLineEvaluationExporterPdfEventHandler(PdfDocument document, string header)
            {
            }

            public void HandleEvent(Event currentEvent) => throw new NotImplementedException("PDF documents");
        }
    }
}
