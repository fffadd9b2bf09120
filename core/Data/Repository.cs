namespace Peltafen.Compliance.Data
{
    /// <summary>
    /// A data repository offered by a <see cref="RepositoryProvider"/>.
    /// </summary>
    public class Repository
    {
        public string Name { get; set; }
    }
}
