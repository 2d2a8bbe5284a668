/*
 * Reports whether the product runs in Quick Start mode. It reads the flag from the environment
 * data once, then returns the cached answer on every later read of IsQuickStartDetected.
 */
using System;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.BusinessLogic
{
    internal class RunQuickStartSelection : IRunQuickStartSelection
    {
        //Logger instance.
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);

        #region Private Members
        /// <summary>
        /// Null until IsQuickStartDetected is first read; after that it holds the answer, even a
        /// false that came from a failed read.
        /// </summary>
        private bool? quickStartDetected = null;
        #endregion 

        #region Public Members
        public bool IsQuickStartDetected 
        {
            get
            {
                // The lookup runs only while nothing is cached, so GetIsQuickStartDetected is
                // called at most once per instance after a value is stored.
                if (!quickStartDetected.HasValue)
                    quickStartDetected = GetIsQuickStartDetected();
                return quickStartDetected.Value;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Method to check if run Quick Start switch is ON or OFF.
        /// </summary>
        /// <returns></returns>
        private bool GetIsQuickStartDetected()
        {
            try
            {
                // [CL1.5410] Check if it is Quick Start
                bool isQuickStart = EnvironmentData.GetInstance().Product.IsQuickStart;
                return isQuickStart;
            }
            catch(Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex, "Failed to read RunQuickstartUI from registry.");                
            }
            // Reached only when reading the flag threw; the error is logged, the mode counts as
            // off, and the getter caches that false.
            return false;
        }

        #endregion
    }
}
