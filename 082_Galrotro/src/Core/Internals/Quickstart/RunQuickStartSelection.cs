/*
 * Answers whether the product runs as QuickStart by reading EnvironmentData on first use and
 * caching the answer in the instance.
 */
namespace Galrotro.Core.Internals.Quickstart
{
    using System;
    using System.Diagnostics;
    using LogEngine;
    using Galrotro.Core.Contracts;
    using Galrotro.Platform;

    /// <summary>
    /// Collects the QuickStart information from L2.
    /// </summary>
    internal class RunQuickStartSelection : IRunQuickStartSelection
    {
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.L2);

        /// <summary>
        /// Null means the value has not been read yet. After the first read this field holds the
        /// cached answer.
        /// </summary>
        private bool? quickStartDetected = null;

        /// <summary>
        /// Gets a value indicating whether it is a QuickStart app.
        /// </summary>
        public bool IsQuickStartDetected
        {
            get
            {
                if (!this.quickStartDetected.HasValue)
                {
                    this.quickStartDetected = this.GetIsQuickStartDetected();
                }

                return this.quickStartDetected.Value;
            }
        }

        private bool GetIsQuickStartDetected()
        {
            try
            {
                var isQuickStart = EnvironmentData.GetInstance().Product.IsQuickStart;

                return isQuickStart;
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex, "Failed to read RunQuickstartUI from registry.");
            }

            // A failed read counts as not QuickStart. Because that false is cached, the read is
            // not tried again by this instance.
            return false;
        }
    }
}
