namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Type of a compliance report.
    /// </summary>
    public enum ComplianceReportType
    {
    }
}
