using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Connection
{
    /// <summary>
    /// The mobile connection profile dialog's IPv4 page: a manual IP address and manual DNS and WINS servers (primary
    /// and secondary), each used when its box is ticked.
    /// </summary>
    public class Ipv4AndWinsSettingTabPage : UserControl
    {
        private readonly CheckBox checkIp = new CheckBox { Text = "Use this IP address", AutoSize = true };
        private readonly TextBox textIp = new TextBox();
        private readonly CheckBox checkDns = new CheckBox { Text = "Use these DNS servers", AutoSize = true };
        private readonly TextBox textDns1 = new TextBox();
        private readonly TextBox textDns2 = new TextBox();
        private readonly CheckBox checkWins = new CheckBox { Text = "Use these WINS servers", AutoSize = true };
        private readonly TextBox textWins1 = new TextBox();
        private readonly TextBox textWins2 = new TextBox();

        public Ipv4AndWinsSettingTabPage(IGuiVisibles guiVisibles)
        {
            Text = "IPv4 and WINS";
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true };
            panel.Controls.AddRange(new Control[] { checkIp, textIp, checkDns, textDns1, textDns2, checkWins, textWins1, textWins2 });
            Controls.Add(panel);
        }

        internal void SetProfile(IMobileConnectionProfile profile)
        {
            checkIp.Checked = profile.IpAddressSettings.UseManualIpAddress;
            textIp.Text = profile.IpAddressSettings.IpAddress;
            Set(profile.Dns, checkDns, textDns1, textDns2);
            Set(profile.Wins, checkWins, textWins1, textWins2);
        }

        internal void UpdateProfile(IMobileConnectionProfile profile)
        {
            profile.IpAddressSettings.UseManualIpAddress = checkIp.Checked;
            profile.IpAddressSettings.IpAddress = textIp.Text;
            Update(profile.Dns, checkDns, textDns1, textDns2);
            Update(profile.Wins, checkWins, textWins1, textWins2);
        }

        private static void Set(INetworkDetails details, CheckBox manual, TextBox primary, TextBox secondary)
        {
            manual.Checked = details.UseManual;
            primary.Text = details.Primary;
            secondary.Text = details.Secondary;
        }

        private static void Update(INetworkDetails details, CheckBox manual, TextBox primary, TextBox secondary)
        {
            details.UseManual = manual.Checked;
            details.Primary = primary.Text;
            details.Secondary = secondary.Text;
        }
    }
}
