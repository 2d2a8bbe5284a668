/*
 * Adds an approximate-figures disclaimer and, when the usage has an online bill, an underlined
 * link beneath the usage bar of the base usage control. InitializeComponent creates both labels.
 * The constructor then calls CalculatePositions, which relies on those labels, to enlarge the
 * control and centre them horizontally within the usage area. Clicking the link raises
 * OnlineBillSelected with the shown usage.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.View.Shared;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Usage
{
    internal sealed class MobileUsageControl : UsageControl
    {
        // Vertical distance that at least should be between the bottom of the usage bar and the
        // bottom of the usage control. This distance includes the (approx) indicator.
        private const int DefaultUsageMargin = 5;

        #region Fields
        private static readonly UserInterfaceLog Logger = UserInterfaceLog.GetLogger();

        private Label labelDisclaimer;
        private LinkLabel labelOnlineBill;
        #endregion

        #region Events

        internal event Action<IUsage> OnlineBillSelected;

        #endregion

        #region ctor

        /// <summary>
        /// Constructs a new instance of <see cref="MobileUsageControl"/>.
        /// </summary>
        /// <param name="usage">The usage object that this <see cref="MobileUsageControl"/> needs to visualise</param>
        internal MobileUsageControl(IUsage usage, SizeF guiScaleFactor, IL2CoreGuiSeparation coreGuiSeparation)
            : base(usage, guiScaleFactor, coreGuiSeparation)
        {
            CalculatePositions();
        }
        #endregion

        #region Methods

        /// <summary>
        /// The link text falls back to the resource string when the profile value is null or empty.
        /// Clicks on the disclaimer are passed to the base OnMouseClick, so they act like clicks on
        /// the control itself.
        /// </summary>
        protected override void InitializeComponent()
        {
            SuspendLayout();
            base.InitializeComponent();
            labelDisclaimer = new AntiAliasedLabel
                {
                    AutoSize = true,
                    Font = Appearance.Fonts.Small,
                    ForeColor = Appearance.ForeColor,
                    TabIndex = 0,
                    Text = Strings.ApproxFigures,
                    TextAlign = ContentAlignment.MiddleCenter,
                    BackColor = Appearance.ControlBackColor,
                    MaximumSize = new Size(DefaultWidth, 0)
                };
            labelDisclaimer.MouseClick += (sender, e) =>
            {
                base.OnMouseClick(e);
            };

            string onlineBillText = coreGuiSeparation.OpcoProfileDisplayOnlineBill;
            if (String.IsNullOrEmpty(onlineBillText))
            {
                onlineBillText = Strings.ViewOnlineBill;
            }
            labelOnlineBill = new AntiAliasedLinkLabel
                {
                    AutoSize = true, 
                    Font = Appearance.Fonts.Small,
                    ForeColor = Appearance.ForeColor,
                    ActiveLinkColor = Appearance.ForeColor,
                    DisabledLinkColor = Appearance.ForeColor,
                    LinkColor = Appearance.ForeColor,
                    VisitedLinkColor = Appearance.ForeColor,
                    LinkBehavior = LinkBehavior.AlwaysUnderline,
                    LinkVisited = false,
                    BackColor = Appearance.ControlBackColor,
                    Text = onlineBillText,
                    TextAlign = ContentAlignment.MiddleCenter,
                    MaximumSize = new Size(DefaultWidth, 0)
                };
            labelOnlineBill.LinkClicked += OnlineBillClicked;

            Controls.AddRange(new Control[] { labelDisclaimer, labelOnlineBill});
            ResumeLayout(false);
            PerformLayout();
        }

        private void CalculatePositions()
        {
            // Example: with a disclaimer 13 high and a visible link 13 high, the control grows by
            // 10 + 13 + 5 + 13 = 41 pixels.
            int height = 10 + labelDisclaimer.Height;
            const int verticalDistance = 5;
            if (!string.IsNullOrEmpty(Usage.OnlineBill))
            {
                labelOnlineBill.Visible = true;
                height += verticalDistance + labelOnlineBill.Height;
            }
            else
            {
                labelOnlineBill.Visible = false;
            }

            Size = new Size(Width, Height + height);

            // The disclaimer starts 5 pixels below the usage bar, and the link starts another 5
            // pixels below the disclaimer.
            int disclaimerTop = DefaultHeight + DefaultTop + DefaultUsageMargin;
            labelDisclaimer.Location = new Point(DefaultLeft + (DefaultWidth - labelDisclaimer.Width) / 2, disclaimerTop);
            labelOnlineBill.Location = new Point(DefaultLeft + (DefaultWidth - labelOnlineBill.Width) / 2, disclaimerTop + labelDisclaimer.Height + DefaultUsageMargin);
        }

        /// <summary>
        /// Handler exceptions are logged at Info level and swallowed, so they do not escape the
        /// link click; nothing happens when there is no subscriber.
        /// </summary>
        private void OnlineBillClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (this.OnlineBillSelected != null)
                {
                    this.OnlineBillSelected(this.Usage);
                }
            }
            catch (Exception ex)
            {
                MobileUsageControl.Logger.Log(TraceLevel.Info, ex);
            }
        }
        #endregion
    }
}
