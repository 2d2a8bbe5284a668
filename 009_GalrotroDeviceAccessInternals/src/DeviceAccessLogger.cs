namespace Galrotro.DeviceAccess.Internals
{
    using System;
    using System.Diagnostics;    
    using Galrotro.LogEngine;
    using Galrotro.Base.Contracts;

    /// <summary>
    /// Provides internal and static logging capabilities for the device_access component.
    /// </summary>
    internal static class DeviceAccessLogger
    {
        /// <summary>
        /// The internal logger instance for everything device_access related.
        /// </summary>
        internal static Logger MainLogger { get; private set; }

        /// <summary>
        /// The logger is resolved once, when the class is first touched, so every call below shares
        /// one instance and never sees a null logger.
        /// </summary>
        static DeviceAccessLogger()
        {
            MainLogger = Logger.GetLogger(CommonStrings.ConnectionManagementLoggerName, CommonStrings.ConnectionManagementLoggerId);
        }

        /// <summary>
        /// Log the message with the specified level.
        /// </summary>
        /// <param name="level">The level of the message.</param>
        /// <param name="message">The message to log.</param>
        internal static void LogMessage(TraceLevel level, string message)
        {
            // Passes the text through unformatted, so braces in the message are not treated as
            // format placeholders.
            MainLogger.Log(level, message);  
        }

        /// <summary>
        /// Log the message with the specified level, parameterized.
        /// </summary>
        /// <param name="level">The level of the message.</param>
        /// <param name="format">The formatted message.</param>
        /// <param name="args">The accompanying variables for the format message.</param>
        internal static void LogMessage(TraceLevel level, string format, params object[] args)
        {
            MainLogger.Log(level, format, args);
        }

        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="ex">The exception to log.</param>
        internal static void LogException(Exception ex)
        {            
            // Exceptions are always logged at Error level, whatever the caller's context.
            MainLogger.Log(TraceLevel.Error, ex);
        }
    }
}
