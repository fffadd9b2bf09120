namespace Peltafen.Compliance.Dto
{
    /// <summary>
    /// Input naming entities by their ids.
    /// </summary>
    public class GetEntitiesWithIdsInput<TKey>
    {
        public TKey[] Ids { get; set; }
    }
}
