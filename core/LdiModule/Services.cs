namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// The outside services charged through API keys. Member names equal the ExternalService slugs.
    /// </summary>
    public enum Services
    {
        EcuadorAntecedentesPenalesPackSearch = 1,
        EcuadorProcesosJudicialesPackSearch = 2
    }
}
