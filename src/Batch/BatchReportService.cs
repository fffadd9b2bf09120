/*
 * Renders a BatchReportModel as PDF bytes with iText. It builds two two-column tables, one for the
 * configuration and one for the last run summary. Page size is derived from the laid-out size of
 * the configuration table. An END_PAGE handler draws a framed footer with the page number and the
 * current time.
 */
using Abp.Dependency;

using iText.IO.Font.Constants;
using iText.Kernel.Colors;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Utils;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Layout;
using iText.Layout.Properties;
using iText.Layout.Renderer;

using System;
using System.IO;
using System.Linq;
using System.Text;

using Peltafen.Compliance.Errors;

namespace Peltafen.Compliance.LdiModule.Batch
{
    internal class BatchReportService
    {
        public byte[] BuildBatchControlReport(BatchReportModel model)
        {
            // Centers the wrapper paragraphs that hold each table.
            static Paragraph buildParagraphStyle(Paragraph paragraph)
            {

                return paragraph
                    .SetHorizontalAlignment(HorizontalAlignment.CENTER)
                    .SetTextAlignment(TextAlignment.CENTER);
            }
            // A null model throws before any PDF object is created.
            if (model == default) throw new PeltafenComplianceException($"No se ha provisto la información correspondiente que se usará para Report de {nameof(Batch)}.");
            using var mem = new MemoryStream();
            var writer = new PdfWriter(mem);
            // SetCloseStream(false) keeps mem open after doc.Close, so its bytes can still be read
            // afterwards.
            writer.SetSmartMode(true);
            writer.SetCloseStream(false);
            writer.SetFlushUnusedObjects(true);
            var destinationPdfDocument = new PdfDocument(writer);
            destinationPdfDocument.SetTagged();
            // The footer handler is registered before content is added, so it runs at the end of
            // every page, including the last one, which ends on Close.
            destinationPdfDocument.AddEventHandler(PdfDocumentEvent.END_PAGE, new BatchReportServiceEventHandler());
            PdfFont bfont = PdfFontFactory.CreateFont(StandardFonts.HELVETICA);
            var doc = new Document(destinationPdfDocument);
            doc.SetMargins(50, 18, 18, 18);

            var reportConfigTable = new Table(2).UseAllAvailableWidth();
            // AddCell returns the table, so the background color applies to the whole table, not
            // only the title cell that spans both columns.
            reportConfigTable.AddCell(new Cell(1, 2).Add(new Paragraph("Configuración del reporte batch")
                .SetTextAlignment(TextAlignment.CENTER).SetFont(bfont).SetBold().SetFontSize(20)
                ))
                .SetBackgroundColor(new DeviceRgb(114, 255, 78));
            // Adds one row of two cells, key and value. The value is formatted with $"{value}", so
            // null prints empty and bools print True or False. When no table is given, rows go to
            // the configuration table.
            void attachKeyValue(PdfString key, object value,
                TextAlignment keyTextAlignment = TextAlignment.RIGHT, TextAlignment valueTextAlignment = TextAlignment.LEFT,
                bool keyBold = false, bool valueBold = false,
                int SpacingAfter = 10, int SpacingBefore = 10, bool paintCell = false, Table table = null)
            {
                (table ?? reportConfigTable).AddCell(new Cell().Add(new Paragraph(key.ToUnicodeString()).If(keyBold, p => p.SetBold()).SetTextAlignment(keyTextAlignment)
                    .SetMarginBottom(SpacingAfter).SetMarginTop(SpacingBefore)))
                            .If(paintCell, p => p.SetBackgroundColor(new DeviceRgb(114, 255, 78)));
                (table ?? reportConfigTable).AddCell(new Cell().Add(new Paragraph($"{value}")
                    .If(valueBold, p => p.SetBold()).SetTextAlignment(valueTextAlignment)
                    .SetMarginBottom(SpacingAfter).SetMarginTop(SpacingBefore)));
            }
            // The localizer is resolved from the global IocManager because this class receives no
            // injected services.
            var localizer = new AbpLocalizer(IocManager.Instance);
            attachKeyValue(new PdfString("Id"), model.Control.Id);
            attachKeyValue(new PdfString("Nombre"), model.Control.Name);
            // When Segment starts with "onlySegments:", the segment's display name is shown;
            // otherwise the raw SegmentId is.
            attachKeyValue(new PdfString("Segmento"), model.Control.Segment.StartsWith("onlySegments:") ? model.SegmentDisplayName : $"{model.Control.SegmentId}");
            attachKeyValue(new PdfString("Descripción"), model.Control.Description);
            attachKeyValue(new PdfString("Usuario que creó"), model.CreatorUserName);
            attachKeyValue(new PdfString("Fecha de creación"), model.Control.CreationTime.ToString("yyyy-MM-dd"));
            attachKeyValue(new PdfString("Habilitado"), model.Control.IsEnabled);
            attachKeyValue(new PdfString("Disponible desde"), model.Control.AvailableFrom.ToString("yyyy-MM-dd"));
            attachKeyValue(new PdfString("Disponible hasta"), $"{(model.Control.AvailableUntil?.ToString("yyyy-MM-dd") ?? "-")}");
            // Localization keys are built from their values, such as "Ldi:Src:" followed by the
            // source type.
            attachKeyValue(new PdfString("Fuente"), localizer.Localize($"Ldi:Src:{model.Control.SourceType}"));

            // blankRows is ceil(3.5) = 4, minus 1 when Description is not null. That gives 3
            // padding rows with a description and 4 without one.
            for (int blankRows = (int)(Math.Ceiling(2 * 1.75) - new[] { model.Control.Description }.Count(p => p != default)), i = 0;
                i < blankRows; i++)
                attachKeyValue(new PdfString($" "), "");
            var generalExeucionTable = new Table(2).UseAllAvailableWidth();
            generalExeucionTable.AddCell(new Cell(1, 2).Add(new Paragraph("Resumen de las ultima ejecución del batch")
                .SetTextAlignment(TextAlignment.CENTER).SetFont(bfont).SetBold().SetFontSize(20)
                ))
                .SetBackgroundColor(new DeviceRgb(114, 255, 78));
            // Same row helper, aimed at the summary table.
            void attachKeyValueFunc(PdfString key, object value)
            {
                attachKeyValue(key, value, table: generalExeucionTable);
            }
            attachKeyValueFunc(new PdfString("ID Ejecución"), model.LastExecution.Id);
            attachKeyValueFunc(new PdfString("Fecha de ejecución"), $"{model.LastExecution.Processed:yyyy-MM-dd HH:mm}");
            attachKeyValueFunc(new PdfString("Tipo"), localizer.Localize($"Ldi:BatchControlType:{model.LastExecution.Type}"));
            attachKeyValueFunc(new PdfString("Estado cierre"), localizer.Localize($"Ldi:Batch:Result:{model.LastExecution.StatusResultMessage}"));
            // Format "#,##0" prints 0 for zero.
            attachKeyValueFunc(new PdfString("Duración total"), $"{model.LastExecution.ExecutionTime.TotalSeconds:#,##0}s");
            // Counts every person in the run, whatever their outcome.
            attachKeyValueFunc(new PdfString("Eventos afectados"), $"{model.LastExecution.PersonsControl.Count:#,##0}");
            attachKeyValueFunc(new PdfString("Evaluados positivos"), $"{model.EvaluatedPositives:#,##0}");
            attachKeyValueFunc(new PdfString("Evaluados negativos"), $"{model.EvaluatedNegatives:#,##0}");
            attachKeyValueFunc(new PdfString("No evaluado"), $"{model.NotEvaluated:#,##0}");
            attachKeyValueFunc(new PdfString("Posibles"), $"{model.Posibles:#,##0}");
            attachKeyValueFunc(new PdfString("Usuario que ejecutó último batch"), model.LastRunUserName);

            // Lays the configuration table out in a 3000 by 3000 area off the page, only to
            // measure it.
            var renderer = new TableRenderer(reportConfigTable);
            var occupiedArea = renderer.SetParent(doc.GetRenderer()).GetNextRenderer()
                 .Layout(new LayoutContext(new LayoutArea(0, new Rectangle(3000, 3000)))).GetOccupiedArea();

            // Each page is the measured table's width and height plus 36 points. Only the first
            // table is measured, so the summary table flows onto further pages of the same size
            // when it doesn't fit.
            destinationPdfDocument.SetDefaultPageSize(new PageSize(occupiedArea.GetBBox().GetWidth() + 36, occupiedArea.GetBBox().GetHeight() + 36));
            doc.Add(buildParagraphStyle(new Paragraph()).Add(reportConfigTable));
            doc.Add(buildParagraphStyle(new Paragraph()).Add(generalExeucionTable));

            // Closing flushes the document into mem while leaving the stream open.
            doc.Close();
            // The bytes are copied out before the writer and stream are disposed.
            return mem.ToArray().PipeTap(_ =>
            {
                writer.Dispose();
                mem.Dispose();
            });
        }

