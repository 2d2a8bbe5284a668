/*
 * Forwards log messages and exceptions from code in this namespace to one shared logger, fetched
 * once and kept in a static field, so callers need no setup.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using System.Diagnostics;
namespace Galrotro.Base.Internals.CurrentDeviceInformation
{
    internal static class BaseLogger
    {
        static Logger logger = null;
        static BaseLogger()
        {
            // The static constructor runs before any member is first used, so logger is set for
            // every call.
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Base, "CDI");
        }

        internal static void LogMessage(TraceLevel level, string message)
        {
            logger.Log(level, message);
        }

        internal static void LogMessage(TraceLevel level, string format, params object[] args)
        {
            logger.Log(level, format, args);
        }

        internal static void LogException( Exception ex)
        {
            logger.Log(TraceLevel.Error, ex);
        }
    }
}
