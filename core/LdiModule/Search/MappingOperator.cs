namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// How a search configuration's source mapping combines with the available sources.
    /// </summary>
    public enum MappingOperator
    {
        Union,
        Intersection
    }
}
