using Galrotro.Contracts.Common;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Status data for the tray icon, balloon tip and context menu.
  /// </summary>
  public interface INotificationOverlayArea
  {
    bool EulaIsSet { get; }

    /// <summary>
    /// If it has data(it's connected and download or upload > 0!
    ///   sets the net state up in the notification area's pop up menu.
    ///   connect/disconnect items in system tray menu.
    /// </summary>
    string UpdateBalloonTip(IService service, int maxBalloonTipLength);

    /// <summary>
    /// Returns a bool for the given service.
    /// </summary>
    bool UpdateConnectionTime(IService service);

    RankType UpdateIcon(IService service);

    /// <summary>
    /// Whether the given service is connected.
    /// </summary>
    bool IsServiceConnected(IService service);

    /// <summary>
    /// Icon, text and visibility of the connect item in the tray menu for a service.
    /// </summary>
    System.Drawing.Image SetIconForConnectInMenu(IService service);
    string SetTextForConnectInMenu(IService service);
    bool SetVisibilityForConnectInMenu(IService service);

    /// <summary>
    /// Whether the SMS setting is on.
    /// </summary>
    bool SmsSetting { get; }

    /// <summary>
    /// itemCounter is passed in together with the service.
    /// </summary>
    bool UpdateNotification(IService service, int itemCounter);

    // verkettung von toolbar und notification area
    bool IsProgramCreatedInShortcutBar(object tag, out bool exists);
    /// <summary>
    /// Show and hide a progress bar for the notification area.
    /// </summary>
    event MisaliaAction StartProgressbar;
    event MisaliaAction FinishProgressbar;
  }
}
