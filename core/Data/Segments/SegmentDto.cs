namespace Peltafen.Compliance.Data.Segments
{
    /// <summary>
    /// A field a segment of people can be built on.
    /// </summary>
    public class SegmentDto
    {
        public long Id { get; set; }
        public string Criteria { get; set; }
    }
}
