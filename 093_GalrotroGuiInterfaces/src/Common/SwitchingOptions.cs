namespace Galrotro.Gui.Interfaces.Common
{
  /// <summary>
  /// Switching option for WLAN
  /// </summary>
  /// <remarks>DO NOT CHANGE ENUM VALUES!</remarks>
  public enum SwitchingOptions
  {
    /// <summary>
    /// WLAN allowed - user is not prompted
    /// </summary>
    Allow,

    /// <summary>
    /// WLAN allowed - user is prompted
    /// </summary>
    Prompt,
        
    /// <summary>
    /// WLAN not allowed
    /// </summary>
    NotAllow,

    /// <summary>
    /// When the module that uses WLAN is suspended - then the WLAN option has not to be visible
    /// </summary>
    Invisible,

    // Names the GUI views use
    DontAllow = NotAllow,

    // Names the status model (105) uses
    Ask = Allow,
    Prevent = NotAllow,
  }
}
