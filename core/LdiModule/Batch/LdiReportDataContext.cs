using System;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// The data a report file is written from.
    /// </summary>
    public class LdiReportDataContext : IDisposable
    {
        public LdiReportDataContext(object model)
        {
            Model = model;
        }

        public object Model { get; private set; }

        public void Dispose()
        {
            Model = null;
        }
    }
}
