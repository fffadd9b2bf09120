namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Situation of the source of a match (its Enabled flag); the names are the labels of the
    /// situation chart.
    /// </summary>
    public enum HostSourceSituation
    {
        Disabled = 0,
        Enabled = 1
    }
}
