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
		private Task<SeriesChart[]> GetEvaluationsByEvaluationResultChartSeriesData()
		{
			throw new NotImplementedException("Dashboard charts");
		}

		/// <summary>
		/// Usage by function: element 0 for the current period, element 1 for the previous one.
		/// </summary>
		private Task<SeriesChart[]> GetFunctionUsageChartSeriesData()
		{
			throw new NotImplementedException("Dashboard charts");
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
		/// The situation chart of a source group (0 for all sources).
		/// </summary>
		private Task<ChartData[]> GetSourceBySourceKindDataAsync(int groupId)
		{
			throw new NotImplementedException("Dashboard charts");
		}
	}
}
