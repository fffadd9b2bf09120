namespace Peltafen.Compliance.Configurations
{
    /// <summary>
    /// Document fields returned by the searches of the search cluster.
    /// </summary>
    public static class SourcesIncludeFields
    {
        public static readonly string[] IgjAutoridadesFields = { "id", "identificacion", "tipoIdentificacion", "numeroCorrelativo" };
    }
}
