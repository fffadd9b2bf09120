namespace Peltafen.Compliance.LdiModule.Dashboard
{
    /// <summary>
    /// Evaluations by result: the current period's chart and the previous one.
    /// </summary>
    public class EvaluationsChartOutput
    {
        public SeriesChart Chart { get; set; } = new SeriesChart();
        public SeriesChart PrevChart { get; set; } = new SeriesChart();
    }
}
