using System;
using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// Implementation of the notification model
    /// </summary>
    public interface INotificationModel
    {
        /// <summary>
        /// Tray data derived from a service: tooltip, icon and menu entries.
        /// </summary>
        bool EulaIsSet { get; }

        /// <summary>
        /// Updates the notification balloon tooltip.
        /// </summary>
        /// <param name="service"></param>
        /// <param name="maxBalloonTipLength"></param>
        string UpdateBalloonTip(IService service, int maxBalloonTipLength);

        /// <summary>
        /// Updates a connection time.
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        bool UpdateConnectionTime(IService service);

        /// <summary>
        /// Updates the notification icon.
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        RankType UpdateIcon(IService service);

        /// <summary>
        /// Checks if there is a connected Service or not.
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        bool IsServiceConnected(IService service);

        /// <summary>
        /// Sets icon for Connect/Disconnect entry in notification Menu
        /// </summary>
        /// <param name="service"></param>
        /// <returns>Image</returns>
        System.Drawing.Image SetIconForConnectInMenu(IService service);

        /// <summary>
        /// Sets text for Connect/Disconnect entry in notification Menu
        /// </summary>
        /// <param name="service"></param>
        /// <returns>string</returns>
        string SetTextForConnectInMenu(IService service);

        /// <summary>
        /// Sets visibility for Connect/Disconnect entry in notification Menu
        /// </summary>
        /// <param name="service"></param>
        /// <returns>Visibility of the "Disconnect" entry in notification Menu</returns>
        bool SetVisibilityForConnectInMenu(IService service);

        /// <summary>
        /// The SMS setting exposed to the tray.
        /// </summary>
        bool SmsSetting { get;}

        /// <summary>
        /// itemCounter is the number of notification entries.
        /// </summary>
        bool UpdateNotification(IService service, int itemCounter);

        /// <summary>
        /// Determines whether the program item referred by *tag* is created in the shortcut bar.
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="exists"></param>
        /// <returns></returns>
        bool IsProgramCreatedInShortcutBar(object tag, out bool exists);


        /// <summary>
        /// Raised to start and to end the progress bar.
        /// </summary>
        event Action StartProgressbar;
        event Action FinishProgressbar;
    }
}
