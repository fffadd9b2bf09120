namespace Peltafen.Compliance.LdiModule.Search
{
    public class SearchSourcesInput
    {
    }
}
