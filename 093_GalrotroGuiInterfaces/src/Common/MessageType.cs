using System.Drawing.Imaging;

namespace Galrotro.Gui.Interfaces.Common
{
  /// <summary>
  /// Types of message dialogs.
  /// </summary>
  public enum MessageType
  {
    /// <summary>
    /// Displays only a single button 'OK'
    /// </summary>
    OneOptionButton,

    /// <summary>
    /// Displays two buttons First button 'OK' second button 'Cancel'
    /// </summary>
    OneOptionButtonAndCancelButton,

    // Names the GUI models (006, 028) use (one OK button)
    MessageBox = OneOptionButton,
    OptionButtonsNoForm = OneOptionButton,
  }
}
