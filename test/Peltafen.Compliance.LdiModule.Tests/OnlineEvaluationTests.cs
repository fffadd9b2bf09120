using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Npgsql;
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

        internal static async Task<JsonNode> CallAsync(HttpClient client, string route, object body = null)
        {
            var response = body == null ? await client.GetAsync(App + route) : await client.PostAsJsonAsync(App + route, body);
            return JsonNode.Parse(await response.Content.ReadAsStringAsync());
        }

        internal static object Match(string source, string name) => new
        {
            fullName = name,
            source,
            rate = 90,
            result = "Match",
            hit = new { sourceId = source + "-1", source = new { sourceName = source }, doc = new { name } }
        };

        internal static async Task<long> RegisterAsync(HttpClient client, string subject, string source)
        {
            var answer = await CallAsync(client, "LdiEvaluation/RegisterEvaluation", new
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
            var client = _host.Client(HostFixture.TenantKey);
            var id = await RegisterAsync(client, "홍길동", "ofac");

            var update = await CallAsync(client, "LdiEvaluation/UpdateRegisteredEvaluation",
                new { id, relatedItems = new[] { "Hong Corp" }, allMatches = new[] { Match("eu", "HONG GILDONG") } });
            var matches = await CallAsync(client, $"LdiEvaluations/EvaluationDetailsMarches?id={id}");
            var bulletins = await CallAsync(client, $"LdiEvaluations/EvaluationDetailsBulletins?id={id}");
            var tags = await CallAsync(client, "LdiEvaluation/GetUserTags");

            Assert.True((bool)update["success"], update.ToJsonString());
            Assert.Equal(new[] { "ofac", "eu" }, matches["result"]["matches"].AsArray().Select(m => (string)m["hit"]["source"]["sourceName"]));
            Assert.Equal("HONG GILDONG", (string)matches["result"]["matches"][1]["hit"]["doc"]["name"]);
            Assert.Equal("<p>홍길동</p>", (string)bulletins["result"]["content"]);
            Assert.Equal("홍길동", (string)bulletins["result"]["excels"][0]["rows"][0][1]);
            Assert.Contains("revisión", tags["result"].AsArray().Select(t => (string)t["label"]));
        }

        [Fact]
        public async Task Unknown_evaluations_are_refused_by_the_update_and_the_detail_reads()
        {
            var client = _host.Client(HostFixture.TenantKey);

            var update = await CallAsync(client, "LdiEvaluation/UpdateRegisteredEvaluation", new { id = 987654, allMatches = new object[0] });
            var details = await CallAsync(client, "LdiEvaluations/EvaluationDetailsBulletins?id=987654");

            Assert.Contains("has not been registered", (string)update["error"]["message"]);
            Assert.Equal(404, (int)details["error"]["code"]);
        }

        [Fact]
        public void The_result_of_an_evaluation_is_its_final_result()
        {
            Assert.Equal(EvaluationResultType.Match, LdiEvaluationResult.GetEvaluationResult(new Evaluation { FinalResultId = 2 }));
            Assert.Equal(EvaluationResultType.Undefined, LdiEvaluationResult.GetEvaluationResult(new Evaluation()));
        }

        [Fact]
        public async Task Source_kind_filters_count_every_kept_row_and_keep_rows_without_the_kind()
        {
            var client = _host.Client(HostFixture.TenantKey);
            var ids = new[] { await RegisterAsync(client, "a", "ofac"), await RegisterAsync(client, "b", "ofac"), await RegisterAsync(client, "c", "un") };
            // No job writes these LDI columns (they come with evaluations made elsewhere), so the test sets them.
            var database = Environment.GetEnvironmentVariable("LDI_TEST_DB") ?? "ldi_test";
            await using (var connection = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=ldi;Password=ldi;Database=" + database))
            {
                await connection.OpenAsync();
                var command = new NpgsqlCommand(@"update ""Evaluations"" set ""MaterialKindNames"" = case when ""Id"" = @c then '{3}'::text[] else '{1,2,3}'::text[] end,
                    ""SystemResultId"" = case when ""Id"" = @c then 0 else 1 end, ""FinalResultId"" = 2, ""Sabun"" = 'S-1' where ""Id"" = any(@ids)", connection);
                command.Parameters.AddWithValue("c", ids[2]);
                command.Parameters.AddWithValue("ids", ids);
                await command.ExecuteNonQueryAsync();
            }

            var matched = await CallAsync(client, "LdiEvaluations/Evaluations", new { ids, systemResultId = 1, sourceKindIds = new[] { 1, 2, 3 }, maxResultCount = 1 });
            var none = await CallAsync(client, "LdiEvaluations/EvaluationsBySourceKinds", new { ids, systemResultId = 0, sourceKindIds = new[] { 1 } });

            Assert.Equal(2, (int)matched["result"]["totalCount"]);
            Assert.Single(matched["result"]["items"].AsArray());
            Assert.Equal(ids[2], (long)none["result"]["items"].AsArray().Single()["id"]);
            Assert.Equal("******", (string)none["result"]["items"][0]["sabun"]);
        }
    }
}
