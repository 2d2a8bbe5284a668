/*
 * Forwards MbnHelper's log calls to an IJalnetiaLogger given at construction. The constructor
 * rejects null, so Log can pass the level and message straight through.
 */
using System;
using System.Diagnostics;

using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    /// <summary>
    /// Adapts an IJalnetiaLogger to the logger interface MbnHelper expects.
    /// </summary>
    internal class MbnHandlerLogger : MbnHelper.IMbnHelperLogger
    {
        private readonly IJalnetiaLogger logger;

        internal MbnHandlerLogger(IJalnetiaLogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.logger = logger;
        }

        public void Log(TraceLevel level, string message)
        {
            this.logger.Log(level, message);
        }
    }
}
