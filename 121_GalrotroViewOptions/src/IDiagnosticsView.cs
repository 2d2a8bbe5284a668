namespace Galrotro.Gui.Interfaces.View
{
  /// <summary>
  /// The diagnostics options page (DiagnosticsControl), as its presenter uses it.
  /// </summary>
  public interface IDiagnosticsView : IView
  {
  }
}
