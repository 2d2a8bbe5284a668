using System;

namespace Galrotro.Gui.Interfaces.View
{
  /// <summary>  
  /// Standard window for shortcuts and programs sent notifications to the one who implement this interface.
  /// </summary>
  public interface IStandardViewNotification
  {
    /// <summary>
    /// Raised by the standard window for the party that implements this interface.
    /// </summary>
    event Action SendNotification;
    void DisableNotification();

  }
}
