using System.Windows.Forms;

namespace Galrotro.Gui.View.Options
{
    /// <summary>
    /// One titled group of an option page: the caption (Text) above a panel that holds the group's
    /// content control and grows and shrinks with it.
    /// </summary>
    public class OptionGroup : UserControl
    {
        private readonly Label caption;
        private readonly Panel contentPanel;

        public OptionGroup()
        {
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            contentPanel = new Panel { Dock = DockStyle.Top, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            caption = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 24, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
            // Dock order follows reverse addition: the caption stays above the content.
            Controls.Add(contentPanel);
            Controls.Add(caption);
        }

        public override string Text
        {
            get { return caption.Text; }
            set { caption.Text = value; }
        }

        public Panel ContentPanel
        {
            get { return contentPanel; }
        }

        /// <summary>
        /// Puts the control into the group in place of any earlier content.
        /// </summary>
        public void SetContentControl(Control control)
        {
            contentPanel.Controls.Clear();
            control.Dock = DockStyle.Top;
            contentPanel.Controls.Add(control);
        }
    }
}
