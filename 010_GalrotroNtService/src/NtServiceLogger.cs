/*
 * Adapts a LogEngine file logger to the ILogger contract. Each Log overload is forwarded unchanged
 * to the logger that LoggerProvider returns for "VNTS".
 */
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.NtService
{
    internal class NtServiceLogger : ILogger
    {
        private Logger ntServiceLogger;

        internal NtServiceLogger()
        {
            ntServiceLogger = LoggerProvider.GetKnownLogger(KnownLoggerType.FileLogger, "VNTS");
        }

        public void Log(TraceLevel level, string message)
        {
            ntServiceLogger.Log(level, message);
        }


        public void Log(TraceLevel level, System.Exception exception)
        {
            ntServiceLogger.Log(level, exception);
        }

        public void Log(TraceLevel level, string format, params object[] args)
        {
            ntServiceLogger.Log(level, format, args);
        }

        internal void Close()
        {
            // The error summary is written while the loggers are still open. After that, every
            // logger held by the provider is closed, not only this one.
            LoggerProvider.WriteErrorSummaryToDefaultLogFile();
            LoggerProvider.CloseAllLoggers();
        }
    }
}
