/*
 * Sends this namespace's log calls to one file logger requested with the key "WDA". The static
 * initializer fetches it once, before the class is first used, and all three methods share it.
 */
using System;
using Galrotro.LogEngine;
using System.Diagnostics;

namespace Galrotro.DeviceAccess.Internals.WlanDeviceAccess
{
    internal static class DeviceAccessLogger
    {
        static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.File, "WDA");

        internal static void LogMessage(TraceLevel level, string message)
        {
            logger.Log(level, message);
        }

        /// <summary>
        /// The format string and args go to the logger unchanged, so placeholders are filled there,
        /// not here.
        /// </summary>
        internal static void LogMessage(TraceLevel level, string format, params object[] args)
        {
            logger.Log(level, format, args);
        }

        internal static void LogException(Exception ex)
        {
            logger.Log(TraceLevel.Error, ex);
        }
    }
}
