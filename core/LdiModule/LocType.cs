namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Report type of a certificate request.
    /// </summary>
    public enum LocType
    {
    }
}
