using System.Net;

namespace Peltafen.Compliance.Errors
{
    /// <summary>
    /// An outside service answered with a status code other than success.
    /// </summary>
    public class HttpStatusCodeError : Error
    {
        public HttpStatusCodeError(HttpStatusCode statusCode)
            : base($"The service answered with status code {(int)statusCode} ({statusCode}).")
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
