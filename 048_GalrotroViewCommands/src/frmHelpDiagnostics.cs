using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// The help diagnostics window: the device, SIM and connection settings the core reports, and a
    /// button that opens the network connections of the control panel.
    /// </summary>
    internal sealed class frmHelpDiagnostics : DialogFormBase
    {
        private readonly IControlPanelLogicModel controlPanelLogic;

        internal frmHelpDiagnostics(IControlPanelLogicModel controlPanelLogic, ICoreInstanceProvider coreInstanceProvider)
        {
            this.controlPanelLogic = controlPanelLogic;
            IL2Diagnostics d = coreInstanceProvider.GetInstanceOf<IDiagnosticsAccessor>().GetDiagnostics(Strings.NotAvailable);

            Text = OptionPresenterNames.Diagnostics;
            Icon = Images.MISALIA_app_icon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 400);

            var list = new ListView { View = System.Windows.Forms.View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None, Location = new Point(12, 12), Size = new Size(396, 330) };
            list.Columns.Add(string.Empty, 150);
            list.Columns.Add(string.Empty, 225);
            string[,] rows =
            {
                { Strings.StringMake, d.Make }, { "Model", d.Model }, { "Revision", d.Revision }, { "IMEI", d.IMEI },
                { "SIM ID", d.SimID }, { "IMSI", d.IMSI }, { Strings.OwnNumberTitle, d.OwnNumber },
                { Strings.StringApn, d.Apn }, { Strings.HelpDiagNetApnUser, d.UserName },
                { "IP", d.IpAdress }, { "IPv6", string.Join(", ", d.Ip6Adresses ?? new List<string>()) },
                { "DNS", d.PrimaryDSN }, { "DNS 2", d.SecondaryDSN }, { "IPv6 DNS", d.PrimaryIp6DSN }, { "IPv6 DNS 2", d.SecondaryIp6DSN },
                { "WINS", d.PrimaryWINS }, { "WINS 2", d.SecondaryWINS }
            };
            for (int i = 0; i < rows.GetLength(0); i++)
            {
                list.Items.Add(new ListViewItem(new[] { rows[i, 0], rows[i, 1] }));
            }
            Controls.Add(list);

            var btnNetwork = new Button { Text = "Network Connections...", Top = 360, UseVisualStyleBackColor = true };
            btnNetwork.Click += (sender, e) => this.controlPanelLogic.OpenNetworkPropertiesControlPanel();
            Controls.Add(btnNetwork);
            btnOK.Top = 360;
            btnOK.DialogResult = DialogResult.OK;
            AcceptButton = CancelButton = btnOK;
            btnCancel.Visible = false;
            ConfigureButtons(new List<Button> { btnOK, btnNetwork });
        }
    }
}
