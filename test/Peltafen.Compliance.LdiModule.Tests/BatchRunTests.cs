/*
 * Tests a batch run end to end against the shared test host: each test seeds a configuration with
 * MakeConfigurationAsync, starts a run through the LdiBatch API or the job launcher, and then
 * polls with WaitForRunsAsync until the run's record appears. MakeConfigurationAsync writes the
 * source, endpoint and segment rows by SQL and indexes the people and list entries into Elastic,
 * so a run has data to read. Results are checked both through the API and by querying the database
 * directly, down to the Excel file the export stores.
 */
using System;
using System.Linq;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Microsoft.Extensions.DependencyInjection;
using Peltafen.Compliance.LdiModule.Batch;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    /// <summary>
    /// Classes in the "host" collection share one HostFixture, and xUnit runs a collection's tests
    /// one after another, so the fixed ids 910 seeded below are reused across tests rather than
    /// raced.
    /// </summary>
    [Collection("host")]
    public class BatchRunTests
    {
        private const string Api = "/api/services/app/LdiBatch/";
        private readonly HostFixture _host;
        private readonly HttpClient _client;

        public BatchRunTests(HostFixture host)
        {
            _host = host;
            // Kept for the one call that needs the raw response instead of ResultAsync's unwrapped
            // result, so the test can print the body when the status is not a success.
            _client = host.Client(HostFixture.TenantKey);
        }

        [Fact]
        public async Task A_run_keeps_the_segments_people_found_in_a_source_and_its_export_lists_them()
        {
            var configId = await MakeConfigurationAsync("Run and export");
            // The output config maps fieNo to a "Documento" column and fuente to a "Fuente" column
            // on a sheet named "Run"; these become the header row checked at the end of the test.
            await _host.ResultAsync(Api + "CreateOrUpdateBatchControlExportConfiguration", new
            {
                controlId = configId,
                name = "Run and export",
                exportConfiguration = new { name = "People", modelTypeId = 1, outputDataConfig = "[{\"sheetName\":\"Run\",\"columns\":{\"fieNo\":\"Documento\",\"fuente\":\"Fuente\"}}]" }
            });

            await _host.ResultAsync(Api + "LaunchBatchControlProcess", new { id = configId });
            var record = await WaitForRunsAsync(configId, 1);
            // Three candidates are the segment's people 1001 to 1003; two are evaluated because
            // BR-LIST holds only 1001 and 1003 of them.
            Assert.Equal(3, (int)record["candidatesCount"]);
            Assert.Equal(2, (int)record["evaluatedCount"]);
            var recordId = (long)record["id"];
            var people = await _host.ResultAsync(Api + "GetPeopleEvaluatedByControlForUIList", new { controlRecordId = recordId, sorting = "EntityId", maxResultCount = 10 });
            // Person 1004 is in the source too, but not in the segment.
            Assert.Equal(new long[] { 1, 3 }, people["items"].AsArray().Select(p => (long)p["entityId"]).ToArray());
            // One alert row per evaluated person, reached through the run's
            // SourceKindBatchControls row for this configuration.
            Assert.Equal(2, (long)_host.Sql($"select count(*) from \"SourceKindBatchControlAlerts\" a join \"SourceKindBatchControls\" k on k.\"Id\" = a.\"SourceKindBatchControlId\" where k.\"BatchControlConfigId\" = {configId}"));
            // An alert the run wrote can be treated: its evaluation names the client.
            var alertId = _host.Sql($"select a.\"Id\" from \"SourceKindBatchControlAlerts\" a join \"SourceKindBatchControls\" k on k.\"Id\" = a.\"SourceKindBatchControlId\" where k.\"BatchControlConfigId\" = {configId} limit 1");
            var treated = await _client.PostAsJsonAsync("/api/services/app/LdiBatchAlerts/RegisterAlertTreatment", new { id = alertId, labels = new[] { "PEP" }, matches = new object[0] });
            Assert.True(treated.IsSuccessStatusCode, await treated.Content.ReadAsStringAsync());

            await _host.ResultAsync(Api + "LaunchBatchExportProcess", new { id = recordId, controlId = configId });
            byte[] bytes = null;
            // The export runs in the background, so the stored file is polled once a second for up
            // to 120 tries; `as byte[]` yields null while no row exists, which keeps the loop
            // going.
            for (var i = 0; i < 120 && bytes == null; i++, await Task.Delay(1000))
                bytes = _host.Sql($"select b.\"Bytes\" from \"BinaryObjects\" b join \"BatchControlRecordExports\" e on e.\"BinaryObjectId\" = b.\"Id\" where e.\"BatchControlRecordId\" = {recordId}") as byte[];
            Assert.NotNull(bytes);
            using var workbook = new XLWorkbook(new MemoryStream(bytes));
            var rows = workbook.Worksheet("Run").RowsUsed().Select(r => r.Cell(1).GetString() + "/" + r.Cell(2).GetString()).ToArray();
            // Row one is the header taken from the column names; then one row per evaluated person
            // with the list source's name.
            Assert.Equal(new[] { "Documento/Fuente", "1001/BR-LIST", "1003/BR-LIST" }, rows);
        }

        [Fact]
        public async Task A_run_of_an_HR_source_refreshes_its_index_and_reads_its_people_there()
        {
            // Snava12's endpoint is seeded on the same br-people index, so the HR run should
            // evaluate the same two people.
            var configId = await MakeConfigurationAsync("HR source", SourceType.Snava12);

            await _host.ResultAsync(Api + "LaunchBatchControlProcess", new { id = configId });
            var record = await WaitForRunsAsync(configId, 1);
            Assert.Equal(2, (int)record["evaluatedCount"]);
            // Exactly one HR end log shows that the HR branch of the run finished once.
            Assert.Equal(1L, _host.Sql($"select count(*) from \"BatchControlRecordLogs\" where \"BatchControlRecordId\" = {record["id"]} and \"Key\" = 'Ldi:Settings:BatchEvaluation:Hr:End'"));
        }

        [Fact]
        public async Task A_configuration_is_not_launched_again_while_its_run_is_waiting()
        {
            var configId = await MakeConfigurationAsync("One at a time");
            // The launcher is taken from the container so both launches reach it directly, with no
            // API call between them.
            var launcher = _host.Factory.Services.GetRequiredService<BatchEvaluationJobLauncher>();

            launcher.LaunchBatchControlProcessIfNotRunning(1, 2, configId);
            launcher.LaunchBatchControlProcessIfNotRunning(1, 2, configId);

            await WaitForRunsAsync(configId, 1);
            // Gives a second run time to appear if the second launch had started one; without the
            // wait the count could pass too early.
            await Task.Delay(10000);
            Assert.Equal(1, (long)_host.Sql($"select count(*) from \"BatchControlRecords\" where \"ControlConfigId\" = {configId}"));
        }

        /// <summary>
        /// A configuration over a segment of people 1001-1003, read from the person source
        /// (Hespe2, or the HR source Snava12 on the same index) and searched in the list source
        /// BR-LIST, where 1001, 1003 and 1004 are.
        /// </summary>
        private async Task<long> MakeConfigurationAsync(string name, SourceType source = SourceType.Hespe2)
        {
            // Endpoints must point at the Elastic instance the fixture started, whose port can
            // change from one fixture to the next.
            var port = new Uri(_host.ElasticUrl).Port;
            // "on conflict do nothing" lets every test repeat these inserts on the shared
            // database; the endpoints are deleted and reinserted so they always carry the current
            // port. The doubled braces are the interpolated string's escape for the JSON segment
            // filter.
            _host.Sql($@"insert into ""HostSourceKinds"" (""Id"",""Name"",""GroupId"") values (910,'Batch lists',0) on conflict do nothing;
                insert into ""HostSources"" (""Id"",""Name"",""Order"",""Enabled"",""KindId"") values (910,'BR-LIST',1,true,910) on conflict do nothing;
                delete from ""ExternalServiceEndpoints"" where ""Slug"" in ('Hespe2','Snava12','BR-LIST');
                insert into ""ExternalServiceEndpoints"" (""Slug"",""Host"",""UseSSL"",""Port"",""Index"") values ('Hespe2','127.0.0.1',false,{port},'br-people'),('Snava12','127.0.0.1',false,{port},'br-people'),('BR-LIST','127.0.0.1',false,{port},'br-lists');
                insert into ""Segments"" (""Id"",""Filter"") values (910,'{{""fieNo"":[""1001"",""1002"",""1003""]}}') on conflict do nothing;
                insert into ""ModelTypes"" (""Id"",""Value"") values (1,'HespeData') on conflict do nothing;");
            // Four people, 1001 to 1004, go into the person index; only the first three are in the
            // segment.
            for (var id = 1; id <= 4; id++)
                await _host.IndexAsync("br-people", $"{id}", new { fieNo = $"100{id}", nombre = $"Person {id}" });
            // List entries carry sourceId "910", the BR-LIST HostSources row seeded above, and
            // document numbers 1001, 1003 and 1004.
            foreach (var id in new[] { 1, 3, 4 })
                await _host.IndexAsync("br-lists", $"l{id}", new { sourceId = "910", name = $"Person {id}", documentNumber = $"100{id}" });

            // The configuration ties the segment 910 to the chosen person source and searches the
            // list kind 910.
            var config = await _host.ResultAsync(Api + "CreateOrUpdateBatchControlConfig", new
            {
                name, isEnabled = true, controlKind = 1, availableFrom = DateTime.Today, tipoFuente = source, segmentId = 910,
                sources = new[] { new { hostSourceKindID = 910 } }
            });
            return (long)config["id"];
        }

        private async Task<JsonNode> WaitForRunsAsync(long configId, int count)
        {
            // Waits up to about two minutes, once a second, because runs start in the background.
            for (var i = 0; i < 120; i++, await Task.Delay(1000))
            {
                var records = await _host.ResultAsync(Api + "GetBatchControlRecordsForUIList", new { controlId = configId, maxResultCount = 10 });
                // Returns the first item of the first page as soon as at least `count` records
                // exist; the request sets no sorting.
                if ((int)records["totalCount"] >= count)
                    return records["items"][0];
            }
            throw new TimeoutException($"No run of configuration {configId}.");
        }

    }
}
