/*
 * Static logging hook for the library: messages go to the one IMbbLogger installed through
 * SetLogger and are dropped while none is set.
 */
using System;
using System.Diagnostics;

namespace Galrotro.MbbManagement
{
    internal static class MbbLogger
    {
        private static IMbbLogger logger = null;
        private static readonly object loggerLock = new object();

        /// <summary>
        /// Null is ignored and only the first non-null logger is kept. The lock makes concurrent
        /// first calls agree on one winner; later calls change nothing.
        /// </summary>
        internal static void SetLogger(IMbbLogger logger)
        {
            if (logger == null)
            {
                return;
            }

            lock (loggerLock)
            {
                if (MbbLogger.logger != null)
                {
                    return;
                }

                MbbLogger.logger = logger;
            }
        }

        internal static void LogMessage(System.Diagnostics.TraceLevel level, string message)
        {
            if (logger == null)
            {
                return;
            }

            logger.Log(level, message);
        }

        internal static void LogException(Exception ex)
        {
            string message = ex.ToString();
            MbbLogger.LogMessage(TraceLevel.Error, message);
        }

        /// <summary>
        /// Writes the exception text first, then a newline, then the caller's message, all at Error
        /// level.
        /// </summary>
        internal static void LogException(Exception ex, string message)
        {
            string builder = ex.ToString() + Environment.NewLine + message;
            MbbLogger.LogMessage(TraceLevel.Error, builder);
        }
    }
}
