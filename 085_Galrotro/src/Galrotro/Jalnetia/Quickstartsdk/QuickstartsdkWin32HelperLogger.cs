/*
 * Passes the level and message through unchanged to the logger fixed at construction.
 */
using System;
using System.Diagnostics;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Quickstartsdk
{
    /// <summary>
    /// Forwards helper log messages to an IJalnetiaLogger.
    /// </summary>
    internal class QuickstartsdkWin32HelperLogger : QuickstartsdkWin32Helper.IQuickstartsdkWin32HelperLogger
    {
        private readonly IJalnetiaLogger logger;

        #region Implementation of IQuickstartsdkWin32HelperLogger

        public void Log(TraceLevel level, string message)
        {
            logger.Log(level, message);
        }

        #endregion

        internal QuickstartsdkWin32HelperLogger(IJalnetiaLogger logger)
        {
            // Rejecting null here lets Log call the logger without a check.
            if (logger == null)
                throw new ArgumentNullException("logger");

            this.logger = logger;
        }
    }
}
