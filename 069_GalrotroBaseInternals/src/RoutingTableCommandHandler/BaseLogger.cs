/*
 * Forwards this handler's log calls to one logger from the log engine, fetched under the
 * NetworkConfig known-logger type with the "RTCH" tag; each method passes its arguments straight
 * through.
 */
using System;
using System.Diagnostics;

namespace Galrotro.Base.Internals.RoutingTableCommandHandler
{
    internal static class BaseLogger
    {
        private static readonly Galrotro.LogEngine.Logger logger;
        static BaseLogger()
        {
            logger = Galrotro.LogEngine.LoggerProvider.GetKnownLogger(Galrotro.LogEngine.KnownLoggerType.NetworkConfig, "RTCH");
        }

        internal static void LogMessage(TraceLevel level, string message)
        {
            logger.Log(level, message);
        }
        /// <summary>
        /// No formatting happens here: the format string and the params array, which may be empty,
        /// go to the logger as they are.
        /// </summary>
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
