using Peltafen.Compliance.Data.Segments;

namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// A data set, or a segment, read through a view.
    /// </summary>
    public class View : DatabaseObject
    {
        public View(DataSet dataSet)
        {
            Code = dataSet.Code;
            Name = dataSet.Name;
        }

        public View(Segment segment)
        {
            Code = segment.Owner?.Code;
            Name = segment.Owner?.Name;
            Segment = segment;
        }

        public Segment Segment { get; }
    }
}
