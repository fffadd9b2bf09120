namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Data presets of host sources; the certificate shows the kinds from Ap on as cards.
    /// </summary>
    public enum HostSourceDataPresetKind
    {
        Ap,
        UserList
    }
}
