/*
 * Sends log messages, prefixed with "SMU ", to the one IJalnetiaLogger that SetProvider installs,
 * and wraps that same logger for the MbnHelper and WinRT wrapper layers.
 */
using System.Diagnostics;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    internal static class JalnetiaLogger
    {
        static IJalnetiaLogger logger;
        private static string prefix = "SMU";

        /// <summary>
        /// SetProvider must run first; until it does, logger is null and any Log call throws
        /// NullReferenceException.
        /// </summary>
        internal static void Log(TraceLevel level, string logMessage)
        {
            logger.Log(level, prefix + " " + logMessage);
        }

        internal static void Log(System.Diagnostics.TraceLevel level, string logMessage, params object[] args)
        {
            logger.Log(level, prefix + " " + logMessage, args);
        }

        internal static void SetProvider(IJalnetiaLogger logger)
        {
            JalnetiaLogger.logger = logger;
            MbnHelper.MbnHelperLogger.SetLogger(new MbnHandlerLogger(logger));
            MbnsdkWinRtWrapper.WinRtLogger.SetLogger(new WinRtHandlerLogger(logger));
        }
    }
}
