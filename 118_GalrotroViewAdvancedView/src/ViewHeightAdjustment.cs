using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.View;

using Toolbar = Galrotro.View.Shared.Toolbar;

namespace Galrotro.View.AdvancedView
{
    /// <summary>
    /// Sizes the advanced window for the display's DPI and fits its height to toolbar, title,
    /// branding, shortcuts and content, keeping width fixed.
    /// </summary>
    internal sealed class ViewHeightAdjustment
    {
        #region Private members

        private bool wasMinimized;

        private readonly Form form;
        private readonly IDisplayResolution displayDimensions;
        private int lastViewHeight;
        private readonly Toolbar toolbar;
        private readonly IUserControl titleView;
        private readonly IUserControl brandingView;
        private readonly IUserControl shortcutsView;

        #endregion

        #region Public members

        public bool IsResizeInProgess { get; private set; }

        #endregion

        private readonly SizeF myScaleDimensions = new SizeF(6, 13);

        #region Constructor

        /// <summary>
        /// Save the UI elements we are interested in and then attach to their size-changed events.
        /// </summary>
        public ViewHeightAdjustment(
            IDisplayResolution displayResolution, 
            Form form, 
            Toolbar toolbar,
            IUserControl titleView, 
            IUserControl brandingView, 
            IUserControl shortcutsView)
        {
            this.form = form;
            displayDimensions = displayResolution;
            this.toolbar = toolbar;
            this.titleView = titleView;
            this.brandingView = brandingView;
            this.shortcutsView = shortcutsView;

            ResetLastViewHeight();
        }

        #endregion

        #region ResetLastViewHeight

        /// <summary>
        /// Resets the last view height for the current view.
        /// </summary>
        public void ResetLastViewHeight()
        {
            // -1 never equals a real control height, so the next AdjustHeight always resizes.
            lastViewHeight = -1;
        }

        #endregion

        #region InitializeSize

        /// <summary>
        /// This method does not use the user's last saved size, but calculates a 
        /// new one to ensure proper sizing and positioning. If the user still prefers his last saved size, 
        /// it will be loaded from the options later in the application startup cycle.
        /// </summary>
        public void InitializeSize()
        {
            form.AutoScaleDimensions = new SizeF(myScaleDimensions.Width, myScaleDimensions.Height);
            form.AutoScaleMode = AutoScaleMode.Font;
            form.AutoSize = false;
            form.AutoScroll = false;

            displayDimensions.InitializeMaximalDisplaySize(Screen.FromControl(form));

            // Only runs when the font scale differs from the 6x13 design base; e.g. 7x15 gives
            // factors 7/6 and 15/13, and a 300 px width becomes 350.
            if (myScaleDimensions != form.CurrentAutoScaleDimensions)
            {
                var currentFormHeightScaleFactor = form.CurrentAutoScaleDimensions.Height/myScaleDimensions.Height;
                var currentFormWidthScaleFactor = form.CurrentAutoScaleDimensions.Width/myScaleDimensions.Width;

                displayDimensions.GuiScaleFactor = new SizeF(currentFormWidthScaleFactor, currentFormHeightScaleFactor);

                // The casts truncate, so scaled values can be up to one pixel short.
                displayDimensions.Height = (int) (displayDimensions.Height*displayDimensions.GuiScaleFactor.Height);
                displayDimensions.Width = (int) (displayDimensions.Width*displayDimensions.GuiScaleFactor.Width);
                displayDimensions.MaxHeight = (int) (displayDimensions.MaxHeight*displayDimensions.GuiScaleFactor.Height);
                displayDimensions.MinHeight = (int) (displayDimensions.MinHeight*displayDimensions.GuiScaleFactor.Height);
            }

            // Starts at the maximum allowed height; AdjustHeight later shrinks it to the content.
            var size = new Size(displayDimensions.Width, displayDimensions.MaxHeight);
            SetAllSizes(size);

            form.FormBorderStyle = FormBorderStyle.Sizable;
            form.WindowState = FormWindowState.Normal;
        }

        #endregion

        #region CalculateRequiredHeight

        /// <summary>
        /// Calculate the height the float window should have, based on toolbar size, view-title size, content size, etc.
        /// </summary>
        public int CalculateRequiredHeight(IPresenter presenter)
        {
            if (presenter == null)
            {
                throw new ArgumentNullException("presenter");
            }

            // Two extra pixels are added to the form's vertical margin.
            var totalBorderSpace = form.Margin.Size.Height + 2;
            return toolbar.Height +
                   titleView.UserControl.Height +
                   brandingView.UserControl.Height +
                   shortcutsView.UserControl.Height +
                   presenter.ContentControl.Height +
                   totalBorderSpace;
        }

        #endregion

        #region AdjustHeight

        /// <summary>
        /// As a general rule, we want to auto-size float window height,  while keeping the width constant.
        /// </summary>
        /// <param name="presenter"> </param>
        /// <param name="forceResize"> </param>
        public void AdjustHeight(IPresenter presenter, bool forceResize)
        {
            if (presenter == null)
            {
                return;
            }

            switch (form.WindowState)
            {
                case FormWindowState.Minimized:
                    // The first adjustment after restoring from minimized is skipped, so restoring
                    // keeps the size the window had.
                    this.wasMinimized = true;
                    break;
                case FormWindowState.Maximized:
                case FormWindowState.Normal:
                    if (this.wasMinimized)
                    {
                        this.wasMinimized = false;
                        return;
                    }

                    // Skips work while the content height is unchanged, unless the caller forces a
                    // resize.
                    if (this.lastViewHeight == presenter.ContentControl.Height && !forceResize)
                    {
                        return;
                    }

                    // Recorded before clamping, so the comparison above is against the raw content
                    // height, not the final window height.
                    this.lastViewHeight = presenter.ContentControl.Height;
                    var newHeight = CalculateRequiredHeight(presenter);

                    newHeight = EnsureHeightInDimensions(newHeight);

                    var size = new Size(displayDimensions.Width, newHeight);
                    SetAllSizes(size);
                    break;
            }
        }

        /// <summary>
        /// Ensures that the given height is within the minimum and maximum height of the dimensions.
        /// </summary>
        /// <param name="requestedNewTotalHeight"></param>
        private int EnsureHeightInDimensions(int requestedNewTotalHeight)
        {
            // overlap if resize like this
            var resultingTotalHeight = this.form.Top + requestedNewTotalHeight;
            // The minimum takes precedence; a height below it is never checked against the
            // maximum.
            if (requestedNewTotalHeight < displayDimensions.MinHeight)
            {
                requestedNewTotalHeight = displayDimensions.MinHeight;
            }
            else if (resultingTotalHeight > displayDimensions.MaxHeight)
            {
                /*
                 * shrink size to ensure that float bar elements are still visible
                 */

                requestedNewTotalHeight = displayDimensions.MaxHeight - this.form.Top;
            }

            // One pixel is added after clamping, so the result can exceed MaxHeight - Top by one.
            return requestedNewTotalHeight + 1;
        }

        #endregion

        #region SetAllSizes

        private void SetAllSizes(Size size)
        {
            // Only height is compared, so a width change alone never reaches the form.
            if (size.Height == this.form.Size.Height)
            {
                return;
            }

            // Set while the sizes change so resize handlers can tell this from a user resize.
            this.IsResizeInProgess = true;

            // Equal minimum and maximum sizes pin the window to exactly this size, so the user
            // cannot drag it larger or smaller.
            this.form.MaximumSize = size;
            this.form.MinimumSize = size;
            this.form.Size = size;

            this.IsResizeInProgess = false;
        }

        #endregion
    }
}
