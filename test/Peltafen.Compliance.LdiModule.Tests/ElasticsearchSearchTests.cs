using System;
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Npgsql;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    [Collection("host")]
    public class ElasticsearchSearchTests
    {
        private const string Ui = "/api/services/app/LdiEvaluation/";
        private readonly HostFixture _host;

        public ElasticsearchSearchTests(HostFixture host)
        {
            _host = host;
        }

        private static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 8);

        private static object Sql(string sql)
        {
            var database = Environment.GetEnvironmentVariable("LDI_TEST_DB") ?? "ldi_test";
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=ldi;Password=ldi;Database=" + database))
            {
                connection.Open();
                return new NpgsqlCommand(sql, connection).ExecuteScalar();
            }
        }

        /// <summary>
        /// An enabled and a disabled source (made input); their ids.
        /// </summary>
        private static (string Enabled, string Disabled) Sources()
        {
            var kind = Sql("insert into \"HostSourceKinds\"(\"Name\",\"GroupId\") values ('Listas',1) returning \"Id\"");
            string Insert(bool enabled) => Sql("insert into \"HostSources\"(\"Name\",\"SourceName\",\"Order\",\"Enabled\",\"KindId\") " +
                $"values ('S{Unique()}','OFAC',1,{enabled},{kind}) returning \"Id\"").ToString();
            return (Insert(true), Insert(false));
        }

        private async Task<(HttpStatusCode Status, JsonNode Body)> Post(string path, object body)
        {
            var response = await _host.Client(HostFixture.TenantKey).PostAsJsonAsync(path, body);
            return (response.StatusCode, JsonNode.Parse(await response.Content.ReadAsStringAsync()));
        }

        private async Task<JsonNode> Get(string path)
        {
            var body = JsonNode.Parse(await _host.Client(HostFixture.TenantKey).GetStringAsync(path));
            Assert.True((bool)body["success"], body.ToJsonString());
            return body["result"];
        }

        [Fact]
        public async Task SourcesSearch_finds_the_indexed_subject_in_the_enabled_sources_v1_without_source()
        {
            var (enabled, disabled) = Sources();
            var name = "Juan " + Unique();
            await _host.IndexAsync("ldi", Unique(), new { sourceId = enabled, name, documentNumber = "1" });
            await _host.IndexAsync("ldi", Unique(), new { sourceId = disabled, name, documentNumber = "1" });

            var v1 = await Post("/api/ldi/v1/SourcesSearch", new { name });
            var v2 = await Post("/api/ldi/v2/SourcesSearch", new { name });
            var absent = await Post("/api/ldi/v2/SourcesSearch", new { name = "Nadie " + Unique() });
            var empty = await Post("/api/ldi/v1/SourcesSearch", new { name = "" });

            Assert.Equal(enabled, (string)v1.Body["results"].AsArray().Single()["sourceId"]);
            Assert.Null(v1.Body["results"][0]["source"]);
            Assert.Equal(name, (string)v2.Body["results"].AsArray().Single()["doc"]["name"]);
            Assert.Equal(int.Parse(enabled), (int)v2.Body["results"][0]["source"]["id"]);
            Assert.Empty(absent.Body["results"].AsArray());
            Assert.Equal(HttpStatusCode.BadRequest, empty.Status);
        }

        [Fact]
        public async Task Evaluate_stores_the_evaluation_and_reports_the_change_against_the_previous_one()
        {
            var (source, _) = Sources();
            var document = Unique();
            await _host.IndexAsync("ldi", document, new { sourceId = source, name = "Ana Diaz", documentNumber = document, cargo = "juez" });
            var first = await Post("/api/ldi/v2/Evaluate", new { idToCheck = document, name = "Ana Diaz" });
            await _host.IndexAsync("ldi", document, new { sourceId = source, name = "Ana Diaz", documentNumber = document, cargo = "ministra" });
            var second = await Post("/api/ldi/v1/Evaluate", new { idToCheck = document, name = "Ana Diaz" });
            var report = await Post("/api/ldi/v1/EvaluationReport", new { idToCheck = document, formatResultsAsJson = true });
            var plain = await Post("/api/ldi/v1/EvaluationReport", new { idToCheck = document });

            Assert.Null(first.Body["previousEvaluationId"]);
            Assert.Equal("juez", (string)first.Body["newMatches"].AsArray().Single()["doc"]["cargo"]);
            Assert.Equal((long)first.Body["evaluationId"], (long)second.Body["previousEvaluationId"]);
            Assert.Equal("ministra", (string)second.Body["newMatches"].AsArray().Single()["doc"]["cargo"]);
            Assert.Equal("juez", (string)second.Body["removedMatches"].AsArray().Single()["doc"]["cargo"]);
            Assert.Equal(2L, (long)Sql($"select count(*) from \"EvaluationMatches\" m join \"Evaluations\" e on e.\"Id\" = m.\"EvaluationId\" where e.\"DocumentNumber\" = '{document}'"));
            Assert.Contains("ministra", (string)report.Body["jsonEvaluation"]);
            Assert.Null(plain.Body["jsonEvaluation"]);
            Assert.Equal("ministra", (string)plain.Body["evaluationMatches"][0]["doc"]["cargo"]);
        }

        [Fact]
        public async Task Sources_and_data_change_date_are_read()
        {
            var (source, _) = Sources();
            await _host.IndexAsync("ldi", Unique(), new { sourceId = source, name = "Luis Paz", fechaNovedad = "2099-03-04" });
            var client = _host.Client(HostFixture.TenantKey);

            var sources = JsonNode.Parse(await client.GetStringAsync("/api/ldi/v1/Sources"));
            var fechaNovedad = JsonNode.Parse(await client.GetStringAsync("/api/ldi/v1/FechaNovedad"));

            Assert.Contains(sources["sources"].AsArray(), s => (int)s["id"] == int.Parse(source));
            Assert.Equal(200, (int)fechaNovedad["estado"]);
            Assert.StartsWith("2099-03-04", (string)fechaNovedad["resultado"]["fechaEvaluada"]);
        }

        [Fact]
        public async Task Igj_lookups_find_the_authority_the_persons_of_a_company_and_all_companies_of_a_person()
        {
            string person = Unique(), partner = Unique(), first = Unique(), second = Unique();
            await _host.IndexAsync("igj-autoridades", person + "1", new { id = person + "1", identificacion = person, tipoIdentificacion = "1", numeroCorrelativo = first });
            await _host.IndexAsync("igj-autoridades", person + "2", new { id = person + "2", identificacion = person, tipoIdentificacion = "1", numeroCorrelativo = second });
            await _host.IndexAsync("igj-autoridades", partner, new { id = partner, identificacion = partner, tipoIdentificacion = "1", numeroCorrelativo = first });
            await _host.IndexAsync("igj-sociedades", first, new { id = first, numeroCorrelativo = first });
            await _host.IndexAsync("igj-sociedades", second, new { id = second, numeroCorrelativo = second });

            var autoridad = await Get($"{Ui}FindOneAutoridadDelDocumento?numeroDocumento={partner}&tipoDocumento=1");
            var personas = await Get($"{Ui}GetCorporateMeshPersonas?numeroCorrelativo={first}");
            var sociedades = await Get($"{Ui}GetCorporateMeshSociedades?numeroDocumento={person}&tipoDocumento=1");

            Assert.Equal(first, (string)autoridad["numeroCorrelativo"]);
            Assert.Equal(new[] { person, partner }.OrderBy(x => x), personas.AsArray().Select(p => (string)p["identificacion"]).OrderBy(x => x));
            Assert.Equal(new[] { first, second }.OrderBy(x => x), sociedades.AsArray().Select(s => (string)s["numeroCorrelativo"]).OrderBy(x => x));
        }

        [Fact]
        public async Task Ui_screening_and_history_answer_from_the_index()
        {
            var name = "Rosa " + Unique();
            var group = Unique();
            await _host.IndexAsync("ldi", group + "a", new { sourceId = "1", name, grupoId = group, fechaNovedad = "2024-01-01" });
            await _host.IndexAsync("ldi", group + "b", new { sourceId = "1", name, grupoId = group, fechaNovedad = "2025-01-01" });
            await _host.IndexAsync("igj", group, new { sourceId = "1", name = name + " SA" });

            var screening = await Post(Ui + "SearchSources", new { fullName = name });
            var related = await Post(Ui + "SearchSourcesForRelatedItems", new { relatedItems = new[] { name + " SA" } });
            var history = await Get($"{Ui}GetMoreInformationHistory?grupoId={group}");

            Assert.Equal(2, (int)screening.Body["result"]["totalCount"]);
            Assert.Equal(name + " SA", (string)related.Body["result"]["hits"].AsArray().Single()["doc"]["name"]);
            Assert.StartsWith("2025", (string)history["data"][0]["fechaNovedad"]);
            Assert.Equal(2, history["data"].AsArray().Count);
        }

        [Fact]
        public async Task A_search_past_the_daily_evaluation_limit_is_refused_one_within_it_writes_its_usage_row()
        {
            const string countUsage = "select count(*) from \"ServiceUsages\" where \"UsageCode\" = 'App.Edition.DailyEvaluations'";
            var search = new { fullName = "Quota " + Unique() };
            var before = (long)Sql(countUsage);
            var within = await Post(Ui + "SearchSources", search);
            var used = (long)Sql(countUsage);
            Sql($"update \"TenantFeatureSettings\" set \"Value\" = '{used}' where \"Name\" = 'App.Edition.DailyEvaluations'");
            try
            {
                var past = await Post(Ui + "SearchSources", search);

                Assert.True((bool)within.Body["success"]);
                Assert.Equal(before + 1, used);
                Assert.False((bool)past.Body["success"]);
                Assert.Equal(used, (long)Sql(countUsage));
            }
            finally
            {
                Sql("update \"TenantFeatureSettings\" set \"Value\" = '100' where \"Name\" = 'App.Edition.DailyEvaluations'");
            }
        }
    }
}
