/*
 * Exception type for application errors; it carries only a message.
 */
using System;

namespace Peltafen.Compliance.Errors
{
    public class PeltafenComplianceException : Exception
    {
        public PeltafenComplianceException(string message)
            : base(message)
        {
        }
    }
}
