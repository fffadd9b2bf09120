/*
 * Drives the batch-control endpoints through the test host. The tests create, edit, delete and
 * recover control configurations, check when one counts as complete, schedule and clear its
 * Hangfire job, and list and report on runs. Configurations are made through the API by
 * CreateConfig. Run records are written straight into the database with a fresh
 * ComplianceDbContext, so they exist without a batch being executed. Most calls go through the
 * fixture's ResultAsync; the invalid schedule is posted with the tenant HttpClient so that its
 * failing status can be asserted.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Hangfire;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule.Batch;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    [Collection("host")]
    public class BatchControlTests
    {
        private const string Api = "/api/services/app/LdiBatch/";
        private readonly HostFixture _host;
        private readonly HttpClient _client;

        public BatchControlTests(HostFixture host)
        {
            _host = host;
            _client = host.Client(HostFixture.TenantKey);
        }

        private async Task<long> CreateConfig(string name, long segmentId, DateTime? availableUntil = null)
        {
            int kindId;
            using (var db = Db())
            {
                // Makes sure at least one host source kind exists, inserting one only when the
                // table is empty. The first id is then read with query filters switched off, so a
                // row that a filter hides still counts.
                db.Database.ExecuteSqlRaw("insert into \"HostSourceKinds\"(\"Name\",\"GroupId\") select 'Sanciones', 0 where not exists (select 1 from \"HostSourceKinds\")");
                kindId = await db.Set<HostSourceKind>().IgnoreQueryFilters().Select(k => k.Id).FirstAsync();
            }
            // configId 0 asks for a new configuration. availableUntil is sent as null unless the
            // caller passes an end date.
            var config = await _host.ResultAsync(Api + "CreateOrUpdateBatchControlConfig", new
            {
                configId = 0, name, segmentId, tipoFuente = SourceType.Hespe2, statement = "onlySegments:" + segmentId, availableFrom = new DateTime(2026, 1, 1), availableUntil,
                sources = new[] { new { hostSourceKindID = kindId } }
            });
            return (long)config["id"];
        }

        /// <summary>
        /// Each call builds a new context from the options registered in the host, so the caller
        /// owns the context and must dispose it.
        /// </summary>
        private ComplianceDbContext Db() =>
            new ComplianceDbContext(_host.Factory.Services.GetRequiredService<DbContextOptions<ComplianceDbContext>>());

        [Fact]
        public async Task A_configuration_is_created_updated_listed_and_recovered_after_delete()
        {
            var id = await CreateConfig("Edited control", 4);
            // The update sends no sources and no availability window. The count at the end checks
            // that the empty list removed the source row that CreateConfig made.
            await _host.ResultAsync(Api + "CreateOrUpdateBatchControlConfig", new { configId = id, name = "Edited control renamed", segmentId = 4, sources = Array.Empty<object>() });
            await _host.ResultAsync(Api + "DeleteBatchControlConfig", new { id });
            await _host.ResultAsync(Api + "RecoverBatchControlConfig", new { id });

            var details = await _host.ResultAsync($"{Api}GetBatchControlConfigForDetails?Id={id}");
            var list = await _host.ResultAsync(Api + "GetBatchControlConfigForUIList", new { filter = "Edited control", sorting = "Name", maxResultCount = 10 });
            Assert.Equal("Edited control renamed", (string)details["config"]["name"]);
            Assert.True((bool)details["config"]["isConfigurationComplete"]);
            // The filter "Edited control" also matches the renamed name, so a count of 1 means the
            // recovered configuration is listed again.
            Assert.Equal(1, (int)list["totalCount"]);
            using var db = Db();
            // IgnoreQueryFilters makes the count include rows that any global filter would hide,
            // so zero means the rows are gone, not merely filtered out.
            Assert.Equal(0, await db.Set<SourceKindBatchControl>().IgnoreQueryFilters().CountAsync(k => k.BatchControlConfigId == id));
        }

        [Fact]
        public async Task A_configuration_without_segment_or_with_its_window_reversed_is_incomplete()
        {
            // Segment 0 stands for no segment.
            var noSegment = await CreateConfig("No segment control", 0);
            // The end given here falls before the fixed start that CreateConfig sends, which
            // reverses the window.
            var reversed = await CreateConfig("Reversed window control", 4, new DateTime(2025, 1, 1));

            foreach (var id in new[] { noSegment, reversed })
                Assert.False((bool)(await _host.ResultAsync($"{Api}GetBatchControlConfigForEdit?Id={id}"))["config"]["isConfigurationComplete"]);
        }

        [Fact]
        public async Task Scheduling_registers_the_recurring_job_and_clearing_removes_it()
        {
            var id = await CreateConfig("Scheduled control", 4);
            var jobId = $"Ldi-BatchControl-{id}";

            await _host.ResultAsync(Api + "ScheduleBatchControlProcess", new { id, cron = "0 6 * * *" });
            // Hangfire keeps a recurring job in the hash "recurring-job:<id>", and that hash's
            // Cron field holds the expression.
            var registered = JobStorage.Current.GetConnection().GetAllEntriesFromHash($"recurring-job:{jobId}");
            // This goes through the raw client so the failure shows up as a status code instead of
            // an exception from ResultAsync.
            var rejected = await _client.PostAsJsonAsync(Api + "ScheduleBatchControlProcess", new { id, cron = "not a cron" });
            // Read after the rejection, the stored cron must still be the valid one.
            var kept = await _host.ResultAsync($"{Api}GetBatchControlConfigForSchedule?Id={id}");
            await _host.ResultAsync(Api + "ScheduleBatchControlProcess", new { id, cron = (string)null });

            Assert.Equal("0 6 * * *", registered["Cron"]);
            Assert.False(rejected.IsSuccessStatusCode);
            Assert.Equal("0 6 * * *", (string)kept["cron"]);
            // Once the null cron has removed the job, its hash is gone, and the storage reports
            // that as null.
            Assert.Null(JobStorage.Current.GetConnection().GetAllEntriesFromHash($"recurring-job:{jobId}"));
        }

        private async Task<(long ConfigId, long RecordId)> MakeRun(string name)
        {
            var configId = await CreateConfig(name, 4);
            using var db = Db();
            var record = new BatchControlRecord { TenantId = 1, ControlConfigId = configId, Type = BatchControlType.Full, CreationTime = DateTime.Now, Processed = DateTime.Now };
            // There are three people: 1001 has an alert answered as a match, 1002 has an alert
            // with no result, and 1003 has no alert. EF fills record.Id during SaveChangesAsync,
            // and the caller uses that id.
            record.PersonsControl.Add(new PersonControlRecord { EntityId = 1001, HasAlert = true, EvaluationResult = new PersonEvaluationResult { ApprovalResult = EvaluationResultType.Match } });
            record.PersonsControl.Add(new PersonControlRecord { EntityId = 1002, HasAlert = true });
            record.PersonsControl.Add(new PersonControlRecord { EntityId = 1003 });
            db.Add(record);
            await db.SaveChangesAsync();
            return (configId, record.Id);
        }

        [Fact]
        public async Task Run_records_and_the_people_of_a_run_are_listed()
        {
            var (configId, recordId) = await MakeRun("Listed run control");

            var records = await _host.ResultAsync(Api + "GetBatchControlRecordsForUIList", new { controlId = configId, maxResultCount = 10 });
            // Undefined selects unanswered alerts. Since 1001 is answered and 1003 has no alert,
            // only 1002 is expected.
            var alertsUnanswered = await _host.ResultAsync(Api + "GetPeopleEvaluatedByControlForUIList", new { controlRecordId = recordId, evalResult = EvaluationResultType.Undefined, sorting = "EntityId", maxResultCount = 10 });

            Assert.Equal(recordId, (long)records["items"][0]["id"]);
            Assert.Equal(1, (int)alertsUnanswered["totalCount"]);
            Assert.Equal(1002, (long)alertsUnanswered["items"][0]["entityId"]);
        }

        [Fact]
        public async Task The_details_name_the_newest_run_as_the_latest()
        {
            var (configId, _) = await MakeRun("Latest run control");
            using var db = Db();
            // This run is created a minute after the first one and has no Processed time, so the
            // details must name the newest run by CreationTime even when that run is unprocessed.
            var newer = new BatchControlRecord { TenantId = 1, ControlConfigId = configId, Type = BatchControlType.Full, CreationTime = DateTime.Now.AddMinutes(1) };
            db.Add(newer);
            await db.SaveChangesAsync();

            Assert.Equal(newer.Id, (long)(await _host.ResultAsync($"{Api}GetBatchControlConfigForDetails?Id={configId}"))["latest"]["id"]);
        }

        [Fact]
        public async Task The_report_of_a_run_is_a_pdf_downloaded_by_its_token()
        {
            var (configId, recordId) = await MakeRun("Report control");

            // The whole answer is passed to DownloadTextAsync, which uses the tenant client to
            // fetch the PDF and returns its text.
            var (_, answer) = await _host.CallAsync($"{Api}GetBatchControlReport?controlId={configId}&batchControlRecordId={recordId}");
            var text = await PdfDocumentTests.DownloadTextAsync(_client, answer);

            // The name is the configuration name followed by the record id padded to five digits;
            // for example, record 42 gives "Report control_00042_".
            Assert.StartsWith($"Report control_{recordId:00000}_", (string)answer["result"]["fileName"]);
            Assert.Contains("Person data (Hespe2)", text);
            Assert.Contains("Full", text);
            // No text beginning with "[Ldi:" may remain once every "[Ldi:Batch:Result:" prefix has
            // been taken out.
            Assert.DoesNotContain("[Ldi:", text.Replace("[Ldi:Batch:Result:", ""));
        }
    }
}
