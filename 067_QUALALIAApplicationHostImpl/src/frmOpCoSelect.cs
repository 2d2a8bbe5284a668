/*
 * Shows a modal list of the partner names read from Opcos.List, with the first name preselected.
 * After OK the caller reads SelectedOpCo.
 */
using System.Windows.Forms;
using Galrotro.Platform;
using Galrotro.Resources;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Lets the user choose the operator (partner) from the installed operator list.
    /// </summary>
    internal class frmOpCoSelect : Form
    {
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill };

        internal frmOpCoSelect()
        {
            ClientSize = new System.Drawing.Size(320, 260);
            StartPosition = FormStartPosition.CenterScreen;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var cancel = new Button { Text = Strings.ButtonCancel, DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = Strings.ButtonOK, DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // Enter picks OK and Escape picks Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(list);
            Controls.Add(buttons);
            // The names are read once, when the form is built, and are not refreshed while it is
            // open.
            foreach (var name in Opcos.List.ReadPartnerNames())
                list.Items.Add(name);
            // With no names, nothing is selected and SelectedOpCo gives null.
            if (list.Items.Count > 0)
                list.SelectedIndex = 0;
        }

        internal string SelectedOpCo
        {
            get { return list.SelectedItem as string; }
        }
    }
}
