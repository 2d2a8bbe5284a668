/*
 * A single, lazily created wrapper passes user-interface log calls on to the UserInterface logger
 * that LoggerProvider supplies. GetLogger builds the instance on first use, and every Log overload
 * forwards its level, message, arguments or exception unchanged.
 */
using System;
using System.Diagnostics;
using Galrotro.LogEngine;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// The log of the user interface: every view, control and command writes what the user did
    /// through the one user-interface logger.
    /// </summary>
    public sealed class UserInterfaceLog
    {
        private static UserInterfaceLog instance;

        private readonly Logger logger;

        /// <summary>
        /// Private, so the only way to get an instance is through GetLogger.
        /// </summary>
        private UserInterfaceLog(Logger logger)
        {
            this.logger = logger;
        }

        public static UserInterfaceLog GetLogger()
        {
            // The first call fetches the logger and caches the wrapper; later calls return that
            // cached wrapper without asking LoggerProvider again.
            return instance ?? (instance = new UserInterfaceLog(LoggerProvider.GetKnownLogger(KnownLoggerType.UserInterface)));
        }

        public void Log(TraceLevel level, string logMessage)
        {
            logger.Log(level, logMessage);
        }

        public void Log(TraceLevel level, string logMessage, params object[] args)
        {
            logger.Log(level, logMessage, args);
        }

        public void Log(TraceLevel level, Exception exception)
        {
            logger.Log(level, exception);
        }

        public void Log(TraceLevel level, Exception exception, string logMessage)
        {
            logger.Log(level, exception, logMessage);
        }
    }
}
