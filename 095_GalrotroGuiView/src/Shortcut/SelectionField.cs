using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.Gui.View.Shortcut
{
    /// <summary>
    /// One field of the shortcut settings dialogs: a caption above a text box, with a Browse
    /// button beside it that stays hidden until the dialog shows it.
    /// </summary>
    internal sealed class SelectionField : UserControl
    {
        private readonly Label caption;
        private readonly TextBox textBox;

        /// <summary>
        /// Raised whenever the text of the field changes.
        /// </summary>
        internal event EventHandler Contentchanged;

        internal SelectionField(string captionText)
        {
            AutoSize = true;
            caption = new Label { Text = captionText, AutoSize = true, Location = new Point(0, 0) };
            textBox = new TextBox { Location = new Point(0, caption.PreferredHeight + 3) };
            Browse = new Button { Visible = false, AutoSize = true };
            textBox.TextChanged += (sender, e) =>
                {
                    var handler = Contentchanged;
                    if (handler != null)
                    {
                        handler(this, e);
                    }
                };
            Controls.AddRange(new Control[] { caption, textBox, Browse });
        }

        internal Button Browse { get; private set; }

        internal string Content
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        internal int MaxLength
        {
            get { return textBox.MaxLength; }
            set { textBox.MaxLength = value; }
        }

        /// <summary>
        /// Size of the text box; the Browse button, when shown, sits below its right end.
        /// </summary>
        internal Size ContentSize
        {
            get { return textBox.Size; }
            set
            {
                textBox.Size = value;
                Browse.Location = new Point(textBox.Right - Browse.Width, textBox.Bottom + 3);
            }
        }

        internal void SetFocus()
        {
            textBox.Focus();
        }
    }
}
