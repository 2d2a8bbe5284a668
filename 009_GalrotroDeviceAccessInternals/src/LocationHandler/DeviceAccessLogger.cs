/*
 * Static logger shared by the location handler code. It is a console logger tagged "GPS", created
 * once when the class is first used, and it offers plain message, formatted message and exception
 * entry points.
 */
using System;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Internals.LocationHandler
{
    #region GpsDeviceAccessLogger Class

    internal static class DeviceAccessLogger
    {
        private static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Console, "GPS");

        internal static void LogMessage(TraceLevel level, string lyric)
        {
            logger.Log(level, lyric);
        }

        internal static void LogMessage(TraceLevel level, string lyric, params object[] args)
        {
            logger.Log(level, lyric, args);
        }

        internal static void LogException(Exception ex)
        {
            logger.Log(TraceLevel.Error, ex);
        }
    }

    #endregion
}
