/*
 * Application service contract for evaluations. It covers one evaluation's details, bulletins,
 * matches and previous evaluations, as well as filtered lists, plain or with the sources of their
 * matches. It also offers source kinds by id and PDF exports of the screen data and of the
 * history.
 */
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Peltafen.Compliance.Dto;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    public interface ILdiEvaluationsApplicationService : IApplicationService
    {
        Task<EvaluationDetails> EvaluationDetails(long id);

        Task<EvaluationDetailsBulletins> EvaluationDetailsBulletins(long id);

        Task<EvaluationDetailsMatches> EvaluationDetailsMarches(long id);

        Task<EvaluationDto[]> EvaluationDetailsPrevs(long id);

        Task<EvaluationListOutput> Evaluations(EvaluationListInput input);

        Task<EvaluationBySourceKindListOutput> EvaluationsBySourceKinds(EvaluationBySourceKindListInput input);

        Task<ListResultDto<HostSourceKindDto>> GetSourceKindsWithIds(GetEntitiesWithIdsInput<int> input);

        Task<FileDto> GetEvaluationScreenDataAsPdf(LdiEvaluationInput input);

        Task<FileDto> GetEvaluationHistoryAsPdf(EvaluationHistoryInput input);
    }
}
