using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// The balloon popup shown from the tray icon.
    /// </summary>
    public interface IBalloonView
    {
        /// <summary>
        /// Gets or sets the balloon tooltip
        /// </summary>
        string Tooltip { get; set; }

        /// <summary>
        /// Gets or sets the context menu items
        /// </summary>
        ContextMenuStrip ContextMenuItems { get; set; }

        /// <summary>
        /// Occurs when the balloon is closed
        /// </summary>
        event Action BalloonClosed;

        /// <summary>
        /// Occurs when a balloon was clicked
        /// </summary>
        event Action BalloonClicked;

        /// <summary>
        /// Sets and gets a value which decides whether to show the balloon or not
        /// </summary>
        bool ActivateBalloon { get; set; }

        /// <summary>
        /// Gets or sets a value which decides whether to show the balloon for 1000ms whenever a new message comes
        /// </summary>
        bool Dismiss { get; set; }

        /// <summary>
        /// Message to display
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// Title to display
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Shows the balloon for a certain delay time
        /// </summary>
        /// <param name="delayTime">Delay time in ms</param>
        void ShowDelay(int delayTime);

        /// <summary>
        /// Set the icon which will be shown as part of the message
        /// </summary>
        /// <param name="icon"></param>
        void SetIcon(Icon icon);

        /// <summary>
        /// Set the icon which will be shown as part of the message
        /// </summary>
        /// <param name="image"></param>
        void SetIcon(Image image);

        /// <summary>
        /// Sets a message to show on the balloon or main view
        /// </summary>
        /// <param name="title"></param>
        /// <param name="msg"></param>
        /// <param name="icon"></param>
        void ShowMessage(string title, string msg, Icon icon);

        /// <summary>
        /// Calculates the position and size of the balloon
        /// </summary>
        void CalcluatePostionAndSize();
    }
}
