/*
 * Exports one batch run to a file. It loads the run record and the export configuration, builds
 * the XlsxPackage exporter from that configuration and the run's source models, and evaluates it,
 * adding a progress audit entry every hundredth step. It then stores the produced binary object
 * and links it to the record as a new export. Audit entries mark the start, the save and the end.
 * The failure handler only logs, and unlike the evaluation job's handler it does not rethrow.
 */
using Abp.Dependency;
using Abp.Events.Bus;
using Abp.Timing;

using Microsoft.EntityFrameworkCore;

using System;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.Data.Catalogues;
using Peltafen.Compliance.Data.Export;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.EvaluatorInterfaces.Export;
using Peltafen.Compliance.ExtensionMethods;
using Peltafen.Compliance.LdiModule.Api;
using Peltafen.Compliance.Storage;

using static Peltafen.Compliance.EvaluatorInterfaces.Export.IExportEvaluator;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public partial class BatchExporterAsyncBackgroundJob : AgentAsyncBackgroundJobBase<BatchExporterArgs>,
        ITransientDependency
    {
        public override async Task ExecuteAsync(BatchExporterArgs args)
        {
            await WithUnitOfWorkAsync(async () =>
            {
                $"Start {args.BatchControlRecordId} at {Clock.Now}".LogTrace(Logger);
                // Exports are loaded with their Export, together with the configuration, before a
                // new export is appended. A missing record throws before any audit entry is
                // written.
                var process = await XComplianceDb.Set<BatchControlRecord>()
                    .Include(p => p.Exports).ThenInclude(p => p.Export).Include(p => p.BatchControlConfig).Where(p => p.Id == args.BatchControlRecordId)
                    .FirstOrDefaultAsync() ?? throw new ConfigurationException($"{L("Entity")} {L("Record")} " +
                        $"{L("Ldi:Messages:NotFound", args.BatchControlRecordId)}");
                await process.AddAuditLog(Localizer, "Ldi:Settings:Batch:ExportJonJob:Started").CreateAsync(XComplianceDb);

                // ModelType is included because its Value selects which source models are
                // exported.
                var exportConfiguration = await XComplianceDb.Set<ExportConfiguration>().Include(p => p.ModelType)
                    .Where(p => p.Id == args.ExportConfigurationId).FirstOrDefaultAsync() ?? throw new ConfigurationException($"{L("Entity")} " +
                        $"{L("Ldi:Settings:ExportTemplate")} " +
                        $"{L("Ldi:Messages:NotFound", args.ExportConfigurationId)}");
                IFormatExportFactory formatExportFactory = GetService<IFormatExportFactory>();
                // The format is fixed by name; its first allowed format and first media type later
                // set the file extension and file type.
                IExportEvaluator dataExporter = formatExportFactory.GetFormatByName("XlsxPackage");
                $"BuildConfigForInntancing {args.BatchControlRecordId} at {Clock.Now}".LogTrace(Logger);
                // When the first configuration element is a JsonElement, it is reformatted with
                // camelCase options before the exporter uses it.
                dynamic rawConfig = exportConfiguration.ToOutputDataConfig();
                var options = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
                $"BuildContentGenerator {args.BatchControlRecordId} at {Clock.Now}".LogTrace(Logger);
                if (rawConfig[0] is JsonElement config)
                    rawConfig[0] = config.ToElementDynamicFormatted(options);
                // The steps run in order: instancing config, content generator over the source
                // models, progress reporting, then Evaluate.
                await dataExporter.BuildConfigForInntancing(new[] { rawConfig })
                    .ConfigureAwait(continueOnCapturedContext: false)
                    .BuildContentGenerator(await GetSourceModels(process, exportConfiguration.ModelType.Value))
                    .ConfigureAwait(false).RaiseEventsProgress(new Duration(100, async (counter, disp, all) =>
                    {
                        // Writes an audit entry when counter is a multiple of 100, for example at
                        // 100/250 and 200/250 in a 250-item export. Each entry gets its own unit
                        // of work.
                        if (counter % 100 == 0)
                        {
                            _ = await WithUnitOfWorkAsync(async () =>
                                  await process.AddAuditLog(Localizer, "Ldi:Settings:Batch:ExportJonJob:Processing", $"{counter}/{all}")
                                 .CreateAsync(XComplianceDb));
                        }
                    })).Evaluate();
                $"dataExporter is builded {args.BatchControlRecordId} at {Clock.Now}".LogTrace(Logger);
                // The binary stream is awaited only after Evaluate has run.
                var binaryObject = await dataExporter.to_binary_stream;
                // The file name is the process name plus the exporter's first allowed format as
                // extension.
                binaryObject.FileName = $"{process.Process.Name}.{dataExporter.formats_allowed[0]}";
                binaryObject.FileType = dataExporter.media_types[0];
                await XComplianceDb.Set<Peltafen.Compliance.Storage.BinaryObject>().AddAsync(binaryObject);
                await process.AddAuditLog(Localizer, "Ldi:Settings:Batch:ExportJonJob:Saved").CreateAsync(XComplianceDb);
                // The new export links the stored binary object to this record and export
                // configuration; UpdateAndSaveAsync then persists it.
                process.Exports.Add(new BatchControlRecordExport() { BinaryObjectId = binaryObject.Id, ExportId = exportConfiguration.Id });
                await process.UpdateAndSaveAsync(XComplianceDb);
                await process.AddAuditLog(Localizer, "Ldi:Settings:Batch:ExportJonJob:Ended").CreateAsync(XComplianceDb);
                $"End {args.BatchControlRecordId} at {Clock.Now}".LogTrace(Logger);
            }, (exception) =>
            {
                if (exception is AggregateException aggregateException)
                    foreach (var innerEx in aggregateException.InnerExceptions)
                    {
                        Logger.Error($"{innerEx}: {innerEx.Message}", innerEx);
                        Logger.DebugException(innerEx);
                    }
                else
                {
                    Logger.Error($"{exception}: {exception.Message}", exception);
                    Logger.DebugException(exception);
                }
            });
        }
    }
}
