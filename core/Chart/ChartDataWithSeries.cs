using System.Collections.Generic;

namespace Peltafen.Compliance.Chart
{
    /// <summary>
    /// One named series of a chart, with its points.
    /// </summary>
    public class ChartDataWithSeries
    {
        public ChartDataWithSeries(string label)
        {
            Label = label;
        }

        public string Label { get; set; }
        public ChartData[] Values { get; set; } = new ChartData[0];

        /// <summary>
        /// Adds a point to the series.
        /// </summary>
        public void SetDataSeries(string label, int data)
        {
            var values = new List<ChartData>(Values) { new ChartData(label, data) };
            Values = values.ToArray();
        }
    }
}
