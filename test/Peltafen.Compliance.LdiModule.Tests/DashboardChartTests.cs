/*
 * Tests the dashboard chart endpoints against source kinds, sources, usages, evaluations and
 * matches inserted by SQL with ids from 9000 up. Charts that other tests also feed are read before
 * and after the inserts, and only the difference is asserted. The Evaluation helper writes one
 * evaluation and one match row per source name, and Point sums one label of one series in a chart
 * result.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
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
        /// <summary>
        /// First day of the current month; months are counted back from here, not from today.
        /// </summary>
        private static readonly DateTime ThisMonth = new DateTime(Today.Year, Today.Month, 1);

        public DashboardChartTests(HostFixture host)
        {
            _host = host;
        }

        [Fact]
        public async Task The_six_charts_answer_from_the_rows_added()
        {
            // Baselines taken before any insert, so rows from other tests cancel out of the later
            // differences.
            var results = await _host.ResultAsync(Dashboard + "GetEvaluationsByEvaluationResultChartData");
            var usage = await _host.ResultAsync(Dashboard + "GetFunctionUsage");

            // Kinds and SourceKinds rows are inserted positionally. The named parameters t and l
            // give a usage today and one at the start of last month; tenant 2's usage must not
            // count.
            _host.Sql(@"INSERT INTO ""HostSourceKinds"" VALUES (9010,'Sanctions',0),(9011,'UN list',9010),(9020,'PEP',0),(9030,'Courts',0);
                INSERT INTO ""HostSources"" (""Id"",""SourceName"",""KindId"",""Enabled"",""Order"") VALUES (9101,'t-un',9011,true,0),(9102,'t-ofac',9010,false,0),(9201,'t-pep',9020,true,0);
                INSERT INTO ""SourceKinds"" VALUES (9010,1,'Sanctions',true),(9020,1,'PEP',true),(9030,1,'Courts',false),(9040,2,'Other tenant',true);
                INSERT INTO ""ServiceUsages"" (""TenantId"",""CreationTime"",""UsageCode"",""ResponseTime"",""IsSuccessSearch"") VALUES (1,@t,'T-Evaluate',0,true),(1,@l,'T-Evaluate',0,true),(2,@t,'T-Evaluate',0,true)",
                ("t", Today.AddHours(1)), ("l", ThisMonth.AddMonths(-1)));
            // Matches map to kinds through their source names: t-un to UN list, t-ofac to
            // Sanctions and t-pep to PEP.
            Evaluation(9001, 9001, Today, 4, "t-un", "t-pep");
            Evaluation(9002, 9001, Today, 5, "t-ofac");
            Evaluation(9003, 9002, ThisMonth.AddDays(-1), 3, "t-pep");

            var byUser = await _host.ResultAsync($"{Dashboard}GetEvaluationCountByUser?from={ThisMonth.AddMonths(-1):yyyy-MM-dd}&to={Today:yyyy-MM-dd}");
            var first = byUser.AsArray().Single(x => (long)x["userId"] == 9001);
            // From the expected values, result 4 counts as yes and result 5 as no; user 9001 has
            // one of each.
            Assert.Equal((1, 1, 0), ((int)first["countForYes"], (int)first["countForNo"], (int)first["countForAutomatic"]));
            // userPeriod is the year times 100 plus the month of user 9002's evaluation, which
            // falls on the last day of the previous month.
            Assert.Equal(ThisMonth.AddMonths(-1).Year * 100 + ThisMonth.AddMonths(-1).Month,
                (int)byUser.AsArray().Single(x => (long)x["userId"] == 9002)["userPeriod"]);

            var month = Today.GetMonthLocale();
            Assert.Equal(1, Point((await _host.ResultAsync(Dashboard + "GetEvaluationsByEvaluationResultChartData"))["chart"], "Sim", month) - Point(results["chart"], "Sim", month));
            // Tenant scope: the other tenant's usage is not counted.
            Assert.Equal(1, Point((await _host.ResultAsync(Dashboard + "GetFunctionUsage"))["chart"], "T-Evaluate", month) - Point(usage["chart"], "T-Evaluate", month));

            // Only the tenant's active kinds: not Courts (inactive), not another tenant's, not UN list (no kind row).
            var byKind = (await _host.ResultAsync($"{Dashboard}GetMatchesBySourceKindChartData?from={ThisMonth.AddMonths(-1):yyyy-MM-dd}&to={Today:yyyy-MM-dd}"))
                .AsArray().ToDictionary(x => (string)x["label"], x => (double)x["data"]);
            // Sanctions has one match (t-ofac) and PEP two (today's and last month's).
            Assert.Equal((1, 2), (byKind["Sanctions"], byKind["PEP"]));
            Assert.False(byKind.ContainsKey("Courts") || byKind.ContainsKey("Other tenant") || byKind.ContainsKey("UN list"));
            // The range counts: from today on, last month's PEP match is left out.
            var today = await _host.ResultAsync($"{Dashboard}GetMatchesBySourceKindChartData?from={Today:yyyy-MM-dd}&to={Today:yyyy-MM-dd}");
            Assert.Equal(1, (double)today.AsArray().Single(x => (string)x["label"] == "PEP")["data"]);

            var registered = await _host.ResultAsync(Dashboard + "GetRegisteredSourceKinds");
            // Only this test's kinds are compared: 9030 is hidden because it is inactive, and 9040
            // belongs to another tenant and is not listed.
            Assert.Equal(new[] { "9010:False", "9020:False", "9030:True" }, registered.AsArray().Where(x => (int)x["id"] >= 9000).Select(x => $"{(int)x["id"]}:{(bool)x["hide"]}").OrderBy(x => x));

            // Group 9010 covers t-ofac, which is disabled, and t-un, which is enabled and whose
            // kind 9011 sits under 9010, giving one of each.
            var situation = (await _host.ResultAsync(Dashboard + "GetSituationBySourceKindChartData?GroupId=9010"))["chart"];
            // The title begins with the kind's name.
            Assert.Equal("Sanctions 정보원 현황", (string)situation["title"]);
            Assert.Equal("Disabled:1 Enabled:1", string.Join(" ", situation["data"].AsArray().Select(x => $"{(string)x["label"]}:{(double)x["data"]}").OrderBy(x => x)));

            // A group without matches is hidden: no title.
            var hidden = (await _host.ResultAsync(Dashboard + "GetSituationBySourceKindChartData?GroupId=9030"))["chart"];
            Assert.Null(hidden["title"]);
        }

        [Fact]
        public async Task Periods_end_with_the_whole_day_of_to_and_split_into_current_and_previous_year()
        {
            // The evaluation at 23:00 today is still inside a range that ends today; the one a
            // minute before midnight falls on yesterday and is left out.
            Evaluation(9011, 9005, Today.AddHours(23), 4);
            Evaluation(9012, 9005, ThisMonth.AddMonths(-12), 5);
            Evaluation(9013, 9005, Today.AddMinutes(-1), 3);

            var byUser = await _host.ResultAsync($"{Dashboard}GetEvaluationCountByUser?from={Today:yyyy-MM-dd}&to={Today:yyyy-MM-dd}");
            var row = byUser.AsArray().Single(x => (long)x["userId"] == 9005);
            // Only the evaluation at 23:00, with result 4, counts, so the user has one yes.
            Assert.Equal((1, 0, 0), ((int)row["countForYes"], (int)row["countForNo"], (int)row["countForAutomatic"]));

            var chart = await _host.ResultAsync(Dashboard + "GetEvaluationsByEvaluationResultChartData");
            var previousMonth = ThisMonth.AddMonths(-12).GetMonthLocale();
            // The month twelve months back is the same calendar month a year earlier, so its
            // evaluation is shown in prevChart, not in chart.
            Assert.Equal(0, Point(chart["chart"], "Não", previousMonth));
            // At least one, since other rows may already fall in that month.
            Assert.True(Point(chart["prevChart"], "Não", previousMonth) >= 1);
        }

        private static double Point(JsonNode chart, string series, string label)
        {
            // Sums over every matching series and value, so a missing series or label gives 0
            // instead of an error.
            return chart["data"].AsArray().Where(x => (string)x["label"] == series)
                .SelectMany(x => x["values"].AsArray()).Where(x => (string)x["label"] == label).Sum(x => (double)x["data"]);
        }

        private void Evaluation(long id, long userId, DateTime evaluatedOn, int result, params string[] sources)
        {
            // unnest turns the sources array into one match row per name, so an evaluation made
            // with no sources has no matches.
            _host.Sql(@"INSERT INTO ""Evaluations"" (""Id"",""TenantId"",""UserId"",""EvaluatedOn"",""IsDeleted"",""FinalResultId"",""MatchesCount"",""MinimumRate"",""DurationInMilliseconds"",""ExactMatching"",""RowsNumber"",""RowsNumberPEP"",""CandidatTenantId"",""CreationTime"")
                VALUES (@id,1,@user,@on,false,@result,0,0,0,0,0,0,0,now());
                INSERT INTO ""EvaluationMatches"" (""EvaluationId"",""TenantId"",""Source"",""HostKind"",""Rate"",""IsPep"") SELECT @id,1,s,0,0,false FROM unnest(@sources) s",
                ("id", id), ("user", userId), ("on", evaluatedOn), ("result", result), ("sources", sources));
        }

    }
}
