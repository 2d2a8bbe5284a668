/*
 * Lays out a label and a button side by side in a width-capped, auto-sizing three-column row,
 * optionally followed by a small spacer row. The constructors run Initialize first so the column
 * and row styles exist before Add places the controls.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public class GlobalWiFiTablePanel : TableLayoutPanel
    {
        public GlobalWiFiTablePanel()
        {
            Initialize();
        }

        public GlobalWiFiTablePanel(Control label, Control button, bool filler = false)
            : this()
        {
            Add(label, button, filler);
        }

        public void Add(Control label, Control button, bool filler = false)
        {
            // Clearing first means each call replaces the previously added pair.
            Controls.Clear();
            Controls.Add(label, 0, 0);
            // Column 1 stays empty and acts as the 2% gap between the label and the button.
            Controls.Add(button, 2, 0);
            if (filler)
            {
                AddFiller();
            }
        }

        private void AddFiller()
        {
            // The extra row holds a fixed 10x10 borderless label, which adds vertical space below
            // the pair.
            RowCount += 1;
            RowStyles.Add(new RowStyle());
            Controls.Add(new Label { AutoSize = false, BorderStyle = BorderStyle.None, Size = new Size(10, 10) }, 0, 1);
        }

        private void Initialize()
        {
            BackColor = Color.Transparent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // A height of 0 leaves the height unlimited, so only the width is capped.
            MaximumSize = new Size(385, 0);
            ColumnCount = 3;
            ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 54));
            ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 2));
            ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 44));
            RowCount = 1;
            RowStyles.Add(new RowStyle());
        }
    }
}
