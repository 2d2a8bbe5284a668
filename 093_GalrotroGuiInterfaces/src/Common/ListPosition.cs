using System;

namespace Galrotro.Gui.Interfaces.Common
{
  /// <summary>
  /// First and Last can both be set for a list with a single item.
  /// </summary>
  [Flags]
  public enum ListPosition
  {
    First = 1,
    Last = 2,
  }
}
