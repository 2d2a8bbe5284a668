/*
 * Returns an IL2Diagnostics snapshot, given a text argument the caller supplies.
 */
namespace Galrotro.Core.Contracts
{
    public interface IDiagnosticsAccessor
    {
        IL2Diagnostics GetDiagnostics(string notAvailable);
    }
}
