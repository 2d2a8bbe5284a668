/*
 * Routes trace messages to one process-wide IWinRtLogger, which SetLogger must install before any
 * Log call, because Log throws InvalidOperationException while none is set. A lock covers both
 * swapping the logger and writing to it.
 */
using System;
using System.Diagnostics;

namespace MbnsdkWinRtWrapper
{
public static class WinRtLogger
{
    private static readonly object loggerLock = new object();
    private static IWinRtLogger logger = null;

    public static void SetLogger(IWinRtLogger logger)
    {
        if(logger == null)
            throw new ArgumentNullException("logger");

        lock(loggerLock)
        {
            WinRtLogger.logger = logger;
        }
    }

    public static void Log(TraceLevel level, string message)
    {
        if(message == null)
            throw new ArgumentNullException("message");

        lock (loggerLock)
        {
            if(logger == null)
                throw new InvalidOperationException("Logger is not set");

            logger.Log(level, message);
        }
    }

    public static void Log(
        TraceLevel level,
        string logMessage,
        params object[] args)
    {
        // A template such as "Ref {0}" with no args fails in String.Format and is logged as "*
        // invalid format *: Ref {0}".
        try
        {
            Log( level, String.Format( logMessage, args ) );
        }
        catch
        {
            Log( level, "* invalid format *: " + logMessage );
        }
    }
}
}
