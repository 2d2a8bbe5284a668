using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace QuickstartsdkWin32Helper
{
    /// <summary>
    /// Logger interface for the Win32 helper library.
    /// </summary>
    interface IQuickstartsdkWin32HelperLogger
    {
        /// <summary>
        /// Logs a message with a specified trace level.
        /// </summary>
        /// <param name="level">Trace level.</param>
        /// <param name="message">Message text.</param>
        void Log(TraceLevel level, string message);
    }

    /// <summary>
    /// Holds the logger used by the Win32 helper library.
    /// </summary>
    class Win32HelperLogger
    {
        /// <summary>
        /// One lock guards both setting and using the logger, so a call to Log never sees a
        /// half-replaced logger and log calls are serialized.
        /// </summary>
        private static readonly object loggerLock = new object();
        private static IQuickstartsdkWin32HelperLogger logger = null;

        /// <summary>
        /// Sets the logger which will be used by all helper library methods for logging.
        /// </summary>
        /// <param name="logger">New logger.</param>
        /// <exception cref="ArgumentNullException">Thrown when null is used as an argument.</exception>
        public static void SetLogger(IQuickstartsdkWin32HelperLogger logger)
        {
            if(logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            lock(loggerLock)
            {
                Win32HelperLogger.logger = logger;
            }
        }

        /// <summary>
        /// Throws when no logger has been set, so SetLogger must run before anything that logs,
        /// including creating the message pump.
        /// </summary>
        internal static void Log(TraceLevel level, string message)
        {
            if(message == null)
            {
                throw new ArgumentNullException("message");
            }

            lock(loggerLock)
            {
                if(logger == null)
                {
                    throw new InvalidOperationException("Logger was not set");
                }

                // The caller's logger runs while the lock is held; a logger that calls back into
                // this class from another thread and waits on it would deadlock.
                logger.Log(level, message);
            }
        }
    }
}
