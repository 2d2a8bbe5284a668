/*
 * Extends the usage tile with a disclaimer label and, when the usage carries an online bill value,
 * an underlined link below the progress bar. The base constructor calls the overridden
 * InitializeComponent, which builds both labels. This constructor then sizes and places them,
 * because placement needs the scaled default bounds and the labels' heights. Clicking the link
 * raises OnlineBillSelected with the tile's usage.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Galrotro.Gui.Interfaces.Common;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.View.Usage
{
    internal sealed class MobileUsageControl : UsageControl
    {
        private static readonly UserInterfaceLog Logger = UserInterfaceLog.GetLogger();

        private const int DefaultUsageMargin = 5;

        private AntiAliasedLabel labelDisclaimer;
        private AntiAliasedLinkLabel labelOnlineBill;

        #region OnlineBillSelected Event
        public event Action<IUsage> OnlineBillSelected;
        #endregion

        public MobileUsageControl(IUsage usage, SizeF guiScaleFactor)
            : base(usage, guiScaleFactor)
        {
            CalculatePositions();
        }

        #region InitializeComponent
        /// <summary>
        /// Called from the base constructor before the default bounds are scaled, so each label's
        /// MaximumSize uses the unscaled DefaultWidth. Mouse clicks on the disclaimer are forwarded
        /// to the tile itself.
        /// </summary>
        protected override void InitializeComponent()
        {
            this.SuspendLayout();
            base.InitializeComponent();

            this.labelDisclaimer = new AntiAliasedLabel();
            this.labelDisclaimer.AutoSize = true;
            this.labelDisclaimer.Font = Appearance.Fonts.Small;
            this.labelDisclaimer.ForeColor = Appearance.ForeColor;
            this.labelDisclaimer.TabIndex = 0;
            this.labelDisclaimer.Text = Galrotro.Resources.Strings.ApproxFigures;
            this.labelDisclaimer.TextAlign = ContentAlignment.MiddleCenter;
            this.labelDisclaimer.BackColor = Appearance.ControlBackColor;
            this.labelDisclaimer.MaximumSize = new System.Drawing.Size(this.DefaultWidth, 0);
            this.labelDisclaimer.MouseClick += (sender, e) =>
            {
                this.OnMouseClick(e);
            };

            this.labelOnlineBill = new AntiAliasedLinkLabel();
            this.labelOnlineBill.AutoSize = true;
            this.labelOnlineBill.Font = Appearance.Fonts.Small;
            this.labelOnlineBill.ForeColor = Appearance.ForeColor;
            this.labelOnlineBill.ActiveLinkColor = Appearance.ForeColor;
            this.labelOnlineBill.DisabledLinkColor = Appearance.ForeColor;
            this.labelOnlineBill.LinkColor = Appearance.ForeColor;
            this.labelOnlineBill.VisitedLinkColor = Appearance.ForeColor;
            this.labelOnlineBill.LinkBehavior = LinkBehavior.AlwaysUnderline;
            this.labelOnlineBill.LinkVisited = false;
            this.labelOnlineBill.BackColor = Appearance.ControlBackColor;
            this.labelOnlineBill.Text = (!string.IsNullOrEmpty(Galrotro.DataAccessor.OpcoSettings.Profile.DisplayNames.OnlineBill)) ? Galrotro.DataAccessor.OpcoSettings.Profile.DisplayNames.OnlineBill : Galrotro.Resources.Strings.ViewOnlineBill;
            this.labelOnlineBill.TextAlign = ContentAlignment.MiddleCenter;
            this.labelOnlineBill.MaximumSize = new System.Drawing.Size(this.DefaultWidth, 0);
            this.labelOnlineBill.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnlineBillClicked);

            this.Controls.AddRange(new Control[] {
				this.labelDisclaimer,
				this.labelOnlineBill});
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        #region CalculatePositions
        private void CalculatePositions()
        {
            // The tile grows by the disclaimer height plus 10, and by a further 5 plus the link
            // height when the link is shown. Example: with 13-pixel labels it grows by 23, or by
            // 41 with the link.
            Int32 size = 10 + this.labelDisclaimer.Height;
            if (String.IsNullOrEmpty(this.Usage.OnlineBill) == false)
            {
                this.labelOnlineBill.Visible = true;
                size = 5 + this.labelOnlineBill.Height + size;
            }
            else
                this.labelOnlineBill.Visible = false;

            // Size anpassen
            this.Size = new Size(this.Width, this.Height + size);

            // Positionierungen
            var up = this.DefaultHeight + this.DefaultTop + 5;
            // Both labels are centred on the bar width. Example: with left 70, width 450 and a
            // 100-pixel label, x is 70 + 175 = 245.
            this.labelDisclaimer.Location = new Point(this.DefaultLeft + ((this.DefaultWidth - this.labelDisclaimer.Width) / 2), up);
            this.labelOnlineBill.Location = new Point(this.DefaultLeft + ((this.DefaultWidth - this.labelOnlineBill.Width) / 2), up + this.labelDisclaimer.Height + 5);
        }
        #endregion

        #region OnlineBillClicked
        private void OnlineBillClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                var handler = this.OnlineBillSelected;
                if (handler != null)
                    handler(this.Usage);
            }
            catch (Exception ex)
            {
                // Exceptions thrown by subscribers are logged and swallowed, so they do not
                // propagate out of the link click.
                Logger.Log(TraceLevel.Info, ex);
            }
        }
        #endregion
    }
}
