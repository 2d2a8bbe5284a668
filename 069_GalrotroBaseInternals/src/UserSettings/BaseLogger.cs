/*
 * Sends user-settings log output to one shared logger, which it gets from the LogEngine for the
 * user log type with the tag "USER"; each member passes its level, text or exception straight to
 * that logger.
 */
using System;
using System.Diagnostics;
using Galrotro.LogEngine;


namespace Galrotro.Base.Internals.UserSettings
{
    static class BaseLogger
    {
        static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.User, "USER");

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
