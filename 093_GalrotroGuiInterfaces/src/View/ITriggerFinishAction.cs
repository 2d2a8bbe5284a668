namespace Galrotro.Gui.Interfaces.View
{
  /// <summary>
  /// This interface ensures that the FinishAction of the pane is being triggered (e.g. Logging after usage data update)
  /// </summary>
  public interface ITriggerFinishAction
  {
    /// <summary>
    /// Makes the pane's finishing step run, such as logging after usage data is updated.
    /// </summary>
    void FinishAction();

  }
}
