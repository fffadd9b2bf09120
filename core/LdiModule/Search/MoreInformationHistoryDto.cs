namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// One history row of a group of hits.
    /// </summary>
    public class MoreInformationHistoryDto
    {
    }
}
