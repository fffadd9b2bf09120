/*
 * Defines the LDI module's error type, which carries only a message and passes it to Error.
 */
using Peltafen.Compliance.Errors;

namespace Peltafen.Compliance.LdiModule
{
    public class LdiModuleError : Error
    {
        public LdiModuleError(string message)
            : base(message)
        {
        }
    }
}
