using System;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.View.Connection
{
    /// <summary>
    /// The mobile connection profile dialog's security page: the authentication protocols of the profile, as the
    /// Windows version offers them (WinVistaSecuritySettingsView from Vista on, else LowerWinSecuritySettingsView).
    /// </summary>
    public class SecurityMobileConnectionProfileTabPage : UserControl
    {
        private readonly ISecurityMobileConnectionProfileView view;

        public SecurityMobileConnectionProfileTabPage()
        {
            Text = Strings.StringSecurity;
            view = Environment.OSVersion.Version.Major >= 6 ? new WinVistaSecuritySettingsView(this) : new LowerWinSecuritySettingsView(this);
            view.CreateControls();
        }

        internal void SetProfile(IMobileConnectionProfile profile)
        {
            view.Preset(profile.SecuritySettings);
        }

        internal void UpdateProfile(IMobileConnectionProfile profile)
        {
            view.UpdateSettings(profile.SecuritySettings);
        }
    }
}
