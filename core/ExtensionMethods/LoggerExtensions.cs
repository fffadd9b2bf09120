using System;
using Castle.Core.Logging;

namespace Peltafen.Compliance.ExtensionMethods
{
    public static class LoggerExtensions
    {
        public static void LogTrace(this string message, ILogger logger)
        {
            logger.Trace(message);
        }

        /// <summary>
        /// Writes the exception with its stack trace at debug level.
        /// </summary>
        public static void DebugException(this ILogger logger, Exception exception)
        {
            logger.Debug(exception.ToString(), exception);
        }
    }
}
