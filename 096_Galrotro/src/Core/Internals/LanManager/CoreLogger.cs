/*
 * Sends LAN-module log output to one logger, fetched once from LoggerProvider as a base-framework
 * logger tagged "LAN". Plain and formatted messages keep the level the caller gives. Exceptions
 * are always logged at Error level.
 */
namespace Galrotro.Core.Internals.LanManager
{
    using System.Diagnostics;
    using Galrotro.LogEngine;

    internal static class CoreLogger
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BaseFramework, "LAN");

        internal static void LogMessage(TraceLevel level, string message)
        {
            logger.Log(level, message);
        }

        internal static void LogMessage(TraceLevel level, string format, params object[] args)
        {
            logger.Log(level, format, args);
        }

        internal static void LogException(System.Exception ex)
        {
            logger.Log(TraceLevel.Error, ex);
        }
    }
}
