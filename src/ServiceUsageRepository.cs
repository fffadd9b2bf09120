/*
 * Reads LDI usage figures from SQL Server through raw ADO.NET commands on the compliance context's
 * connection. One overload reads storage figures for the Source and SourceImport tables from the
 * partition statistics views. The other counts source imports per segment over recent months and
 * compresses them into Year, Quarter, Month and Week chart series.
 */
using System;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.LdiModule.Usage;
using Peltafen.Compliance.Chart;
using Peltafen.Compliance.EntityFrameworkCore;
using Abp.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore.Repositories;

namespace Peltafen.Compliance.LdiModule
{
    public class ServiceUsageRepository : ComplianceRepositoryBase<ServiceUsage, long>
    {
        public ServiceUsageRepository() : base()
        {
        }

        /// <summary>
        /// Sums reserved_page_count per object across partitions of tables whose schema name starts
        /// with "T", ordered ascending by that sum. Only the rows named Source and SourceImport are
        /// kept, cast from long to int. With two such rows in different schemas, the later and
        /// larger one wins. A table that isn't found leaves its field at its default.
        /// </summary>
        public async Task<LdiServiceUsage> GetServicesUsageAsync(int tenantId, DateTime f, DateTime t)
        {
            const string q = @"
                SELECT 
	                  OBJECT_NAME([p].[object_id]) AS [TableName], 
	                  (SELECT SUM([reserved_page_count]) FROM [sys].[dm_db_partition_stats] WHERE [object_id] = [p].[object_id]) AS [TotalSpaceInMb], 
	                  COUNT([id].[column_id]) AS [IndexColumnsCount]
                FROM [sys].[dm_db_partition_stats] AS [ps]
                JOIN [sys].[partitions] AS [p] ON [p].[object_id] = [ps].[object_id] 
	                  AND [p].[partition_number] = [ps].[partition_number]
                JOIN [sys].[indexes] AS [i] ON [p].[object_id] = [i].[object_id]
                LEFT JOIN [sys].[index_columns] AS [id] ON [i].[object_id] = [id].[object_id] 
	                  AND [i].[index_id] = [id].[index_id]
                WHERE SUBSTRING(OBJECT_SCHEMA_NAME([p].[object_id]), 1, 1) = 'T' -- Only for user tables, i.e. ignore internal tables such as Microsoft functions
                GROUP BY [p].[object_id]
                ORDER BY [TotalSpaceInMb]
                ";

            var serviceUsage = new LdiServiceUsage();

            // The context from the provider is disposed at the end of this block, after the reader
            // is closed.
            using (var context = await ComplianceDbContextProvider.GetDbContextAsync())
            {
                // Read cost usage
                using var c = context.Database.GetDbConnection().CreateCommand();
                c.CommandText = q;
                using var r = await c.ExecuteReaderAsync();

                while (r.Read())
                    switch (r.GetFieldValue<string>("TableName"))
                    {
                        case "Source": serviceUsage.Sources = (int)r.GetFieldValue<long>("TotalSpaceInMb"); break;
                        case "SourceImport": serviceUsage.SourceImports = (int)r.GetFieldValue<long>("TotalSpaceInMb"); break;
                    }

                r.Close();
            }

            return serviceUsage;
        }

        /// <summary>
        /// Counts SourceImport rows for the tenant per creation time and segment. A segment matches
        /// when the source code starts with its Criteria, so Criteria "NL" matches code "NLZH01".
        /// The window runs from today minus periods months up to today, so the default of 12 covers
        /// the last year.
        /// </summary>
        public async Task<ChartDataWithSeries[]> GetServicesUsageAsync(int tenantId, int periods = 12)
        {
            const string q = @"
                SELECT
	                  id.createdOn
	                , m.Label
	                , m.[Group]
	                , COUNT(id.TenantId) Consumption
                FROM [taldalia].[SourceImport] id
                JOIN [taldalia].[Source] AS d ON d.Id = id.DataSourceId
                JOIN [taldalia].[Segment] AS m ON m.[TenantId] = id.[TenantId]
	                AND d.Code LIKE m.Criteria + '%'
                WHERE [id].[createdon] BETWEEN @f AND @t AND [id].[TenantId] = @tenantId
                GROUP BY id.createdOn, m.Label, m.[Group]
                ORDER BY id.createdOn;
            ";

            var result = new List<ChartDataWithSeries>();

            result.Add(new ChartDataWithSeries("Year"));
            result.Add(new ChartDataWithSeries("Quarter"));
            result.Add(new ChartDataWithSeries("Month"));
            result.Add(new ChartDataWithSeries("Week"));

            var f = DateTime.Today.AddMonths(periods * -1);
            // t is today's midnight and BETWEEN includes both ends, so the window stops at the
            // start of today.
            var t = DateTime.Today;
            using (var context = await ComplianceDbContextProvider.GetDbContextAsync())
            {
                // Read usage
                var values = new List<ChartData>();
                using var c = context.Database.GetDbConnection().CreateCommand();
                c.Parameters.Add(new SqlParameter("f", f));
                c.Parameters.Add(new SqlParameter("t", t));
                c.Parameters.Add(new SqlParameter("tenantId", tenantId));
                c.CommandText = q;
                using var r = await c.ExecuteReaderAsync();
                // Only createdOn and Consumption are read; Consumption, a COUNT, is read as an int
                // and stored as a double.
                Func<DbDataReader, ChartData> ExtractValue = r => new ChartData(r.GetDateTime(r.GetOrdinal("createdOn")), Convert.ToDouble(r.GetInt32(r.GetOrdinal("Consumption"))));
                while (r.Read())
                {
                    values.Add(ExtractValue(r));
                }

                r.Close();

                // An empty result still yields one zero point dated today, so every series has
                // data.
                if (0 == values.Count)
                    values.Add(new ChartData(DateTime.Today, 0));

                result[0].Values = Compress.Get(values.ToArray(), result[0].Label);
                // Quarter, Month and Week are compressed from the Year series' values, not from
                // the raw points. The series order set above (Year, Quarter, Month, Week) must
                // hold for these indexes to match.
                result[1].Values = Compress.Get(result[0].Values, result[1].Label);
                result[2].Values = Compress.Get(result[0].Values, result[2].Label);
                result[3].Values = Compress.Get(result[0].Values, result[3].Label);
            }

            return result.ToArray();
        }
    }
}
