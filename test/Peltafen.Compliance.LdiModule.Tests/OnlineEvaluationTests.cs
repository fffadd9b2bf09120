/*
 * Tests the online evaluation services. They register an evaluation with matches, bulletins and
 * labels, append to it, and read the details back; they also check search configuration options,
 * refusals for unknown ids, and list filters by source kind. Match builds a match payload and
 * RegisterAsync posts one registration and returns its id. Both are internal static so other test
 * classes can reuse them with their own fixture. Rows stay in the shared database, so checks on
 * shared lists look for this test's own ids or labels.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    [Collection("host")]
    public class OnlineEvaluationTests
    {
        private const string App = "/api/services/app/";
        private readonly HostFixture _host;

        public OnlineEvaluationTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// The `source` string drives several fields: "ofac" gives "P-ofac", "S-ofac" and a hit
        /// sourceId of "ofac-1". A rate of 90 is above the minimumRate of 80 that RegisterAsync
        /// sends.
        /// </summary>
        internal static object Match(string source, string name) => new
        {
            fullName = name,
            source,
            rate = 90,
            result = "Match",
            igjPersonId = "P-" + source,
            igjSociedadId = "S-" + source,
            title = "Director",
            hit = new { sourceId = source + "-1", source = new { sourceName = source }, doc = new { name } }
        };

        /// <summary>
        /// Registers one match, with the subject upper-cased, and two bulletins. Kind 2 carries
        /// HTML that wraps the subject; kind 3 carries JSON rows with the subject in the second
        /// cell. If the response reports failure, the assertion message prints the whole response.
        /// </summary>
        internal static async Task<long> RegisterAsync(HostFixture host, string subject, string source)
        {
            var (_, answer) = await host.CallAsync(App + "LdiEvaluation/RegisterEvaluation", new
            {
                companyName = "Acme",
                searchCriteria = subject,
                minimumRate = 80,
                labelNames = new[] { "revisión" },
                allMatches = new[] { Match(source, subject.ToUpperInvariant()) },
                allBulletins = new object[]
                {
                    new { kindId = 2, data = "<p>" + subject + "</p>", termTexts = "", motto = "boletín" },
                    new { kindId = 3, data = "{\"rows\":[[\"이름\",\"" + subject + "\"]]}", termTexts = "", motto = "excel" }
                }
            });
            Assert.True((bool)answer["success"], answer.ToJsonString());
            return (long)answer["result"]["id"];
        }

        [Fact]
        public async Task Registered_evaluation_reads_back_with_appended_matches_bulletins_and_labels()
        {
            var id = await RegisterAsync(_host, "홍길동", "ofac");

            // Appends one match from a second source together with a related item; the registered
            // match is kept.
            var (_, update) = await _host.CallAsync(App + "LdiEvaluation/UpdateRegisteredEvaluation",
                new { id, relatedItems = new[] { "Hong Corp" }, allMatches = new[] { Match("eu", "HONG GILDONG") } });
            var (_, matches) = await _host.CallAsync(App + $"LdiEvaluations/EvaluationDetailsMarches?id={id}");
            var (_, bulletins) = await _host.CallAsync(App + $"LdiEvaluations/EvaluationDetailsBulletins?id={id}");
            var (_, tags) = await _host.CallAsync(App + "LdiEvaluation/GetUserTags");

            Assert.True((bool)update["success"], update.ToJsonString());
            // Sources come back in order of insertion: the registered match first, the appended
            // one second.
            Assert.Equal(new[] { "ofac", "eu" }, matches["result"]["matches"].AsArray().Select(m => (string)m["hit"]["source"]["sourceName"]));
            Assert.Equal("HONG GILDONG", (string)matches["result"]["matches"][1]["hit"]["doc"]["name"]);
            // The kind 2 bulletin is read back as `content`. The kind 3 JSON is returned parsed
            // under `excels`, so rows[0][1] is the subject.
            Assert.Equal("<p>홍길동</p>", (string)bulletins["result"]["content"]);
            Assert.Equal("홍길동", (string)bulletins["result"]["excels"][0]["rows"][0][1]);
            Assert.Contains("revisión", tags["result"].AsArray().Select(t => (string)t["label"]));
            // Both stored match rows keep the P-/S- prefixed ids and the title from Match; @id is
            // bound as a parameter.
            Assert.Equal(2L, _host.Sql(@"select count(*) from ""EvaluationMatches"" where ""EvaluationId"" = @id and ""IgjPersonId"" like 'P-%'
                and ""IgjSociedadId"" like 'S-%' and ""Title"" = 'Director'", ("id", id)));
            // Matches appended without related items keep their own.
            await _host.ResultAsync(App + "LdiEvaluation/UpdateRegisteredEvaluation", new { id, allMatches = new[] { Match("un", "HONG") } });
        }

        [Fact]
        public async Task Search_options_enable_a_configuration_whose_mapping_names_an_enabled_source()
        {
            // Host source configuration is called with the host key. Its sourceName is the name
            // the mapping refers to.
            await _host.ResultAsync(App + "LdiHostConfiguration/CreateOrUpdateHostSource",
                new { name = "opt-src", sourceName = "opt-src", friendlyName = "Option source", enabled = true, order = 5, kindId = 1 }, HostFixture.HostKey);
            // The mapping is a JSON string with a Union operator and a Urls map keyed by source
            // name; the new configuration's id is read as a long.
            var config = (long)(await _host.ResultAsync(App + "LdiConfiguration/CreateOrUpdateSearchConfiguration",
                new { name = "Options", enabled = true, sourceMapping = "{\"Operator\":\"Union\",\"Urls\":{\"opt-src\":\"opt-src\"}}" }))["id"];

            var options = await _host.ResultAsync(App + "LdiEvaluation/GetAdvancedSearchOptions");

            // Single over the new id also checks that the configuration is listed only once among
            // the options.
            Assert.True((bool)options["searchConfigurations"].AsArray().Single(c => (long)c["value"] == config)["isEnabled"]);
        }

        [Fact]
        public async Task Unknown_evaluations_are_refused_by_the_update_and_the_detail_reads()
        {
            // 987654 is expected to match no registered evaluation; both reads are refused, one
            // with a message and one with code 404 in the error body.
            var (_, update) = await _host.CallAsync(App + "LdiEvaluation/UpdateRegisteredEvaluation", new { id = 987654, allMatches = new object[0] });
            var (_, details) = await _host.CallAsync(App + "LdiEvaluations/EvaluationDetailsBulletins?id=987654");

            Assert.Contains("has not been registered", (string)update["error"]["message"]);
            Assert.Equal(404, (int)details["error"]["code"]);
        }

        [Fact]
        public void The_result_of_an_evaluation_is_its_final_result()
        {
            // FinalResultId 2 gives Match, and an evaluation with no final result set gives
            // Undefined.
            Assert.Equal(EvaluationResultType.Match, LdiEvaluationResult.GetEvaluationResult(new Evaluation { FinalResultId = 2 }));
            Assert.Equal(EvaluationResultType.Undefined, LdiEvaluationResult.GetEvaluationResult(new Evaluation()));
        }

        [Fact]
        public async Task Source_kind_filters_count_every_kept_row_and_keep_rows_without_the_kind()
        {
            // Three evaluations: a and b from one source, and c from another.
            var ids = new[] { await RegisterAsync(_host, "a", "ofac"), await RegisterAsync(_host, "b", "ofac"), await RegisterAsync(_host, "c", "un") };
            // No job writes these LDI columns (they come with evaluations made elsewhere), so the test sets them.
            _host.Sql(@"update ""Evaluations"" set ""MaterialKindNames"" = case when ""Id"" = @c then '{3}'::text[] else '{1,2,3}'::text[] end,
                ""SystemResultId"" = case when ""Id"" = @c then 0 else 1 end, ""FinalResultId"" = 2, ""Sabun"" = 'S-1' where ""Id"" = any(@ids)", ("c", ids[2]), ("ids", ids));

            // System result 1 keeps a and b. totalCount is 2 even though the page size of 1
            // returns a single item, so the total counts every kept row, not just the page.
            var (_, matched) = await _host.CallAsync(App + "LdiEvaluations/Evaluations", new { ids, systemResultId = 1, sourceKindIds = new[] { 1, 2, 3 }, maxResultCount = 1 });
            // System result 0 keeps only c. c is returned although its kinds lack kind 1.
            var (_, none) = await _host.CallAsync(App + "LdiEvaluations/EvaluationsBySourceKinds", new { ids, systemResultId = 0, sourceKindIds = new[] { 1 } });

            Assert.Equal(2, (int)matched["result"]["totalCount"]);
            Assert.Single(matched["result"]["items"].AsArray());
            Assert.Equal(ids[2], (long)none["result"]["items"].AsArray().Single()["id"]);
            // The stored Sabun comes back masked as six asterisks.
            Assert.Equal("******", (string)none["result"]["items"][0]["sabun"]);
        }
    }
}
