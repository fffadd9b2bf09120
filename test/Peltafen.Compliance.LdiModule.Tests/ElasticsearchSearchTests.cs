/*
 * Integration tests that seed rows with the host's SQL helper, index documents into the search
 * indices, then call the public ldi v1/v2 endpoints and the LdiEvaluation app service and check
 * the JSON they return. Each test makes its own names, document ids and sources with Unique(), so
 * tests sharing the one "host" fixture never read each other's data. Sources() has to run before
 * indexing, because the indexed documents carry the source ids it returns. Evaluations persist
 * between calls, so the order of Evaluate calls within a test decides which evaluation counts as
 * the previous one.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    /// <summary>
    /// xUnit gives every class in the "host" collection the same HostFixture instance and runs
    /// those classes one after another, not in parallel.
    /// </summary>
    [Collection("host")]
    public class ElasticsearchSearchTests
    {
        /// <summary>
        /// Route prefix of the LdiEvaluation app service; query strings are appended to it
        /// directly.
        /// </summary>
        private const string Ui = "/api/services/app/LdiEvaluation/";
        private readonly HostFixture _host;

        public ElasticsearchSearchTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// First 8 hex digits of a fresh Guid in "N" format, which has no hyphens (for example
        /// "3f2a9c1b"). These serve as name suffixes and index ids, so repeated runs against the
        /// same database and index do not collide.
        /// </summary>
        private static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 8);

        // An enabled and a disabled source (made input); their ids.
        private (string Enabled, string Disabled) Sources()
        {
            // One kind row per call, with GroupId 1; both sources below point at it through the
            // returned Id.
            var kind = _host.Sql("insert into \"HostSourceKinds\"(\"Name\",\"GroupId\") values ('Listas',1) returning \"Id\"");
            // The C# bool renders as True or False, which PostgreSQL reads as a boolean keyword
            // regardless of case. The Id comes back as a string, because indexed documents and v1
            // results carry sourceId as a string.
            string Insert(bool enabled) => _host.Sql("insert into \"HostSources\"(\"Name\",\"SourceName\",\"Order\",\"Enabled\",\"KindId\") " +
                $"values ('S{Unique()}','OFAC',1,{enabled},{kind}) returning \"Id\"").ToString();
            // The tuple order is fixed: the enabled source's id first, then the disabled one's.
            return (Insert(true), Insert(false));
        }

        [Fact]
        public async Task SourcesSearch_finds_the_indexed_subject_in_the_enabled_sources_v1_without_source()
        {
            // Both documents carry the same name, so only the Enabled flag of their source decides
            // which one is returned.
            var (enabled, disabled) = Sources();
            var name = "Juan " + Unique();
            // Each document gets a fresh index id, so the second one is indexed separately and
            // does not overwrite the first.
            await _host.IndexAsync("ldi", Unique(), new { sourceId = enabled, name, documentNumber = "1" });
            await _host.IndexAsync("ldi", Unique(), new { sourceId = disabled, name, documentNumber = "1" });

            // The same query goes to both versions because their result shapes differ. v1 gives a
            // flat sourceId and no "source" object, while v2 gives "doc" plus a nested "source"
            // whose id is numeric.
            var v1 = await _host.CallAsync("/api/ldi/v1/SourcesSearch", new { name });
            var v2 = await _host.CallAsync("/api/ldi/v2/SourcesSearch", new { name });
            var absent = await _host.CallAsync("/api/ldi/v2/SourcesSearch", new { name = "Nadie " + Unique() });
            // An empty name is refused with HTTP 400, not answered with an empty list.
            var empty = await _host.CallAsync("/api/ldi/v1/SourcesSearch", new { name = "" });

            Assert.Equal(enabled, (string)v1.Body["results"].AsArray().Single()["sourceId"]);
            Assert.Null(v1.Body["results"][0]["source"]);
            Assert.Equal(name, (string)v2.Body["results"].AsArray().Single()["doc"]["name"]);
            // v2 reports the source id as a number, so the string id is parsed before it is
            // compared.
            Assert.Equal(int.Parse(enabled), (int)v2.Body["results"][0]["source"]["id"]);
            Assert.Empty(absent.Body["results"].AsArray());
            Assert.Equal(HttpStatusCode.BadRequest, empty.Status);
        }

        [Fact]
        public async Task Evaluate_stores_the_evaluation_and_reports_the_change_against_the_previous_one()
        {
            var (source, _) = Sources();
            var document = Unique();
            // The document number is also the index id, so the reindex two lines below replaces
            // this document instead of adding a second one.
            await _host.IndexAsync("ldi", document, new { sourceId = source, name = "Ana Diaz", documentNumber = document, cargo = "juez" });
            // The first evaluation goes through v2 and the second through v1; both versions write
            // to one history keyed by idToCheck.
            var first = await _host.CallAsync("/api/ldi/v2/Evaluate", new { idToCheck = document, name = "Ana Diaz" });
            await _host.IndexAsync("ldi", document, new { sourceId = source, name = "Ana Diaz", documentNumber = document, cargo = "ministra" });
            var second = await _host.CallAsync("/api/ldi/v1/Evaluate", new { idToCheck = document, name = "Ana Diaz" });
            // With formatResultsAsJson the report carries jsonEvaluation as a string. Without it,
            // jsonEvaluation is null and the matches come as a structured evaluationMatches array.
            var report = await _host.CallAsync("/api/ldi/v1/EvaluationReport", new { idToCheck = document, formatResultsAsJson = true });
            var plain = await _host.CallAsync("/api/ldi/v1/EvaluationReport", new { idToCheck = document });

            Assert.Null(first.Body["previousEvaluationId"]);
            Assert.Equal("juez", (string)first.Body["newMatches"].AsArray().Single()["doc"]["cargo"]);
            // The second evaluation points back to the first through previousEvaluationId.
            Assert.Equal((long)first.Body["evaluationId"], (long)second.Body["previousEvaluationId"]);
            Assert.Equal("ministra", (string)second.Body["newMatches"].AsArray().Single()["doc"]["cargo"]);
            // The match that disappeared between the two runs is listed under removedMatches,
            // while its replacement is listed under newMatches.
            Assert.Equal("juez", (string)second.Body["removedMatches"].AsArray().Single()["doc"]["cargo"]);
            // Each evaluation stored exactly one match row, so the count over both evaluation ids
            // is 2.
            Assert.Equal(2L, (long)_host.Sql($"select count(*) from \"EvaluationMatches\" where \"EvaluationId\" in ({first.Body["evaluationId"]}, {second.Body["evaluationId"]})"));
            Assert.Contains("ministra", (string)report.Body["jsonEvaluation"]);
            Assert.Null(plain.Body["jsonEvaluation"]);
            Assert.Equal("ministra", (string)plain.Body["evaluationMatches"][0]["doc"]["cargo"]);
        }

        [Fact]
        public async Task Evaluate_and_report_read_only_the_evaluations_of_the_callers_tenant()
        {
            var (source, _) = Sources();
            var document = Unique();
            // This key belongs to a tenant created just for this test; it is unique because it
            // ends in the test's own document id.
            var other = "key-" + document;
            // A single statement: one CTE inserts the tenant, the next inserts an admin user in
            // it, and the final insert binds the key to that tenant and user. The @key parameter
            // fills the tenancy name, the name and the key.
            _host.Sql(@"with t as (insert into ""Tenants""(""TenancyName"",""Name"",""CreationTime"",""IsDeleted"",""IsActive"") values (@key,@key,now(),false,true) returning ""Id""),
                u as (insert into ""Users""(""CreationTime"",""IsDeleted"",""TenantId"",""UserName"",""IsActive"") select now(),false,""Id"",'admin',true from t returning ""Id"",""TenantId"")
                insert into ""ApiKeyUsages""(""TenantId"",""UserId"",""Key"") select ""TenantId"",""Id"",@key from u", ("key", other));
            await _host.IndexAsync("ldi", document, new { sourceId = source, name = "Eva Ruiz", documentNumber = document });
            var request = new { idToCheck = document, name = "Eva Ruiz" };

            // Calls without a third argument act as the default caller; calls with `other` act as
            // the new tenant.
            var first = await _host.CallAsync("/api/ldi/v2/Evaluate", request);
            // The other tenant's report is answered with 200 but with no evaluation, because the
            // only evaluation so far belongs to the default caller.
            var (reportStatus, report) = await _host.CallAsync("/api/ldi/v1/EvaluationReport", new { idToCheck = document }, other);
            var (_, otherFirst) = await _host.CallAsync("/api/ldi/v1/Evaluate", request, other);
            var (_, otherSecond) = await _host.CallAsync("/api/ldi/v2/Evaluate", request, other);
            // Two evaluations by the other tenant come between these two calls, yet this one still
            // links to `first`. That shows the previous-evaluation lookup is made per tenant.
            var (_, second) = await _host.CallAsync("/api/ldi/v1/Evaluate", request);

            Assert.Equal(HttpStatusCode.OK, reportStatus);
            Assert.Null(report["evaluation"]);
            Assert.Null(otherFirst["previousEvaluationId"]);
            Assert.Equal((long)otherFirst["evaluationId"], (long)otherSecond["previousEvaluationId"]);
            Assert.Equal((long)first.Body["evaluationId"], (long)second["previousEvaluationId"]);
        }

        [Fact]
        public async Task Sources_and_data_change_date_are_read()
        {
            var (source, _) = Sources();
            // The fechaNovedad value is set far ahead, so it is later than that of any other
            // document in the shared index and the endpoint reports it.
            await _host.IndexAsync("ldi", Unique(), new { sourceId = source, name = "Luis Paz", fechaNovedad = "2099-03-04" });

            var (_, sources) = await _host.CallAsync("/api/ldi/v1/Sources");
            var (_, fechaNovedad) = await _host.CallAsync("/api/ldi/v1/FechaNovedad");

            Assert.Contains(sources["sources"].AsArray(), s => (int)s["id"] == int.Parse(source));
            // estado is a status field in the response body, separate from the HTTP status.
            Assert.Equal(200, (int)fechaNovedad["estado"]);
            Assert.StartsWith("2099-03-04", (string)fechaNovedad["resultado"]["fechaEvaluada"]);
        }

        [Fact]
        public async Task Igj_lookups_find_the_authority_the_persons_of_a_company_and_all_companies_of_a_person()
        {
            // Four unique ids: a person, a partner, and two companies identified by their
            // numeroCorrelativo.
            string person = Unique(), partner = Unique(), first = Unique(), second = Unique();
            // Indexes an authority that links one identification, with document type "1", to one
            // company. The index id is repeated inside the body as "id".
            Task Autoridad(string id, string document, string company) =>
                _host.IndexAsync("igj-autoridades", id, new { id, identificacion = document, tipoIdentificacion = "1", numeroCorrelativo = company });
            // The person holds roles in both companies, so the two entries need different index
            // ids; the partner appears only in the first company.
            await Autoridad(person + "1", person, first);
            await Autoridad(person + "2", person, second);
            await Autoridad(partner, partner, first);
            await _host.IndexAsync("igj-sociedades", first, new { id = first, numeroCorrelativo = first });
            await _host.IndexAsync("igj-sociedades", second, new { id = second, numeroCorrelativo = second });

            var autoridad = await _host.ResultAsync($"{Ui}FindOneAutoridadDelDocumento?numeroDocumento={partner}&tipoDocumento=1");
            var personas = await _host.ResultAsync($"{Ui}GetCorporateMeshPersonas?numeroCorrelativo={first}");
            var sociedades = await _host.ResultAsync($"{Ui}GetCorporateMeshSociedades?numeroDocumento={person}&tipoDocumento=1");

            Assert.Equal(first, (string)autoridad["numeroCorrelativo"]);
            // Order() on both sides makes the comparison independent of the order in which hits
            // come back.
            Assert.Equal(new[] { person, partner }.Order(), personas.AsArray().Select(p => (string)p["identificacion"]).Order());
            Assert.Equal(new[] { first, second }.Order(), sociedades.AsArray().Select(s => (string)s["numeroCorrelativo"]).Order());
        }

        [Fact]
        public async Task Ui_screening_and_history_answer_from_the_index()
        {
            var name = "Rosa " + Unique();
            var group = Unique();
            // Two ldi documents share one grupoId but have different fechaNovedad years; the
            // history returns the later one first.
            await _host.IndexAsync("ldi", group + "a", new { sourceId = "1", name, grupoId = group, fechaNovedad = "2024-01-01" });
            await _host.IndexAsync("ldi", group + "b", new { sourceId = "1", name, grupoId = group, fechaNovedad = "2025-01-01" });
            // An igj document whose name is the screened name plus " SA"; the related-items search
            // has to find it, while the full-name screening counts only the two ldi documents.
            await _host.IndexAsync("igj", group, new { sourceId = "1", name = name + " SA" });

            var screening = await _host.CallAsync(Ui + "SearchSources", new { fullName = name });
            var related = await _host.CallAsync(Ui + "SearchSourcesForRelatedItems", new { relatedItems = new[] { name + " SA" } });
            var history = await _host.ResultAsync($"{Ui}GetMoreInformationHistory?grupoId={group}");

            Assert.Equal(2, (int)screening.Body["result"]["totalCount"]);
            Assert.Equal(name + " SA", (string)related.Body["result"]["hits"].AsArray().Single()["doc"]["name"]);
            Assert.StartsWith("2025", (string)history["data"][0]["fechaNovedad"]);
            Assert.Equal(2, history["data"].AsArray().Count);
        }

        [Fact]
        public async Task A_search_past_the_daily_evaluation_limit_is_refused_one_within_it_writes_its_usage_row()
        {
            // Counts usage rows for this feature code across all tenants.
            const string countUsage = "select count(*) from \"ServiceUsages\" where \"UsageCode\" = 'App.Edition.DailyEvaluations'";
            var search = new { fullName = "Quota " + Unique() };
            var before = (long)_host.Sql(countUsage);
            var within = await _host.CallAsync(Ui + "SearchSources", search);
            var used = (long)_host.Sql(countUsage);
            // Sets the daily limit equal to the number of usage rows already written. For example,
            // if 5 rows existed before, `within` makes 6 and the limit becomes 6, so the next
            // search is refused and the count stays at 6.
            _host.Sql($"update \"TenantFeatureSettings\" set \"Value\" = '{used}' where \"Name\" = 'App.Edition.DailyEvaluations'");
            try
            {
                var past = await _host.CallAsync(Ui + "SearchSources", search);

                Assert.True((bool)within.Body["success"]);
                Assert.Equal(before + 1, used);
                Assert.False((bool)past.Body["success"]);
                Assert.Equal(used, (long)_host.Sql(countUsage));
            }
            finally
            {
                // Resets the limit to 100 even when an assertion fails, so later tests in the
                // shared collection can still search.
                _host.Sql("update \"TenantFeatureSettings\" set \"Value\" = '100' where \"Name\" = 'App.Edition.DailyEvaluations'");
            }
        }
    }
}
