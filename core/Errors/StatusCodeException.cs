using System.Net;

namespace Peltafen.Compliance.Errors
{
    /// <summary>
    /// A failure that carries the HTTP status code it stands for.
    /// </summary>
    public class StatusCodeException : PeltafenComplianceException
    {
        public StatusCodeException(HttpStatusCode statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
