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

    // Names the connections model (101) and the shortcut model (057) use
    Other = 0,
    Default = 0,
    NoItems = 4,
    StartOfList = First,
    EndOfList = Last,

    // Names the shortcut page (126) uses
    Only = First | Last,
  }
}
