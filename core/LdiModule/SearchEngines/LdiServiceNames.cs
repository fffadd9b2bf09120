namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// Names of the outside search services, as usages and endpoint settings know them.
    /// </summary>
    public static class LdiServiceNames
    {
        public const string EcuadorAntecedentesPenales = "EcuadorAntecedentesPenales";
        public const string EcuadorProcesosJudiciales = "EcuadorProcesosJudiciales";
        public const string EcuadorEndpoint = "EcuadorEndpoint";
    }
}
