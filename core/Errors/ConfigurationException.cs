namespace Peltafen.Compliance.Errors
{
    /// <summary>
    /// Something a job or service needs is not configured.
    /// </summary>
    public class ConfigurationException : PeltafenComplianceException
    {
        public ConfigurationException(string message)
            : base(message)
        {
        }
    }
}
