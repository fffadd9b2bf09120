/*
 * Serves the tenant dashboard: evaluation counts per requester, chart data by evaluation result
 * and by function usage, match counts per source kind, and a situation chart for one source-kind
 * group. Each endpoint reads the tenant from the session or calls a helper of this partial class.
 * The two chart endpoints take a two-entry series result and copy entry 0 into Chart and entry 1
 * into PrevChart. The situation chart first settles the group id and title, then loads its data
 * for that id.
 */
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using Peltafen.Compliance.Chart;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule;
using Peltafen.Compliance.LdiModule.Configuration;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule.Dashboard
{
	[AbpAuthorize("Ldi.Tenant.Ui")]
	[MultiTenancySide(Abp.MultiTenancy.MultiTenancySides.Tenant)]
	public partial class LdiDashboardApplicationService : LdiApplicationServiceBase, ILdiDashboardApplicationService
	{
		public LdiDashboardApplicationService(
			IRepository<HostSourceKind> hostSourceKindRepo,
			EvaluationRepository evaluationRepo,
			EvaluationMatchRepository evaluationMatchRepo)
		{
			_hostSourceKindRepo = hostSourceKindRepo;
			_evaluationRepo = evaluationRepo;
			_evaluationMatchRepo = evaluationMatchRepo;
		}

		/// <summary>
		/// 사정의뢰자의 사정 결과 건수 조회
		/// </summary>
		/// <param name="from">사정 일시 시작 일자</param>
		/// <param name="to">사정 일시 종료 일자</param>
		public async Task<EvaluationCountByUserOutput[]> GetEvaluationCountByUser(
			DateTime from, DateTime to)
		{
			return await _evaluationRepo.GetEvaluationCountByUserAsync(AbpSession.GetTenantId(), from, to);
		}

		/// <summary>
		/// 사정의뢰자의 사정 결과 건수 차트 데이터 조회
		/// </summary>
		[HttpGet]
		public async Task<EvaluationsChartOutput> GetEvaluationsByEvaluationResultChartData()
		{
			var r = new EvaluationsChartOutput();

			var dataIncludeSeries = await GetEvaluationsByEvaluationResultChartSeriesData();
			// A non-null result needs at least two entries. The null-conditional operators only
			// cover a null array or null entries, which leave the data and series of both charts
			// null.
			r.Chart.Data = dataIncludeSeries?[0]?.Data;
			r.Chart.Series = dataIncludeSeries?[0]?.Series;
			r.PrevChart.Data = dataIncludeSeries?[1]?.Data;
			r.PrevChart.Series = dataIncludeSeries?[1]?.Series;

			return r;
		}

		/// <summary>
		/// 기능별 사용 건수 차트 데이터 조회
		/// </summary>
		[HttpGet]
		public async Task<CustomerUsageChartOutput> GetFunctionUsage()
		{
			var r = new CustomerUsageChartOutput();
			var data = await GetFunctionUsageChartSeriesData();
			r.Chart.Data = data?[0]?.Data;
			r.Chart.Series = data?[0]?.Series;
			r.PrevChart.Data = data?[1]?.Data;
			r.PrevChart.Series = data?[1]?.Series;

			return r;
		}

		/// <summary>
		/// 정보원별 근거 건수 차트 데이터 조회
		/// </summary>
		[HttpGet]
		public async Task<ChartData[]> GetMatchesBySourceKindChartData(DateTime from, DateTime to)
		{
			return await GetMatchesBySourceKindChartDataAsync(from, to);
		}

		/// <summary>
		/// 정보원별 평가 건수 차트 데이터 조회
		/// </summary>
		/// <param name="input"></param>
		[HttpGet]
		public async Task<SituationBySourceKindOutput> GetSituationBySourceKindChartData(SituationBySourceKindInput input)
		{
			var r = new SituationBySourceKindOutput();
			var cntx = await GetDbContextAsync();

			// Null, 0 and 100 all collapse to group 0: GroupId 7 gives 7 and GroupId 100 gives 0.
			// A null GroupId passes both inequality tests and becomes 0 through GetValueOrDefault.
			var groupId = 0;
			if (input.GroupId != 0 && input.GroupId != 100)
				groupId = input.GroupId.GetValueOrDefault();
			r.Chart.GroupId = groupId;

			// Null, 0 and 100 (group 0) get the overall title; any other group its kind's title.
			if (input.GroupId.HasValue == false || input.GroupId == 0 || input.GroupId == 100)
			{
				r.Chart.Title = @"정보제공업무 현황";
				r.Chart.GroupName = @"전체";
			}
			else
			{
				// Finds the group's position among the registered kinds. A hidden kind sets the
				// index to -1 so no title is set, and an id that is not found leaves the index at
				// registered.Length.
				var index = 0;

				var registered = await GetRegisteredSourceKindAsync();
				if (groupId != 0 && groupId != 100)
				{
					for (; index < registered.Length; ++index)
					{
						if (registered[index].Id == groupId)
						{
							if (registered[index].Hide == true)
								index = -1;
							break;
						}
					}
				}

				if (index >= 0)
				{
					// The position found above is used as an offset into the top-level kinds
					// (GroupId 0) in query order, so the registered list must come back in that
					// same order for the title to name the right kind.
					var sourceKind = await cntx.HostSourceKinds
										.AsNoTracking()
										.Where(x => x.GroupId == 0)
										.Skip(index)
										.Take(1)
										.FirstOrDefaultAsync();

					// No kind at that offset leaves Title and GroupName unset.
					if (sourceKind != null)
					{
						r.Chart.Title = $@"{sourceKind.Name} 정보원 현황";
						r.Chart.GroupName = @"소분류";
					}
				}
			}

			// Data is loaded for the collapsed id, so a request for 100 returns the same data as
			// the overall view.
			r.Chart.Data = await GetSourceBySourceKindDataAsync(groupId);

			return r;
		}

		/// <summary>
		/// 정보원 그룹 종류 조회
		/// </summary>
		public async Task<HostSourceKindDto[]> GetRegisteredSourceKinds()
		{
			return await GetRegisteredSourceKindAsync();
		}
	}
}
