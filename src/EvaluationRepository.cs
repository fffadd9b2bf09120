/*
 * Answers evaluation counts, user id lists and chart series by calling stored procedures on the
 * Entity Framework connection. Each method records whether the connection was closed, opens it
 * only in that case, and closes it afterwards only if it opened it, so a connection the caller
 * opened is left alone. The count methods pick the procedure name from the tenant id and return a
 * scalar, and the list methods read one column per row. The chart method groups rows into one
 * series per evaluation result and adds an empty series for each result that is missing.
 */
using Abp.EntityFrameworkCore;
using Abp.Linq.Extensions;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Peltafen.Compliance.Chart;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore.Repositories;
using Peltafen.Compliance.LdiModule;
using Peltafen.Compliance.LdiModule.Dashboard;

namespace Peltafen.Compliance.LdiModule
{
    public partial class EvaluationRepository : ComplianceRepositoryBase<Evaluation, long>
    {
        /// <summary>
        /// Counts the evaluations of one batch control that have the given evaluation result. A
        /// tenantId above zero selects the Tenant procedure, and '_BatchControl' is then appended.
        /// For example, tenantId 3 calls sp_EvaluationsCountByEvaluationResultTenant_BatchControl,
        /// and 0 calls sp_EvaluationsCountByEvaluationResult_BatchControl.
        /// </summary>
        public async Task<int> CountEvaluationsForBatchControlWithEvaluationResultAsync(int tenantId, long controlId, EvaluationResultType evaluationResult)
        {
            using var command = GetDbContext().Database.GetDbConnection().CreateCommand();
            // This checks for the Closed state directly, so a connection in any other state is
            // treated as open and is neither opened nor closed here.
            bool isWaitingOpen = GetDbContext().Database.GetDbConnection().State == ConnectionState.Closed, isWaitingClose = isWaitingOpen;

            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = (tenantId > 0 ? "sp_EvaluationsCountByEvaluationResultTenant" : "sp_EvaluationsCountByEvaluationResult") + "_BatchControl";

            var p1 = command.CreateParameter(); p1.ParameterName = "@batchControlId"; p1.Direction = ParameterDirection.Input; p1.DbType = DbType.Int64; p1.Value = controlId;
            command.Parameters.Add(p1);

            var p3 = command.CreateParameter(); p3.ParameterName = "@evaluationResult"; p3.Direction = ParameterDirection.Input; p3.DbType = DbType.Int32; p3.Value = evaluationResult;
            command.Parameters.Add(p3);

            if (isWaitingOpen) await OpenDatabaseConnectionAsync();

            // A null scalar, which is what the command returns when the procedure yields no rows,
            // counts as 0.
            var result = Convert.ToInt32(await command.ExecuteScalarAsync() ?? 0);

            if (isWaitingClose) CloseDatabaseConnection();

            return result;
        }

        /// <summary>
        /// Works like the evaluation-result count, but filters by the system's MatchResult and uses
        /// the SystemResult procedures. Here too a tenantId above zero selects the Tenant variant.
        /// </summary>
        public async Task<int> CountEvaluationsForBatchControlWithSystemResultAsync(int tenantId, long controlId, MatchResult systemResult)
        {
            using var command = GetDbContext().Database.GetDbConnection().CreateCommand();
            bool isWaitingOpen = GetDbContext().Database.GetDbConnection().State == ConnectionState.Closed, isWaitingClose = isWaitingOpen;

            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = (tenantId > 0 ? "sp_EvaluationsCountBySystemResultTenant" : "sp_EvaluationsCountBySystemResult") + "_BatchControl";

            var p1 = command.CreateParameter(); p1.ParameterName = "@batchControlId"; p1.Direction = ParameterDirection.Input; p1.DbType = DbType.Int64; p1.Value = controlId;
            command.Parameters.Add(p1);

            var p3 = command.CreateParameter(); p3.ParameterName = "@systemResult"; p3.Direction = ParameterDirection.Input; p3.DbType = DbType.Int32; p3.Value = systemResult;
            command.Parameters.Add(p3);

            if (isWaitingOpen) await OpenDatabaseConnectionAsync();

            var result = Convert.ToInt32(await command.ExecuteScalarAsync() ?? 0);

            if (isWaitingClose) CloseDatabaseConnection();

            return result;
        }

