using QuickstartsdkWin32Helper;
using System;
using System.Diagnostics;
using Galrotro.Jalnetia.Contracts;

namespace Quickstartsdk.Level2
{
    /// <summary>
    /// Implements the <see cref="IQuickstartsdkWin32HelperLogger"/> interface on top of the platform logger.
    /// </summary>
    internal class QuickstartsdkWin32HelperLogger : IQuickstartsdkWin32HelperLogger
    {
        /// <summary>
        /// Reference to the logger.
        /// </summary>
        private readonly IJalnetiaLogger logger;

        /// <summary>
        /// Logs the specified level.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="message">The message.</param>
        public void Log(TraceLevel level, string message)
        {
            // Level and message pass through unchanged; any filtering or formatting is left to the
            // platform logger.
            this.logger.Log(level, message);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuickstartsdkWin32HelperLogger"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <exception cref="System.ArgumentNullException">Argument 'logger' cannot be null.</exception>
        internal QuickstartsdkWin32HelperLogger(IJalnetiaLogger logger)
        {
            // Checking here makes a missing logger fail at construction, so Log never meets a null
            // reference later.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.logger = logger;
        }
    }
}
