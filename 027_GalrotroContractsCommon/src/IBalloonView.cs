using System.Drawing;
using System.Windows.Forms;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Common
{
    /// <summary>
    /// A custom balloon window for tray messages, with its own close and click events.
    /// </summary>
    public interface IBalloonView
    {
        /// <summary>
        /// Event will be raised, if balloon was closed
        /// </summary>
        event MisaliaAction BalloonClosed;

        /// <summary>
        /// Event will be raised, if user has klicked on balloon
        /// </summary>
        event MisaliaAction BalloonClicked;

        /// <summary>
        /// Both flags can be set freely; this contract does not say how they interact.
        /// </summary>
        bool ActivateBalloon { get; set; }

        bool Dismiss { get; set; }
        
        /// <summary>
        /// getter/setter
        /// Text of balloon
        /// </summary>
        string Message { get; set; }
        /// <summary>
        /// getter/setter
        /// Title of balloon 
        /// </summary>        
        string Title { get; set; }
        
        /// <summary>
        /// open balloon and shows balloon with defined time
        /// </summary>
        /// <param name="delayTime">time in milliseconds</param>
        void ShowDelay(int delayTime);

        /// <summary>
        /// Sets icon to use within balloon
        /// </summary>
        /// <param name="icon"></param>
        void SetIcon(Icon icon);

        /// <summary>
        /// Sets icon to use within balloon
        /// </summary>
        /// <param name="image"></param>
        void SetIcon(Image image);

        /// <summary>
        /// show balloon
        /// </summary>
        /// <param name="title">title of balloon</param>
        /// <param name="msg">message of balloon</param>
        /// <param name="icon">icon of balloon</param>
        void ShowMessage(string title, string msg, Icon icon);

        /// <summary>
        /// The balloon's position and size are recalculated through this call.
        /// </summary>
        void CalcluatePostionAndSize();

        string Tooltip { get; set; }

        ContextMenuStrip ContextMenuItems { get; set; }
    }
}
