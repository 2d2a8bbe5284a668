namespace Galrotro.Gui.Interfaces.Common
{
  /// <summary>
  /// Register is 1; stored values depend on these numbers.
  /// </summary>
  public enum ImsiSwitchOptions
  {
    None = 0,
    Register = 1,

    // Names the GUI views use
    ImsiRegistration = Register,
  }
}
