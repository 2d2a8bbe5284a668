namespace Galrotro.Gui.Interfaces.Common
{
  /// <summary>
  /// NoChange differs from None, which stands for no connection type.
  /// </summary>
  public enum RankType
  {
    WLAN,
    Mobile,
    DialUp,
    Lan,
    None,
    NoChange,

    // Names the notification area uses
    Wlan = WLAN,
  }
}
