/*
 * Holds display sizes for the GUI. The constructor and CalculateParameters both load fixed
 * defaults: 650 wide, 702 high, heights between 400 and 702, and a 1.0 scale.
 * InitializeMaximalDisplaySize replaces only MaxHeight with a screen's working-area height, so
 * calling CalculateParameters afterwards resets it to 702.
 */
using System;

using System.Windows.Forms;
using System.Drawing;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// provide display parameter
    /// </summary>
    internal sealed class DisplayResolutionProvider : IDisplayResolution
    {
        private const int DefaultMaxHeight = 702;
        private const int DefaultMinHeight = 400;
        private const int DefaultWidth = 650;
        private SizeF guiScaleFactor;

        /// <summary>
        /// As an instance field initializer, this is set before the constructor body calls
        /// CalculateDisplayDimensions, whose GuiScaleFactor setter reads it.
        /// </summary>
        private readonly SizeF DefaultScaleFactor = new SizeF(1.0F, 1.0F);


        /// <summary>
        /// constructor
        /// </summary>
        public DisplayResolutionProvider()
        {
            CalculateDisplayDimensions();
        }


        /// <summary>
        /// CalculateDisplayDimensions
        /// </summary>
        private void CalculateDisplayDimensions()
        {
            GuiScaleFactor = DefaultScaleFactor;
            Height = DefaultMaxHeight;
            MaxHeight = DefaultMaxHeight;
            MinHeight = DefaultMinHeight;
            Width = DefaultWidth;
        }

        /// <summary>
        /// Gui scale factor
        /// </summary>
        public SizeF GuiScaleFactor
        {
            get { return guiScaleFactor; }
            set
            {
                // Each dimension is clamped to at least 1.0; for example, setting (0.8, 1.25)
                // stores (1.0, 1.25).
                guiScaleFactor = new SizeF(Math.Max(DefaultScaleFactor.Width, value.Width),
                                           Math.Max(DefaultScaleFactor.Height, value.Height));
            }
        }

        /// <summary>
        /// height
        /// </summary>
        public int Height
        {
            get;
            set;
        }

        /// <summary>
        /// max height
        /// </summary>
        public int MaxHeight
        {
            get;
            set;
        }

        /// <summary>
        /// min height
        /// </summary>
        public int MinHeight
        {
            get;
            set;
        }

        /// <summary>
        /// width
        /// </summary>
        public int Width
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes the maximal display size
        /// </summary>
        /// <param name="screen">screen</param>
        public void InitializeMaximalDisplaySize(Screen screen)
        {
            using (var tracer = new Tracer(DefaultMaxHeight))
            {
                try
                {
                    // The working area leaves out taskbars and docked toolbars, so MaxHeight can
                    // be smaller than the full screen height.
                    MaxHeight = screen.WorkingArea.Height;
                    // The device name is cut to at most its first 12 characters; shorter names are
                    // used whole.
                    tracer.WriteTraceLine("Scrn Height: " + screen.WorkingArea.Height + ";isPrimary: " +
                    screen.Primary + ";Device: " + screen.DeviceName.Substring(0, Math.Min(12, screen.DeviceName.Length)) + ";MaxHeight: " + MaxHeight);
                }
                catch(Exception ex)
                {
                    // A failure is only traced; if it happens before the assignment, MaxHeight
                    // keeps its earlier value.
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Calculate parameters
        /// </summary>
        public void CalculateParameters()
        {
            CalculateDisplayDimensions();
        }
    }
}
