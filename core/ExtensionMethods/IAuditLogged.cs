namespace Peltafen.Compliance.ExtensionMethods
{
    /// <summary>
    /// An entity that keeps its own audit trail of localized entries.
    /// </summary>
    public interface IAuditLogged
    {
        void AddAuditEntry(string key, string message);
    }
}
