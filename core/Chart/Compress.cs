using System;
using System.Globalization;
using System.Linq;

namespace Peltafen.Compliance.Chart
{
    /// <summary>
    /// Sums dated chart points per period: "Year", "Quarter", "Month" or "Week".
    /// </summary>
    public static class Compress
    {
        public static ChartData[] Get(ChartData[] values, string period)
        {
            return values
                .GroupBy(x => PeriodLabel(x.Label, period))
                .Select(g => new ChartData(g.Key, g.Sum(x => x.Data)))
                .ToArray();
        }

        /// <summary>
        /// The label of the period a point's date falls in; a label that is not a date is kept.
        /// </summary>
        private static string PeriodLabel(string label, string period)
        {
            if (!DateTime.TryParse(label, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                return label;

            switch (period)
            {
                case "Year": return date.ToString("yyyy");
                case "Quarter": return $"{date:yyyy}-Q{(date.Month - 1) / 3 + 1}";
                case "Month": return date.ToString("yyyy-MM");
                case "Week": return $"{ISOWeek.GetYear(date)}-W{ISOWeek.GetWeekOfYear(date):00}";
                default: throw new ArgumentException($"Unknown period '{period}'.", nameof(period));
            }
        }
    }
}
