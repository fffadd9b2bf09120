/*
 * Runs one batch evaluation from start to end. It picks a batch control configuration and creates
 * a BatchControlRecord, which gathers audit entries and the final counts. For Snava12 and Faost10
 * sources it first runs an HR process. It then loads Elasticsearch settings and builds one
 * composite evaluator from the elastic, log, process and segment evaluators. It counts the
 * candidates, pages through them, and stores one PersonControlRecord for each evaluation result.
 * Errors are logged by the unit-of-work handler, rethrown, and logged again by the outer catch
 * blocks before leaving the method.
 */
using Abp.BackgroundJobs;
using Abp.Dependency;
using Abp.Linq.Extensions;
using Abp.Domain.Uow;
using Abp.EntityFrameworkCore;
using Abp.Threading;

using Hangfire;

using Microsoft.EntityFrameworkCore;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Crypto;
using Peltafen.Compliance.Data.Evaluation;
using Peltafen.Compliance.Data.Evaluation.Fields;
using Peltafen.Compliance.Data.Segments;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.EvaluatorInterfaces;
using Peltafen.Compliance.EvaluatorInterfaces.PersonEvaluation;
using Peltafen.Compliance.Evaluators.PersonEvaluator;
using Peltafen.Compliance.Evaluators.PersonEvaluator.Inputs;
using Peltafen.Compliance.EvaluatorServices.Person;
using Peltafen.Compliance.EvaluatorServices.Person.Inputs;
using Peltafen.Compliance.ExtensionMethods;
using Peltafen.Compliance.LdiModule.Api;
using Peltafen.Compliance.LdiModule.Interfaces;
using Peltafen.Compliance.LdiModule.Settings;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public partial class BatchEvaluationAsyncBackgroundJob : AgentAsyncBackgroundJobBase<JobArgs>,
        ITransientDependency
    {

        /// <summary>
        /// Used in the start status text and in the not-found message raised when the source
        /// settings map cannot be built.
        /// </summary>
        public const string TaskName = "LdiBatchEvaluation";

        /// <summary>
        /// args.Id selects the configuration; any value of 0 or less lets the query below pick one.
        /// args.RecordTop is the page size used when reading candidates.
        /// </summary>
        public override async Task ExecuteAsync(JobArgs args)
        {

            long batchControlConfigId = args.Id;
            // The stopwatch spans the whole run, including configuration lookup and the HR step,
            // and its elapsed time is stored on the record at the end.
            var stopWatchTotalTime = new Stopwatch();
            stopWatchTotalTime.Reset();
            stopWatchTotalTime.Start();
            try
            {
                // All steps share one unit of work. The second lambda logs the failure, listing
                // each inner exception of an AggregateException, and rethrows it, so the outer
                // catch blocks log it a second time.
                await WithUnitOfWorkAsync(async () =>
                {
                    string statusText = $"Inicia {TaskName}";
                    int total = 0, count = 0;
                    // The record is created and saved before any other work. Later steps need its
                    // Id, which the process evaluator receives as RecordId, and its CreationTime,
                    // which is used in each Consecutivo. SetForeignKeys receives args.Id as given,
                    // even when it is 0 or less.
                    var record = await new BatchControlRecord()
                       .SetForeignKeys(batchControlConfigId, args.TenantId, args.UserId)
                       .SetTenantId(args.TenantId)
                       .SetCreatorUserId(args.UserId)
                       .AddAuditLog(Localizer, "Ldi:Settings:BatchEvaluation:Start", statusText).CreateAsync(XComplianceDb);
                    // The two WhereIf filters never both apply. For an id above 0 only the id is
                    // matched, and the enabled flag and availability window are ignored. Otherwise
                    // the configuration must be enabled, with AvailableFrom at or before now and
                    // AvailableUntil null or not yet passed; with no ordering, whichever match the
                    // database returns first wins. No match throws before the record's Type is
                    // set.
                    var batchControlConfig = (await XComplianceDb.Set<BatchControlConfig>()
                        .WhereIf(batchControlConfigId > 0, p => p.Id == batchControlConfigId)
                        .WhereIf(batchControlConfigId <= 0, p => p.IsEnabled == true
                            && p.AvailableFrom <= DateTime.Now
                            && (p.AvailableUntil >= DateTime.Now || p.AvailableUntil == null)
                        ).FirstOrDefaultAsync())
                        ?? throw new ConfigurationException($"{L("Entity")} {L("Ldi:Settings:BatchControlConfig")} " +
                            $"{L("Ldi:Messages:NotFound", batchControlConfigId)}");
                    // Type decides later whether each stored person is flagged for evaluation and
                    // export, through the PreOnly check.
                    record.Type = (BatchControlType)batchControlConfig.ControlKind;

                    #region prelim HR
                    var elasticSearchHrService = GetService<ElasticSeachSettingsService>();
                    // A source type this check rejects stops the run here, before any HR or
                    // evaluation work.
                    if (!elasticSearchHrService.CheckSourceIfIsFuente(batchControlConfig.TipoFuente))
                        throw new PeltafenComplianceException(L("Error:SourceNotDefined", typeof(ElasticSeachSettings).FullName));
                    ElasticSeachSettings setting = null;
                    // Snava12 maps to Lazy and Faost10 to FindAll; any other source gives null, so
                    // the HR block is skipped and setting stays null. That null still goes into
                    // every candidate's config under the "List" key.
                    if ((batchControlConfig.TipoFuente == SourceType.Snava12 ? TipoProceso.Lazy :
                            batchControlConfig.TipoFuente == SourceType.Faost10 ? TipoProceso.FindAll
                            : (TipoProceso?)null
                        ) is TipoProceso tipoProceso)
                    {
                        var factory = GetService<IElasticSearchFactory>();
                        var hrLdi = factory.GetLdiService<ILdiHrService>();
                        // A missing HR setting for the source throws a NotFound
                        // StatusCodeException before the HR process starts.
                        setting = await elasticSearchHrService.GetSettingHrAsync(batchControlConfig.TipoFuente);
                        if (setting == null)
                            throw new StatusCodeException(System.Net.HttpStatusCode.NotFound,
                                $"Configuración de fuente \"{batchControlConfig.TipoFuente}\" no existe.");
                        statusText = $"Inicia ejecución proceso Job en Hr:{tipoProceso}, fuente:{batchControlConfig.TipoFuente}";
                        await record.AddAuditLog(Localizer, "Ldi:Settings:BatchEvaluation:Hr:Start",
                            tipoProceso, batchControlConfig.TipoFuente).SaveAsync(XComplianceDb);
                        // The HR process must finish before evaluation begins; audit entries are
                        // saved just before and just after it.
                        await hrLdi.EjecutarProceso(new[] { batchControlConfig.TipoFuente }, tipoProceso);
                        statusText = $"Terminó ejecución proceso Job en Hr:{tipoProceso}, fuente:{batchControlConfig.TipoFuente}";
                        await record.AddAuditLog(Localizer, "Ldi:Settings:BatchEvaluation:Hr:End",
                            tipoProceso, batchControlConfig.TipoFuente).SaveAsync(XComplianceDb);
                    }

                    // Logs the last status text: the start text when there was no HR step,
                    // otherwise the HR end text.
                    Logger.Debug(statusText);
                    #endregion

                    List<HostSource> availSources = await batchControlConfig.ToHostHespeDatasSources(L);

                    var hespeElasticSearchService = GetService<ElasticSeachSettingsService>();
                    // Select is lazy, so Setting is only assigned when Task.WhenAll enumerates
                    // this sequence; only Hespe2 sources are touched. The settings fetches of the
                    // group run together.
                    var personTasks = availSources.Where(p => p.Type == SourceType.Hespe2)
                        .Select(p =>
                        {
                            p.Setting = hespeElasticSearchService.GetSettingAsync(p.HostType).ExecuteAsync();
                            return p;
                        });
                    await Task.WhenAll(personTasks.Select(p => p.Setting));

                    // Same lazy pattern for List1 sources; both groups have their settings before
                    // the composite evaluator is built.
                    var listTasks = availSources.Where(p => p.Type == SourceType.List1)
                           .Select(p =>
                           {
                               p.Setting = hespeElasticSearchService.GetSettingAsync(p.HostType).ExecuteAsync();
                               return p;
                           });
                    await Task.WhenAll(listTasks.Select(p => p.Setting));


                    // Also lazy; only sources that have an Evaluator feed the status text and the
                    // elastic evaluator.
                    var activeSources = availSources.Where(p => p.Evaluator is object);
                    // This text only goes into the audit status message. It records the batch
                    // process type, the range fields for ByRange, and each active source as
                    // Type-StartFrom.
                    var evaluateConfig = new StringBuilder()
                        .Append(" Configuración de evaluación: {")
                        .Append("\n\t  Condiciones generales { ")
                        .Append($"TipoProcesoBatch: {batchControlConfig.TipoProcesoBatch}, ");
                    if (batchControlConfig.TipoProcesoBatch == TipoProcesoBatch.ByRange)
                        evaluateConfig.Append($"Fromype: {batchControlConfig.FromDate}, fechaA: {batchControlConfig.FromDate} ");
                    else if (batchControlConfig.TipoProcesoBatch == TipoProcesoBatch.ByDateNovedad)
                        evaluateConfig.Append($"PersonDateFilter:?? ,");
                    evaluateConfig.Append($"Sources:[{string.Join(", ", activeSources.Select(p => $"{p.Type}-{p.StartFrom}"))}], People: XXX }}, \n\t  Parametros:{{")
                        .Append(" }\n                }");
                    // The segment label is for logs and audit only; the segment itself is loaded
                    // by SegmentId below. When Statement contains "onlySegment:", the label is the
                    // run of quotes, dots and word characters after it: "x onlySegment:'a.b' y"
                    // gives 'a.b'. Otherwise the label is SegmentId as text.
                    string segmentStatement = batchControlConfig.Statement;
                    segmentStatement = !string.IsNullOrWhiteSpace(segmentStatement) &&
                        segmentStatement.IndexOf("onlySegment:") > -1 ?
                        Regex.Match(segmentStatement, @"onlySegment:(['.\w]+)").Groups[1].Value :
                        batchControlConfig.SegmentId.ToString();
                    statusText = $"Evaluación {batchControlConfig.Name}, segmento: {segmentStatement},{evaluateConfig} ";
                    await record.AddAuditLog(Localizer, "Ldi:Settings:BatchEvaluation:Segment:Start", statusText).SaveAsync(XComplianceDb);

                    // A missing segment throws a ConfigurationException after the segment start
                    // audit entry has already been saved.
                    var segment = await XComplianceDb.Set<Segment>().Where(p => p.Id == batchControlConfig.SegmentId)

                        .FirstOrDefaultAsync() ?? throw new ConfigurationException($"{L("Entity")} {L("Segment")} " +
                            $"{L("Ldi:Messages:NotFound", batchControlConfig.SegmentId)}");
                    var encrypterFactory = GetService<IEncrypterFactory>();
                    var evaluatorFactory = GetService<IPersonEvaluatorFactory>();
                    // The log evaluator is given the configuration id, and the process evaluator
                    // the record id under the field name RecordId, which is why the record had to
                    // exist first.
                    var logDbEvaluator = evaluatorFactory.BuildEvaluator<LogDbEvaluator>().AddField(new AttrValueLiteral(batchControlConfig.Id));
                    var processDbEvaluator = evaluatorFactory.BuildEvaluator<ProcessDbEvaluator>()
                        .AddField(new AttrValueLiteral(record.Id), "RecordId");
                    // This one composite evaluator serves both the candidate count and the
                    // per-candidate evaluation below.
                    IEvaluator evaluator = evaluatorFactory.BuildComplexEvaluator()
                        .AddEvaluator(GetElasticEvaluator(activeSources, encrypterFactory, evaluatorFactory))
                        .AddEvaluator(logDbEvaluator)
                        .AddEvaluator(processDbEvaluator)
                        .AddEvaluator(segment.GetEvaluator().Build());
                    // Country Id to Alpha3code map, loaded once and passed to GetHespeData for
                    // every result.
                    var pais = (await XComplianceDb.Set<Peltafen.Compliance.Data.Country>()
                        .Select(p => new { p.Id, p.Alpha3code }).ToListAsync())
                        .ToDictionary(p => p.Id, p => p.Alpha3code);

                    Logger.Debug($"Evaluation Batch[{batchControlConfig.Name}] segment --> {segmentStatement}:");
                    // Counts candidates across all pages for the progress log; it is shared by the
                    // per-candidate callbacks.
                    int personIdx = 0;
                    // Only ByDateNovedad runs this check. For Hespe2 it must find a latest fecha
                    // novedad response or the run fails; Snava12 and Faost10 pass through; any
                    // other source throws.
                    if (batchControlConfig.TipoProcesoBatch == TipoProcesoBatch.ByDateNovedad)
                    {
                        Logger.Debug($"Consulta datos.....");
                        // Builds the localized not-found exception used when a lookup for this
                        // check finds nothing.
                        ConfigurationException getFechaNovedadError(string entityName, object id) =>
                            new ConfigurationException($"{L("Entity")} {L(entityName)} " +
                            $"{L("Ldi:Messages:NotFound", id)}");

                        // A remote call service that returns a list of dates; it is handed to the
                        // Hespe2 source's List1Evaluator.
                        var remoteCall = GetService<IRemoteCallServiceFactory>()
                            .BuildService<List<DateTime>>(null);

                        switch (batchControlConfig.TipoFuente)
                        {
                            case SourceType.Hespe2:
                                // First throws InvalidOperationException when no Hespe2 source is
                                // present.
                                availSources.First(p => p.Type == SourceType.Hespe2)
                                    .List1Evaluator.BuildService(remoteCall);
                                // A TipoIdDocumento with Abreviatura FECHACAMBIO must exist; its
                                // AgenciaId becomes NumTipoDocumento in the request.
                                var tipoIdDocumentoFecha = await XComplianceDb.Set<TipoIdDocumento>().Where(p =>
                                    p.Abreviatura == "FECHACAMBIO").FirstOrDefaultAsync() ?? throw getFechaNovedadError(
                                        nameof(TipoIdDocumento), "Datos para el tipo documento fecha de cambio no se encuentra");
                                // Page 1 with size 1 in descending order asks only for the newest
                                // entry for each state.
                                var request = new GetFechaNovedadRequest()
                                {
                                    Page = 1,
                                    Size = 1,
                                    Asc = false,
                                    CountView = false,
                                    NumTipoDocumento = tipoIdDocumentoFecha.AgenciaId,
                                    VisualizaFuentesProvisionales = true

                                };
                                // The request object is shared, so NumEstado is overwritten for
                                // each state just before that state's query is built. Rows come
                                // from List entries whose ListaId equals ListaIntegridad and whose
                                // Nombre is SINCRONIZAR_INICIAL.
                                IEnumerable<GetFechaNovedadResponse> requestGetFechaNovedadByState(int state)
                                {
                                    request.NumEstado = state;
                                    return XComplianceDb.Set<List>().Where(f => f.ListaId == batchControlConfig.ListaIntegridad && f.Nombre == "SINCRONIZAR_INICIAL")
                                        .Select(l => l.ScriptLista)
                                        .Select(q => (GetFechaNovedadResponse)q.WithResult(new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase },
                                                    (q) => remoteCall.Get(request, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase })));
                                }
                                // Queries the Comunicado state, then MarcaProvisional. A response
                                // whose Estado is not 200 raises a StatusCodeException that uses
                                // Estado as the HTTP status. The newest response by
                                // Resultado.FechaEvaluada is kept, and none at all raises
                                // NotFound.
                                var fechaNovedad = new[] { ManejoEnNovedad.Comunicado, ManejoEnNovedad.MarcaProvisional }.SelectMany(state => requestGetFechaNovedadByState((int)state)
                    
                            )
                            .PipeTap(p =>
                                {
                                    if (p.Estado != 200)
                                        throw new StatusCodeException((System.Net.HttpStatusCode)p.Estado, p.Error.Descripcion);
                                }).OrderByDescending(p => p.Resultado.FechaEvaluada).FirstOrDefault()
                                    .PipeTap(p =>
                                    {
                                        if (p == null)
                                            throw new StatusCodeException(System.Net.HttpStatusCode.NotFound, "No se encontraron datos de FECHA NOVEDAD");
                                    }) ?? throw new StatusCodeException(System.Net.HttpStatusCode.NotFound, "No se encontraron datos de FECHA NOVEDAD");
                                break;

                            // These sources need no fecha novedad lookup here.
                            case SourceType.Snava12:
                            case SourceType.Faost10:
                                break;
                            default:
                                throw new PeltafenComplianceException(
                                    L("Error:SourceNotImplemented",
                                        $"Segmentación para la procedencia \"{batchControlConfig.TipoFuente}\" " +
                                        $"no se encuentra implementada."));
                        }
                    }
                    {
                        ElasticSeachSettingsService settingsService = GetService<ElasticSeachSettingsService>();
                        // Counts candidates using every source's QueryExtention. Settings are
                        // fetched per source and waited on synchronously through Result, then
                        // keyed by HostId; two sources with the same HostId make ToDictionary
                        // throw.
                        total = (int)await evaluator.BuildQuery(availSources.Select(p => p.QueryExtention)).GetCountAsync(
                        availSources.Select(source => settingsService.GetSettingAsync(source.HostType).ExecuteAsync())
                        .Select(p => (HostId: p.Result.HostId, Settings: p.Result)).ToDictionary(p => p.HostId, p => p.Settings) ?? throw new ConfigurationException($"{L("Entity")} {TaskName} " +
                           $"{L("Ldi:Messages:NotFound", batchControlConfigId)}"));
                        Logger.Debug($"Encontro {total} candidatos....");
                        // Unlike the count, this query adds the active-person filter when
                        // ActiveOnly is set; otherwise a null is appended. Results are read in
                        // pages of RecordTop. Each item is paired with its pre-filter parameters,
                        // the page index and a config map: each source's HostType to its setting,
                        // plus "List" to the HR setting. Duplicate HostTypes make ToDictionary
                        // throw.
                        await evaluator.BuildQuery(availSources.Select(p => p.QueryExtention)
                            .Append(batchControlConfig.ActiveOnly ? new ActivePersonParamExtention { IsActive = true } : null))
                            .AsAsyncEnumerable().ConfigureAwait(false).ToIListAsPagedAsync(args.RecordTop)
                                .SelectMany((entry) => entry.List.ToListItemDictionaryParams().Zip(entry.List, (preFilterParam, item) => new
                                {
                                    PreFilter = preFilterParam,
                                    Item = item,
                                    Config = availSources.ToDictionary(p => p.HostType, p => p.GetSetting())
                                        .Append(("List", setting)).ToDictionary(),
                                    LanHistSource = new[] { SourceType.Lan7, SourceType.Hist3 }
                                })
                                .Zip(Enumerable.Repeat(entry.Index, entry.List.Count<IDictionary<string, object>>()),
                                (p, q) => (p.PreFilter, p.Item, p.Config, p.LanHistSource, Page: q)))
                        .AsAsyncEnumerable().ForEachAsync(async (p) =>
                        {
                            // The label comes from the row's fieNo when present; otherwise it is
                            // filled from the first result's cedula.
                            string currentCC = default;
                            // The counter advances for every candidate. A progress line is written
                            // unless HasFlag holds for the counter, or when the row's fieNo value
                            // reads as null.
                            if (!(personIdx++).HasFlag(Page: 1, Max: 500) ||
                                (p.Item.TryGetValue("fieNo", out var cc) && (currentCC = cc.GetRawString()) == null))
                                Logger.Debug($"Evaluation Batch[{batchControlConfig.Name}] - Processing Person {personIdx}/{total}");
                            // Each candidate is evaluated with its pre-filter plus the Lan7/Hist3
                            // extensions, the _list ReferencedIndex and the optional active
                            // filter. It can yield zero or several results, and each one becomes a
                            // stored record.
                            await foreach (IDictionary<string, object> resultado in evaluator.EvaluateAsync(p.Config,
                                    p.PreFilter.AddExtentions(p.LanHistSource).Append($"{nameof(PartialPersonQueryParamExtention.ReferencedIndex)}:_list", "_list")
                                    .Append(batchControlConfig.ActiveOnly ? new ActivePersonParamExtention { IsActive = true } : null)).ConfigureAwait(false)
                                .AsAsyncEnumerable())
                            {
                                currentCC = currentCC ?? (resultado.TryGetValue("cedula", out var cedula) ? $"{cedula}" : default);
                                Logger.Debug($"Evaluated Person {currentCC}");
                                // Maps the result dictionary to a PersonControlRecord, using the
                                // country map.
                                var hespe = resultado.GetHespeData<HespeData>(pais);
                                hespe.BatchControlConfigId = batchControlConfig.Id;
                                // For PreOnly runs both flags are true; for other types they are
                                // null, not false.
                                hespe.RequiresEvaluation = record.Type == BatchControlType.PreOnly ? true : null;
                                hespe.RequiresExport = record.Type == BatchControlType.PreOnly ? true : null;
                                // Consecutivo is FieNo, or FieNit when FieNo is blank, followed by
                                // "_" and the record's creation time as 14 digits
                                // (yyyyMMddHHmmss). So a blank FieNo with FieNit 123 gives "123_"
                                // plus those digits.
                                string fieNo = string.IsNullOrWhiteSpace(hespe.FieNo) ? hespe.FieNit : hespe.FieNo;
                                hespe.Consecutivo = $"{fieNo}_{record.CreationTime:yyyyMMddHHmmss}";

                                // Records are only added to the context here; they are written by
                                // the bulk save after the candidate's results are done.
                                await XComplianceDb.Set<PersonControlRecord>().AddAsync(hespe);
                                // count tallies stored results, not candidates, so it can differ
                                // from total in either direction.
                                count++;
                            }
                            // One bulk save per candidate, so the results of earlier candidates
                            // are already written if a later one fails.
                            await XComplianceDb.BulkSaveChangesAsync();
                        });
                    }

                    statusText = $"Evaluación completada para {batchControlConfig.Name}";
                    // Elapsed time includes the HR step and all evaluation.
                    stopWatchTotalTime.Stop();
                    record.Processed = DateTime.Now;
                    record.ExecutionTime = stopWatchTotalTime.Elapsed;
                    record.StatusResultMessage = statusText;
                    record.CandidatesCount = total;
                    record.EvaluatedCount = count;
                    // The final audit entry is saved together with the counts, time and status set
                    // above.
                    await record.AddAuditLog(Localizer, "Ldi:Settings:BatchEvaluation:Segment:End", statusText).SaveAsync(XComplianceDb);
                    Logger.Debug(statusText);
                }, (ex) =>
                {
                    if (ex is AggregateException aggregateException)
                        foreach (var innerEx in aggregateException.InnerExceptions)
                        {
                            Logger.Error($"{innerEx}: {innerEx.Message}", innerEx);
                            Logger.DebugException(innerEx);
                        }
                    else
                    {
                        Logger.Error($"{ex}: {ex.Message}", ex);
                        Logger.DebugException(ex);
                    }
                    // Rethrowing passes the failure on to the outer catch blocks.
                    throw ex;
                });
            }
            catch (ConfigurationException ex)
            {
                // Configuration errors are logged with their message only; the other blocks log
                // the full exception text as well.
                Logger.Error(ex.Message, ex);
                Logger.DebugException(ex);
                throw ex;
            }
            catch (StatusCodeException ex)
            {
                Logger.Error($"{ex}: {ex.Message}", ex);
                Logger.DebugException(ex);
                throw ex;
            }
            catch (PeltafenComplianceException ex) when (ex is not ConfigurationException && ex is not StatusCodeException)
            {
                Logger.Error($"{ex}: {ex.Message}", ex);
                Logger.DebugException(ex);
                throw ex;
            }
            catch (AggregateException ex)
            {
                // Each inner exception is logged on its own before the aggregate is rethrown.
                foreach (var innerEx in ex.InnerExceptions)
                {
                    Logger.Error($"{innerEx}: {innerEx.Message}", innerEx);
                    Logger.DebugException(innerEx);
                }
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Error($"{ex}: {ex.Message}", ex);
                Logger.DebugException(ex);
                throw ex;
            }
        }
    }
}
