/*
 * One chart of the situation by source kind: a titled group, identified by GroupId and GroupName,
 * with its data points.
 */
using Peltafen.Compliance.Chart;

namespace Peltafen.Compliance.LdiModule.Dashboard
{
    public class SituationBySourceKindChart
    {
        public int GroupId { get; set; }
        public string Title { get; set; }
        public string GroupName { get; set; }
        public ChartData[] Data { get; set; }
    }
}
