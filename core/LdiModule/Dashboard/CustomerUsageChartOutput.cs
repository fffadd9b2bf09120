namespace Peltafen.Compliance.LdiModule.Dashboard
{
    /// <summary>
    /// Usage by function: the current period's chart and the previous one.
    /// </summary>
    public class CustomerUsageChartOutput
    {
        public SeriesChart Chart { get; set; } = new SeriesChart();
        public SeriesChart PrevChart { get; set; } = new SeriesChart();
    }
}
