/*
 * Shows a modal, read-only rich-text view of the licence file with Yes and No buttons. ShowEula
 * loads the file at EulaPath if it exists and returns the dialog result: OK for Yes, and Cancel
 * for No or for closing the window.
 */
using System.IO;
using System.Windows.Forms;
using Galrotro.Resources;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Shows the operator's end-user licence agreement (the RTF file at EulaPath); OK only when the
    /// user accepts it.
    /// </summary>
    internal class frmEulaAccept : Form
    {
        private readonly RichTextBox text = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true };

        internal frmEulaAccept()
        {
            Text = "EULA";
            ClientSize = new System.Drawing.Size(520, 420);
            StartPosition = FormStartPosition.CenterScreen;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var decline = new Button { Name = "buttonDecline", Text = Strings.ButtonNo, DialogResult = DialogResult.Cancel };
            var accept = new Button { Name = "buttonAccept", Text = Strings.ButtonYes, DialogResult = DialogResult.OK };
            // In a right-to-left flow the first control added sits rightmost, so No ends up to the
            // right of Yes.
            buttons.Controls.Add(decline);
            buttons.Controls.Add(accept);
            // Escape maps to No. No accept button is set, so Enter does not accept.
            CancelButton = decline;
            Controls.Add(text);
            Controls.Add(buttons);
        }

        internal string EulaPath { get; set; }

        internal DialogResult ShowEula(IWin32Window owner)
        {
            // When the file does not exist, the box stays empty but the dialog is still shown.
            if (File.Exists(EulaPath))
                text.LoadFile(EulaPath, RichTextBoxStreamType.RichText);
            return ShowDialog(owner);
        }
    }
}
