/*
 * Wraps one shared logger, fetched once in the static constructor by the connection management
 * name and id. It forwards plain messages, formatted messages and exceptions to that logger, and
 * exceptions are always logged at Error level.
 */
using System;
using System.Diagnostics;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;

namespace Galrotro.LanWlanManager
{
    internal static class LanWlanManagerLogger
    {
        private static readonly Logger logger;

        static LanWlanManagerLogger()
        {
            logger = Logger.GetLogger(CommonStrings.ConnectionManagementLoggerName, CommonStrings.ConnectionManagementLoggerId);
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
            logger.Log(TraceLevel.Error, ex);
        }

        /// <summary>
        /// Exposes the same logger instance to code that needs to use it directly.
        /// </summary>
        internal static Logger MainLogger { get { return logger; } }
	}
}
