/*
 * Windows taskbar integration built on ITaskBarProgressBar and ITaskBarRemoteAccess. It manages
 * thumbnails made from images or icons, overlay icons, and a jump list generated from a ToolStrip.
 * It also provides a balloon view and thumbnail adjustment from an IService. StartProgram and
 * AdjustJumpList are events raised toward callers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Common
{
    public interface ITaskBar : ITaskBarProgressBar
    {               
        /// <summary>
        /// Binds a window handle, display image, text and IJumpListTool in one call.
        /// </summary>
        void InitializeThumbnail(IntPtr handle, Image displayImage, string text, IJumpListTool tool);

        void AddThumbnail(Image image, string displayText);

        void HideThumbnail();

        void ShowThumbnail();

        void AddThumbnail(Icon icon, string displayText);

        void AddBalloonThumbnail(IntPtr handle, Icon image);

        /// <summary>
        /// Builds the jump list from the given menu and returns a bool result.
        /// </summary>
        bool GenerateJumpList(ToolStrip contextMenu);

        void RemoveJumpList();

        void SetOverlayIcon(Image overlay);

        void SetOverlayIcon(Icon overlay);                

        bool IsPlatformSupported { get; }

        IntPtr ViewHandle { get; set; }

        IBalloonView BalloonView { get; }

        void IndicateSwitching();

        ToolStrip JumpListContainer { get; set; }

        event EventHandler StartProgram;

        void AdjustThumbnail(IService service, ToolStripMenuItem item);

        event MisaliaAction AdjustJumpList;
    }
}
