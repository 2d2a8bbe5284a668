using System;

namespace Galrotro.Gui.Interfaces.Common
{
  /// <summary>
  /// Flags for prompt options
  /// </summary>
  [Flags]
  public enum PromptOptions
  {
    /// <summary>
    /// Bits 4 to 7; the lower bits are unused here and can be combined.
    /// </summary>
    None = 0,
    OutsideHomezone = 1 << 4,
    Roaming = 1 << 5,
    ShowLandingPageAfterConnect = 1 << 6,
    ShowLandingPageAfterConnectVisible = 1 << 7,

    // Names the connections model (101) uses
    HomeZone = OutsideHomezone,
    LandingPage = ShowLandingPageAfterConnect,
  }
}
