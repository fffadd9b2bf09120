/*
 * Reads chart data about evaluation matches by calling stored procedures directly on the Entity
 * Framework connection. Each method notes whether the connection was already open and opens it
 * only if it was not. It then reads rows through a data reader and closes the connection
 * afterwards only if it opened it, so a connection the caller holds stays open. The chart methods
 * then add zero entries, so that every active source kind, or every HostSourceSituation, appears
 * in the result.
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

namespace Peltafen.Compliance.LdiModule
{
    public partial class EvaluationMatchRepository : ComplianceRepositoryBase<EvaluationMatch, long>
    {
        /// <summary>
        /// Returns one ChartData per active source kind of the tenant, labelled with the kind's
        /// name and holding the match count that the procedure returns for the period f to t.
        /// </summary>
        public async Task<ChartData[]> GetMatchesBySourceKindChartDataAsync(int tenantId, DateTime f, DateTime t)
        {
            // Both flags take the same value: the method closes the connection at the end only
            // when it was the one that opened it.
            bool isWaitingOpen = !IsDatabaseConnectionOpen(), isWaitingClose = isWaitingOpen;

            var chartDataList = new List<ChartData>();
            // Source kinds are loaded before the command runs and are filtered here by tenant and
            // active flag. The procedure receives only the two dates.
            var allSourceKinds = (await GetDbContextAsync()).SourceKinds.Where(sk => sk.Active == true && sk.TenantId == tenantId).ToList();

            using (var command = Context.Database.GetDbConnection().CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "sp_MatchesBySource_ChartData";

                var p1 = command.CreateParameter(); p1.ParameterName = "@from"; p1.Direction = ParameterDirection.Input; p1.DbType = DbType.DateTime2; p1.Value = f;
                command.Parameters.Add(p1);

                var p2 = command.CreateParameter(); p2.ParameterName = "@to"; p2.Direction = ParameterDirection.Input; p2.DbType = DbType.DateTime2; p2.Value = t;
                command.Parameters.Add(p2);

                if (isWaitingOpen) await OpenDatabaseConnectionAsync();

                using var reader = await command.ExecuteReaderAsync();

                while (reader.Read())
                {
                    int kindId = reader.GetInt32(0);

                    // Rows for kinds missing from this list are skipped, so inactive kinds and
                    // kinds of other tenants never reach the chart. This check also guarantees
                    // that the Single below finds at least one kind.
                    if (allSourceKinds.Any(s => s.Id == kindId) == false)
                        continue;

                    var label = allSourceKinds.Single(sk => sk.Id == kindId).Name;
                    // The count is read as an Int32 and widened to double for ChartData.
                    double data = reader.GetInt32(1);

                    chartDataList.Add(new ChartData(label, data));
                }

                if (isWaitingClose) CloseDatabaseConnection();

            }

            // Kinds that got no row from the procedure are added with 0, matched by name. Example:
            // with active kinds A and B and a single row for A with 5, the result is [A: 5, B: 0].
            foreach (var kind in allSourceKinds)
            {
                if (chartDataList.Any(cd => cd.Label == kind.Name) == false)
                    chartDataList.Add(new ChartData() { Label = kind.Name, Data = 0 });
            }

            return chartDataList.ToArray();
        }

        /// <summary>
        /// Returns the source kind ids in the order the procedure gives them, with no filtering or
        /// removal of duplicates.
        /// </summary>
        public async Task<int[]> GetRegisteredSourceKindsAsync(int tenantId)
        {
            bool isWaitingOpen = !IsDatabaseConnectionOpen(), isWaitingClose = isWaitingOpen;

            var ids = new List<int>();

            using (var command = Context.Database.GetDbConnection().CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "sp_SourceKindMatchesList";

                if (isWaitingOpen) await OpenDatabaseConnectionAsync();

                using var reader = await command.ExecuteReaderAsync();

                while (reader.Read())
                {
                    int kindId = reader.GetInt32(0);

                    ids.Add(kindId);
                }

                if (isWaitingClose) CloseDatabaseConnection();
            }

            return ids.ToArray();
        }

        /// <summary>
        /// Returns one ChartData per situation of the given source kind in the period f to t,
        /// labelled with the HostSourceSituation member name of the stored value.
        /// </summary>
        public async Task<ChartData[]> GetSituationBySourceKindChartDataAsync(int tenantId, int sourceKindId, DateTime f, DateTime t)
        {
            bool isWaitingOpen = !IsDatabaseConnectionOpen(), isWaitingClose = isWaitingOpen;

            var chartDataList = new List<ChartData>();

            using (var command = Context.Database.GetDbConnection().CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "sp_MatchesBySourceKindSituation_ChartData";

                var p1 = command.CreateParameter(); p1.ParameterName = "@from"; p1.Direction = ParameterDirection.Input; p1.DbType = DbType.DateTime2; p1.Value = f;
                command.Parameters.Add(p1);

                var p2 = command.CreateParameter(); p2.ParameterName = "@to"; p2.Direction = ParameterDirection.Input; p2.DbType = DbType.DateTime2; p2.Value = t;
                command.Parameters.Add(p2);

                var p3 = command.CreateParameter(); p3.ParameterName = "@sourceKindId"; p3.Direction = ParameterDirection.Input; p3.DbType = DbType.Int32; p3.Value = sourceKindId;
                command.Parameters.Add(p3);

                if (isWaitingOpen) await OpenDatabaseConnectionAsync();

                using var reader = await command.ExecuteReaderAsync();

                while (reader.Read())
                {
                    int dbValue = reader.GetInt32(0);
                    // Enum.GetName returns null for a value that has no named member, so such a
                    // row gets a null label.
                    string label = Enum.GetName(typeof(HostSourceSituation), dbValue);
                    int data = reader.GetInt32(1);
                    // This only writes each row to the debug output and does not change the
                    // result.
                    System.Diagnostics.Debug.WriteLine($"{dbValue}, {label}, {data}");

                    chartDataList.Add(new ChartData(label, data));
                }

                if (isWaitingClose) CloseDatabaseConnection();
            }

            // Every enum member without a row is added with 0, so the chart always lists all
            // situations. Rows from the procedure come first: members X, Y and Z with a row only
            // for Y give [Y: n, X: 0, Z: 0].
            var allRegisteredSituations = Enum.GetValues(typeof(HostSourceSituation));

            foreach (int value in allRegisteredSituations)
            {
                if (chartDataList.Any(cd => cd.Label == Enum.GetName(typeof(HostSourceSituation), value)) == false)
                    chartDataList.Add(new ChartData() { Label = Enum.GetName(typeof(HostSourceSituation), value), Data = 0 });
            }

            return chartDataList.ToArray();
        }
    }
}
