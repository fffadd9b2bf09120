namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Legal background services that can be requested with an evaluation.
    /// </summary>
    public enum LegalBackgroundDataKind
    {
        UnexpectedSearches,
        OccupationAreaType,
        Initials,
        Type,
        Institution,
        SuitabilityProcessDate,
        GroupCompany
    }
}
