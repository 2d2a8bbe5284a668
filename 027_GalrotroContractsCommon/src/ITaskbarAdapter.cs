using System.Windows.Forms;
namespace Galrotro.Contracts.Common
{
    /// <summary>
    /// Adapter a tool uses to reach the host's tray icon, balloon tip and taskbar. It inherits
    /// ITaskBarProgressBar, so every implementer must also supply the progress bar members. All
    /// four properties are get-only, so a tool can use the instances the host hands out but never
    /// replace them. Check IsPlatformSupported before relying on the extended functionality the
    /// underlying OS may lack.
    /// </summary>
    public interface ITaskbarAdapter : ITaskBarProgressBar
    {
        /// <summary>
        /// A reference to this applications notification area. This implementaion of the System Tray icon can be updated (eg changed icon, or BalloonTip properties)
        /// </summary>
        /// <seealso cref="BalloonView"/> The BalloonTip currently being displayed by this application's NotificationArea instance
        /// <value>The applications current notification area</value>
        /// <returns>The applications current notification area</returns>
        INotificationArea NotificationArea { get; }

        /// <summary>
        /// A reference to this applications TaskBar. The OS supplied taskbar instance can be manipulated using this property.
        /// </summary>
        /// <value>The taskbar.</value>
        /// <returns>Taskbar instance</returns>
        ITaskBar Taskbar { get; }

        /// <summary>
        /// Returns a reference to the BalloonTip that is being displayed by this application. The message, icon, is determined by the host and is read only - so can't be changed by the tool
        /// </summary>
        /// <value>The balloon view.</value>
        /// <returns>Reference to the Balloon view being displayed by the host</returns>
        IBalloonView BalloonView { get; }

        /// <summary> 
        /// A host has the ability to query its container for its level of support on the underlying OS
        /// </summary>
        /// <value><c>true</c> if [is platform supported]; otherwise, <c>false</c>.</value>
        /// <returns>returns whether or not this ITaskbarAdapter instance can offer extended functionality in the underlying OS</returns>
        bool IsPlatformSupported { get; }

    }
}
