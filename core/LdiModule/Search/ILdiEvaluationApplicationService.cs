/*
 * Declares the application service behind the evaluation screens, and every call is asynchronous.
 * It covers several groups of work: the corporate mesh lookups; bulletin and source searches;
 * storing and updating online evaluations; producing certificate and screen PDFs as files; the
 * options and settings that fill the forms; and the pack lookups for tax data, Argentina SO and
 * DC, and more-information detail and history.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Application.Services;
using Peltafen.Compliance.Dto;
using Peltafen.Compliance.Ldi.Dto;
using Peltafen.Compliance.LdiModule.SearchEngines;

namespace Peltafen.Compliance.LdiModule.Search
{
    public interface ILdiEvaluationApplicationService : IApplicationService
    {
        Task<IgjAutoridad> FindOneAutoridadDelDocumento(string numeroDocumento, string tipoDocumento);

        Task<List<IgjAutoridad>> GetCorporateMeshPersonas(string numeroCorrelativo);

        Task<List<IgjSociedad>> GetCorporateMeshSociedades(string numeroDocumento, string tipoDocumento);

        Task<GafiSearchResult[]> GetGafiInfo();

        /// <summary>
        /// Takes an evaluation and returns the same shape. UpdateRegisteredEvaluation takes that
        /// shape too but returns nothing.
        /// </summary>
        Task<OnLineEvaluationInput> RegisterEvaluation(OnLineEvaluationInput input);

        Task<SearchBulletinsOutput> SearchBulletins(SearchBulletinsInput input);

        Task UpdateRegisteredEvaluation(OnLineEvaluationInput input);

        Task<SearchSourcesOutput> SearchSources(SearchSourcesInput input);

        Task<SearchSourcesOutput> SearchSourcesForRelatedItems(SearchSourcesForRelatedItemsInput input);

        /// <summary>
        /// Both PDF calls return a FileDto. The certificate call works from a stored evaluation,
        /// while the screen call works from the evaluation as sent.
        /// </summary>
        Task<FileDto> GetCertificate(CertificateInput input);

        Task<FileDto> GetScreenDataAsPdf(OnLineEvaluationInput input);

        Task<AdvancedSearchViewModel> GetAdvancedSearchOptions();

        Task<List<HostBulletinsCountryRegionDto>> GetRegionsOfCountry(int countryId);

        /// <summary>
        /// The settings are looked up by the id of an existing evaluation.
        /// </summary>
        Task<SearchViewModel> GetSearchSettings(long evaluationId);

        Task<TagDto[]> GetUserTags();

        Task<InformacionFiscalOutput> GetInformacionFiscal(string idTributaria);

        Task<PackArgentinaSOOutput> GetPackArgentinaSO(string identificacion);

        Task<PackArgentinaDCOutput> GetPackArgentinaDC(string tipo_documento, string identificacion, string sexo);

        Task<MoreInformationOutput> GetMoreInformation(string codigo, string fuente);

        Task<MoreInformationHistoryOutput> GetMoreInformationHistory(string grupoId);
    }
}
