namespace Peltafen.Compliance.LdiModule
{
    public static class LdiMatchResult
    {
        /// <summary>
        /// The match result with the given id (the evaluation's SystemResultId); Undefined for none.
        /// </summary>
        public static MatchResult GetMatchResultById(int? id)
        {
            return id.HasValue ? (MatchResult)id.Value : MatchResult.Undefined;
        }
    }
}
