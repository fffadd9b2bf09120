namespace Peltafen.Compliance.LdiModule.Dashboard
{
    public class SituationBySourceKindInput
    {
        /// <summary>
        /// The source group; null or 100 for all sources.
        /// </summary>
        public int? GroupId { get; set; }
    }
}
