/*
 * Observer told when progress completes, with a settable time to timeout.
 */
namespace Galrotro.Contracts.Model
{
  public interface IProgressObserver
  {
    void ProgressCompleted(bool autoCancel);
    int TimeToTimeout { get; set; }
  }
}
