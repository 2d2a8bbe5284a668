using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Model
{
    /// <summary>
    /// Options model of the diagnostics page; the page only shows, so the general options model is all it takes.
    /// </summary>
    public interface IDiagnosticsModel : IOptionsModel
    {
    }
}
