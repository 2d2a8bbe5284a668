using System;
using System.Diagnostics;

namespace MbnHelper
{
    /// <summary>
    /// Logger, since there is no common logging mechanism in MBN SDK. This class uses an <see cref="IMbnHelperLogger"/> to log messages.
    /// </summary>
    internal static class MbnHelperLogger
    {
        /// <summary>
        /// Guards both the logger reference and every call into it, so Log calls from different
        /// threads are serialized and never interleave inside the logger.
        /// </summary>
        private static readonly object loggerLock = new object();
        private static IMbnHelperLogger logger = null;

        /// <summary>
        /// Set logger to be used for logging.
        /// </summary>
        /// <param name="logger">Log Messages logger to be used for logging.</param>
        public static void SetLogger(IMbnHelperLogger logger)
        {
            // A null logger is refused here, so once any logger is set the field never goes back
            // to null.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            lock (loggerLock)
            {
                MbnHelperLogger.logger = logger;
            }
        }

        /// <summary>
        /// Log something
        /// </summary>
        /// <param name="level">Log level</param>
        /// <param name="message">Message to log</param>
        internal static void Log(TraceLevel level, string message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            lock(loggerLock)
            {
                // Logging before SetLogger is an error rather than a silent no-op, so callers such
                // as the OS version checks throw until a logger is installed.
                if (logger == null)
                {
                    throw new InvalidOperationException("Logger is not set");
                }

                // The call runs while the lock is held, so a slow logger blocks every other thread
                // that logs.
                logger.Log(level, message);
            }
        }

        /// <summary>
        /// Log a message with additional formatting arguments.
        /// </summary>
        /// <param name="level">Log level</param>
        /// <param name="logMessage">Format string of the message</param>
        /// <param name="args">Formatting arguments</param>
        internal static void Log(TraceLevel level, string logMessage, params object[] args)
        {
            try
            {
                // Mismatched placeholders make string.Format throw FormatException; that falls
                // through to the raw format string instead.
                Log(level, string.Format(logMessage, args));
            }
            catch
            {
                // This call still throws if no logger is set or logMessage is null, since it goes
                // through the same checks as the plain overload.
                Log(level, "* invalid format *: " + logMessage);
            }
        }
    }
}
