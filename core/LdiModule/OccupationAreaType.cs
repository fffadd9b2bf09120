namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Area of activity of an evaluated subject.
    /// </summary>
    public enum OccupationAreaType
    {
    }
}
