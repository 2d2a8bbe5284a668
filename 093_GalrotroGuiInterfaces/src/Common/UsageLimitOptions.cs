namespace Galrotro.Gui.Interfaces.Common
{
  /// <summary>
  /// What happens once a usage limit is reached.
  /// </summary>
  public enum UsageLimitOptions
  {
    PreventConnection,
    AllowConnection,

    // Names the GUI models and views use
    Prevent = PreventConnection,
    Allow = AllowConnection,
    Warn = PreventConnection,

    // Names the GUI views use
    On = PreventConnection,
    Profile = AllowConnection,
    DontAllowConnection = PreventConnection,
  }
}
