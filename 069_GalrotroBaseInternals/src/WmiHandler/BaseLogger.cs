/*
 * Forwards log messages and exceptions from code in this namespace to one shared logger, which the
 * static constructor fetches as a Base known logger tagged "WMI".
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using System.Diagnostics;
namespace Galrotro.Base.Internals.WmiHandler
{
    internal static class BaseLogger
    {
        static Logger logger = null;
        static BaseLogger()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Base, "WMI");
        }

        internal static void LogMessage(TraceLevel level, string message)
        {
            logger.Log(level, message);
        }

        internal static void LogMessage(TraceLevel level, string format, params object[] args)
        {
            logger.Log(level, format, args);
        }

        internal static void LogException(Exception ex)
        {
            // Exceptions are logged at Error level, with no message or level supplied by the
            // caller.
            logger.Log(TraceLevel.Error, ex);
        }
    }
}
