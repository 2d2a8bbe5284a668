/*
 * Builds diagnostics for the current device and SIM on request, from the device and SIM info held
 * by the mobile core passed to the constructor.
 */
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Provides the diagnostics of the current device and SIM.
    /// </summary>
    internal sealed class DiagnosticsAccessor : IDiagnosticsAccessor
    {
        private readonly IMobileCore mobileCore;
        
        #region IDiagnosticsAccessor Members

        /// <summary>
        /// Creates a new HelpDiagnostics on each call, so the result reflects the device and SIM
        /// info at that moment; notAvailable is handed to Initialize along with them.
        /// </summary>
        public IL2Diagnostics GetDiagnostics(string notAvailable)
        {
            HelpDiagnostics diagnostics = new HelpDiagnostics();
            diagnostics.Initialize(notAvailable, mobileCore.CurrentDeviceInfo, mobileCore.CurrentSimInfo);

            return diagnostics;
        }

        #endregion

        internal DiagnosticsAccessor(IMobileCore mobileCore)
        {
            this.mobileCore = mobileCore;
        }
    }
}
