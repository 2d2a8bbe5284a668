/*
 * Forwards this handler's log calls to one logger from the log engine, fetched under the
 * NetworkConfig known-logger type with the "NACH" tag; each method passes its arguments straight
 * through.
 */
using System;
using System.Diagnostics;

namespace Galrotro.Base.Internals.NetworkAdapterConfigHandler
{
    internal static class BaseLogger
    {
        private static readonly Galrotro.LogEngine.Logger logger;
        static BaseLogger()
        {
            logger = Galrotro.LogEngine.LoggerProvider.GetKnownLogger(Galrotro.LogEngine.KnownLoggerType.NetworkConfig, "NACH");
        }

        internal static void LogMessage(TraceLevel level, string message)
        {
            logger.Log(level, message);
        }
        internal static void LogMessage(TraceLevel level, string format, params object[] args)
        {
            logger.Log(level, format, args);
        }
        /// <summary>
        /// Exceptions always go out at Error level, whatever their type, because this method gives
        /// callers no way to choose a lower level.
        /// </summary>
        internal static void LogException(Exception ex)
        {
            logger.Log(System.Diagnostics.TraceLevel.Error, ex);
        }
    }
}
