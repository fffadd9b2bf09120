/*
 * Builds an XLSX workbook with ClosedXML through a fluent sequence of calls: configure, supply the
 * models, optionally register progress, then await Evaluate, after which to_binary_stream yields
 * the bytes. Configuration, models and the finished file live in instance fields, so one instance
 * serves one export, and to_binary_stream yields null until Evaluate has finished. Columns come
 * from the config or, failing that, from the first model's value-type and string properties.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Abp.Collections.Extensions;
using ClosedXML.Excel;
using Peltafen.Compliance.EvaluatorInterfaces.Export;
using Peltafen.Compliance.Storage;

namespace Peltafen.Compliance.Evaluators.Export
{
    /// <summary>
    /// Writes the models to one worksheet of an XLSX file: a header row, then a row per model. The
    /// configuration may name the sheet ("sheetName") and the columns ("columns": property name to
    /// header); without columns every plain property is written.
    /// </summary>
    public class XlsxPackageExportEvaluator : IExportEvaluator
    {
        private IDictionary<string, object> config = new Dictionary<string, object>();

        private List<object> models = new List<object>();

        private IExportEvaluator.Duration duration;

        private BinaryObject file;

        public IExportEvaluator BuildConfigForInntancing(IEnumerable<object> configs)
        {
            // Only the first dictionary of a non-empty list in the first config entry is taken;
            // any other shape keeps the empty config, so the defaults apply.
            if (configs.FirstOrDefault() is IList entries && entries.Count > 0 && entries[0] is IDictionary<string, object> first)
                config = first;
            return this;
        }

        public IExportEvaluator ConfigureAwait(bool continueOnCapturedContext)
        {
            return this;
        }

        public IExportEvaluator BuildContentGenerator(object models)
        {
            // The models are copied into a list so that Evaluate can index them and know their
            // count.
            this.models = ((IEnumerable)models).Cast<object>().ToList();
            return this;
        }

        public IExportEvaluator RaiseEventsProgress(IExportEvaluator.Duration duration)
        {
            this.duration = duration;
            return this;
        }

        public async Task Evaluate()
        {
            // Example: when the first model has int Id, string Name and List<string> Tags, the
            // columns are Id→"Id" and Name→"Name"; Tags is skipped. With no config columns and no
            // models the dictionary is empty and the sheet stays blank.
            var columns = config.GetOrDefault("columns") as IDictionary<string, object>
                ?? models.FirstOrDefault()?.GetType().GetProperties()
                    .Where(p => p.PropertyType.IsValueType || p.PropertyType == typeof(string))
                    .ToDictionary(p => p.Name, p => (object)p.Name)
                ?? new Dictionary<string, object>();
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.AddWorksheet(config.GetOrDefault("sheetName") as string ?? "Export");
                var column = 1;
                foreach (var header in columns.Values)
                    sheet.Cell(1, column++).Value = header?.ToString();
                for (var row = 0; row < models.Count; row++)
                {
                    column = 1;
                    foreach (var name in columns.Keys)
                    {
                        // Each model's own type is searched, ignoring case, so models of mixed
                        // types work; a name that matches no property passes null to FromObject.
                        var property = models[row].GetType().GetProperty(name, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
                        sheet.Cell(row + 2, column++).Value = XLCellValue.FromObject(property?.GetValue(models[row]), null);
                    }
                    // Progress fires every Step rows with a one-based count; with Step 50 and 120
                    // models it fires at 50 and 100, not at 120.
                    if (duration != null && (row + 1) % duration.Step == 0)
                        await duration.Callback(row + 1, models[row], models.Count);
                }
                using (var stream = new MemoryStream())
                {
                    workbook.SaveAs(stream);
                    // The bytes are copied out before the stream and workbook are disposed.
                    file = new BinaryObject { Bytes = stream.ToArray() };
                }
            }
        }

        public Task<BinaryObject> to_binary_stream => Task.FromResult(file);

        public string[] formats_allowed => new[] { "xlsx" };

        public string[] media_types => new[] { "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" };
    }
}
