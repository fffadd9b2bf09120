using System;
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
            throw new NotImplementedException("Batch controls");
        }
    }
}
