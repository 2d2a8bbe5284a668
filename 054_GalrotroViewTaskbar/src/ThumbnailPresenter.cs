/*
 * Manages two thumbnail toolbar buttons, one on the standard window handle and one on the advanced
 * handle, plus a tabbed thumbnail preview. InitializeThumbnail creates each button once; after
 * that, AddThumbnail only changes the icon and tooltip on both buttons. ShowThumbnail and
 * HideThumbnail switch button visibility and the performTool flag that decides whether a click
 * runs the stored IJumpListTool command. MakeIcon turns images into icons by drawing them centered
 * with their aspect ratio kept. The balloon timer only tears itself down, after 2 s or earlier
 * when the thumbnail is activated.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Taskbar;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.View.Taskbar
{
    /// <summary>
    /// ThumbNailPresenter
    /// </summary>
    internal class ThumbnailPresenter
    {
        #region members

        private Timer balloonTimer;

        private ThumbnailToolBarButton stdConnectButton;
        private ThumbnailToolBarButton advConnectButton;

        private IJumpListTool jumplistTool;

        #endregion

        /// <summary>
        /// Starts true; while false, button clicks are ignored even if a button has been made
        /// visible again.
        /// </summary>
        private bool performTool;
        #region constructor
        internal ThumbnailPresenter()
        {
            balloonTimer = null;
            performTool = true;
        }

        #endregion

        #region internal methods
        /// <summary>
        /// Add balloon in the thumnail.
        /// </summary>
        ///<param name="icon"></param>
        internal void AddBalloonThumbnail(IntPtr handle, Icon icon)
        {
            // icon.Handle is read here, so a null icon throws.
            var tabbedThumbnail = new TabbedThumbnail(handle, icon.Handle);

            TaskbarManager.Instance.TabbedThumbnail.AddThumbnailPreview(tabbedThumbnail);

            balloonTimer = new Timer();
            balloonTimer.Interval = 2000;
            balloonTimer.Tick += OnIconTimerTick;
            balloonTimer.Enabled = true;

            // Activation runs the same teardown early; its null check makes the later timer tick
            // do nothing.
            tabbedThumbnail.TabbedThumbnailActivated +=
                (sender, e) => OnIconTimerTick(sender, e);
        }

        /// <summary>
        /// Adding the thumbnail toolbar to the taskbar.
        /// </summary>
        /// <param name="stdHandle"></param>
        /// <param name="advHandle"></param>
        /// <param name="displayImage"></param>
        /// <param name="text"></param>
        /// <param name="tool"></param>
        internal void InitializeThumbnail(IntPtr stdHandle, IntPtr advHandle, Image displayImage, String text, IJumpListTool tool)
        {
            Icon defaultIcon = null;

            // The icon and the tool are taken only while a button is still missing, so later calls
            // with a different image or tool change nothing.
            if (stdConnectButton == null || advConnectButton == null)
            {
                // displayImage must not be null here, because its Width is read before MakeIcon's
                // own null check.
                defaultIcon = MakeIcon(displayImage, displayImage.Width, displayImage.Height);
                jumplistTool = tool;
            }

            if (stdConnectButton == null)
            {
                // Both buttons share the same Icon instance and the same click handler.
                stdConnectButton = new ThumbnailToolBarButton(defaultIcon, text) { Enabled = true, Visible = true, IsInteractive = true };
                stdConnectButton.Click += ThumbnailButtonAction;
                TaskbarManager.Instance.ThumbnailToolBars.AddButtons(stdHandle, stdConnectButton);
            }

            if (advConnectButton == null)
            {
                advConnectButton = new ThumbnailToolBarButton(defaultIcon, text) { Enabled = true, Visible = true, IsInteractive = true };
                advConnectButton.Click += ThumbnailButtonAction;
                TaskbarManager.Instance.ThumbnailToolBars.AddButtons(advHandle, advConnectButton);
            }
        }

        /// <summary>
        /// Show the toolbar buttons
        /// </summary>
        internal void ShowThumbnail()
        {
            performTool = true;
            SwitchVisibility(true);
        }

        /// <summary>
        /// Hide the toolbar buttons
        /// </summary>
        internal void HideThumbnail()
        {
            performTool = false;
            SwitchVisibility(false);
        }

        /// <summary>
        /// Overloaded to add the image control inside the same parameter
        /// </summary>
        /// <param name="image"></param>
        /// <param name="displayText"></param>
        internal void AddThumbnail(Image image, string displayText)
        {
            // Converts the image at its own pixel size; a null image throws on image.Width.
            Icon icon = MakeIcon(image, image.Width, image.Height);
            AddThumbnail(icon, displayText);
        }

        internal void AddThumbnail(Icon icon, string displayText)
        {
            try
            {
                // Before InitializeThumbnail this does nothing; afterwards it also makes hidden
                // buttons visible again, while performTool keeps its current value.
                if (stdConnectButton != null)
                {
                    stdConnectButton.Icon = icon;
                    stdConnectButton.Tooltip = displayText;
                    if (!stdConnectButton.Visible)
                        stdConnectButton.Visible = true;
                }

                if (advConnectButton != null)
                {
                    advConnectButton.Icon = icon;
                    advConnectButton.Tooltip = displayText;
                    if (!advConnectButton.Visible)
                        advConnectButton.Visible = true;
                }
            }
            catch (Exception)
            { //to prevent taskbar exceptions of the winapicode pack .net framework
            }

        }

        #endregion

        /// <summary>
        /// Switch the visibility of the the toolbar buttons (show/hide)
        /// </summary>
        /// <param name="show"></param>
        private void SwitchVisibility(bool show)
        {
            // Null checks allow calls before the buttons exist.
            if (stdConnectButton != null)
                stdConnectButton.Visible = show;

            if (advConnectButton != null)
                advConnectButton.Visible = show;
        }

        /// <summary>
        /// Icon staff
        /// </summary>
        /// <param name="img"></param>
        /// <param name="width"></param>
        /// <param name="hight"></param>
        /// <returns></returns>
        private static Icon MakeIcon(Image img, int width, int hight)
        {
            if (img == null)
                return null;
            // The canvas uses the requested size; callers pass the image's own width and height.
            var bmp = new Bitmap(width, hight);
            Graphics g = Graphics.FromImage(bmp);

            //calcualte offest x and y for caneterd drawing
            int offsetX, offsetY, offsetWidth, offsetHeight;
            // Square images fill the whole canvas.
            if (img.Height == img.Width)
            {
                offsetY = offsetX = 0;
                offsetWidth = width;
                offsetHeight = hight;
            }
            else
            {
                // For a 32×16 image on a 32×16 canvas the factor is 2, so it is drawn 32×8 at
                // offsetY 4; a 16×32 image gives factor 0.5 and is drawn 8×32 at offsetX 4.
                float widthToHeightFactor = ((float)img.Width / img.Height);
                if (widthToHeightFactor > 1)
                {
                    offsetWidth = width;
                    offsetHeight = (int)(hight / widthToHeightFactor);
                    offsetX = 0;
                    offsetY = (hight - offsetHeight) / 2;
                }
                else
                {
                    offsetWidth = (int)(width * widthToHeightFactor);
                    offsetHeight = hight;
                    offsetY = 0;
                    offsetX = (width - offsetWidth) / 2;
                }
            }
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(img, offsetX, offsetY, offsetWidth, offsetHeight);
            g.Flush();

            // GetHicon creates a native icon handle from the bitmap, which Icon.FromHandle wraps.
            return Icon.FromHandle(bmp.GetHicon());
        }

        /// <summary>
        /// Defines the delegate for thumbnail button events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThumbnailButtonAction(object sender, ThumbnailButtonClickedEventArgs e)
        {
            // Clicks made while the buttons are hidden are dropped.
            if (!performTool)
                return;
            // Uses the tool stored by the first InitializeThumbnail call.
            jumplistTool.PerformJumpListCommand();
        }

        private void OnIconTimerTick(object sender, EventArgs e)
        {
            try
            {
                // The null check makes the teardown run only once, whether the tick or the
                // activation comes first.
                if (balloonTimer == null)
                    return;

                balloonTimer.Enabled = false;
                balloonTimer.Tick -= OnIconTimerTick;
                balloonTimer.Dispose();
                balloonTimer = null;
            }
            catch (Exception)
            { //to prevent taskbar exceptions of the winapicode pack .net framework
            }

        }

    }
}
