using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    /// <summary>
    /// The dashboard charts, on evaluations, matches and usages inserted as made input (ids from 9000 up).
    /// </summary>
    [Collection("host")]
    public class DashboardChartTests
    {
        private const string Dashboard = "/api/services/app/LdiDashboard/";
        private readonly HostFixture _host;
        private static readonly DateTime Today = DateTime.Today;
        private static readonly DateTime ThisMonth = new DateTime(Today.Year, Today.Month, 1);

        public DashboardChartTests(HostFixture host)
        {
            _host = host;
        }

        [Fact]
        public async Task The_six_charts_answer_from_the_rows_added()
        {
            var results = await Get("GetEvaluationsByEvaluationResultChartData");
            var usage = await Get("GetFunctionUsage");

            Sql(@"INSERT INTO ""HostSourceKinds"" VALUES (9010,'Sanctions',0),(9011,'UN list',9010),(9020,'PEP',0),(9030,'Courts',0);
                INSERT INTO ""HostSources"" (""Id"",""SourceName"",""KindId"",""Enabled"",""Order"") VALUES (9101,'t-un',9011,true,0),(9102,'t-ofac',9010,false,0),(9201,'t-pep',9020,true,0);
                INSERT INTO ""SourceKinds"" VALUES (9010,1,'Sanctions',true),(9020,1,'PEP',true),(9030,1,'Courts',false),(9040,2,'Other tenant',true);
                INSERT INTO ""ServiceUsages"" (""TenantId"",""CreationTime"",""UsageCode"",""ResponseTime"",""IsSuccessSearch"") VALUES (1,@t,'T-Evaluate',0,true),(1,@l,'T-Evaluate',0,true),(2,@t,'T-Evaluate',0,true)",
                ("t", Today.AddHours(1)), ("l", ThisMonth.AddMonths(-1)));
            Evaluation(9001, 9001, Today, 4, "t-un", "t-pep");
            Evaluation(9002, 9001, Today, 5, "t-ofac");
            Evaluation(9003, 9002, ThisMonth.AddDays(-1), 3, "t-pep");

            var byUser = await Get($"GetEvaluationCountByUser?from={ThisMonth.AddMonths(-1):yyyy-MM-dd}&to={Today:yyyy-MM-dd}");
            var first = byUser.EnumerateArray().Single(x => x.GetProperty("userId").GetInt64() == 9001);
            Assert.Equal((1, 1, 0), (first.GetProperty("countForYes").GetInt32(), first.GetProperty("countForNo").GetInt32(), first.GetProperty("countForAutomatic").GetInt32()));
            Assert.Equal(ThisMonth.AddMonths(-1).Year * 100 + ThisMonth.AddMonths(-1).Month,
                byUser.EnumerateArray().Single(x => x.GetProperty("userId").GetInt64() == 9002).GetProperty("userPeriod").GetInt32());

            var month = Today.GetMonthLocale();
            Assert.Equal(1, Point((await Get("GetEvaluationsByEvaluationResultChartData")).GetProperty("chart"), "Sim", month) - Point(results.GetProperty("chart"), "Sim", month));
            // Tenant scope: the other tenant's usage is not counted.
            Assert.Equal(1, Point((await Get("GetFunctionUsage")).GetProperty("chart"), "T-Evaluate", month) - Point(usage.GetProperty("chart"), "T-Evaluate", month));

            // Only the tenant's active kinds: not Courts (inactive), not another tenant's, not UN list (no kind row).
            var byKind = (await Get($"GetMatchesBySourceKindChartData?from={ThisMonth.AddMonths(-1):yyyy-MM-dd}&to={Today:yyyy-MM-dd}"))
                .EnumerateArray().ToDictionary(x => x.GetProperty("label").GetString(), x => x.GetProperty("data").GetDouble());
            Assert.Equal((1, 2), (byKind["Sanctions"], byKind["PEP"]));
            Assert.False(byKind.ContainsKey("Courts") || byKind.ContainsKey("Other tenant") || byKind.ContainsKey("UN list"));

            var registered = await Get("GetRegisteredSourceKinds");
            Assert.Equal(new[] { "9010:False", "9020:False", "9030:True" }, registered.EnumerateArray().Where(x => x.GetProperty("id").GetInt32() >= 9000).Select(x => $"{x.GetProperty("id").GetInt32()}:{x.GetProperty("hide").GetBoolean()}").OrderBy(x => x));

            var situation = (await Get("GetSituationBySourceKindChartData?GroupId=9010")).GetProperty("chart");
            Assert.Equal("Sanctions 정보원 현황", situation.GetProperty("title").GetString());
            Assert.Equal("Disabled:1 Enabled:1", string.Join(" ", situation.GetProperty("data").EnumerateArray().Select(x => $"{x.GetProperty("label").GetString()}:{x.GetProperty("data").GetDouble()}").OrderBy(x => x)));

            // A group without matches is hidden: no title.
            var hidden = (await Get("GetSituationBySourceKindChartData?GroupId=9030")).GetProperty("chart");
            Assert.Equal(JsonValueKind.Null, hidden.GetProperty("title").ValueKind);
        }

        [Fact]
        public async Task Periods_end_with_the_whole_day_of_to_and_split_into_current_and_previous_year()
        {
            Evaluation(9011, 9005, Today.AddHours(23), 4);
            Evaluation(9012, 9005, ThisMonth.AddMonths(-12), 5);
            Evaluation(9013, 9005, Today.AddMinutes(-1), 3);

            var byUser = await Get($"GetEvaluationCountByUser?from={Today:yyyy-MM-dd}&to={Today:yyyy-MM-dd}");
            var row = byUser.EnumerateArray().Single(x => x.GetProperty("userId").GetInt64() == 9005);
            Assert.Equal((1, 0, 0), (row.GetProperty("countForYes").GetInt32(), row.GetProperty("countForNo").GetInt32(), row.GetProperty("countForAutomatic").GetInt32()));

            var chart = await Get("GetEvaluationsByEvaluationResultChartData");
            var previousMonth = ThisMonth.AddMonths(-12).GetMonthLocale();
            Assert.Equal(0, Point(chart.GetProperty("chart"), "Não", previousMonth));
            Assert.True(Point(chart.GetProperty("prevChart"), "Não", previousMonth) >= 1);
        }

        private async Task<JsonElement> Get(string call)
        {
            var body = await (await _host.Client(HostFixture.TenantKey).GetAsync(Dashboard + call)).Content.ReadAsStringAsync();
            var json = JsonDocument.Parse(body).RootElement;
            Assert.True(json.GetProperty("success").GetBoolean(), body);
            return json.GetProperty("result");
        }

        private static double Point(JsonElement chart, string series, string label)
        {
            return chart.GetProperty("data").EnumerateArray().Where(x => x.GetProperty("label").GetString() == series)
                .SelectMany(x => x.GetProperty("values").EnumerateArray()).Where(x => x.GetProperty("label").GetString() == label).Sum(x => x.GetProperty("data").GetDouble());
        }

        private void Evaluation(long id, long userId, DateTime evaluatedOn, int result, params string[] sources)
        {
            Sql(@"INSERT INTO ""Evaluations"" (""Id"",""TenantId"",""UserId"",""EvaluatedOn"",""IsDeleted"",""FinalResultId"",""MatchesCount"",""MinimumRate"",""DurationInMilliseconds"",""ExactMatching"",""RowsNumber"",""RowsNumberPEP"",""CandidatTenantId"",""CreationTime"")
                VALUES (@id,1,@user,@on,false,@result,0,0,0,0,0,0,0,now());
                INSERT INTO ""EvaluationMatches"" (""EvaluationId"",""TenantId"",""Source"",""HostKind"",""Rate"",""IsPep"") SELECT @id,1,s,0,0,false FROM unnest(@sources) s",
                ("id", id), ("user", userId), ("on", evaluatedOn), ("result", result), ("sources", sources));
        }

        private void Sql(string sql, params (string Name, object Value)[] parameters) => Sql(_host, sql, parameters);

        /// <summary>
        /// Runs made-input SQL on the host's database; answers the first value it selects.
        /// </summary>
        internal static object Sql(HostFixture host, string sql, params (string Name, object Value)[] parameters)
        {
            var connectionString = host.Factory.Services.GetRequiredService<IConfiguration>().GetConnectionString("Default");
            using var connection = new NpgsqlConnection(connectionString);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name, value);
            return command.ExecuteScalar();
        }
    }
}
