using System;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Runtime.Session;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Chart;

namespace Peltafen.Compliance.LdiModule.Dashboard
{
	public partial class LdiDashboardApplicationService
	{
		private readonly IRepository<HostSourceKind> _hostSourceKindRepo;
		private readonly EvaluationRepository _evaluationRepo;
		private readonly EvaluationMatchRepository _evaluationMatchRepo;

		/// <summary>
		/// Evaluations by result: element 0 for the current period, element 1 for the previous one.
		/// </summary>
		private async Task<SeriesChart[]> GetEvaluationsByEvaluationResultChartSeriesData()
		{
			return SplitByPeriod(await _evaluationRepo.GetEvaluationsByEvaluationResultChartDataAsync(AbpSession.GetTenantId(), Periods * 2));
		}

		/// <summary>
		/// Usage by function: element 0 for the current period, element 1 for the previous one.
		/// </summary>
		private async Task<SeriesChart[]> GetFunctionUsageChartSeriesData()
		{
			var from = ThisMonth.AddMonths(1 - Periods * 2);
			var counts = await ServiceUsageRepository.GetAll()
				.AsNoTracking()
				.Where(x => x.CreationTime >= from)
				.GroupBy(x => new { x.UsageCode, x.CreationTime.Year, x.CreationTime.Month })
				.Select(g => new { g.Key.UsageCode, g.Key.Year, g.Key.Month, Count = g.Count() })
				.ToListAsync();

			var data = counts.GroupBy(x => x.UsageCode).OrderBy(g => g.Key).Select(g =>
			{
				var series = new ChartDataWithSeries(g.Key);
				foreach (var x in g.OrderBy(x => x.Year).ThenBy(x => x.Month))
					series.SetDataSeries(new DateTime(x.Year, x.Month, 1).GetMonthLocale(), x.Count);
				return series;
			});

			return SplitByPeriod(data.ToArray());
		}

		private const int Periods = 12;

		private static DateTime ThisMonth => new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

		/// <summary>
		/// Splits monthly series into the current period (the last <see cref="Periods"/> months, this one
		/// included) and the previous one.
		/// </summary>
		private static SeriesChart[] SplitByPeriod(ChartDataWithSeries[] data)
		{
			var current = Enumerable.Range(0, Periods).Select(i => ThisMonth.AddMonths(-i).GetMonthLocale()).ToArray();

			return new[] { true, false }.Select(isCurrent => new SeriesChart
			{
				Series = data.Select(x => x.Label).ToArray(),
				Data = data.Select(x => new ChartDataWithSeries(x.Label) { Values = x.Values.Where(v => current.Contains(v.Label) == isCurrent).ToArray() }).ToArray()
			}).ToArray();
		}

		private async Task<ChartData[]> GetMatchesBySourceKindChartDataAsync(DateTime from, DateTime to)
		{
			return await _evaluationMatchRepo.GetMatchesBySourceKindChartDataAsync(AbpSession.GetTenantId(), from, to);
		}

		/// <summary>
		/// The top-level source kinds (GroupId 0), in the order of their table; a kind without
		/// matches of the tenant is hidden.
		/// </summary>
		private async Task<HostSourceKindDto[]> GetRegisteredSourceKindAsync()
		{
			var ids = await _evaluationMatchRepo.GetRegisteredSourceKindsAsync(AbpSession.GetTenantId());

			return await _hostSourceKindRepo.GetAll()
				.AsNoTracking()
				.Where(x => x.GroupId == 0)
				.Select(x => new HostSourceKindDto { Id = x.Id, Name = x.Name, Hide = !ids.Contains(x.Id) })
				.ToArrayAsync();
		}

		/// <summary>
		/// The situation chart of a source group (0 for all sources) over the current period.
		/// </summary>
		private async Task<ChartData[]> GetSourceBySourceKindDataAsync(int groupId)
		{
			return await _evaluationMatchRepo.GetSituationBySourceKindChartDataAsync(AbpSession.GetTenantId(), groupId, ThisMonth.AddMonths(1 - Periods), DateTime.Today);
		}
	}
}
