/*
 * Renders one search certificate as an A4 PDF in memory and returns its bytes. BuildPdfCertificate
 * reads everything from a CertificateBuildModel and lays the document out top to bottom: an
 * optional logo, title and summary table, the local register results, four source cards, then a
 * match count with one detail table per source, a legend of qualification codes and a disclaimer
 * naming the tenant. CertificateEventHandler paints a filled rectangle on each page as it ends.
 * The PDF is complete only once the document is closed, which happens just before the bytes are
 * read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using Peltafen.Compliance.LdiModule.Multiple;
using Peltafen.Compliance.LdiModule.PdfSettings;
using Peltafen.Compliance.LdiModule.PdfSettings.Templates;
using Peltafen.Compliance.Pdf;
using static Peltafen.Compliance.Pdf.DocColors;
using static iText.Layout.Properties.AreaBreakType;
using static iText.Layout.Properties.HorizontalAlignment;
using static iText.Layout.Properties.TextAlignment;
using TextAlignment = iText.Layout.Properties.TextAlignment;

namespace Peltafen.Compliance.LdiModule.Certificates
{
    /// <summary>
    /// Each call creates its own stream, writer and document, so certificates built one after
    /// another share no layout objects within this method.
    /// </summary>
    public sealed class CertificateService : DocBuilder
    {
        /// <summary>
        /// Evaluation, Input, Matches, Sources and TenantName must be non-null, since each is
        /// dereferenced. LogoPath may be null, which drops the logo, and EvaluationClobData may be
        /// null, in which case the area of activity comes from the input.
        /// </summary>
        public byte[] BuildPdfCertificate(CertificateBuildModel buildModel)
        {
            // Receives the PDF as it is written; its contents are copied out at the end, and the
            // using disposes it when the method returns.
            using var baos = new MemoryStream();

            var evaluation = buildModel.Evaluation;
            var clobData = buildModel.EvaluationClobData;
            var matches = buildModel.Matches;
            var sources = buildModel.Sources;
            var request = buildModel.Input;
            var entityName = buildModel.TenantName;
            
            var writer = new PdfWriter(baos);
            // Keeps the writer from closing baos when the document is closed, so the stream is
            // still open when ToArray reads it.
            writer.SetCloseStream(false);
            var pdf = new PdfDocument(writer);
            var doc = new Document(pdf, PageSize.A4);
            doc.SetMargins(60 + T, L, 70 + B, R);
            // On END_PAGE the handler fills a PrimaryBack rectangle, 31 units high, in a content
            // stream placed before the page's own content, so text and tables are painted over it.
            pdf.AddEventHandler(PdfDocumentEvent.END_PAGE, new CertificateEventHandler());
            DisableFirstPageBorders(doc);
            var legendFont = Resource.NotoSans;
            // Used for the title and the Local Register, Information Sources and Matches Details
            // headings; the legend and disclaimer headings use Noto instead.
            var h1 = CreateFont(15, bold: true);


            //  Header
            if (buildModel.LogoPath != null)
                doc.Add(new Paragraph().Add(new Image(ImageDataFactory.Create(buildModel.LogoPath)).ScaleToFit(36.07f, 35.05f)));

            doc.Add(new Paragraph("Bulletin Search Certificate")
                .SetFont(h1)
                .SetMarginBottom(10));

            var cellDashArray = new float[] { 7f, 20f, 7, 20, 7, 20, 7, 20 };
            const float cellPadAll = 0;
            const int tableFontSize = 10;

            // Four columns at 24, 34, 19 and 23 percent of the full width take label and value
            // cells in turn, so each row shows two pairs: the five pairs fill two rows and half of
            // a third. Labels are in PrimaryFont, values right-aligned in ChartRed.
            doc.Add(
                new Table(UnitValue.CreatePercentArray(new float[] { 24, 34, 19, 23 })).SetWidth(UnitValue.CreatePercentValue(100))
                    .SetMarginBottom(20)
                    .AddCell(new Cell(1, 1).Add(new Paragraph("Subject"))
                     .SetPaddingAll(cellPadAll).SetFont(Noto).SetFontSize(tableFontSize).Set(new TextRenderInfo(cellDashArray))
                                 .SetFontColor(PrimaryFont))
                    .AddCell(new Cell(1, 1).Add(new Paragraph(request.Name))
                                 .SetPaddingAll(cellPadAll).SetFont(Noto).SetFontSize(tableFontSize)
                                 .Set(TextAlignment.RIGHT).Set(new TextRenderInfo(cellDashArray)).SetFontColor(ChartRed))
                    .AddCell(new Cell(1, 1).Add(new Paragraph("Report Type"))
                                 .SetPaddingAll(cellPadAll).SetFont(Noto).SetFontSize(tableFontSize).Set(new TextRenderInfo(cellDashArray))
                                 .SetFontColor(PrimaryFont))
                    .AddCell(new Cell(1, 1).Add(new Paragraph(request.LocType.GetDescription()))
                                 .SetPaddingAll(cellPadAll).SetFont(Noto).SetFontSize(tableFontSize)
                                 .Set(TextAlignment.RIGHT).Set(new TextRenderInfo(cellDashArray)).SetFontColor(ChartRed))
                    .AddCell(new Cell(1, 1).Add(new Paragraph("Groups"))
                                 .SetPaddingAll(cellPadAll).SetFont(Noto).SetFontSize(tableFontSize).Set(new TextRenderInfo(cellDashArray))
                                 .SetFontColor(PrimaryFont))
                    .AddCell(new Cell(1, 1).Add(new Paragraph(request.Financial.GdType(Enum.GetNames(typeof(GovernmentDataTypeFinancial)))))
                                 .SetPaddingAll(cellPadAll).SetFont(Noto).SetFontSize(tableFontSize)
                                 .Set(TextAlignment.RIGHT).Set(new TextRenderInfo(cellDashArray)).SetFontColor(ChartRed))
                    .AddCell(new Cell(1, 1).Add(new Paragraph("Risk Indexes"))
                                 .SetPaddingAll(cellPadAll).SetFont(Noto).SetFontSize(tableFontSize).Set(new TextRenderInfo(cellDashArray))
                                 .SetFontColor(PrimaryFont))
                    .AddCell(new Cell(1, 1).Add(new Paragraph(request.Riskiness.RdType(Enum.GetNames(typeof(GovernmentDataTypeRiskiness)).Where(c => c != GovernmentDataTypeRiskiness.Pep.GetDescription()).ToArray())))
                                 .SetPaddingAll(cellPadAll).SetFont(Noto).SetFontSize(tableFontSize)
                                 .Set(TextAlignment.RIGHT).Set(new TextRenderInfo(cellDashArray)).SetFontColor(ChartRed))
                    .AddCell(new Cell(1, 1).Add(new Paragraph("Report Date"))
                                 .SetPaddingAll(cellPadAll).SetFont(Noto).SetFontSize(tableFontSize).Set(new TextRenderInfo(cellDashArray))
                                 .SetFontColor(PrimaryFont))
                    .AddCell(new Cell(1, 1).Add(new Paragraph(DateTime.UtcNow.ToString("dd/MM/yyyy")))
                                 .SetPaddingAll(cellPadAll).SetFont(Noto).SetFontSize(tableFontSize)
                                 .Set(TextAlignment.RIGHT).Set(new TextRenderInfo(cellDashArray)).SetFontColor(ChartRed))
            );

            // Created here but filled only at the end, with the qualification legend in two equal
            // columns.
            var legendTable = new Table(new float[] { 1f, 1f });
            // resuts of local register Table
            var cells = new Dictionary<LegalBackgroundDataKind, KeyValuePair<string, string>>()
            {
                [LegalBackgroundDataKind.UnexpectedSearches] = new KeyValuePair<string, string>("Unexpected search", request.UnexpectedSearches ? "Yes" : "No"),
                [LegalBackgroundDataKind.OccupationAreaType] = new KeyValuePair<string, string>("Area of activity", clobData?.OccupationAreaType?.GetDescription() ?? request.OccupationAreaType.GetDescription()),
                [LegalBackgroundDataKind.Initials] = new KeyValuePair<string, string>("Initials", request.Initials),
                [LegalBackgroundDataKind.Type] = new KeyValuePair<string, string>("Type", request.ComplianceReportType.GetDescription()),
                [LegalBackgroundDataKind.Institution] = new KeyValuePair<string, string>("Institution", request.Institution),
                [LegalBackgroundDataKind.SuitabilityProcessDate] = new KeyValuePair<string, string>("Suitability process date", request.SuitabilityProcessDate != null ? request.SuitabilityProcessDate.Value.ToString("dd/MM/yyyy") : ""),
                [LegalBackgroundDataKind.GroupCompany] = new KeyValuePair<string, string>("Group company", request.GroupCompany),
            };
            var services = buildModel.Evaluation.Services;
            // A row stays only when some requested service of the evaluation has the same kind as
            // its key and its text is not empty; for example Initials appears only if an Initials
            // service was requested and the input has initials.
            var keyValuePairs = cells.Where(c => services.Any(x => x.RequestedServicesKind == c.Key)).Where(c => !string.IsNullOrEmpty(c.Value.Value)).ToList();
            // With no rows left the whole section, heading included, is left out.
            if (keyValuePairs.Any())
            {
                // The label column takes one ninth of the width and the value column eight ninths.
                var tableRegister = new Table(new float[] { 1, 8 }).UseAllAvailableWidth();
                foreach (var keyValuePair in keyValuePairs)
                {
                    tableRegister
                        .AddCell(new Cell().Add(new Paragraph(keyValuePair.Value.Key).SetFontColor(PrimaryFont).SetBold().SetFont(Noto).SetFontSize(10)).SetPaddingAll(0))
                        .AddCell(new Cell().Add(new Paragraph(keyValuePair.Value.Value).SetFontColor(PrimaryFont).SetFont(Noto).SetFontSize(10)).SetPaddingAll(0))
                    ;
                }
                doc.Add(new Paragraph("Results of Local Register").SetFont(h1).SetMarginBottom(10));
                doc.Add(tableRegister);
                // An empty paragraph with a 20-point bottom margin adds space before the next
                // section.
                doc.Add(new Paragraph().SetMarginBottom(20));
            }

            // Two equal columns, so the four cards added below form two rows of two.
            var tableSources = new Table(new float[] { 5f, 5f });
            var tableMatch = new Table(new float[] { 1f, 1f });

            // i runs 0, 2, 4, 6, so i / 2 gives offsets 0 to 3 from HostSourceDataPresetKind.Ap;
            // for example i = 4 selects the preset whose value is Ap plus 2. The cards thus follow
            // the enum order of four kinds starting at Ap.
            for (var i = 0; i < 8; i += 2)
            {
                // Matches and sources are filtered to the same preset, excluding UserList, so each
                // card reports figures for its own preset only.
                var presetMatches = matches.Where(match => match.Source.DataPreset.Id == (HostSourceDataPresetKind)(i / 2 + (int)HostSourceDataPresetKind.Ap) && match.Source.DataPreset.Id != HostSourceDataPresetKind.UserList).ToList();
                var presetSources = sources.Where(source => source.DataPreset.Id == (HostSourceDataPresetKind)(i / 2 + (int)HostSourceDataPresetKind.Ap) && source.DataPreset.Id != HostSourceDataPresetKind.UserList).ToList();

                // AddCardCertificate receives the card's matches and sources and a title taken
                // from the first source's preset name, or Not Exist when no source has that
                // preset.
                tableSources
                    .AddCell(new Cell().AddCardCertificate(presetMatches, presetSources, $"{presetSources.FirstOrDefault()?.DataPreset.Name ?? "Not Exist"}"));
            }

            // A name longer than 15 characters counts as 15, so the second width stays positive.
            var companyWidth = Math.Min(entityName.Length, 15);
            const int rightWidth = 24;
            // Column widths add up to 40. For example, a 10-character tenant name gives 34 and 6;
            // a name of 15 characters or more gives 39 and 1.
            var dashCellArray = new[] { companyWidth + rightWidth, 40.0f - companyWidth - rightWidth };
            // The count row uses a fixed split of 3 and 37, also adding up to 40, with the number
            // right-aligned in the wider column.
            var dashCellArrayRight = new[] { 3, 40f - 3 };

            doc.Add(new Paragraph("Information Sources")
                .SetFont(h1)
                .SetMarginBottom(10));
            doc.Add(tableSources.SetMarginBottom(30));

            doc.Add(new Paragraph("Matches Details").SetFont(h1).SetMarginBottom(10));
            // Each entry below is a pair of single-cell tables: tableDash holds the label,
            // tableDashRight the count. The overall total comes from Evaluation.MatchesCount,
            // while per-source counts are taken from the matches list.
            var tableDash = new Table(dashCellArray);

            // Local helper giving a cell the Noto font and no padding before adding it to the
            // given table.
            void setCell(Table tableD, Cell cell) => tableD.AddCell(cell.SetFont(Noto).SetPaddingAll(0));
            setCell(tableDash, new Cell(1, 1).Add(new Paragraph("Number of matches per source").SetFont(Noto))
                    .AddFontColor(PrimaryFont));
            var tableDashRight = new Table(dashCellArrayRight);
            setCell(tableDashRight, new Cell(1, 1).Add(new Paragraph(evaluation.MatchesCount.ToString())
                    .AddFontColor(ChartRed).SetTextAlignment(TextAlignment.RIGHT)));
            doc.Add(tableDash);
            doc.Add(tableDashRight);
            doc.Add(tableMatch.SetMarginBottom(20));

            // One label and count pair per source, in the order of the Sources list, followed by
            // either a View List line or that source's detail table.
            foreach (var source in sources)
            {
                // A match belongs to a source when its Source.Id equals the source's Id; a source
                // with no matches still gets a count of 0 and a table with headers only.
                var sourceMatches = matches.Where(match => match.Source.Id == source.Id).ToList();

                tableDash = new Table(dashCellArray);
                setCell(tableDash, new Cell(1, 1).Add(new Paragraph(source.DataPreset.Name).SetFont(Noto))
                                  .AddFontColor(PrimaryFont));
                tableDashRight = new Table(dashCellArrayRight);
                setCell(tableDashRight, new Cell(1, 1).Add(new Paragraph(sourceMatches.Count.ToString())
                                  .AddFontColor(ChartRed).SetTextAlignment(TextAlignment.RIGHT)));
                doc.Add(tableDash);
                doc.Add(tableDashRight);

                // UserList sources show only their count and a centred View List line; continue
                // skips the detail table.
                if (source.DataPreset.Id == HostSourceDataPresetKind.UserList)
                {
                        doc.Add(new Paragraph("View List")
                            .AddFontColor(PrimaryFont)
                            .SetTextAlignment(TextAlignment.CENTER)
                            .SetFontSize(9)
                            .SetMarginBottom(10));
                    continue;
                }
                
                // Six column widths for six headers; each match below adds exactly six cells, so
                // every match fills one row.
                var ldiTableE = CreateTable(new float[] { 75, 20, 45, 25, 35, 30 }, 9).SetMarginBottom(10);

                ldiTableE.AddCell(new Cell(1, 1).Add(new Paragraph("Name/Entity").SetFont(Noto))
                              .SetPadding(0).SetBorder(Border.NO_BORDER).SetFontSize(9)
                              .SetTextAlignment(TextAlignment.LEFT).SetFontColor(PrimaryFont));
                ldiTableE.AddCell(new Cell(1, 1).Add(new Paragraph("Tax ID").SetFont(Noto))
                              .SetPadding(0).SetBorder(Border.NO_BORDER).SetFontSize(9)
                              .SetTextAlignment(TextAlignment.CENTER).SetFontColor(PrimaryFont));
                ldiTableE.AddCell(new Cell(1, 1).Add(new Paragraph("Date/Country").SetFont(Noto))
                              .SetPadding(0).SetBorder(Border.NO_BORDER).SetFontSize(9)
                              .SetTextAlignment(TextAlignment.LEFT).SetFontColor(PrimaryFont));
                ldiTableE.AddCell(new Cell(1, 1).Add(new Paragraph("OP/List").SetFont(Noto))
                              .SetPadding(0).SetBorder(Border.NO_BORDER).SetFontSize(9)
                              .SetTextAlignment(TextAlignment.LEFT).SetFontColor(PrimaryFont));
                ldiTableE.AddCell(new Cell(1, 1).Add(new Paragraph("Category").SetFont(Noto))
                              .SetPadding(0).SetBorder(Border.NO_BORDER).SetFontSize(9)
                              .SetTextAlignment(TextAlignment.LEFT).SetFontColor(PrimaryFont));
                ldiTableE.AddCell(new Cell(1, 1).Add(new Paragraph("Qualif.").SetFont(Noto))
                              .SetPadding(0).SetBorder(Border.NO_BORDER).SetFontSize(9)
                              .SetTextAlignment(TextAlignment.RIGHT).SetFontColor(PrimaryFont));

                foreach (var match in sourceMatches)
                {
                    // Both start empty, so a HostKind not listed in the switch gets blank
                    // Date/Country and Category cells.
                    var entityDate = "";
                    var rtType = "";

                    switch (match.HostKind)
                    {
                        case HostKind.UN:
                            // The ?? applies to the date alone, so a null date gives empty text.
                            entityDate = match.PrimaryDate?.ToString(", yyyy-MM-dd") ?? "";
                            break;
                        case HostKind.OFAC:
                            entityDate = match.PrimaryDate?.ToString(", yyyy-MM-dd") ?? "";
                            break;
                        // WB shows a range, the secondary date first and the primary date after
                        // "to"; a missing date leaves its part of the text empty.
                        case HostKind.WB:
                            entityDate = ", " + match.SecundaryDate?.ToString("yyyy-MM-dd") + " to " + match.PrimaryDate?.ToString("yyyy-MM-dd") ?? "";
                            break;
                        case HostKind.WMO:
                            entityDate = match.PrimaryDate?.ToString(", yyyy-MM-dd") ?? "";
                            break;
                        // NAR puts the biography text in the Date/Country column instead of a
                        // date.
                        case HostKind.NAR:
                            entityDate = match.Biography;
                            break;
                        case HostKind.Informa:
                            entityDate = match.PrimaryDate?.ToString(", yyyy-MM-dd") ?? "";
                            break;
                        // LBL is the only kind that fills the Category column, with
                        // AlternativeKind.
                        case HostKind.LBL:
                            entityDate = match.PrimaryDate?.ToString(", yyyy-MM-dd") ?? "";
                            rtType = match.AlternativeKind;
                            break;
                    }

                    // A match with a MatchResult shows the name from its Pag; otherwise the
                    // match's own Name is shown.
                    var matchName = match.MatchResult?.Pag.Name ?? match.Name;
                    ldiTableE.AddCell(new Cell(1, 1).Add(new Paragraph(matchName).SetFont(Noto))
                                  .SetPadding(0).SetBorder(Border.NO_BORDER).SetFontSize(9)
                                  .SetTextAlignment(TextAlignment.LEFT).SetFontColor(ChartRed));
                    ldiTableE.AddCell(new Cell(1, 1).Add(new Paragraph(match.TaxId).SetFont(Noto))
                                  .SetPadding(0).SetBorder(Border.NO_BORDER).SetFontSize(9)
                                  .SetTextAlignment(TextAlignment.CENTER).SetFontColor(ChartRed));
                    ldiTableE.AddCell(new Cell(1, 1).Add(new Paragraph(entityDate).SetFont(Noto))
                                  .SetPadding(0).SetBorder(Border.NO_BORDER).SetFontSize(9)
                                  .SetTextAlignment(TextAlignment.LEFT).SetFontColor(ChartRed));
                    ldiTableE.AddCell(new Cell(1, 1).Add(new Paragraph(match.ListName).SetFont(Noto))
                                  .SetPadding(0).SetBorder(Border.NO_BORDER).SetFontSize(9)
                                  .SetTextAlignment(TextAlignment.LEFT).SetFontColor(ChartRed));
                    ldiTableE.AddCell(new Cell(1, 1).Add(new Paragraph(rtType).SetFont(Noto))
                                  .SetPadding(0).SetBorder(Border.NO_BORDER).SetFontSize(9)
                                  .SetTextAlignment(TextAlignment.LEFT).SetFontColor(ChartRed));
                    ldiTableE.AddCell(new Cell(1, 1).Add(new Paragraph(match.Attributes.QualificationKind.ToString()).SetFont(Noto))
                                  .SetPadding(0).SetBorder(Border.NO_BORDER).SetFontSize(9)
                                  .SetTextAlignment(TextAlignment.RIGHT).SetFontColor(ChartRed));
                }

                // Added after its rows, so each non-UserList source gets its table directly under
                // its count.
                doc.Add(ldiTableE);
            }

            // Legend
            doc.Add(
                new Paragraph("Qualification Legend").SetFont(Noto));

            // Qualification Table
            void set(Cell cell) => cell.SetBorder(Border.NO_BORDER).SetPadding(0).SetFontSize(tableFontSize).SetFont(Noto);
            // Entries go in pairs across the two columns, so the 22 codes fill 11 rows read left
            // to right. Each cell is styled through set, with no border or padding, and the text
            // colour differs per entry.
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("B - 100% match with PAG").SetFont(legendFont).AddFontColor(new DeviceRgb(0, 112, 210))).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("RF - No identity documents provided").SetFont(legendFont).AddFontColor(PrimaryFont)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("NEM001 - Name mismatch (set A)").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("TIE001 - Exact name match minus TID").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("NM - Last name mismatch").SetFont(legendFont).AddFontColor(Orange)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("SP - Insufficient legal data").SetFont(legendFont).AddFontColor(new DeviceRgb(88, 45, 9))).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("NEMIN001 - Name mismatch (set B)").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("TIE002 - ID does not match").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("PND - No company tax number/permanent national identification document number in field").SetFont(legendFont).AddFontColor(PrimaryFont)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("NIM001 - Name/ID mismatch").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("BON001 - Found in Birth or Origin list").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("TIE003 - Last name match").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("PPP - No first name/middle name").SetFont(legendFont).AddFontColor(PrimaryFont)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("OO - Found in OP list").SetFont(legendFont).AddFontColor(Orange)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("DS005 - Lacking data").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("UD - Date of birth less than 18 years old").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("TIE004 - Same initials").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("UTO - Continuous use of the same ID for a different person/organization type").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("TIE005 - Letter/Symbol missing in ID").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("LTZ001 - Not in parameters (passport, no nationality)").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("TIE006 - Same ID").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));
            legendTable.AddCell(new Cell().Add(new Paragraph().Add("UNI001 - Several matches with same name").SetFont(legendFont).AddFontColor(ChartRed)).Apply(set));

            // The legend table is placed only here, after all match tables, with a 10-point gap
            // below.
            doc.Add(legendTable.SetMarginBottom(10));

            // Disclaimer
            doc.Add(new Paragraph("Disclaimer").SetFont(Noto));
            // The tenant name is inserted twice into the fixed disclaimer text.
            doc.Add(new Paragraph("The screening performed by " + entityName +
                " Group is for internal use only and should not be used or distributed as a public inspection result. " +
                "The amount of money, filtering and uniqueness of the names varies according to the country and the relative ID number of the screening is carried out in accordance with the regulations and regulations defined in each country. " + entityName + " guarantees that the information provided is in accordance with the public list. " +
                "However, making a filter means that it is not directly linked to a specific organization and does not mean that it relates to a specific organization. Do not make decisions solely on the fact that you have made this screening. "));
            doc.SetCounterX(n => n + 1);
            // Closing the document finishes and flushes the PDF into baos; reading the bytes
            // before this would give an incomplete file.
            doc.Close();
            // ToArray copies the finished bytes out, so the returned array stays valid after baos
            // is disposed.
            return baos.ToArray();
        }
    }
}
