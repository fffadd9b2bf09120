/*
 * Exercises the PDF endpoints of the LDI evaluation services end to end against the shared host.
 * Each test registers evaluations, calls a service through the host fixture, downloads the
 * generated temporary file by its token and turns it into plain text with pdftotext, so the
 * assertions can search the wording. DownloadTextAsync is the shared path from a JSON answer to
 * page text, and other test classes can reuse it. Classes in the "host" collection share one
 * HostFixture and do not run in parallel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    [Collection("host")]
    public class PdfDocumentTests
    {
        private const string App = "/api/services/app/";
        private readonly HostFixture _host;

        public PdfDocumentTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// Downloads the file of the answer's token and reads its text back with pdftotext (poppler-utils); pages end with a form feed.
        /// </summary>
        internal static async Task<string> DownloadTextAsync(HttpClient client, JsonNode answer)
        {
            // The assertion message is the whole answer, so a failed call shows the server's error
            // instead of failing later on a missing result.
            Assert.True((bool)answer["success"], answer.ToJsonString());
            var file = answer["result"];
            // Only the token selects the file. The name and type in the query are fixed values.
            var bytes = await client.GetByteArrayAsync($"/File/DownloadTempFile?fileToken={file["fileToken"]}&fileName=x.pdf&fileType=application/pdf");
            var path = Path.GetTempFileName();
            await File.WriteAllBytesAsync(path, bytes);
            // The "-" argument sends the text to standard output. That output is read to the end
            // before waiting for exit, so a full pipe cannot stall the process.
            using var process = Process.Start(new ProcessStartInfo("pdftotext", $"{path} -") { RedirectStandardOutput = true });
            var text = await process.StandardOutput.ReadToEndAsync();
            await process.WaitForExitAsync();
            File.Delete(path);
            return text;
        }

        [Fact]
        public async Task The_certificate_of_a_stored_evaluation_downloads_with_its_subject_and_sources()
        {
            var client = _host.Client(HostFixture.TenantKey);
            var id = await OnlineEvaluationTests.RegisterAsync(_host, "홍길동", "ofac");

            var text = await DownloadTextAsync(client, (await _host.CallAsync(App + "LdiEvaluation/GetCertificate", new { id })).Body);
            // Id 987654 is expected to be unregistered, which drives the error path.
            var (_, unknown) = await _host.CallAsync(App + "LdiEvaluation/GetCertificate", new { id = 987654 });

            Assert.Contains("Search criteria: 홍길동", text);
            Assert.Contains("ofac | 90 | Match", text);
            Assert.Contains("has not been registered", (string)unknown["error"]["message"]);
        }

        [Fact]
        public async Task The_history_merges_the_screen_data_pdfs_of_the_evaluations_one_page_each()
        {
            var client = _host.Client(HostFixture.TenantKey);
            var ids = new[] { await OnlineEvaluationTests.RegisterAsync(_host, "a", "ofac"), await OnlineEvaluationTests.RegisterAsync(_host, "b", "un") };
            var files = new string[2];
            for (var i = 0; i < 2; i++)
            {
                // Each screen gets its own serviceKindCode (P0, P1), so each page can be
                // recognised inside the merged history.
                var clob = new JsonObject { ["serviceKind"] = "개인 사정", ["serviceKindCode"] = "P" + i, ["systemResult"] = "일치", ["isRepeatedHostService"] = "해당 없음" };
                var (_, screen) = await _host.CallAsync(App + "LdiEvaluations/GetEvaluationScreenDataAsPdf", new { clobData = clob.ToJsonString() });
                var page = await DownloadTextAsync(client, screen);
                Assert.Contains("개인 사정(P" + i + ")", page);
                Assert.Contains("서비스 형태", page);
                files[i] = (string)screen["result"]["fileName"];
            }
            // No job writes an evaluation's PdfFileId (the stored screen PDF), so the test sets it.
            for (var i = 0; i < 2; i++)
                _host.Sql(@"update ""Evaluations"" set ""PdfFileId"" = @file where ""Id"" = @id", ("file", files[i]), ("id", ids[i]));

            // The history is built from the PdfFileId files set just above, in the order of ids.
            var text = await DownloadTextAsync(client, (await _host.CallAsync(App + "LdiEvaluations/GetEvaluationHistoryAsPdf", new { ids })).Body);
            var (_, none) = await _host.CallAsync(App + "LdiEvaluations/GetEvaluationHistoryAsPdf", new { ids = new[] { 987654 } });

            // Counts pages by form feeds. For "p1\fp2\f" the split gives 2 non-empty entries and,
            // because the text ends with '\f', nothing is subtracted. If trailing text followed
            // the last '\f', it would be an extra entry and 1 is taken off.
            Assert.Equal(2, text.Split('\f', StringSplitOptions.RemoveEmptyEntries).Length - (text.EndsWith("\f") ? 0 : 1));
            Assert.Contains("개인 사정(P0)", text);
            Assert.Contains("개인 사정(P1)", text);
            // Unknown ids give an unsuccessful answer, not an empty document.
            Assert.False((bool)none["success"]);
        }
    }
}
