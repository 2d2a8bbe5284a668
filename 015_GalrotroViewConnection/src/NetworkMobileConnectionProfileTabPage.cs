/*
 * Shows and edits the access point settings of a mobile connection profile. SetProfile copies the
 * profile's access point into the text boxes and check boxes. UpdateProfile writes the controls
 * back into the profile's access point, so a caller loads with the first and saves with the
 * second. Turning off the authentication check box disables the username and password panel and
 * clears the request-details box. A visibility entry can remove that box from the panel entirely,
 * and a show-code check box switches the password box between masked and plain text.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Core.Contracts;

namespace Galrotro.View.Connection
{
    public partial class NetworkMobileConnectionProfileTabPage : System.Windows.Forms.UserControl
    {

        public NetworkMobileConnectionProfileTabPage(IGuiVisibles guiVisibles)
        {
            this.InitializeComponent();

            this.InitializeFromResource();

            // A null guiVisibles, or a missing entry, leaves every control in place.
            if (guiVisibles != null)
            {
                this.connectionSettingsApnAuthenticationVisible = guiVisibles["ConnectionSettingsApnAuthentication"];
                if (this.connectionSettingsApnAuthenticationVisible != null)
                {
                    if (!this.connectionSettingsApnAuthenticationVisible.VisibleAllowed)
                    {
                        // The box leaves the panel but stays a field, so SetApnDetails and
                        // UpdateAccessPointDetails still read and write its Checked value.
                        this.panelAuthentication.Controls.Remove(this.chkBoxReqAuthentDetails);
                    }

                }
            }

            WireEvents();
        }

        private void InitializeFromResource()
        {
            this.Text = Galrotro.Resources.Strings.MobileNetworkSettingsTab;

            this.groupBoxAPN.Text = Galrotro.Resources.Strings.StringApn;
            this.lblApnString.Text = Galrotro.Resources.Strings.DeviceApnEdit;
            this.lblApnAuth.Text = Galrotro.Resources.Strings.DeviceApnLblAuth;
            this.lblApnUser.Text = Galrotro.Resources.Strings.StringUsername;
            this.lblApnPwd.Text = Galrotro.Resources.Strings.StringPassword;
            this.chkBoxUseAuthent.Text = Galrotro.Resources.Strings.DeviceApnChkAuth;
            this.chkBoxReqAuthentDetails.Text = Galrotro.Resources.Strings.DeviceApnReqDetails;
            this.checkShowCode.Text = Galrotro.Resources.Strings.DisplayCode;
        }

        /// <summary>
        /// Both profile and its AccessPoint are dereferenced without a check, so neither may be
        /// null.
        /// </summary>
        internal void SetProfile(IMobileConnectionProfile profile)
        {
            this.SetApnDetails(profile.AccessPoint);
        }

        internal void UpdateProfile(IMobileConnectionProfile profile)
        {
            this.UpdateAccessPointDetails(profile.AccessPoint);
        }

        private void UpdateAccessPointDetails(IAccessPointDetails accessPointDetails)
        {
            // When the request-details box was removed from the panel, its value here is whatever
            // SetApnDetails or the authentication handler last left in it.
            accessPointDetails.UseAuthentication = this.chkBoxUseAuthent.Checked;
            accessPointDetails.AccessPointName = this.textBoxAPN.Text;
            accessPointDetails.Username = this.textBoxUsername.Text;
            accessPointDetails.Password = this.textBoxPassword.Text;
            accessPointDetails.RequestAuthenticationDetails = this.chkBoxReqAuthentDetails.Checked;
        }

        private void SetApnDetails(IAccessPointDetails accessPointDetails)
        {
            this.textBoxAPN.Text = accessPointDetails.AccessPointName;
            this.textBoxUsername.Text = accessPointDetails.Username;
            this.textBoxPassword.Text = accessPointDetails.Password;
            this.chkBoxUseAuthent.Checked = accessPointDetails.UseAuthentication;
            // Enabled is set directly because assigning Checked raises CheckedChanged only on a
            // change. Without this line, loading false onto an unchecked box would leave the panel
            // enabled.
            this.panelAuthentication.Enabled = accessPointDetails.UseAuthentication;
            // This is set last, so the profile's value wins even if the UseAuthentication change
            // above cleared the box through the CheckedChanged handler.
            this.chkBoxReqAuthentDetails.Checked = accessPointDetails.RequestAuthenticationDetails;
        }

        private void WireEvents()
        {
            this.chkBoxUseAuthent.CheckedChanged += (sender, e) =>
                {
                    this.panelAuthentication.Enabled = this.chkBoxUseAuthent.Checked;
                    if (!this.chkBoxUseAuthent.Checked)
                    {
                        // Unchecking authentication also clears the request flag, so saving after
                        // authentication is turned off stores false for it.
                        this.chkBoxReqAuthentDetails.Checked = false;
                    }
                };

        }

        /// <summary>
        /// The designer hooks this to checkShowCode.CheckedChanged.
        /// </summary>
        private void OnCheckShowCode(object sender, System.EventArgs e)
        {
            if (this.checkShowCode.Checked)
            {
                // Both masks are turned off because UseSystemPasswordChar overrides PasswordChar;
                // clearing only one would keep the text hidden.
                textBoxPassword.PasswordChar = (char)0;
                textBoxPassword.UseSystemPasswordChar = false;
            }
            else
            {
                textBoxPassword.UseSystemPasswordChar = true;
                textBoxPassword.PasswordChar = '?';
            }
        }
    }
}
