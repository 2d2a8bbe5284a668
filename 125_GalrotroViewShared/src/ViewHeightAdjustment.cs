using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Sizes the form to the toolbar plus stacked controls plus the active view, clamped to the
    /// scaled display limits.
    /// </summary>
    public sealed class ViewHeightAdjustment
    {
        private bool wasMinimized;
        public bool IsResizeInProgess { get; private set; }

        private readonly Form form;
        private readonly IDisplayResolution displayDimensions;
        private int lastViewHeight;
        private readonly Toolbar toolbar;

        /// <summary>
        /// Base character cell the scale factors are measured against; it must match the
        /// AutoScaleDimensions set on the form.
        /// </summary>
        SizeF myScaleDimensions = new SizeF(6, 13);
        private Rectangle currentScreenBounds;

        private readonly List<Control> stackedControls;

        public ViewHeightAdjustment(
            IDisplayResolution displayResolution, Form form, Toolbar toolbar, params Control[] userControls )
        {
            this.form = form;
            this.displayDimensions = displayResolution;
            this.toolbar = toolbar;
            this.stackedControls = new List<Control>(userControls);
            InitializeSize();
            ResetLastViewHeight();
        }

        public void ResetLastViewHeight()
        {
            lastViewHeight = -1;
        }

        private void InitializeSize()
        {
            Screen screen = Screen.FromControl(form);
            // Sizing and scaling happen only on first use and when the form moves to a screen with
            // different bounds; every AdjustHeight call passes through here.
            if (currentScreenBounds == screen.Bounds)
                return;

            currentScreenBounds = screen.Bounds;
            displayDimensions.InitializeMaximalDisplaySize(screen);
            form.AutoScaleDimensions = new SizeF(6, 13);
            form.AutoScaleMode = AutoScaleMode.Font;
            form.AutoSize = false;
            form.AutoScroll = false;

            // Calculate screen scaling factors due to high dpi resolutions. 
            // form.WindowsFont.SizeInPoints gives a good approximation for the 
            // font used for ToolStripMenus, it does not decide on the actual 
            // size of it, though! All user info and tooltips will show this font. 
            // All controls (textboxes, labels, buttons, etc. on the windows form
            // use WindowsFormsSettings.DefaultFont instance.
            //
            // WindowsFormsSettings.FontManager -> InitDefaultFonts(FontStyle fontStyle)
            //  "for (; num > 4f && (num >= 15f || (double)((HorzRes * VertPixelsPerInch * 72) / (SystemSettings.VertSize * 1080)) >= 14.85); num -= 0.25f)"
            // SystemSettings -> VertSize is automatically detected via system API is not seting to the correct value
            //  "fontdialog.Font = SystemGlobals.CaptionFont;"
            // SystemGlobals -> CaptionFont activates SystemParametersInfo-Call 
            //  "SystemParametersInfoStaticGet( m_NONCLIENTMETRICS.lfCaptionFont, uiParam, out str );"
            //
            // We calculate replacement scaling factors based on the native chars width and height (6, 13)
            // relative to the current width and height.
            //
            // Be aware that InitializeMaximalDisplaySize obtains width and height independantly, 
            // thats due to the questionable design of Adaptive and Bestrate views.
            //
            float scaleH = form.CurrentAutoScaleDimensions.Height / myScaleDimensions.Height;
            // At 96 DPI the current dimensions equal 6 by 13, giving a factor of 1; a font scaled
            // to 7.5 by 16.25 gives 1.25 in both directions.
            float scaleW = form.CurrentAutoScaleDimensions.Width / myScaleDimensions.Width;

            displayDimensions.GuiScaleFactor = new SizeF(scaleW, scaleH);

            // Scaling Height
            displayDimensions.Height    = (int)(displayDimensions.Height    * displayDimensions.GuiScaleFactor.Height);
            displayDimensions.Width     = (int)(displayDimensions.Width     * displayDimensions.GuiScaleFactor.Width);
            displayDimensions.MaxHeight = (int)(displayDimensions.MaxHeight * displayDimensions.GuiScaleFactor.Height);
            displayDimensions.MinHeight = (int)(displayDimensions.MinHeight * displayDimensions.GuiScaleFactor.Height);
            
            var s = new Size(displayDimensions.Width, displayDimensions.MaxHeight);
            SetAllSizes(s);

            form.FormBorderStyle = FormBorderStyle.Sizable;
            form.WindowState = FormWindowState.Normal;
        }

        public void AdjustHeight(
            IPresenter presenter,
            bool forceResize)
        {
            InitializeSize();
            if (presenter == null)
                return;

            AdjustHeight(presenter.ContentControl, forceResize);
        }

        public void AdjustHeight(
            Control activeControl,
            bool forceResize)
        {
            InitializeSize();

            switch (form.WindowState)
            {
                case FormWindowState.Minimized:
                    wasMinimized = true;
                    break;

                case FormWindowState.Normal:
                case FormWindowState.Maximized:
                    // The first Normal or Maximized call after a minimize only clears the flag and
                    // skips resizing.
                    if (wasMinimized)
                    {
                        wasMinimized = false;
                        break;
                    }

                    // Skips resizing when the active view's height is the same as last time,
                    // unless forced; ResetLastViewHeight sets -1 so the next call always resizes.
                    if (lastViewHeight == activeControl.Height && !forceResize)
                        return;
                    lastViewHeight = activeControl.Height;
                    int calculatedHeight = CalculateRequiredHeight(activeControl);

                    var s = new Size(displayDimensions.Width, calculatedHeight);
                    SetAllSizes(s);
                    break;
            }
        }

        private int CalculateRequiredHeight(Control activeControl)
        {
            // Form margin height plus two pixels of slack on top of the summed control heights.
            int padding = (form.Margin.Size.Height + 2);

            int stackedHeight = (toolbar != null) ? toolbar.Height : 0;
            // Every stacked control counts even when hidden, since only Height is read.
            stackedControls.ForEach(c => stackedHeight += c.Height);

            return stackedHeight + activeControl.Height + padding;
        }

        /// <summary>
        /// Caps the bottom edge at MaxHeight, then raises the height to at least MinHeight, so
        /// MinHeight wins when both apply. E.g. Top 600, MaxHeight 700, request 300 becomes 100,
        /// and a MinHeight of 200 makes it 200, returned as 201.
        /// </summary>
        private int EnsureHeightInDimensions(int requestedNewTotalHeight)
        {
            var newBottom = form.Top + requestedNewTotalHeight;
            if (newBottom > displayDimensions.MaxHeight)
            {
                requestedNewTotalHeight = displayDimensions.MaxHeight - form.Top;
                UserInterfaceLog.GetLogger().Log(TraceLevel.Verbose,
                    "ViewHeightAdjustment: Bottom below display: {0}",
                    requestedNewTotalHeight);
            }

			if (requestedNewTotalHeight < displayDimensions.MinHeight)
            {
				requestedNewTotalHeight = displayDimensions.MinHeight;
                UserInterfaceLog.GetLogger().Log(TraceLevel.Verbose,
                    "ViewHeightAdjustment: Requested height adjusted: {0}",
					requestedNewTotalHeight);
            }
			return requestedNewTotalHeight + 1; //seems some controls does not apply the final height, so let's add 1 as a work-around
        }

        private void SetAllSizes(Size size)
        {
            // The comparison uses the unclamped height, while the form ends up one pixel taller
            // than the clamped value.
            if (size.Height == form.Size.Height)
                return;

            int finalHeight = EnsureHeightInDimensions(size.Height);
            size = new Size(size.Width, finalHeight);

            UserInterfaceLog.GetLogger().Log(TraceLevel.Verbose, "ViewHeightAdjustment: Requested New size: {0}", size);

            // Readers can check this flag to ignore size events raised by the assignments below.
            IsResizeInProgess = true;

            // Maximum and minimum are set equal before Size so the user cannot resize the window
            // and Size is not clamped by old limits.
            form.MaximumSize = size;
            form.MinimumSize = size;
            form.Size = size;

            IsResizeInProgess = false;

            UserInterfaceLog.GetLogger().Log(TraceLevel.Verbose, "ViewHeightAdjustment: Real New size: {0}", form.Size);
        
            if (form.Size.Height < displayDimensions.MinHeight)
            {
                UserInterfaceLog.GetLogger().Log(TraceLevel.Warning,
                    "ViewHeightAdjustment: Adjustment not correct: {0}!={1}", size, form.Size);
                UserInterfaceLog.GetLogger().Log(TraceLevel.Warning, Environment.StackTrace);
            }
        }
    }
}
