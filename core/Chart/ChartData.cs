using System;

namespace Peltafen.Compliance.Chart
{
    /// <summary>
    /// One point of a chart: a label and its value.
    /// </summary>
    public class ChartData
    {
        public ChartData()
        {
        }

        public ChartData(string label, double data)
        {
            Label = label;
            Data = data;
        }

        public ChartData(DateTime date, double data)
            : this(date.ToString("yyyy-MM-dd"), data)
        {
        }

        public string Label { get; set; }
        public double Data { get; set; }
    }
}
