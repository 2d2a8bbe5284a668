/*
 * Forwards this handler's log calls to one logger from the log engine, fetched under the
 * NetworkConfig known-logger type with the "CAH" tag; each method passes its arguments straight
 * through.
 */
using System;
using System.Diagnostics;

namespace Galrotro.Base.Internals.ConflictingApplicationHandler
{
    internal static class BaseLogger
    {
        private static readonly Galrotro.LogEngine.Logger logger;
        /// <summary>
        /// The static constructor runs once, before any member is first used, so the readonly
        /// logger field is always set before a log call reaches it.
        /// </summary>
        static BaseLogger()
        {
            logger = Galrotro.LogEngine.LoggerProvider.GetKnownLogger(Galrotro.LogEngine.KnownLoggerType.NetworkConfig, "CAH");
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
            logger.Log(System.Diagnostics.TraceLevel.Error, ex);
        }
    }
}
