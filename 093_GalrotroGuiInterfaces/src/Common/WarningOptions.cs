using System;

namespace Galrotro.Gui.Interfaces.Common
{
  /// <summary>
  /// Bits can be combined, e.g. 3 = WarnBefore and WarnExceeded.
  /// </summary>
  [Flags]
  public enum WarningOptions
  {
    None = 0,
    WarnBefore = 1,
    WarnExceeded = 2,
    AdviceUsage = 4,
  }
}
