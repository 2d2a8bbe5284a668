using System.Drawing;
using System.Windows.Forms;

namespace RalnoRen
{
    /// <summary>
    /// A message box whose caption, text and button come in the program's language.
    /// </summary>
    public class LocalisedMessageBox : Form
    {
        public LocalisedMessageBox(string caption, string text, string buttonText)
        {
            var message = new Label { Text = text, Location = new Point(12, 12) };
            message.Size = TextRenderer.MeasureText(message.Text, message.Font, new Size(360, 0), TextFormatFlags.WordBreak);
            var okButton = new Button { Text = buttonText, DialogResult = DialogResult.OK, AutoSize = true };
            Controls.Add(message);
            Controls.Add(okButton);
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            AcceptButton = okButton;
            ClientSize = new Size(384, message.Height + okButton.Height + 36);
            okButton.Location = new Point(ClientSize.Width - okButton.Width - 12, ClientSize.Height - okButton.Height - 12);
        }
    }
}
