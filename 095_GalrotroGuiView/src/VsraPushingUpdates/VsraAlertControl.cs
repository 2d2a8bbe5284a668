using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using UI = Galrotro.View.Shared.Appearance;

namespace Galrotro.Gui.View.VsraPushingUpdates
{
    /// <summary>
    /// One entry of the alerts flyout: the alert's date and title above its message, and a divider
    /// line under it when another entry follows.
    /// </summary>
    internal sealed class VsraAlertControl : UserControl
    {
        private readonly Label labelTitle;
        private readonly Label labelMessage;
        private bool isDividerVisible;

        internal VsraAlertControl(IVsraAlert alert)
        {
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = UI.BackColor;
            Padding = new Padding(5);

            labelTitle = new Label
                {
                    AutoSize = true,
                    Dock = DockStyle.Top,
                    Font = UI.Fonts.NormalBold,
                    ForeColor = UI.ForeColor,
                    Text = alert.CreationDate.ToShortDateString() + "  " + alert.Title
                };
            labelMessage = new Label
                {
                    AutoSize = true,
                    Dock = DockStyle.Top,
                    Font = UI.Fonts.Normal,
                    ForeColor = UI.ForeColor,
                    Text = alert.Message
                };
            // Dock order follows reverse addition: the title stays above the message.
            Controls.Add(labelMessage);
            Controls.Add(labelTitle);
        }

        internal bool IsDividerVisible
        {
            get { return isDividerVisible; }
            set
            {
                isDividerVisible = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Takes the width of the alerts list, so long messages wrap instead of widening it.
        /// </summary>
        protected override void OnParentChanged(System.EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent == null)
            {
                return;
            }
            var width = Parent.ClientSize.Width - Margin.Horizontal - SystemInformation.VerticalScrollBarWidth;
            MinimumSize = MaximumSize = new Size(width, 0);
            labelTitle.MaximumSize = labelMessage.MaximumSize = new Size(width - Padding.Horizontal, 0);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!isDividerVisible)
            {
                return;
            }
            using (var pen = new Pen(UI.BorderColorLight))
            {
                e.Graphics.DrawLine(pen, 0, Height - 1, Width, Height - 1);
            }
        }
    }
}
