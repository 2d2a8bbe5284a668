using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Resources;

namespace Galrotro.View.StandardView
{
    internal sealed partial class View
    {
        /// <summary>
        /// Stacks the title, branding, preferred connection and shortcut bar from the window's top
        /// edge, so their bounds in the panel are their bounds in the form (the painting and
        /// AddPlugin rely on that), and lets the window height follow the panel.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            tableLayoutPanel = new TableLayoutPanel();
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            tableLayoutPanel.AutoSize = true;
            tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel.BackColor = Color.Transparent;
            tableLayoutPanel.ColumnCount = 1;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, DefaultWidth));
            tableLayoutPanel.Location = new Point(0, 0);
            tableLayoutPanel.Margin = new Padding(0);
            tableLayoutPanel.Padding = new Padding(0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.RowCount = 4;
            AddRow(titleView.UserControl, 0, new Padding(1, 1, 1, 0));
            AddRow(brandingView.UserControl, 1, new Padding(BorderWidth, 0, BorderWidth, 0));
            AddRow(preferredConnectionView.UserControl, 2, new Padding(BorderWidth, 0, BorderWidth, 0));
            AddRow(shortcutsView.UserControl, 3, new Padding(1, 0, 1, 1));
            tableLayoutPanel.MouseDown += ClientMouseDown;
            tableLayoutPanel.MouseMove += ClientMouseMove;
            tableLayoutPanel.MouseUp += ClientMouseUp;
            tableLayoutPanel.Resize += ClientResize;
            // 
            // View
            // 
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            ClientSize = new Size(DefaultWidth, 400);
            Controls.Add(tableLayoutPanel);
            FormBorderStyle = FormBorderStyle.None;
            Icon = Images.MISALIA_app_icon;
            MaximizeBox = false;
            Name = "StandardView";
            StartPosition = FormStartPosition.CenterScreen;
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
            ResizeView();
        }

        private void AddRow(Control control, int row, Padding margin)
        {
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            control.Margin = margin;
            tableLayoutPanel.Controls.Add(control, 0, row);
        }
    }
}
