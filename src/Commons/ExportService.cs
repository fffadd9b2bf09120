using System.IO;
using Peltafen.Compliance.LdiModule.Batch;

namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// Writes report files.
    /// </summary>
    public class ExportService
    {
        public void Export(LdiReportDataContext context, Stream stream, int options, int codePage, string encodingName)
        {
            // A batch run's report is its PDF; the code page and encoding are those of text exports.
            if (context.Model is BatchReportModel model && model.WithReport)
            {
                var content = new BatchReportService().BuildBatchControlReport(model);
                stream.Write(content, 0, content.Length);
            }
        }
    }
}
