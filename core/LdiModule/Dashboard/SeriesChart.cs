using Peltafen.Compliance.Chart;

namespace Peltafen.Compliance.LdiModule.Dashboard
{
    /// <summary>
    /// A chart of several series: one entry of Data for each series, named in Series.
    /// </summary>
    public class SeriesChart
    {
        public ChartDataWithSeries[] Data { get; set; }
        public string[] Series { get; set; }
    }
}
