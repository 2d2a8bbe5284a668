using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Resources;

namespace Galrotro.View.SecondaryWindows
{
    /// <summary>
    /// Lets the user pick one of several devices found. SelectedIndex is the position of the picked
    /// name in the names given, -1 with none picked; OK needs a pick.
    /// </summary>
    internal sealed class MultipleDevices : DialogFormBase
    {
        private readonly Label lblInfo;
        private readonly ListBox listBoxDevices;
        private readonly Button btnHelp;

        internal event Action<Form> HelpShouldBeDisplayed;

        internal int SelectedIndex
        {
            get { return listBoxDevices.SelectedIndex; }
        }

        internal MultipleDevices(IEnumerable<string> deviceNames)
        {
            lblInfo = new Label { AutoSize = true, Location = new Point(24, 24), MaximumSize = new Size(370, 0), Text = Strings.MultipleDevicesInfo1 };
            listBoxDevices = new ListBox { Location = new Point(24, 64), Size = new Size(370, 108), TabIndex = 0 };
            foreach (string deviceName in deviceNames)
            {
                listBoxDevices.Items.Add(deviceName);
            }
            if (listBoxDevices.Items.Count > 0)
            {
                listBoxDevices.SelectedIndex = 0;
            }
            listBoxDevices.SelectedIndexChanged += (sender, e) => btnOK.Enabled = listBoxDevices.SelectedIndex >= 0;
            listBoxDevices.DoubleClick += (sender, e) => OnOkClick(sender, e);

            btnHelp = new Button { Size = new Size(75, 23), Text = Strings.StringHelp, UseVisualStyleBackColor = true };
            btnHelp.Click += (sender, e) => OnHelpRequested();
            HelpRequested += (sender, e) => OnHelpRequested();

            btnOK.Text = Strings.ButtonOK;
            btnOK.Enabled = listBoxDevices.SelectedIndex >= 0;
            btnOK.Click += OnOkClick;
            btnCancel.Text = Strings.ButtonCancel;
            btnCancel.DialogResult = DialogResult.Cancel;

            ClientSize = new Size(418, 220);
            btnHelp.Location = new Point(ClientSize.Width - 24 - btnHelp.Width, 184);
            btnCancel.Location = new Point(btnHelp.Left - 6 - btnCancel.Width, 184);
            btnOK.Location = new Point(btnCancel.Left - 6 - btnOK.Width, 184);
            Controls.Add(lblInfo);
            Controls.Add(listBoxDevices);
            Controls.Add(btnHelp);

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.DevNewSelectTitle;
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            if (listBoxDevices.SelectedIndex < 0)
            {
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void OnHelpRequested()
        {
            var eventHandler = HelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(this);
            }
        }
    }
}
