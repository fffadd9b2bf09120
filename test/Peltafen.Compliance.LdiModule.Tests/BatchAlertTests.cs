/*
 * Exercises the batch-alert endpoints against rows the constructor inserts with raw SQL. Tenant 1
 * gets an evaluation, a match, a control configuration, an alert and two attachments. Tenant 2
 * gets a control, an alert and an attachment, which are used to check that one tenant cannot reach
 * another's data. xUnit builds a new instance for every test, so each test draws its own block of
 * ten ids from the shared counter and inserts its own rows. Replies come back as JSON from the
 * fixture's ResultAsync, and database state is read back through Scalar.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    /// <summary>
    /// Batch alerts on alerts and attachments inserted as made input (ids from 8000 up); alert 8a-2 is another tenant's.
    /// </summary>
    [Collection("host")]
    public class BatchAlertTests
    {
        private const string Alerts = "/api/services/app/LdiBatchAlerts/";
        private readonly HostFixture _host;

        public BatchAlertTests(HostFixture host)
        {
            _host = host;
            // The rows are keyed by @e (Id) and @a (AlertId). The tenant-2 control row points at
            // configuration @e, but its alert and evaluation belong to tenant 2. Attachments @e
            // and @e+1 hang on this test's alert, and @e+2 hangs on the tenant-2 one.
            host.Sql(@"
                INSERT INTO ""EvaluationClobData"" (""Id"",""TenantId"",""CandidatClientName"") VALUES (@e,1,'ACME'),(@e+1,2,'Other');
                INSERT INTO ""Evaluations"" (""Id"",""TenantId"",""UserId"",""EvaluatedOn"",""IsDeleted"",""MatchesCount"",""MinimumRate"",""DurationInMilliseconds"",""ExactMatching"",""RowsNumber"",""RowsNumberPEP"",""CandidatTenantId"",""CandidatClientId"",""EvaluationClobDataId"",""CreationTime"")
                    VALUES (@e,1,2,now(),false,1,0,0,0,0,0,1,501,@e,now()),(@e+1,2,2,now(),false,0,0,0,0,0,0,2,502,@e+1,now());
                INSERT INTO ""EvaluationMatches"" (""Id"",""EvaluationId"",""TenantId"",""HostKind"",""Rate"",""IsPep"",""CandidatExtClientId"") VALUES (@e,@e,1,0,0,false,501);
                INSERT INTO ""BatchControlConfigs"" (""Id"",""TenantId"",""IsEnabled"",""IsSystem"",""IsConfigurationComplete"",""ControlKind"",""AvailableFrom"",""TipoFuente"",""TipoProcesoBatch"",""SegmentId"",""ListaIntegridad"",""ActiveOnly"",""CreationTime"",""IsDeleted"")
                    VALUES (@e,1,true,false,true,0,now(),0,0,0,0,false,now(),false);
                INSERT INTO ""SourceKindBatchControls"" (""Id"",""TenantId"",""BatchControlConfigId"",""KindId"",""MilestoneAccumulator"",""MilestoneLimit"",""MilestonePeriod"",""MilestonePercent"") VALUES (@e,1,@e,10,0,5,30,10),(@e+1,2,@e,10,0,5,30,10);
                INSERT INTO ""SourceKindBatchControlAlerts"" (""Id"",""SourceKindBatchControlId"",""EvaluationId"",""KindId"",""MilestoneAccumulator"",""MilestoneLimit"",""MilestonePeriod"",""MilestonePercent"",""ReportCheck"",""ContractCheck"",""TreatmentStatus"")
                    VALUES (@a,@e,@e,10,1,5,30,10,false,false,0),(@a || '-2',@e+1,@e+1,10,1,5,30,10,false,false,0);
                INSERT INTO ""SourceKindBatchControlAlertAttachments"" (""Id"",""SourceKindBatchControlAlertId"",""Content"",""FileName"",""AttachmentMimeType"") VALUES
                    (@e,@a,convert_to('Report','UTF8'),'report.txt','text/plain'),(@e+1,@a,convert_to('Contract','UTF8'),'contract.txt','text/plain'),(@e+2,@a || '-2','\x00','other.txt','text/plain')",
                ("e", Id), ("a", AlertId));
        }

        private static long next = 8000;
        /// <summary>
        /// Id is a property initializer, so it runs before the constructor body that passes it to
        /// the SQL. Interlocked.Add returns the new total, so the first instance gets 8010 and owns
        /// 8010 to 8019, of which the rows use Id, Id+1 and Id+2.
        /// </summary>
        private long Id { get; } = Interlocked.Add(ref next, 10);
        private string AlertId => $"8a{Id}";

        [Fact]
        public async Task A_treatment_is_stored_with_the_labels_and_the_subject_and_reads_back()
        {
            // The first call sends match data for client 501. The second call sends no matches and
            // changes both the labels and the status, so the checks below show which call's values
            // are kept.
            var treated = await _host.ResultAsync(Alerts + "RegisterAlertTreatment", new { id = AlertId, labels = new[] { "PEP", "High risk" }, objectId = Id, typeCode = "F", treatmentStatus = 2,
                matches = new[] { new { candidatClientId = 501, idInternal = Id, nameValue = "ACME SA", birthDateValue = "1980-01-01" } } });
            await _host.ResultAsync(Alerts + "RegisterAlertTreatment", new { id = AlertId, labels = new[] { "PEP", "Sanctioned" }, objectId = Id, typeCode = "F", treatmentStatus = 3 });

            var alert = await _host.ResultAsync($"{Alerts}GetSourceKindBatchAlert?Id={AlertId}");
            // The first reply already carries status 2. The read-back shows the second call's
            // status 3, and the kind 10 comes from the SourceKindBatchControls row.
            Assert.Equal(2, (int)treated["treatmentStatus"]);
            Assert.Equal((3, Id), ((int)alert["treatmentStatus"], (long)alert["objectId"]));
            Assert.Equal(10, (int)alert["configuration"]["items"][0]["kindId"]);
            // Three checks are joined with '|'. The sorted labels of the tenant-1 client show that
            // "High risk" was replaced rather than kept. There is exactly one traceability subject
            // for this object and client 501. The match row's CandidatBirthName holds the
            // nameValue sent in the first call.
            Assert.Equal("PEP,Sanctioned|1|ACME SA", Scalar($@"SELECT (SELECT string_agg(""Label"", ',' ORDER BY ""Label"") FROM ""ClientLabels"" WHERE ""ClientName"" = 'ACME')
                || '|' || (SELECT count(*) FROM ""TraceabilitySubjects"" WHERE ""ObjectId"" = {Id} AND ""ClientId"" = 501) || '|' || (SELECT ""CandidatBirthName"" FROM ""EvaluationMatches"" WHERE ""Id"" = {Id})"));
        }

        [Fact]
        public async Task Attachments_are_listed_read_renamed_and_deleted()
        {
            // Only the two attachments of this alert are listed, not the one on the tenant-2
            // alert.
            Assert.Equal(2, (await _host.ResultAsync($"{Alerts}GetSourceKindBatchAlertAttachments?alertId={AlertId}")).AsArray().Count);
            Assert.Equal("contract.txt", (string)(await _host.ResultAsync($"{Alerts}GetSourceKindBatchAlertAttachmentForEdit?Id={Id + 1}"))["fileName"]);
            // The content arrives base64-encoded and decodes to the bytes the SQL stored with
            // convert_to.
            var file = await _host.ResultAsync($"{Alerts}GetSourceKindBatchAlertAttachmentFileDto?Id={Id}");
            Assert.Equal("Report", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)file["fileContent"])));

            // Attachment Id+1 is renamed and Id is deleted, so the list must end up with the
            // renamed attachment alone.
            await _host.ResultAsync(Alerts + "UpdateAlertAttachment", new { attachmentId = Id + 1, fileName = "signed.txt" });
            await _host.ResultAsync(Alerts + "DeleteAlertAttachment", new { id = Id });

            var left = await _host.ResultAsync($"{Alerts}GetSourceKindBatchAlertAttachments?alertId={AlertId}");
            Assert.Equal("signed.txt", (string)left[0]["fileName"]);
            Assert.Equal(1, left.AsArray().Count);
        }

        [Fact]
        public async Task Another_tenants_alert_and_attachment_are_not_found()
        {
            // A rejected call is expected to surface from ResultAsync as xUnit's TrueException.
            // Each call here targets a tenant-2 row: the alert, a treatment of it, its attachment
            // Id+2, and the history starting from evaluation Id+1.
            await Assert.ThrowsAsync<Xunit.Sdk.TrueException>(() => _host.ResultAsync($"{Alerts}GetSourceKindBatchAlert?Id={AlertId}-2"));
            await Assert.ThrowsAsync<Xunit.Sdk.TrueException>(() => _host.ResultAsync(Alerts + "RegisterAlertTreatment", new { id = AlertId + "-2", objectId = 1 }));
            await Assert.ThrowsAsync<Xunit.Sdk.TrueException>(() => _host.ResultAsync(Alerts + "DeleteAlertAttachment", new { id = Id + 2 }));
            await Assert.ThrowsAsync<Xunit.Sdk.TrueException>(() => _host.ResultAsync($"{Alerts}GetMoreEvaluationHistory?fromEvaluationId={Id + 1}"));
            // ObjectId 1 appears only in the rejected treatment above, so a count of zero shows
            // that call left no subject behind.
            Assert.Equal("0", Scalar($@"SELECT count(*) FROM ""TraceabilitySubjects"" WHERE ""ObjectId"" = 1"));
        }

        /// <summary>
        /// Gives the value as text, so a count reads as "0", and null when the query yields null.
        /// </summary>
        private string Scalar(string sql) => _host.Sql(sql)?.ToString();
    }
}
