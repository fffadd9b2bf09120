namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Kind of the outside list or service a match or a bulletin source comes from.
    /// </summary>
    public enum HostKind
    {
        LDI,
        LBL,
        UN,
        OFAC,
        WB,
        WMO,
        NAR,
        Informa
    }
}