        /// <summary>
        /// Returns the creator user ids the procedure lists, read as Int64, in the procedure's
        /// order.
        /// </summary>
        public async Task<long[]> GetCreatorUserIdsAsync(int tenantId)
        {
            bool isWaitingOpen = !IsDatabaseConnectionOpen(), isWaitingClose = isWaitingOpen;

            var allIds = new List<long>();

            using (var command = Context.Database.GetDbConnection().CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "sp_CreationUserList";

                if (isWaitingOpen) await OpenDatabaseConnectionAsync();

                using var reader = await command.ExecuteReaderAsync();


                while (reader.Read())
                {
                    long userId = reader.GetInt64(0);

                    allIds.Add(userId);

                }

                if (isWaitingClose) CloseDatabaseConnection();
            }

            return allIds.ToArray();
        }

        /// <summary>
        /// Reads one EvaluationCountByUserOutput per row for the period f to t.
        /// </summary>
        public async Task<EvaluationCountByUserOutput[]> GetEvaluationCountByUserAsync(int tenantId, DateTime f, DateTime t)
        {
            bool isWaitingOpen = !IsDatabaseConnectionOpen(), isWaitingClose = isWaitingOpen;

            var resultList = new List<EvaluationCountByUserOutput>();

            using (var command = Context.Database.GetDbConnection().CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "sp_EvaluationsCountByUserResultsSelect";

                var p1 = command.CreateParameter(); p1.ParameterName = "@from"; p1.Direction = ParameterDirection.Input; p1.DbType = DbType.DateTime2; p1.Value = f;
                command.Parameters.Add(p1);

                var p2 = command.CreateParameter(); p2.ParameterName = "@to"; p2.Direction = ParameterDirection.Input; p2.DbType = DbType.DateTime2; p2.Value = t;
                command.Parameters.Add(p2);

                if (isWaitingOpen) await OpenDatabaseConnectionAsync();

                using var reader = await command.ExecuteReaderAsync();


                while (reader.Read())
                {
                    // Columns are read by position: the user id as Int64, then the period and the
                    // automatic, yes and no counts as Int32. A change to the procedure's column
                    // order changes these fields.
                    var item = new EvaluationCountByUserOutput();
                    item.UserId = reader.GetInt64(0);
                    item.UserPeriod = reader.GetInt32(1);
                    item.CountForAutomatic = reader.GetInt32(2);
                    item.CountForYes = reader.GetInt32(3);
                    item.CountForNo = reader.GetInt32(4);

                    resultList.Add(item);

                }

                if (isWaitingClose) CloseDatabaseConnection();
            }

            return resultList.ToArray();
        }

