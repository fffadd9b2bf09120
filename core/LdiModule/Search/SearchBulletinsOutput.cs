namespace Peltafen.Compliance.LdiModule.Search
{
    public class SearchBulletinsOutput
    {
        public BulletinsSearchStatus Status { get; set; }
    }
}
