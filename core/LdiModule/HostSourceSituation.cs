namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Situation of a match by source kind; the names are the labels of the situation chart.
    /// </summary>
    public enum HostSourceSituation
    {
    }
}
