using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Adapter
{
    /// <summary>
    /// The taskbar: its tray area, its balloon and its progress bar.
    /// </summary>
    public interface ITaskbarAdapter :ITaskBarProgressBar
    {
        /// <summary>
        /// Gets the notification area of the taskbar
        /// </summary>
        INotificationArea NotificationArea { get; }

        /// <summary>
        /// Gets the balloon view object of the taskbar.
        /// </summary>
        IBalloonView BalloonView { get; }

        /// <summary>
        /// Checks if the current platform is supported by the taskbar
        /// </summary>
        bool IsPlatformSupported { get; }
    }
}
