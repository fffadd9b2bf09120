/*
 * Error payload carrying a message, given at construction or set later.
 */
namespace Peltafen.Compliance.Errors
{
    public class Error
    {
        public Error()
        {
        }

        public Error(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }
}
