/*
 * Sends plain messages, formatted messages and exceptions from this namespace to one diagnostic
 * logger tagged "MASTER", which is fetched once when the class is first used; exceptions are
 * always logged at Error level.
 */
using System;
using Galrotro.LogEngine;
using System.Diagnostics;

namespace Galrotro.DeviceAccess.Internals.MasterDeviceManager
{
  internal static class DeviceAccessLogger
  {
    private static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Diagnostic, "MASTER");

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
      logger.Log(TraceLevel.Error, ex);
    }
  }
}
