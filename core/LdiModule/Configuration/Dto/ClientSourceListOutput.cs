namespace Peltafen.Compliance.LdiModule.Configuration.Dto
{
    /// <summary>
    /// A client source with the number of its LDI and LBL bulletin sources.
    /// </summary>
    public class ClientSourceListOutput
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsEnabled { get; set; }

        public int LdiCount { get; set; }

        public int LblCount { get; set; }
    }
}
