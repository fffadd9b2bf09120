/*
 * Application service contract of the dashboard. Each method returns the data of one chart or
 * count. GetEvaluationCountByUser and GetMatchesBySourceKindChartData take a from and to date.
 * GetSituationBySourceKindChartData takes an input object and answers with one
 * SituationBySourceKindChart.
 */
using System;
using System.Threading.Tasks;
using Abp.Application.Services;
using Peltafen.Compliance.Chart;

namespace Peltafen.Compliance.LdiModule.Dashboard
{
    public interface ILdiDashboardApplicationService : IApplicationService
    {
        Task<EvaluationCountByUserOutput[]> GetEvaluationCountByUser(DateTime from, DateTime to);

        Task<EvaluationsChartOutput> GetEvaluationsByEvaluationResultChartData();

        Task<CustomerUsageChartOutput> GetFunctionUsage();

        Task<ChartData[]> GetMatchesBySourceKindChartData(DateTime from, DateTime to);

        Task<SituationBySourceKindOutput> GetSituationBySourceKindChartData(SituationBySourceKindInput input);

        Task<HostSourceKindDto[]> GetRegisteredSourceKinds();
    }
}
