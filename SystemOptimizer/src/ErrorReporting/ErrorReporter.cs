using System;
using NLog;

namespace SystemOptimizer.ErrorReporting
{
    public class ErrorReporter
    {
        private static readonly Logger _sLogger = LogManager.GetLogger("ErrorReporter");

        /// <summary>
        /// Logs the exception through NLog, as Fatal when it ends the program, else as Error.
        /// </summary>
        public void LogError(Exception exception, bool isFatal)
        {
            _sLogger.Log(isFatal ? LogLevel.Fatal : LogLevel.Error, exception, exception?.Message);
        }
    }
}
