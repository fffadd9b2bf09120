namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// A query control made over a database object.
    /// </summary>
    public class Control
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Query { get; set; }

        public ControlVariables Variables { get; } = new ControlVariables();
    }
}
