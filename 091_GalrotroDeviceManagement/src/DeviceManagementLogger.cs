using System;
using System.Diagnostics;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.DeviceManagement
{
    /// <summary>
    /// Defines a logger to log messages related to the device management layer.
    /// </summary>
    internal static class DeviceManagementLogger
    {
        /// <summary>
        /// Assigned once by the static constructor, so every wrapper in this layer writes through
        /// the same connection-management logger.
        /// </summary>
        internal static Logger MainLogger { get; private set; }

        static DeviceManagementLogger()
        {
            // Initializes the logger.
            MainLogger = Logger.GetLogger(CommonStrings.ConnectionManagementLoggerName, CommonStrings.ConnectionManagementLoggerId);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="level">The level of the message to write.</param>
        /// <param name="message">The message to log.</param>
        internal static void LogMessage(TraceLevel level, String message)
        {
            // Plain overload, so a message holding braces is not treated as a composite format
            // string.
            MainLogger.Log(level, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="level">The level of the message to write.</param>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or  more objects to format.</param>
        internal static void LogMessage(TraceLevel level, String format, params Object[] args)
        {
            // The args are formatted against the format string, so the placeholder count must
            // match the args passed.
            MainLogger.Log(level, format, args);
        }

        /// <summary>
        /// Writes the exception to log.
        /// </summary>
        /// <param name="ex">Defines the occurred exception.</param>
        internal static void LogException(Exception ex)
        {
            // Exceptions are always logged at Error level whatever their kind.
            MainLogger.Log(TraceLevel.Error, ex);
        }
    }
}
