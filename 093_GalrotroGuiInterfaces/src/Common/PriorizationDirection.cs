namespace Galrotro.Gui.Interfaces.Common
{
  /// <summary>
  /// Moving an item up or down the list.
  /// </summary>
  public enum PriorizationDirection
  {
    Up,
    Down,

    // Names the shortcut model (057) uses
    Lower = Up,
  }
}
