using System;
using System.Linq;

namespace Peltafen.Compliance.Errors
{
    /// <summary>
    /// Thrown with the errors gathered while preparing or calling a search.
    /// </summary>
    public class ValidationErrorException : Exception
    {
        public ValidationErrorException(ErrorCollection errors)
            : base(string.Join(" ", errors.Select(e => e.Message)))
        {
            Errors = errors;
        }

        public ErrorCollection Errors { get; }
    }
}
