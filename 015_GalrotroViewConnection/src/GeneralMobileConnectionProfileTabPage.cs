/*
 * Shows and edits the general settings of a mobile connection profile: its name, network
 * preference and auto-VPN flag. The constructor builds the controls and then fills their texts
 * from resources. SetProfile copies a profile into the controls. UpdateProfile validates the name
 * and writes the control state back into a profile, so a caller loads with SetProfile before
 * saving with UpdateProfile.
 */
using System;
using Galrotro.CommonDialogs;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Connection
{
    public partial class GeneralMobileConnectionProfileTabPage : System.Windows.Forms.UserControl
    {
        public GeneralMobileConnectionProfileTabPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the controls whose texts are set
            // here.
            InitializeFromResource();
        }

        public bool ShowVpn
        {
            // This only changes visibility, so UpdateProfile still writes the checkbox state to
            // AutoVPN while the checkbox is hidden.
            get => checkBoxAutoVpn.Visible;
            set => checkBoxAutoVpn.Visible = value;
        }

        private void InitializeFromResource()
        {
            // this tab page
            this.Text = Strings.MobileProfileGeneralTab;

            // label
            labelConnectionName.Text = StringsResolverProxy.GetString(Strings.MobileConnectionName);

            // groupbox
            groupBoxNetworkPreference.Text = Strings.StringNetworkPreference;

            // radiobuttons
            radioButtonHomeNetwork.Text = Strings.StrHomeOnly;
            radioButtonHomeNetwork.Description = Strings.StrHomeOnlyDescription;
            radioButtonAbroadNetwork.Text = Strings.StrAbroadOnly;
            radioButtonAbroadNetwork.Description = Strings.StrAbroadOnlyDescription;
            radioButtonAllNetworks.Text = Strings.StrAllNetworks;
            radioButtonAllNetworks.Description = Strings.StrAllNetworksDescription;

            // checkbox
            checkBoxAutoVpn.Text = Strings.StartVpnAutomatically;
        }

        public void SetFocus()
        {
            textBoxConnectionName.Focus();
        }

        internal void SetProfile(IMobileConnectionProfile profile)
        {
            using (var tracer = new Tracer())
                try
                {
                    // set GUI elements
                    textBoxConnectionName.Text = profile.Name;
                    // Each button is checked only when the preference equals its value, so for
                    // Undefined or any other value all three stay unchecked and a later
                    // UpdateProfile writes Undefined.
                    radioButtonAllNetworks.Checked = profile.NetworkPreferenceOptions == NetworkPreferenceOptions.Automatic;
                    radioButtonHomeNetwork.Checked = profile.NetworkPreferenceOptions == NetworkPreferenceOptions.Home;
                    radioButtonAbroadNetwork.Checked = profile.NetworkPreferenceOptions == NetworkPreferenceOptions.Roaming;
                    checkBoxAutoVpn.Checked = profile.AutoVPN;
                    
                }
                catch (Exception exc)
                {
                    // Failures are only logged: controls set before the throw keep their new
                    // values, and the caller gets no error.
                    tracer.WriteErrorLine(exc);
                }
        }

        /// <summary>
        /// Validation runs before any assignment, so a blank name throws ValidationException and
        /// leaves the profile unchanged. The preference chain tests All, Home and Abroad in that
        /// order and takes the first checked button.
        /// </summary>
        internal void UpdateProfile(IMobileConnectionProfile profile)
        {
            // make sure contents are valid
            EnsureProfileNameIsValid(textBoxConnectionName);

            // store in profile
            profile.Name = textBoxConnectionName.Text;
            // Network preference:
            profile.NetworkPreferenceOptions = radioButtonAllNetworks.Checked // checked "all networks"
                ? NetworkPreferenceOptions.Automatic
                : radioButtonHomeNetwork.Checked // checked "home only"
                    ? NetworkPreferenceOptions.Home
                    : radioButtonAbroadNetwork.Checked // checked "abroad only"
                        ? NetworkPreferenceOptions.Roaming
                        : NetworkPreferenceOptions.Undefined; // none checked, should never happen
            profile.AutoVPN = checkBoxAutoVpn.Checked;
        }

        private void EnsureProfileNameIsValid(System.Windows.Forms.TextBox textBox)
        {
            var profileName = textBox.Text;
            // Only null or empty is rejected, so a name made of spaces, such as " ", passes.
            if (profileName == null || profileName == "") { throw new ValidationException(Strings.InvalidValue, textBox); }
        }

        #region Public window help and GUI logic

        protected override void OnHelpRequested(System.Windows.Forms.HelpEventArgs hevent)
        {
            DisplayMessages.ShowHelp(this,
                 EnvironmentData.GetInstance().Languages.HelpfileMobileConnect,
                 System.Windows.Forms.HelpNavigator.Topic,
                 QualaliaHelpTopics.SettingsMobile);
            // Marking the request handled means the base call still raises HelpRequested but does
            // not forward the request to parent controls.
            hevent.Handled = true;
            base.OnHelpRequested(hevent);
        }

        #endregion
    }
}
