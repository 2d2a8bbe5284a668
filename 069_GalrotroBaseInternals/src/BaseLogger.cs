/*
 * Sends this assembly's log output to one shared Logger, which the static constructor fetches once
 * by the name and id in CommonStrings. Each method passes its arguments unchanged to that logger,
 * and exceptions are always logged at Error level.
 */
using System;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals
{
    internal static class BaseLogger 
    {
        #region Properties

        internal static Logger MainLogger { get; private set; }

        #endregion

        #region Methods

        internal static void LogMessage(TraceLevel level, string message) 
        {
            MainLogger.Log(level, message);
        }

        internal static void LogMessage(TraceLevel level, string format, params object[] args) 
        {
            MainLogger.Log(level, format, args);
        }

        internal static void LogException(Exception ex) 
        {
            MainLogger.Log(TraceLevel.Error, ex);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// This runs before the first use of any member, so MainLogger is set before any log call
        /// reaches it.
        /// </summary>
        static BaseLogger() 
        {
            MainLogger = Logger.GetLogger(
                    CommonStrings.BaseServicesLoggerName, 
                    CommonStrings.BaseServicesLoggerId);
        }

        #endregion
    }
}
