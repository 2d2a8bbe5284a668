using System;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Connection
{
    /// <summary>
    /// The mobile connection profile dialog's IPv6 page: IPv6 on or off for the access point (OnIpv6Enabled when the
    /// user switches it), a manual global IPv6 address (checked by the core's IIpConnection) and manual IPv6 DNS
    /// servers, and a link to Windows' network properties.
    /// </summary>
    public class Ipv6SettingsTabPage : UserControl
    {
        private readonly CheckBox checkEnable = new CheckBox { Text = "Use IPv6", AutoSize = true };
        private readonly CheckBox checkIp = new CheckBox { Text = "Use this IPv6 address", AutoSize = true };
        private readonly TextBox textIp = new TextBox { Width = 250 };
        private readonly CheckBox checkDns = new CheckBox { Text = "Use these DNS servers", AutoSize = true };
        private readonly TextBox textDns1 = new TextBox { Width = 250 };
        private readonly TextBox textDns2 = new TextBox { Width = 250 };
        private readonly LinkLabel linkNetworkProperties = new LinkLabel { Text = "Network properties", AutoSize = true };

        public event EventHandler OnIpv6Enabled;
        public event Action OpenNetworkProperties;

        public Ipv6SettingsTabPage(IGuiVisibles guiVisibles)
        {
            Text = "IPv6";
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true };
            panel.Controls.AddRange(new Control[] { checkEnable, checkIp, textIp, checkDns, textDns1, textDns2, linkNetworkProperties });
            Controls.Add(panel);
            checkEnable.Click += (sender, e) =>
            {
                EnableIpv6Settings(checkEnable.Checked);
                OnIpv6Enabled?.Invoke(this, EventArgs.Empty);
            };
            linkNetworkProperties.LinkClicked += (sender, e) => OpenNetworkProperties?.Invoke();
        }

        public bool Ipv6Enabeld
        {
            get { return checkEnable.Checked; }
            set { checkEnable.Checked = value; }
        }

        public void EnableIpv6Settings(bool enable)
        {
            checkIp.Enabled = textIp.Enabled = checkDns.Enabled = textDns1.Enabled = textDns2.Enabled = enable;
        }

        internal void SetProfile(IMobileConnectionProfile profile)
        {
            checkIp.Checked = profile.IpAddressSettings.UseManualIpV6Address;
            textIp.Text = profile.IpAddressSettings.IpV6Address;
            checkDns.Checked = profile.DnsForIpV6.UseManual;
            textDns1.Text = profile.DnsForIpV6.Primary;
            textDns2.Text = profile.DnsForIpV6.Secondary;
        }

        /// <summary>
        /// A manual address that the core does not take as a global IPv6 address is refused (ValidationException).
        /// </summary>
        internal void UpdateProfile(IMobileConnectionProfile profile, IIpConnection ipConnection)
        {
            if (checkIp.Checked && ipConnection != null && ipConnection.IsValidGlobalIpv6Address(textIp.Text, false) != IPv6AddressValidity.Valid)
            {
                throw new ValidationException("The IPv6 address is not valid.", textIp);
            }

            profile.AccessPoint.EnableIpv6 = checkEnable.Checked;
            profile.IpAddressSettings.UseManualIpV6Address = checkIp.Checked;
            profile.IpAddressSettings.IpV6Address = textIp.Text;
            profile.DnsForIpV6.UseManual = checkDns.Checked;
            profile.DnsForIpV6.Primary = textDns1.Text;
            profile.DnsForIpV6.Secondary = textDns2.Text;
        }
    }
}
