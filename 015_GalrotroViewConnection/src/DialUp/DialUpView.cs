using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;

namespace Galrotro.View.Connection.DialUp
{
    /// <summary>
    /// The dial-up profile dialog: name, country, area code, prefix, phone number and device of a
    /// phonebook entry and its credentials. OK raises NewItem for a new entry (the presenter hides
    /// the dialog once the entry is created) and EditItem for an existing one; Settings asks for the
    /// selected device's settings.
    /// </summary>
    internal sealed class DialUpView : DialogFormBase
    {
        private readonly TextBox textName = new TextBox();
        private readonly ComboBox comboCountry = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox textAreaCode = new TextBox();
        private readonly TextBox textPrefix = new TextBox();
        private readonly TextBox textPhone = new TextBox();
        private readonly ComboBox comboDevice = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button buttonSettings = new Button { Text = Strings.QuickstartSettingsButton, AutoSize = true };
        private readonly CheckBox checkSaveCredentials = new CheckBox { Text = Strings.SaveCredentials, AutoSize = true };
        private readonly TextBox textUser = new TextBox();
        private readonly TextBox textPassword = new TextBox { UseSystemPasswordChar = true };
        private readonly TextBox textDomain = new TextBox();
        private bool editing;

        public event EventHandler NewItem;
        public event EventHandler EditItem;
        public event EventHandler Settings;

        public DialUpView(IManagedToolTipLogicModel managedToolTip)
        {
            Text = Strings.DialUpSettingsTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            comboCountry.DisplayMember = "Name";

            var table = new TableLayoutPanel { ColumnCount = 3, AutoSize = true, Location = new Point(ButtonDistance, ButtonDistance) };
            AddRow(table, Strings.SetConPrefNameString, textName, null);
            AddRow(table, "Country", comboCountry, null);
            AddRow(table, "Area code", textAreaCode, null);
            AddRow(table, "Prefix", textPrefix, null);
            AddRow(table, "Phone number", textPhone, null);
            AddRow(table, Strings.DialUpDevice, comboDevice, buttonSettings);
            AddRow(table, string.Empty, checkSaveCredentials, null);
            AddRow(table, Strings.StringUsername, textUser, null);
            AddRow(table, Strings.StringPassword, textPassword, null);
            AddRow(table, "Domain", textDomain, null);
            Controls.Add(table);
            ClientSize = new Size(table.PreferredSize.Width + 2 * ButtonDistance, table.PreferredSize.Height + 3 * ButtonDistance + btnOK.Height);

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnOK.Top = btnCancel.Top = ClientSize.Height - ButtonDistance - btnOK.Height;
            ConfigureButtons(new List<Button> { btnCancel, btnOK });
            btnOK.Click += OnOk;
            buttonSettings.Click += (sender, e) => Settings?.Invoke(this, EventArgs.Empty);
        }

        public string ProfileDialupName { get { return textName.Text; } }
        public string ProfileCountryCode { get { return (comboCountry.SelectedItem as IRasCountry)?.Id; } }
        public string ProfileAreaCode { get { return textAreaCode.Text; } }
        public string ProfilePhonePrefix { get { return textPrefix.Text; } }
        public string ProfilePhoneNumber { get { return textPhone.Text; } }
        public string ProfileDeviceName { get { return SelectedDevice; } }
        public string SelectedDevice { get { return comboDevice.SelectedItem as string; } }
        public bool SaveCredentials { get { return checkSaveCredentials.Checked; } }
        public string User { get { return textUser.Text; } }
        public string UserPassword { get { return textPassword.Text; } }
        public string DomainName { get { return textDomain.Text; } }

        /// <summary>
        /// Empties the dialog for a new entry.
        /// </summary>
        public void InitProperties(IList<IRasCountry> countries, IList<string> deviceNames)
        {
            editing = false;
            textName.ReadOnly = false;
            comboCountry.Items.Clear();
            foreach (IRasCountry country in countries)
            {
                comboCountry.Items.Add(country);
            }
            if (comboCountry.Items.Count > 0)
            {
                comboCountry.SelectedIndex = 0;
            }
            UpdateDevices(deviceNames, null);
            foreach (TextBox box in new[] { textName, textAreaCode, textPrefix, textPhone, textUser, textPassword, textDomain })
            {
                box.Text = string.Empty;
            }
            checkSaveCredentials.Checked = false;
        }

        /// <summary>
        /// Fills the dialog with an existing entry; its name stays as it is. A locked entry's
        /// number and device are not changed.
        /// </summary>
        public void UpdateProperties(string entryName, string countryId, string phoneNumber, string areaCode, string prefix, string deviceName, bool lockedEntry, IRasCredentials credentials)
        {
            editing = true;
            textName.Text = entryName;
            textName.ReadOnly = true;
            foreach (IRasCountry country in comboCountry.Items)
            {
                if (country.Id == countryId)
                {
                    comboCountry.SelectedItem = country;
                }
            }
            textPhone.Text = phoneNumber;
            textAreaCode.Text = areaCode;
            textPrefix.Text = prefix;
            UpdateDevices(new List<string>(ComboItems()), deviceName);
            comboCountry.Enabled = textPhone.Enabled = textAreaCode.Enabled = textPrefix.Enabled = comboDevice.Enabled = !lockedEntry;
            checkSaveCredentials.Checked = credentials != null && !string.IsNullOrEmpty(credentials.User);
            textUser.Text = credentials?.User ?? string.Empty;
            textPassword.Text = credentials?.Password ?? string.Empty;
            textDomain.Text = credentials?.Domain ?? string.Empty;
        }

        /// <summary>
        /// Lists the devices again, keeping the given one selected where it is still there.
        /// </summary>
        public void UpdateDevices(IList<string> deviceNames, string selectedDevice)
        {
            comboDevice.Items.Clear();
            foreach (string device in deviceNames)
            {
                comboDevice.Items.Add(device);
            }
            comboDevice.SelectedItem = selectedDevice;
            if (comboDevice.SelectedIndex < 0 && comboDevice.Items.Count > 0)
            {
                comboDevice.SelectedIndex = 0;
            }
        }

        private IEnumerable<string> ComboItems()
        {
            foreach (string device in comboDevice.Items)
            {
                yield return device;
            }
        }

        private void OnOk(object sender, EventArgs e)
        {
            if (editing)
            {
                EditItem?.Invoke(this, EventArgs.Empty);
                DialogResult = DialogResult.OK;
            }
            else
            {
                NewItem?.Invoke(this, EventArgs.Empty);
            }
        }

        private static void AddRow(TableLayoutPanel table, string label, Control control, Control extra)
        {
            int row = table.RowCount++;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            control.Width = 200;
            table.Controls.Add(control, 1, row);
            if (extra != null)
            {
                table.Controls.Add(extra, 2, row);
            }
        }
    }
}
