/*
 * Builds a HelpDiagnostics object, initializes it with the given notAvailable string and returns
 * it as an IL2Diagnostics.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    internal sealed class DiagnosticsAccessor : IDiagnosticsAccessor
    {
        #region Diagnostics Members

        public Galrotro.Core.Contracts.IL2Diagnostics GetDiagnostics(string notAvailable)
        {
            HelpDiagnostics l1Diagnostics = new HelpDiagnostics();
            l1Diagnostics.Initialize(notAvailable);
            return l1Diagnostics;
        }
        #endregion
    }
}
