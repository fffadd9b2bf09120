namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// A hit in the shape of the v1 API, which carries no source.
    /// </summary>
    public class HitV1 : Hit
    {
        public HitV1(Hit hit)
        {
            SourceId = hit.SourceId;
            Doc = hit.Doc;
        }
    }
}
