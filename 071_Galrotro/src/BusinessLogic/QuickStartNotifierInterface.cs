using System;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.BusinessLogic
{
    /// <summary>Implementation of the IQuickStartNotifierInterface</summary>
    internal sealed class QuickStartNotifierInterface : IQuickStartNotifierInterface
    {
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.L0Event);

        #region Implementation of IQuickStartNotifierInterface

        /// <summary>Writes a special key in the registry for detection by Quick start of PUK. Only valid for Quickstart.</summary>
        public void InvokePinRequired()
        {
            try
            {
                Logger.Log(TraceLevel.Verbose, "Writing registry key for notifier.");
                RegistryData.WriteVfUser("QuickStartPinPukCheck", true.ToString());
            }
            catch (Exception e)
            {
                Logger.Log(TraceLevel.Error, e, "Failed to write registry key.");
            }
        }

        #endregion
    }
}
