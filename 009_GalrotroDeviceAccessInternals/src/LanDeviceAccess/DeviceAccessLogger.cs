/*
 * Sends this namespace's log calls to one file logger requested with the key "LAN". The static
 * initializer fetches it once, before the class is first used, and all three methods share it.
 */
using System;
using Galrotro.LogEngine;
using System.Diagnostics;

namespace Galrotro.DeviceAccess.Internals.LanDeviceAccess
{
    internal static class DeviceAccessLogger
    {
        static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.File, "LAN");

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
            // Exceptions are always logged at Error level, whatever their severity.
            logger.Log(TraceLevel.Error, ex);
        }
    }
}