        /// <summary>
        /// Builds one ChartDataWithSeries per evaluation result, each with a value per month label,
        /// covering the current month and the periods - 1 months before it.
        /// </summary>
        public async Task<ChartDataWithSeries[]> GetEvaluationsByEvaluationResultChartDataAsync(int tenantId, int periods = 12)
        {
            bool isWaitingOpen = !IsDatabaseConnectionOpen(), isWaitingClose = isWaitingOpen;

            var chartData = new List<ChartDataWithSeries>();

            DateTime to = DateTime.Now.Date;
            // The range runs from day 1 of the month periods - 1 months back up to today at
            // midnight, local time. With periods 12, from is day 1 of the month eleven months
            // before the current one. With periods 0, from falls in the next month, after to.
            DateTime from = new DateTime(to.Year, to.Month, 1).AddMonths(1 - periods);

            using (var command = Context.Database.GetDbConnection().CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "sp_EvaluationsByEvaluationResultChartData";

                var p1 = command.CreateParameter(); p1.ParameterName = "@from"; p1.Direction = ParameterDirection.Input; p1.DbType = DbType.DateTime2; p1.Value = from;
                command.Parameters.Add(p1);

                var p2 = command.CreateParameter(); p2.ParameterName = "@to"; p2.Direction = ParameterDirection.Input; p2.DbType = DbType.DateTime2; p2.Value = to;
                command.Parameters.Add(p2);

                if (isWaitingOpen) await OpenDatabaseConnectionAsync();

                using var reader = await command.ExecuteReaderAsync();

                while (reader.Read())
                {
                    int yearMonth = reader.GetInt32(0);
                    int evaluationResult = reader.GetInt32(1);

                    DateTime pdt;

                    // The first column packs year and month as Y*100 + M, so integer division
                    // gives Y and the remainder gives M. A month outside 1 to 12 makes the
                    // DateTime constructor throw.
                    pdt = new DateTime(yearMonth / 100, yearMonth % 100, 1);

                    string label = pdt.GetMonthLocale();

                    string evalResLabel;

                    // The stored result is compared with Yes and No cast to byte, and each of
                    // those gets its fixed label. Every other value, Auto included, falls into the
                    // third label.
                    if (evaluationResult == (byte)EvaluationResultType.Yes) { evalResLabel = "Sim"; }
                    else if (evaluationResult == (byte)EvaluationResultType.No) { evalResLabel = "Não"; }
                    else { evalResLabel = "Automático"; }

                    int data = reader.GetInt32(2);

                    // A row joins the series that already has its result label, so rows for one
                    // result across several months build a single series. Each row's month label
                    // and count reach that series through SetDataSeries.
                    var chartDataFound = chartData.SingleOrDefault(cd => cd.Label == evalResLabel);

                    if (chartDataFound == null)
                    {
                        var series = new ChartDataWithSeries(evalResLabel);

                        series.SetDataSeries(label, data);

                        chartData.Add(series);
                    }
                    else
                    {
                        chartDataFound.SetDataSeries(label, data);
                    }

                }

                if (isWaitingClose) CloseDatabaseConnection();
            }

            // An empty series is added for each of Auto, Yes and No whose GetLocale label is not
            // yet present, so those labels always appear in the result.
            var auto = chartData.SingleOrDefault(cd => cd.Label == EvaluationResultType.Auto.GetLocale());

            if (auto == null)
            {
                chartData.Add(new ChartDataWithSeries(EvaluationResultType.Auto.GetLocale()));
            }

            var yes = chartData.SingleOrDefault(cd => cd.Label == EvaluationResultType.Yes.GetLocale());

            if (yes == null)
            {
                chartData.Add(new ChartDataWithSeries(EvaluationResultType.Yes.GetLocale()));
            }

            var no = chartData.SingleOrDefault(cd => cd.Label == EvaluationResultType.No.GetLocale());

            if (no == null)
            {
                chartData.Add(new ChartDataWithSeries(EvaluationResultType.No.GetLocale()));
            }

            return chartData.ToArray();
        }

        /// <summary>
        /// Returns the user ids the last-updates procedure lists, read as Int64, in the procedure's
        /// order.
        /// </summary>
        public async Task<long[]> GetEvaluatorUserIdsAsync(int tenantId)
        {
            bool isWaitingOpen = !IsDatabaseConnectionOpen(), isWaitingClose = isWaitingOpen;

            var allIds = new List<long>();

            using (var command = Context.Database.GetDbConnection().CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "sp_LastUpdatesUserList";

                if (isWaitingOpen) await OpenDatabaseConnectionAsync();

                using var reader = await command.ExecuteReaderAsync();


                while (reader.Read())
                {
                    long userId = reader.GetInt64(0);

                    allIds.Add(userId);

                }

                if (isWaitingClose) CloseDatabaseConnection();
            }

            return allIds.ToArray();
        }
    }
}