        /// <summary>
        /// Draws the footer on each page as it ends.
        /// </summary>
        private class BatchReportServiceEventHandler : IEventHandler
        {
            public void HandleEvent(Event currentEvent)
            {
                var docEvent = (PdfDocumentEvent)currentEvent;
                var page = docEvent.GetPage();

                // The footer reads "Página N - dd-MM-yyyy HH:mm" and uses the time at which the
                // page ends, not the report's start time.
                var sb = new StringBuilder(1024).Append($"Página {page.GetDocument().GetPageNumber(page)} - {DateTime.Now.ToString("dd-MM-yyyy HH:mm")}");
                var blockDiv = new iText.Layout.Element.Div();
                Table subTable;
                subTable = new Table(1).SetWidth(UnitValue.CreatePercentValue(90))
                    .AddCell(new Cell().Add(new Paragraph(sb.ToString()))
                        .SetBorder(Border.NO_BORDER));
                blockDiv.Add(subTable.SetTextAlignment(TextAlignment.RIGHT));
                // Drawing on the page's last content stream places the footer over the existing
                // page content.
                var canvas = new PdfCanvas(page.GetLastContentStream(), page.GetResources(), page.GetDocument());
                var pageSize = page.GetPageSize();
                // A green outline 43 points high is inset 6 points from the page's bottom edges,
                // with a filled band 37 points high inset 9 points inside it. The text canvas sits
                // 12 points up and is 35 points high.
                canvas.Rectangle(pageSize.GetX() + 6, pageSize.GetY() + 7, pageSize.GetWidth() - 12, 43).SetLineWidth(2).SetLineCapStyle(PdfCanvasConstants.LineCapStyle.ROUND).SetStrokeColor(new DeviceRgb(114, 255, 78)).Stroke();
                canvas.Rectangle(pageSize.GetX() + 9, pageSize.GetY() + 10, pageSize.GetWidth() - 18, 37).SetColor(new DeviceRgb(114, 255, 78), true).Fill();
                var canvasLayout = new Canvas(canvas, new Rectangle(pageSize.GetX() + 9, pageSize.GetY() + 12, pageSize.GetWidth() - 18, 35));
                canvasLayout.Add(blockDiv);
                // Closing the layout canvas renders the right-aligned footer text into the band.
                canvasLayout.Close();
            }
        }
    }
}
