using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using Microsoft.WindowsAPICodePack.Taskbar;

namespace Galrotro.View.Taskbar
{
    /// <summary>
    /// Handles the logic pertaining to the overlay on the icon in the taskbar.
    /// </summary>
    internal class OverlayPresenter
    {
        #region Properties

        private Icon OverlayIcon { get; set; }

        #endregion

        #region Events
        private event Action ShowOverlayIcon;
        #endregion

        #region Public methods
        internal void IndicateSwitching()
        {
            // Copied to a local so that an unsubscribe between the null check and the call cannot
            // cause a null invoke.
            Action showOverlayIcon = ShowOverlayIcon;
            if (showOverlayIcon != null)
                showOverlayIcon();
        }

        internal void SetOverlayIcon(Image overlay)
        {
            Icon convertImageToIcon = ConvertImageToIcon(overlay);
            SetOverlayIcon(convertImageToIcon);
        }

        /// <summary>
        /// overlay must not be null; it is dereferenced for the accessibility text.
        /// </summary>
        internal void SetOverlayIcon(Icon overlay)
        {
            this.OverlayIcon = overlay;
            TaskbarManager.Instance.SetOverlayIcon(overlay, overlay.ToString());
        }
        #endregion
        /// <summary>
        /// Returns a new balloon view showing the overlay icon, or null when no overlay icon is set.
        /// </summary>
        internal BalloonView BalloonView
        {
            // Each read builds a new form, which the caller owns and must dispose.
            get { return this.OverlayIcon == null ? null : new BalloonView(this.OverlayIcon); }
        }

        /// <summary>
        /// img must not be null. The icon is built from the in-memory encoded data before the
        /// stream is disposed.
        /// </summary>
        private static Icon ConvertImageToIcon(Image img)
        {
            Icon returnValue;
            using (Stream memoryStream = new MemoryStream())
            {
                img.Save(memoryStream, ImageFormat.Icon);
                memoryStream.Position = 0;
                returnValue = new Icon(memoryStream);
            }
            return returnValue;
        }
    }
}
