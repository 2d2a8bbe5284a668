/*
 * Builds a fixed layout in code, with a 32-pixel icon at the top left and a label to its right.
 * The Image and Text properties pass straight through to those two child controls.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.Gui.View.Options
{
    /// <summary>
    /// Head of an option page: the page's icon and, beside it, its title (Text).
    /// </summary>
    public class OptionPageHeader : UserControl
    {
        private readonly PictureBox icon;
        private readonly Label title;

        public OptionPageHeader()
        {
            // Zoom scales any image to fit the 32 by 32 box while keeping its aspect ratio.
            // TabStop false keeps keyboard focus off the icon.
            icon = new PictureBox { Location = new Point(10, 10), Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.Zoom, TabStop = false };
            // X 52 leaves a 10-pixel gap after the icon (10 + 32 + 10).
            title = new Label { AutoSize = true, Location = new Point(52, 18), TextAlign = ContentAlignment.MiddleLeft };
            Controls.Add(icon);
            Controls.Add(title);
        }

        [Browsable(true)]
        public Image Image
        {
            get { return icon.Image; }
            set { icon.Image = value; }
        }

        [Browsable(true)]
        public override string Text
        {
            get { return title.Text; }
            set { title.Text = value; }
        }
    }
}
