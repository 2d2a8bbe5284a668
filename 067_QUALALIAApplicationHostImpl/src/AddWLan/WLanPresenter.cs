/*
 * Drives the dialogs for adding, editing and connecting to wireless network profiles, acting as
 * presenter between a WlanProfileView form, a WLanModel and the WLAN profile services. The public
 * entry points either open the profile editor or show the list of available networks. The editor
 * opens empty for a new network, or filled from a stored system profile. From the network list,
 * the user's choice leads to a connect, a disconnect, a prompt for a key or the editor. Inside the
 * editor the five combo boxes form a chain: connection type sets the modes and security types
 * offered, security type sets the encryption types, and security plus encryption decide whether a
 * key is needed and how long it may be. Each combo's last accepted selection is cached in
 * presenter fields that the chain and the OK check read, so the fill, select and update steps must
 * run in order; connect requests are posted to the service manager's sync context and their
 * outcome returns through WlanConnectProgressCompleted.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using Galrotro.Common;
using Galrotro.CommonDialogs;
using Galrotro.CommonDialogs.Notifications;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.View;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.View.SecondaryWindows;

namespace QUALALIA.ApplicationHost.Impl.AddWLan
{
    /// <summary>
    /// Keeps the open editor form, its baseline profile and the per-combo selection caches in
    /// instance fields, so one instance serves one editor at a time; each ViewProfile call replaces
    /// the form and the baseline.
    /// </summary>
    internal class WLanPresenter : IWLanPresenter
    {
        /// <summary>
        /// Passed through from the constructor without a check and used as the owner of each modal
        /// dialog opened here.
        /// </summary>
        private readonly IWin32Window owner;

        /// <summary>
        /// Taken from the WLAN manager; it answers which modes, security and encryption types fit a
        /// selection, whether a key is needed, the allowed key length, and the formal key check.
        /// </summary>
        private readonly IL2WlanSystemProfileHandling systemProfileHandling;
        /// <summary>
        /// Handed to the available-networks dialog together with the global Wi-Fi permission flag.
        /// </summary>
        private readonly IL2WlanAvailableNetworkHandling wlanAvailableNetworkHandling;
        /// <summary>
        /// Loads stored system profiles, holds the preferred, auto-VPN and VPN-visibility flags and
        /// the help URL, and receives the edited profile when OK is pressed.
        /// </summary>
        private readonly WLanModel model;

        public WLanPresenter(IWin32Window parent, ICoreInstanceProvider coreInstanceProvider, WLanModel wlanModel)
        {
            // Only the model and the service provider are checked; the parent window may be null.
            if (wlanModel == null)
            {
                throw new ArgumentNullException("wlanModel");
            }
            if (coreInstanceProvider == null)
            {
                throw new ArgumentNullException("coreInstanceProvider");
            }

            // All services are resolved once here and kept for the presenter's lifetime.
            globalWiFi = coreInstanceProvider.GetInstanceOf<IL2GlobalWifi>();
            owner = parent;
            model = wlanModel;
            IL2WlanManager wlanManager = coreInstanceProvider.GetInstanceOf<IL2WlanManager>();
            systemProfileHandling = wlanManager.SystemProfileHandling;
            wlanAvailableNetworkHandling = coreInstanceProvider.GetInstanceOf<IL2WlanAvailableNetworkHandling>();
        }

        #region  IWLanPresenter Members

        /// <summary>
        /// A null or empty name means a new profile; any other value is taken as the SSID of a
        /// stored profile to edit.
        /// </summary>
        public void ViewProfile(string profileName)
        {
            if (string.IsNullOrEmpty(profileName))
            {
                CreateEmptyProfile();
                return;
            }

            EditProfile(profileName);
        }

        /// <summary>
        /// Starts a new profile with defaults: infrastructure, manual connection, open
        /// authentication, no encryption, no key type, an empty key and VPN unchecked. Preferred is
        /// passed as true, but with an empty SSID the preferred and other radio buttons are
        /// disabled. The fresh profile becomes the baseline, yet IsUpdateRequired treats every
        /// empty-SSID profile as needing an update regardless.
        /// </summary>
        public void CreateEmptyProfile()
        {
            wlanProfile = new WlanSystemProfile();
            ViewProfile(string.Empty,
                        true,
                        L2WlanConnectionType.Infrastructure,
                        L2WlanConnectionProfileMode.ManualConnection,
                        L2WlanAuthenticationType.Open,
                        L2WlanEncryptionType.None,
                        L2WlanSystemProfileCharacterType.None,
                        string.Empty,
                        false);
        }

        /// <summary>
        /// Loads the stored profile for the SSID through the model and stops early on two results.
        /// Any other result opens the editor on a WlanSystemProfile built from the loaded profile,
        /// leaving the model's preferred flag untouched.
        /// </summary>
        public void EditProfile(string ssid)
        {
            IL2WlanSystemProfile profile;
            L2WlanProfileCheckResult checkResult = model.GetSystemProfile(ssid, out profile);
            if (checkResult == L2WlanProfileCheckResult.Error)
            {
                // Code 0 in the message marks a load failure, while code 1 marks a failed save in
                // OnOkClick.
                string message = string.Format(StringsResolverProxy.GetString(Strings.WLanSystemError), "0");
                DisplayMessages.DisplayErrorMessage(message, false);
                return;
            }

            if (checkResult == L2WlanProfileCheckResult.UnsupportedConnection)
            {
                // An unsupported connection never reaches the editor; control passes to
                // Utilities.ShowWLAN instead.
                Utilities.ShowWLAN();
                return;
            }

            var systemProfile = new WlanSystemProfile(profile);
            ViewProfile(systemProfile, false);
        }

        // view profile on existing instance
        private void ViewProfile(WlanSystemProfile profile, bool setPreferred)
        {
            // setPreferred can only raise the flag to true, never clear it, so the value read from
            // model.IsPreferred below is either true or whatever the model already held.
            if (setPreferred)
            {
                model.IsPreferred = true;
            }

            // This profile becomes the baseline that IsUpdateRequired compares the edited fields
            // against when OK is pressed.
            wlanProfile = profile;

            ViewProfile(profile.Ssid,
                        model.IsPreferred,
                        profile.ConnectionType,
                        profile.ConnectionMode,
                        profile.AuthenticationType,
                        profile.EncryptionType,
                        profile.CharacterType,
                        profile.NetworkKeyOrPassPhrase,
                        model.IsAutoVpn);
        }

        // view instance creation
        private void ViewProfile(string ssid, 
                                 bool isPreferred,
                                 L2WlanConnectionType initialConnectionType,
                                 L2WlanConnectionProfileMode initialConnectionMode,
                                 L2WlanAuthenticationType initialSecurityType,
                                 L2WlanEncryptionType initialEncryptionType,
                                 L2WlanSystemProfileCharacterType initialCharacterType,
                                 string initialPassword,
                                 bool isAutoVpn)
        {
            // A new form is created on every call and replaces the field, while the selection
            // caches stay on the presenter and carry over between calls.
            wlanProfileView = new WlanProfileView();

            // ssidIsEmpty marks a brand-new profile; it decides which controls stay editable here
            // and how OK behaves later.
            ssidIsEmpty = string.IsNullOrEmpty(ssid);

            wlanProfileView.Ssid.Text = ssid;
            if (ssidIsEmpty)
            {
                wlanProfileView.Ssid.Focus();
            }
            else
            {
                wlanProfileView.Ssid.Enabled = false;   // do not allow to change existing SSID
            }

            // The preferred or other choice only applies to a named network, so both radio buttons
            // are disabled while the SSID is empty; their checked states still follow isPreferred.
            wlanProfileView.PreferredWlan.Enabled = !ssidIsEmpty;
            wlanProfileView.PreferredWlan.Checked = isPreferred;

            wlanProfileView.OtherWlan.Enabled = !ssidIsEmpty;
            wlanProfileView.OtherWlan.Checked = !isPreferred;

            // Each combo is filled, given its initial value, and then its cache is updated. The
            // update step sets the current* field that the next fill step reads:
            // SetConnectionModes and SetSecurityTypes read currentConnectionType, and
            // SetEncryptionTypes reads currentSecurityType. Reordering these blocks would build
            // later lists from stale values.
            SetConnectionTypes();
            SetConnectionType(initialConnectionType);
            UpdateConnectionTypeSelectedValue();

            wlanProfileView.ConnectionType.Enabled = ssidIsEmpty;  // do not allow to change existing connection

            // If the initial mode is found in the list, the placeholder entry is dropped before
            // selecting it; otherwise the combo stays without a selection.
            SetConnectionModes();
            SetConnectionMode(initialConnectionMode);
            UpdateConnectionModeSelectedValue();

            SetSecurityTypes();
            SetSecurityType(initialSecurityType);
            UpdateSecurityTypeSelectedValue();

            SetEncryptionTypes();
            SetEncryptionType(initialEncryptionType);
            UpdateEncryptionTypeSelectedValue();

            // SetPasswordTypes also decides isPasswordNeeded and hides the key controls when no
            // key applies; SetOkButton relies on that flag.
            SetPasswordTypes();
            SetPasswordType(initialCharacterType);
            UpdatePasswordTypeSelectedValue();

            // MaxLength in Windows Forms only limits typed input, so the stored key written next
            // is shown in full even if it is longer; truncation happens only when
            // SetPasswordLength runs again.
            SetPasswordLength();
            wlanProfileView.NetworkKey.Text = initialPassword;

            // The key always opens masked; no handler runs for this because the CheckedChanged
            // subscription is added further down.
            wlanProfileView.ShowKey.Checked = false;

            wlanProfileView.StartVpn.Enabled = true;
            wlanProfileView.StartVpn.Checked = isAutoVpn;
            // The auto-VPN box is shown only when the model allows it, and OnOkClick ignores the
            // box when it is hidden.
            wlanProfileView.StartVpn.Visible = model.IsStartVpnVisible;
            
            // OK is evaluated once from the initial state; after that, each handler that changes a
            // relevant value re-evaluates it.
            SetOkButton();

            // Handlers are attached only after all initial values are set, so the programmatic
            // selections above do not trigger the cascading list rebuilds. Each new form gets its
            // own subscriptions, but all of them act on this presenter's shared fields.
            wlanProfileView.Ssid.TextChanged += delegate
                                                    {
                                                        OnSsidTextChanged();
                                                    };
            wlanProfileView.ConnectionType.SelectedValueChanged += delegate
                                                                       {
                                                                           OnConnectionTypeSelectedValueChanged();
                                                                       };
            wlanProfileView.ConnectionMode.SelectedValueChanged += delegate
                                                                       {
                                                                           OnConnectionModeSelectedValueChanged();
                                                                       };
            wlanProfileView.SecurityType.SelectedValueChanged += delegate
                                                                     {
                                                                         OnSecurityTypeSelectedValueChanged();
                                                                     };
            wlanProfileView.EncryptionType.SelectedValueChanged += delegate
                                                                       {
                                                                           OnEncryptionTypeSelectedValueChanged();
                                                                       };
            wlanProfileView.PasswordType.SelectedValueChanged += delegate
                                                                     {
                                                                         OnPasswordTypeSelectedValueChanged();
                                                                     };
            // Opening a drop-down removes that combo's placeholder entry, so the user can only
            // pick real values.
            wlanProfileView.ConnectionMode.DropDown += delegate
                                                       {
                                                          OnConnectionModeDropDown();
                                                       };
            wlanProfileView.SecurityType.DropDown += delegate
                                                     {
                                                        OnSecurityTypeDropDown();
                                                     };
            wlanProfileView.EncryptionType.DropDown += delegate
                                                       {
                                                           OnEncryptionTypeDropDown();
                                                       };
            wlanProfileView.PasswordType.DropDown += delegate
                                                     {
                                                        OnPasswordTypeDropDown();
                                                     };
            wlanProfileView.ShowKey.CheckedChanged += delegate
                                                      {
                                                          OnShowKeyCheckedChanged();
                                                      };
            wlanProfileView.Ok.Click += delegate
                                        {
                                            OnOkClick();
                                        };
            wlanProfileView.HelpRequested += delegate
                                             {
                                                 OnHelpRequested();
                                             };

            // The model receives the initial preferred state before the modal dialog blocks; the
            // user's final choice goes to UpdateData separately on OK.
            model.IsPreferred = isPreferred;
            // ShowDialog blocks until the form closes, so callers such as ConnectWlan continue
            // only after the editor is done.
            wlanProfileView.ShowDialog(owner);
        }

        /// <summary>
        /// Only two closing reasons lead anywhere: Timeout goes to the timeout handling and Error
        /// reopens the list of available networks; any other reason does nothing.
        /// </summary>
        public void WlanConnectProgressCompleted(ProgressClosingReason closingReason, WlanProgressContext progressContext)
        {
            switch (closingReason)
            {
                case ProgressClosingReason.Timeout:
                    CheckResultForProgressCompleted(progressContext);
                    break;
                case ProgressClosingReason.Error:
                    ViewAvailableNetworks(progressContext.ServiceManager);
                    break;
            }
        }
        
        /// <summary>
        /// A confirmed choice either connects or disconnects; cancelling, or confirming with no
        /// selection, ends the flow. The connect path can call this method again, so dialogs may
        /// nest.
        /// </summary>
        public void ViewAvailableNetworks(IServiceManager serviceManager)
        {
            // The using block disposes the dialog only after the chosen action has finished,
            // including any nested dialogs that action opened.
            using (var view = new frmViewAvailableWlans(wlanAvailableNetworkHandling, globalWiFi.IsAllowed()))
            {
                if (view.ShowDialog(owner) != DialogResult.OK)
                {
                    return;
                }

                IL2WlanConnection connection = view.SelectedConnection;
                if (connection == null)
                {
                    return;
                }

                if (view.SelectedConnectionToBeConnected)
                {
                    // try to connect WLAN
                    ConnectWlan(serviceManager, connection);
                }
                else
                {
                    // try to disconnect WLAN (close connection)
                    DisconnectWlan(serviceManager, connection);
                }
            }
        }

        /// <summary>
        /// Chooses how to reach the selected network from the model's profile check. Ready posts
        /// the connect request at once. UnsupportedConnection shows an error and returns to the
        /// list. UpdateProfile opens the editor with preferred forced on, then returns to the list.
        /// NetworkWithoutStaticSsid takes an SSID first, and MissingPassword asks for a key;
        /// cancelling either one returns to the list. Anything else reaches the change listener
        /// with the prepared profile.
        /// </summary>
        private void ConnectWlan(IServiceManager serviceManager, IL2WlanConnection connection)
        {
            IL2WlanSystemProfile profile;
            L2WlanProfileCheckResult checkResult = model.GetSystemProfile(connection, out profile);

            if (checkResult == L2WlanProfileCheckResult.Ready)
            {
                // A ready profile can be used as it is, so only the connection name is needed.
                PostConnectWlanToServiceManager(serviceManager, connection.Name);
                return;
            }

            if (checkResult == L2WlanProfileCheckResult.UnsupportedConnection)
            {
                DisplayMessages.DisplayErrorMessage(Strings.NetworkNotSupported, false);
                ViewAvailableNetworks(serviceManager);
                return;
            }

            // The profile wrapper is built only after the early exits, because those paths never
            // use it.
            var systemProfile = new WlanSystemProfile(profile);

            if (checkResult == L2WlanProfileCheckResult.UpdateProfile)
            {
                // The editor is modal, so the list reopens only after it closes, whether or not
                // the profile was saved.
                ViewProfile(systemProfile, true);
                ViewAvailableNetworks(serviceManager);
                return;
            }

            if (checkResult == L2WlanProfileCheckResult.NetworkWithoutStaticSsid)
            {
                string ssid;
                if (!EnterWiFiSsid(out ssid))
                {
                    ViewAvailableNetworks(serviceManager);
                    return;
                }

                // The entered SSID replaces the loaded one before the key step and the save.
                systemProfile.Ssid = ssid;
            }

            // Short-circuit: the password dialog opens only for MissingPassword, and a cancelled
            // dialog returns to the list instead of saving.
            if (checkResult == L2WlanProfileCheckResult.MissingPassword &&
                !EnterWiFiPassword(systemProfile))
            {
                ViewAvailableNetworks(serviceManager);
                return;
            }

            // The listener receives the model, the service manager, this presenter and the
            // prepared profile; no reference to it is kept here.
            new WlanManagerChangeListener(model, serviceManager, this, systemProfile).SaveProfileAndListenForUpdates();
        }

        /// <summary>
        /// Queues the connect request on the service manager's sync context instead of calling it
        /// directly, so it runs on that context after the current code returns. The progress
        /// context carries this presenter, the connection name and the service manager, which are
        /// the values WlanConnectProgressCompleted later reads from a WlanProgressContext.
        /// </summary>
        internal void PostConnectWlanToServiceManager(IServiceManager serviceManager, string wlanConnectionName)
        {
            // The lambda captures the service manager and the name; its state argument is not
            // used.
            SendOrPostCallback d = state =>
                                       {
                                           serviceManager.ConnectWlan(wlanConnectionName,
                                                                      new WlanProgressContext(this, wlanConnectionName,
                                                                                              serviceManager));
                                       };

            serviceManager.SyncContext.Post(d);
        }

        private bool EnterWiFiSsid(out string ssid)
        {
            DialogResult res = DialogResult.OK;
            ssid = string.Empty;
            return DialogResult.OK == res;
        }

        /// <summary>
        /// Opens the password dialog with a callback that checks each attempt. Because the callback
        /// writes every attempted key into the profile, after OK the profile holds the accepted key
        /// and any character type the check adjusted.
        /// </summary>
        private bool EnterWiFiPassword(WlanSystemProfile profile)
        {
            var passwordDialog = new EnterWiFiPassword(profile.Ssid,
                                                       passwordVerificationData => VerifyEnterPassword(profile, passwordVerificationData));
            DialogResult res = passwordDialog.ShowDialog(owner);
            return DialogResult.OK == res;
        }

        /// <summary>
        /// Disconnecting needs only the connection's name; no profile lookup is done.
        /// </summary>
        private void DisconnectWlan(IServiceManager serviceManager, IL2WlanConnection connection)
        {
             serviceManager.DisconnectWlan(connection.Name);
        }

        /// <summary>
        /// Called by the password dialog for each attempt: it stores the password, runs the same
        /// formal check as the editor's OK button, and reports validity and the message back
        /// through the verification data.
        /// </summary>
        private void VerifyEnterPassword(WlanSystemProfile profile, IPasswordVerificationData passwordVerificationData)
        {
            profile.NetworkKeyOrPassPhrase = passwordVerificationData.Password;

            string errorInformation;
            passwordVerificationData.IsValid = CheckPasswordFormally(profile, out errorInformation);
            passwordVerificationData.ErrorInformation = errorInformation;
        }

        #endregion

        #region private members

        /// <summary>
        /// Queried each time the available-networks list opens; the result of IsAllowed goes to
        /// that dialog.
        /// </summary>
        private readonly IL2GlobalWifi globalWiFi;

        /// <summary>
        /// On Windows XP a timeout only shows an error message; other systems let the user choose
        /// between checking the settings and returning to the list.
        /// </summary>
        private void CheckResultForProgressCompleted(WlanProgressContext progressContext)
        {
            if (OsVersionHandler.OsVersion == OsType.WinXP)
            {
                DisplayMessageForWinXp();
            }
            else
            {
                DecideNextStep(progressContext);
            }
        }

        /// <summary>
        /// Confirming (check settings) reopens the editor for the timed-out connection's name,
        /// which goes through EditProfile because the name is not empty; cancelling returns to the
        /// available-network list.
        /// </summary>
        private void DecideNextStep(WlanProgressContext progressContext)
        {
            bool actionIsConfirmed = DisplayMessages.DisplayErrorMessage(
                StringsResolverProxy.GetString(Strings.WiFiConnectionTimeoutError),
                Strings.CheckSettings,
                Strings.ButtonCancel);

            if (actionIsConfirmed)
            {
                ViewProfile(progressContext.ConnectionName);
            }
            else
            {
                ViewAvailableNetworks(progressContext.ServiceManager);
            }
        }

        /// <summary>
        /// The message offers only a cancel button, and the flow ends here without opening another
        /// dialog.
        /// </summary>
        private void DisplayMessageForWinXp()
        {
            DisplayMessages.DisplayErrorMessage(
                StringsResolverProxy.GetString(Strings.WiFiConnectionOpenErrorUsingWinXP),
                Strings.ButtonCancel);
        }

        /// <summary>
        /// The only caller reports key format errors, so focus moves to the key box for correction.
        /// </summary>
        private void ShowErrorMessage(string messageText)
        {
            DisplayMessages.DisplayErrorMessage(messageText, false);
            wlanProfileView.NetworkKey.Focus();
        }

        /// <summary>
        /// Returns true for a new profile or when no key type is selected. Otherwise it returns
        /// true when authentication, mode, connection type, character type or key text differs from
        /// the baseline set in ViewProfile. Example: editing a stored profile and only switching
        /// the preferred radio leaves all five equal, so it returns false and OnOkClick skips the
        /// key check.
        /// </summary>
        private bool IsUpdateRequired()
        {
            if ((ssidIsEmpty) || wlanProfileView.PasswordType.SelectedItem == null)
            {
                return true;
            }

            var systemProfile = GetWlanSystemProfile();
            return !((wlanProfile.AuthenticationType == systemProfile.AuthenticationType) &&
                     (wlanProfile.ConnectionMode == systemProfile.ConnectionMode) &&
                     (wlanProfile.ConnectionType == systemProfile.ConnectionType) &&
                     (wlanProfile.CharacterType == systemProfile.CharacterType) &&
                     (wlanProfile.NetworkKeyOrPassPhrase == wlanProfileView.NetworkKey.Text));
        }

        /// <summary>
        /// Reads every setting from the form through the string-to-enum converters, so a
        /// placeholder or unrecognised entry becomes Unknown. The character type is set only when a
        /// key type is selected; otherwise it keeps the WlanSystemProfile default.
        /// </summary>
        private WlanSystemProfile GetWlanSystemProfile()
        {
            var systemProfile = new WlanSystemProfile
                                    {
                                        Ssid = wlanProfileView.Ssid.Text,
                                        NetworkKeyOrPassPhrase = wlanProfileView.NetworkKey.Text
                                    };

            systemProfile.ConnectionType = GetSelectedConnectionType();
            systemProfile.ConnectionMode = GetSelectedConnectionMode();
            systemProfile.AuthenticationType = GetSelectedSecurityType();
            systemProfile.EncryptionType = GetSelectedEncryptionType();

            if (wlanProfileView.PasswordType.SelectedItem != null) 
            {
                systemProfile.CharacterType = GetSelectedPasswordType();
            }

            return systemProfile;
        }

        /// <summary>
        /// Returns whether the placeholder was present and removed, so callers know the list
        /// indices have shifted by one and must be looked up again.
        /// </summary>
        private bool RemoveComboBoxDefaultOption(ComboBox comboBox)
        {
            if (!comboBox.Items.Contains(Strings.DefaultOptionValue))
                return false;

            comboBox.Items.Remove(Strings.DefaultOptionValue);
            return true;
        }

        /// <summary>
        /// Connection types are fixed to two entries with no placeholder, so a known type always
        /// finds an index.
        /// </summary>
        private void SetConnectionTypes()
        {
            wlanProfileView.ConnectionType.Items.Clear();
            wlanProfileView.ConnectionType.Items.Add(Strings.WLanConnectionTypeInfrastructure);
            wlanProfileView.ConnectionType.Items.Add(Strings.WLanConnectionTypeAdHoc);
        }

        /// <summary>
        /// Unknown converts to null, which IndexOf does not find, so the combo is left without a
        /// selection.
        /// </summary>
        private void SetConnectionType(L2WlanConnectionType currentConnectionType)
        {
            string connectionType = ConnectionTypeToString(currentConnectionType);

            int selectedIndex = wlanProfileView.ConnectionType.Items.IndexOf(connectionType);

            if (selectedIndex < 0)
                return;

            SetConnectionTypeSelectedIndex(selectedIndex);
        }

        private void SetConnectionTypeSelectedIndex(int selectedIndex)
        {
            wlanProfileView.ConnectionType.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Rebuilds the mode list for currentConnectionType, so that field must already be updated.
        /// When automatic mode is allowed the list holds the placeholder, manual and automatic, and
        /// stays enabled. Otherwise manual is the only entry and the combo is disabled, which fixes
        /// the mode.
        /// </summary>
        private void SetConnectionModes()
        {
            wlanProfileView.ConnectionMode.Items.Clear();

            bool automaticModeAllowed = systemProfileHandling.IsAutomaticModeAllowed(currentConnectionType);

            if (automaticModeAllowed)
            {
                wlanProfileView.ConnectionMode.Items.Add(Strings.DefaultOptionValue);
                wlanProfileView.ConnectionMode.Items.Add(Strings.WLanConnectionModeManual);
                wlanProfileView.ConnectionMode.Items.Add(Strings.WLanConnectionModeAutomatic);
                wlanProfileView.ConnectionMode.Enabled = true;
            }
            else
            {
                wlanProfileView.ConnectionMode.Items.Add(Strings.WLanConnectionModeManual);
                wlanProfileView.ConnectionMode.Enabled = false;
            }
        }

        /// <summary>
        /// Example: with items placeholder, manual, automatic and a stored automatic mode, IndexOf
        /// returns 2. Removing the placeholder shifts automatic to index 1, which is why the index
        /// is looked up again before selecting.
        /// </summary>
        private void SetConnectionMode(L2WlanConnectionProfileMode currentConnectionMode)
        {
            string connectionMode = ConnectionModeToString(currentConnectionMode);

            int selectedIndex = wlanProfileView.ConnectionMode.Items.IndexOf(connectionMode);

            if (selectedIndex < 0)
                return;

            bool defaultOptionRemoved = RemoveComboBoxDefaultOption(wlanProfileView.ConnectionMode);
            if (defaultOptionRemoved)
            {
                selectedIndex = wlanProfileView.ConnectionMode.Items.IndexOf(connectionMode);
            }

            SetConnectionModeSelectedIndex(selectedIndex);
        }

        private void SetConnectionModeSelectedIndex(int selectedIndex)
        {
            wlanProfileView.ConnectionMode.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Rebuilds the security list for currentConnectionType, with the placeholder always added
        /// first. If the service rejects the connection type, the combo is disabled and holds only
        /// the placeholder. Otherwise open and shared are offered, plus the two WPA pre-shared key
        /// types when the service reports WPA as available.
        /// </summary>
        private void SetSecurityTypes()
        {
            wlanProfileView.SecurityType.Items.Clear();
            wlanProfileView.SecurityType.Items.Add(Strings.DefaultOptionValue);

            bool wpaIsAvailable;
            bool authenticationTypeIsCorrect = systemProfileHandling.IsCorrectConnectionType(currentConnectionType, out wpaIsAvailable);

            if (!authenticationTypeIsCorrect)
            {
                wlanProfileView.SecurityType.Enabled = false;
                return;
            }

            wlanProfileView.SecurityType.Enabled = true;

            wlanProfileView.SecurityType.Items.Add(Strings.WLanAuthenticationTypeOpen);
            wlanProfileView.SecurityType.Items.Add(Strings.WLanAuthenticationTypeShared);

            if (wpaIsAvailable)
            {
                wlanProfileView.SecurityType.Items.Add(Strings.WLanAuthenticationTypeWpapsk);
                wlanProfileView.SecurityType.Items.Add(Strings.WLanAuthenticationTypeWpa2psk);
            }
        }

        /// <summary>
        /// Same placeholder and index-shift handling as SetConnectionMode, applied to the security
        /// combo.
        /// </summary>
        private void SetSecurityType(L2WlanAuthenticationType currentSecurityType)
        {
            string securityType = SecurityTypeToString(currentSecurityType);

            int selectedIndex = wlanProfileView.SecurityType.Items.IndexOf(securityType);

            if (selectedIndex < 0)
                return;

            bool defaultOptionRemoved = RemoveComboBoxDefaultOption(wlanProfileView.SecurityType);
            if (defaultOptionRemoved)
            {
                selectedIndex = wlanProfileView.SecurityType.Items.IndexOf(securityType);
            }

            SetSecurityTypeSelectedIndex(selectedIndex);
        }

        private void SetSecurityTypeSelectedIndex(int selectedIndex)
        {
            wlanProfileView.SecurityType.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Driven by currentSecurityType: when the service rejects that type, the combo is disabled
        /// and holds only the placeholder. Otherwise it offers none and WEP for non-WPA security,
        /// or AES and TKIP when WPA applies.
        /// </summary>
        private void SetEncryptionTypes()
        {
            wlanProfileView.EncryptionType.Items.Clear();
            wlanProfileView.EncryptionType.Items.Add(Strings.DefaultOptionValue);

            bool wpaIsAvailable;
            bool encryptionIsAvailable =
                systemProfileHandling.IsCorrectAuthenticationType(currentSecurityType, out wpaIsAvailable);

            if (!encryptionIsAvailable)
            {
                wlanProfileView.EncryptionType.Enabled = false;
                return;
            }

            wlanProfileView.EncryptionType.Enabled = true;

            if (!wpaIsAvailable)
            {
                wlanProfileView.EncryptionType.Items.Add(Strings.WLanEncryptionTypeNone);
                wlanProfileView.EncryptionType.Items.Add(Strings.WLanEncryptionTypeWep);
            }
            else
            {
                wlanProfileView.EncryptionType.Items.Add(Strings.WLanEncryptionTypeAes);
                wlanProfileView.EncryptionType.Items.Add(Strings.WLanEncryptionTypeTkip);
            }
        }

        /// <summary>
        /// Same lookup, placeholder removal and index recomputation as the other Set methods,
        /// applied to the encryption combo.
        /// </summary>
        private void SetEncryptionType(L2WlanEncryptionType currentEncryptionType)
        {
            string encryptionType = EncryptionTypeToString(currentEncryptionType);

            int selectedIndex = wlanProfileView.EncryptionType.Items.IndexOf(encryptionType);

            if (selectedIndex < 0)
                return;

            bool defaultOptionRemoved = RemoveComboBoxDefaultOption(wlanProfileView.EncryptionType);
            if (defaultOptionRemoved)
            {
                selectedIndex = wlanProfileView.EncryptionType.Items.IndexOf(encryptionType);
            }

            SetEncryptionTypeSelectedIndex(selectedIndex);
        }

        private void SetEncryptionTypeSelectedIndex(int selectedIndex)
        {
            wlanProfileView.EncryptionType.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// The key type entries are the same every time, but whether the key fields are visible
        /// depends on the current security and encryption pair. The result is kept in
        /// isPasswordNeeded for SetOkButton. Hidden key controls keep their text.
        /// </summary>
        private void SetPasswordTypes()
        {
            wlanProfileView.PasswordType.Items.Clear();
            wlanProfileView.PasswordType.Items.Add(Strings.DefaultOptionValue);
            wlanProfileView.PasswordType.Items.Add(Strings.WLanKeyTypeAscii);
            wlanProfileView.PasswordType.Items.Add(Strings.WLanKeyTypeHex);

            isPasswordNeeded = systemProfileHandling.IsNetworkKeyOrPassPhraseAllowed(currentSecurityType,
                                                                                     currentEncryptionType);

            wlanProfileView.KeyTypeLabel.Visible = isPasswordNeeded;
            wlanProfileView.PasswordType.Visible = isPasswordNeeded;
            wlanProfileView.NetworkKeyLabel.Visible = isPasswordNeeded;
            wlanProfileView.NetworkKey.Visible = isPasswordNeeded;
            wlanProfileView.ShowKey.Visible = isPasswordNeeded;
        }

        /// <summary>
        /// A profile without a key type converts to the WLanKeyTypeNone label, which
        /// SetPasswordTypes does not add, so such a profile opens with no key type selected.
        /// </summary>
        private void SetPasswordType(L2WlanSystemProfileCharacterType currentPasswordType)
        {
            string passwordType = PasswordTypeToString(currentPasswordType);

            int selectedIndex = wlanProfileView.PasswordType.Items.IndexOf(passwordType);

            if (selectedIndex < 0)
                return;

            bool defaultOptionRemoved = RemoveComboBoxDefaultOption(wlanProfileView.PasswordType);
            if (defaultOptionRemoved)
            {
                selectedIndex = wlanProfileView.PasswordType.Items.IndexOf(passwordType);
            }

            SetPasswordTypeSelectedIndex(selectedIndex);
        }

        private void SetPasswordTypeSelectedIndex(int selectedIndex)
        {
            wlanProfileView.PasswordType.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Does nothing when the service rejects the current security, encryption and key type
        /// combination, which leaves the previous MaxLength in place. Otherwise it sets the limit
        /// and cuts existing text to fit: with a limit of 13 and a 16-character key, Remove(13)
        /// keeps the first 13 characters.
        /// </summary>
        private void SetPasswordLength()
        {
            int maxLength;
            bool correctCombination = systemProfileHandling.IsCorrectCombination(currentSecurityType,
                                                                                 currentEncryptionType,
                                                                                 currentPasswordType, out maxLength);

            if (!correctCombination)
                return;

            wlanProfileView.NetworkKey.MaxLength = maxLength;

            int actualLength = wlanProfileView.NetworkKey.Text.Length;
            if (actualLength > maxLength)
                wlanProfileView.NetworkKey.Text = wlanProfileView.NetworkKey.Text.Remove(maxLength);
        }

        /// <summary>
        /// OK needs a non-blank SSID and a known connection type, mode, security and encryption,
        /// all read from the cached current* fields rather than from the combos. When a key is
        /// needed, the key type must also be something other than None. A placeholder or empty
        /// selection converts to None, which keeps OK disabled.
        /// </summary>
        private void SetOkButton()
        {
            bool enable = (!string.IsNullOrEmpty(wlanProfileView.Ssid.Text.Trim())) &&
                          (currentConnectionType != L2WlanConnectionType.Unknown) &&
                          (currentConnectionMode != L2WlanConnectionProfileMode.Unknown) &&
                          (currentSecurityType != L2WlanAuthenticationType.Unknown) &&
                          (currentEncryptionType != L2WlanEncryptionType.Unknown);
            
            if (isPasswordNeeded)
            {
                enable = enable && ((currentPasswordType != L2WlanSystemProfileCharacterType.None));
            }

            wlanProfileView.Ok.Enabled = enable;
        }

        /// <summary>
        /// Reverse of ConnectionTypeToString: text matching neither label, including null for no
        /// selection, gives Unknown, which SetOkButton treats as incomplete.
        /// </summary>
        private static L2WlanConnectionType StringToConnectionType(string value)
        {
            if (value == Strings.WLanConnectionTypeAdHoc)
            {
                return L2WlanConnectionType.Adhoc;
            }

            if (value == Strings.WLanConnectionTypeInfrastructure)
            {
                return L2WlanConnectionType.Infrastructure;
            }

            return L2WlanConnectionType.Unknown;
        }

        /// <summary>
        /// Unknown and any other unmatched value give null, which the callers treat as nothing to
        /// select.
        /// </summary>
        private static string ConnectionTypeToString(L2WlanConnectionType value)
        {
            switch (value)
            {
                case L2WlanConnectionType.Adhoc:
                    return Strings.WLanConnectionTypeAdHoc;
                case L2WlanConnectionType.Infrastructure:
                    return Strings.WLanConnectionTypeInfrastructure;
            }

            return null;
        }

        /// <summary>
        /// Same pattern for modes: any other text, null included, gives Unknown.
        /// </summary>
        private static L2WlanConnectionProfileMode StringToConnectionMode(string value)
        {
            if (value == Strings.WLanConnectionModeAutomatic)
            {
                return L2WlanConnectionProfileMode.AutomaticConnection;
            }

            if (value == Strings.WLanConnectionModeManual)
            {
                return L2WlanConnectionProfileMode.ManualConnection;
            }

            return L2WlanConnectionProfileMode.Unknown;
        }
        
        private static string ConnectionModeToString(L2WlanConnectionProfileMode value)
        {
            switch (value)
            {
                case L2WlanConnectionProfileMode.AutomaticConnection:
                    return Strings.WLanConnectionModeAutomatic;
                case L2WlanConnectionProfileMode.ManualConnection:
                    return Strings.WLanConnectionModeManual;
            }

            return null;
        }

        /// <summary>
        /// Four labels map to the four supported authentication types; anything else gives Unknown.
        /// </summary>
        private static L2WlanAuthenticationType StringToSecurityType(string value)
        {
            if (value == Strings.WLanAuthenticationTypeOpen)
            {
                return L2WlanAuthenticationType.Open;
            }

            if (value == Strings.WLanAuthenticationTypeShared)
            {
                return L2WlanAuthenticationType.Shared;
            }

            if (value == Strings.WLanAuthenticationTypeWpa2psk)
            {
                return L2WlanAuthenticationType.Wpa2Psk;
            }

            if (value == Strings.WLanAuthenticationTypeWpapsk)
            {
                return L2WlanAuthenticationType.WpaPsk;
            }

            return L2WlanAuthenticationType.Unknown;
        }

        private static string SecurityTypeToString(L2WlanAuthenticationType value)
        {
            switch (value)
            {
                case L2WlanAuthenticationType.Shared:
                    return Strings.WLanAuthenticationTypeShared;
                case L2WlanAuthenticationType.Open:
                    return Strings.WLanAuthenticationTypeOpen;
                case L2WlanAuthenticationType.Wpa2Psk:
                    return Strings.WLanAuthenticationTypeWpa2psk;
                case L2WlanAuthenticationType.WpaPsk:
                    return Strings.WLanAuthenticationTypeWpapsk;
            }

            return null;
        }

        /// <summary>
        /// None is a real encryption choice with its own label, separate from Unknown, which stands
        /// for an empty or unrecognised selection.
        /// </summary>
        private static L2WlanEncryptionType StringToEncryptionType(string value)
        {
            if (value == Strings.WLanEncryptionTypeAes)
            {
                return L2WlanEncryptionType.Aes;
            }

            if (value == Strings.WLanEncryptionTypeTkip)
            {
                return L2WlanEncryptionType.Tkip;
            }

            if (value == Strings.WLanEncryptionTypeWep)
            {
                return L2WlanEncryptionType.Wep;
            }

            if (value == Strings.WLanEncryptionTypeNone)
            {
                return L2WlanEncryptionType.None;
            }

            return L2WlanEncryptionType.Unknown;
        }

        private static string EncryptionTypeToString(L2WlanEncryptionType value)
        {
            switch (value)
            {
                case L2WlanEncryptionType.Aes:
                    return Strings.WLanEncryptionTypeAes;
                case L2WlanEncryptionType.Tkip:
                    return Strings.WLanEncryptionTypeTkip;
                case L2WlanEncryptionType.Wep:
                    return Strings.WLanEncryptionTypeWep;
                case L2WlanEncryptionType.None:
                    return Strings.WLanEncryptionTypeNone;
            }

            return null;
        }

        /// <summary>
        /// Unlike the other converters, this one has no Unknown result: the None label, any
        /// unrecognised text and null all give None.
        /// </summary>
        private static L2WlanSystemProfileCharacterType StringToPasswordType(string value)
        {
            if (value == Strings.WLanKeyTypeAscii)
            {
                return L2WlanSystemProfileCharacterType.Ascii;
            }

            if (value == Strings.WLanKeyTypeHex)
            {
                return L2WlanSystemProfileCharacterType.Hex;
            }

            if (value == Strings.WLanKeyTypeNone)
            {
                return L2WlanSystemProfileCharacterType.None;
            }

            return L2WlanSystemProfileCharacterType.None;
        }

        private static string PasswordTypeToString(L2WlanSystemProfileCharacterType value)
        {
            switch (value)
            {
                case L2WlanSystemProfileCharacterType.Ascii:
                    return Strings.WLanKeyTypeAscii;
                case L2WlanSystemProfileCharacterType.Hex:
                    return Strings.WLanKeyTypeHex;
                case L2WlanSystemProfileCharacterType.None:
                    return Strings.WLanKeyTypeNone;
            }

            return null;
        }

        /// <summary>
        /// The Get helpers read the combo's current item directly rather than the cached current*
        /// fields; GetWlanSystemProfile uses them when OK is pressed.
        /// </summary>
        private L2WlanConnectionType GetSelectedConnectionType()
        {
            var selectedItem = wlanProfileView.ConnectionType.SelectedItem as string;
            return StringToConnectionType(selectedItem);
        }

        private void SetSelectedConnectionType(L2WlanConnectionType value)
        {
            string selectedItem = ConnectionTypeToString(value);
            if (string.IsNullOrEmpty(selectedItem))
            {
                return;
            }

            wlanProfileView.ConnectionType.SelectedItem = selectedItem;
        }

        private L2WlanConnectionProfileMode GetSelectedConnectionMode()
        {
            var selectedItem = wlanProfileView.ConnectionMode.SelectedItem as string;
            return StringToConnectionMode(selectedItem);
        }

        private void SetSelectedConnectionMode(L2WlanConnectionProfileMode value)
        {
            string selectedItem = ConnectionModeToString(value);
            if (string.IsNullOrEmpty(selectedItem))
            {
                return;
            }

            wlanProfileView.ConnectionMode.SelectedItem = selectedItem;
        }

        private L2WlanAuthenticationType GetSelectedSecurityType()
        {
            var selectedItem = wlanProfileView.SecurityType.SelectedItem as string;
            return StringToSecurityType(selectedItem);
        }

        private void SetSelectedAuthenticationType(L2WlanAuthenticationType value)
        {
            string selectedItem = SecurityTypeToString(value);
            if (string.IsNullOrEmpty(selectedItem))
            {
                return;
            }

            wlanProfileView.SecurityType.SelectedItem = selectedItem;
        }

        private L2WlanEncryptionType GetSelectedEncryptionType()
        {
            var selectedItem = wlanProfileView.EncryptionType.SelectedItem as string;
            return StringToEncryptionType(selectedItem);
        }

        private void SetSelectedEncryptionType(L2WlanEncryptionType value)
        {
            string selectedItem = EncryptionTypeToString(value);
            if (string.IsNullOrEmpty(selectedItem))
            {
                return;
            }

            wlanProfileView.EncryptionType.SelectedItem = selectedItem;
        }

        private L2WlanSystemProfileCharacterType GetSelectedPasswordType()
        {
            var selectedItem = wlanProfileView.PasswordType.SelectedItem as string;
            return StringToPasswordType(selectedItem);
        }

        private void SetSelectedPasswordType(L2WlanSystemProfileCharacterType value)
        {
            string selectedItem = PasswordTypeToString(value);
            if (string.IsNullOrEmpty(selectedItem))
            {
                return;
            }

            wlanProfileView.PasswordType.SelectedItem = selectedItem;
        }

        #region  ContextMenu handling

        /// <summary>
        /// Every handler body takes this lock. The events are raised on the UI thread and the lock
        /// is re-entrant for that thread. As a result, events raised while a handler changes
        /// another combo run nested inside the outer handler.
        /// </summary>
        private readonly object wlanProfileViewLock = new object();

        /// <summary>
        /// Replaced on each ViewProfile call; the handlers and OK logic always act on the latest
        /// form.
        /// </summary>
        private WlanProfileView wlanProfileView;
        /// <summary>
        /// The baseline profile for IsUpdateRequired, also replaced on each ViewProfile call.
        /// </summary>
        private WlanSystemProfile wlanProfile;
        private bool ssidIsEmpty;
        
        private void OnSsidTextChanged()
        {
            lock (wlanProfileViewLock)
            {
                SetOkButton();
            }
        }

        /// <summary>
        /// The current* enum fields hold each combo's last accepted selection and drive the list
        /// rebuilds and the OK check. The paired string and null flag remember which item that
        /// value came from.
        /// </summary>
        private L2WlanConnectionType currentConnectionType = L2WlanConnectionType.Unknown;
        private string connectionTypeSelectedItem;
        private bool connectionTypeSelectedItemIsNull = true;

        /// <summary>
        /// Returns true only when the selection really changed, and then refreshes the cache.
        /// Example: with Infrastructure cached, another event with Infrastructure returns false.
        /// Switching to ad hoc returns true and sets Adhoc. Moving to no selection also returns
        /// true and sets Unknown. The null flag keeps "no selection" apart from a real string in
        /// the comparison.
        /// </summary>
        private bool UpdateConnectionTypeSelectedValue()
        {
            // avoid unnecessary updates when events are fired
            string newItem = wlanProfileView.ConnectionType.SelectedItem as string;
            bool newItemIsNull = (newItem == null);
            if (newItemIsNull == connectionTypeSelectedItemIsNull)
            {
                if (newItemIsNull)
                {
                    return false;
                }

                if (newItem == connectionTypeSelectedItem)
                {
                    return false;
                }
            }

            connectionTypeSelectedItem = newItem;
            connectionTypeSelectedItemIsNull = newItemIsNull;

            currentConnectionType = StringToConnectionType(newItem);
            return true;
        }

        /// <summary>
        /// A real change rebuilds both dependent lists and selects their first entries. Selecting
        /// index 0 in the security combo raises that combo's own change event, which rebuilds
        /// encryption and then the key type. One user change therefore walks the whole chain.
        /// </summary>
        private void OnConnectionTypeSelectedValueChanged()
        {
            lock (wlanProfileViewLock)
            {
                bool updateCalled = UpdateConnectionTypeSelectedValue();

                if (!updateCalled)
                    return;

                SetConnectionModes();
                SetSecurityTypes();

                // Index 0 is the placeholder when one was added, or the single manual entry when
                // automatic mode is not allowed.
                SetConnectionModeSelectedIndex(0);
                SetSecurityTypeSelectedIndex(0);
            }
        }

        /// <summary>
        /// Opening the list drops the placeholder, and the first real entry is then selected, which
        /// raises the selection handler.
        /// </summary>
        private void OnConnectionModeDropDown()
        {
            lock (wlanProfileViewLock)
            {
                bool defaultOptionRemoved = RemoveComboBoxDefaultOption(wlanProfileView.ConnectionMode);
                if (defaultOptionRemoved)
                {
                    SetConnectionModeSelectedIndex(0);
                }
            }            
        }

        private L2WlanConnectionProfileMode currentConnectionMode = L2WlanConnectionProfileMode.Unknown;
        private string connectionModeSelectedItem;
        private bool connectionModeSelectedItemIsNull = true;

        /// <summary>
        /// Same change detection as UpdateConnectionTypeSelectedValue, feeding
        /// currentConnectionMode.
        /// </summary>
        private bool UpdateConnectionModeSelectedValue()
        {
            // avoid unnecessary updates when events are fired
            string newItem = wlanProfileView.ConnectionMode.SelectedItem as string;
            bool newItemIsNull = (newItem == null);
            if (newItemIsNull == connectionModeSelectedItemIsNull)
            {
                if (newItemIsNull)
                {
                    return false;
                }

                if (newItem == connectionModeSelectedItem)
                {
                    return false;
                }
            }

            connectionModeSelectedItem = newItem;
            connectionModeSelectedItemIsNull = newItemIsNull;

            currentConnectionMode = StringToConnectionMode(newItem);
            return true;
        }

        /// <summary>
        /// No list depends on the mode, so only the OK state needs refreshing.
        /// </summary>
        private void OnConnectionModeSelectedValueChanged()
        {
            lock (wlanProfileViewLock)
            {
                bool updateCalled = UpdateConnectionModeSelectedValue();

                if (!updateCalled)
                    return;

                SetOkButton();
            }
        }

        private void OnSecurityTypeDropDown()
        {
            lock (wlanProfileViewLock)
            {
                bool defaultOptionRemoved = RemoveComboBoxDefaultOption(wlanProfileView.SecurityType);
                if (defaultOptionRemoved)
                {
                    SetSecurityTypeSelectedIndex(0);
                }
            }
        }

        private L2WlanAuthenticationType currentSecurityType = L2WlanAuthenticationType.Unknown;
        private string securityTypeSelectedItem;
        private bool securityTypeSelectedItemIsNull = true;

        /// <summary>
        /// Same change detection, feeding currentSecurityType, which SetEncryptionTypes,
        /// SetPasswordTypes and SetPasswordLength read.
        /// </summary>
        private bool UpdateSecurityTypeSelectedValue()
        {
            // avoid unnecessary updates when events are fired
            string newItem = wlanProfileView.SecurityType.SelectedItem as string;
            bool newItemIsNull = (newItem == null);
            if (newItemIsNull == securityTypeSelectedItemIsNull)
            {
                if (newItemIsNull)
                {
                    return false;
                }

                if (newItem == securityTypeSelectedItem)
                {
                    return false;
                }
            }

            securityTypeSelectedItem = newItem;
            securityTypeSelectedItemIsNull = newItemIsNull;

            currentSecurityType = StringToSecurityType(newItem);
            return true;
        }

        /// <summary>
        /// Changing security rebuilds the encryption list and selects its first item, which raises
        /// the encryption handler and continues the chain.
        /// </summary>
        private void OnSecurityTypeSelectedValueChanged()
        {
            lock (wlanProfileViewLock)
            {
                bool updateCalled = UpdateSecurityTypeSelectedValue();

                if (!updateCalled)
                    return;

                SetEncryptionTypes();
                SetEncryptionTypeSelectedIndex(0);
            }
        }

        private void OnEncryptionTypeDropDown()
        {
            lock (wlanProfileViewLock)
            {
                bool defaultOptionRemoved = RemoveComboBoxDefaultOption(wlanProfileView.EncryptionType);
                if (defaultOptionRemoved)
                {
                    SetEncryptionTypeSelectedIndex(0);
                }
            }
        }

        private L2WlanEncryptionType currentEncryptionType = L2WlanEncryptionType.Unknown;
        private string encryptionTypeSelectedItem;
        private bool encryptionTypeSelectedItemIsNull = true;

        /// <summary>
        /// Same change detection, feeding currentEncryptionType for the key type and length checks.
        /// </summary>
        private bool UpdateEncryptionTypeSelectedValue()
        {
            // avoid unnecessary updates when events are fired
            string newItem = wlanProfileView.EncryptionType.SelectedItem as string;
            bool newItemIsNull = (newItem == null);
            if (newItemIsNull == encryptionTypeSelectedItemIsNull)
            {
                if (newItemIsNull)
                {
                    return false;
                }

                if (newItem == encryptionTypeSelectedItem)
                {
                    return false;
                }
            }

            encryptionTypeSelectedItem = newItem;
            encryptionTypeSelectedItemIsNull = newItemIsNull;

            currentEncryptionType = StringToEncryptionType(newItem);
            return true;
        }

        /// <summary>
        /// SetPasswordTypes updates isPasswordNeeded, so it has to run before SetOkButton.
        /// Selecting key type index 0 afterwards raises the key type handler, which rechecks the
        /// length and OK again.
        /// </summary>
        private void OnEncryptionTypeSelectedValueChanged()
        {
            lock (wlanProfileViewLock)
            {
                bool updateCalled = UpdateEncryptionTypeSelectedValue();

                if (!updateCalled)
                    return;

                SetPasswordTypes();
                SetOkButton();
                SetPasswordTypeSelectedIndex(0);
            }
        }

        private void OnPasswordTypeDropDown()
        {
            lock (wlanProfileViewLock)
            {
                bool defaultOptionRemoved = RemoveComboBoxDefaultOption(wlanProfileView.PasswordType);
                if (defaultOptionRemoved)
                {
                    SetPasswordTypeSelectedIndex(0);
                }
            }
        }

        /// <summary>
        /// Written by SetPasswordTypes and read by SetOkButton; it starts false, so no key is
        /// required before the first fill.
        /// </summary>
        private bool isPasswordNeeded = false;

        /// <summary>
        /// Starts at None, the same value StringToPasswordType gives for no selection.
        /// </summary>
        private L2WlanSystemProfileCharacterType currentPasswordType = L2WlanSystemProfileCharacterType.None;
        private string passwordTypeSelectedItem;
        private bool passwordTypeSelectedItemIsNull = true;

        private bool UpdatePasswordTypeSelectedValue()
        {
            // avoid unnecessary updates when events are fired
            string newItem = wlanProfileView.PasswordType.SelectedItem as string;
            bool newItemIsNull = (newItem == null);
            if (newItemIsNull == passwordTypeSelectedItemIsNull)
            {
                if (newItemIsNull)
                {
                    return false;
                }

                if (newItem == passwordTypeSelectedItem)
                {
                    return false;
                }
            }

            passwordTypeSelectedItem = newItem;
            passwordTypeSelectedItemIsNull = newItemIsNull;

            currentPasswordType = StringToPasswordType(newItem);
            return true;
        }

        /// <summary>
        /// A new key type can change the allowed key length, so the length is reapplied before OK
        /// is rechecked.
        /// </summary>
        private void OnPasswordTypeSelectedValueChanged()
        {
            lock (wlanProfileViewLock)
            {
                bool updateCalled = UpdatePasswordTypeSelectedValue();

                if (!updateCalled)
                    return;

                SetPasswordLength();
                SetOkButton();
            }
        }

        /// <summary>
        /// A PasswordChar of '\0' together with UseSystemPasswordChar set to false shows the key as
        /// plain text. When the box is unchecked the system mask is turned on, and it takes
        /// precedence over the '?' character.
        /// </summary>
        private void OnShowKeyCheckedChanged()
        {
            lock (wlanProfileViewLock)
            {
                if (wlanProfileView.ShowKey.Checked)
                {
                    wlanProfileView.NetworkKey.PasswordChar = '\0';
                    wlanProfileView.NetworkKey.UseSystemPasswordChar = false;
                }
                else
                {
                    wlanProfileView.NetworkKey.PasswordChar = '?';
                    wlanProfileView.NetworkKey.UseSystemPasswordChar = true;
                }
            }
        }

        /// <summary>
        /// Collects the form state, checks the key only when an update is needed, and passes
        /// everything to the model. A key error keeps the dialog open with focus on the key. A
        /// failed UpdateData shows the system error with code 1 but still closes the dialog. Any
        /// exception is logged and the dialog is closed, so the modal ShowDialog in ViewProfile
        /// returns either way.
        /// </summary>
        private void OnOkClick()
        {
            try
            {
                // A checked box counts only when the VPN option is visible.
                bool startVpn = (wlanProfileView.StartVpn.Checked && model.IsStartVpnVisible);
                bool isExistingSsid = ssidIsEmpty;
                // Builds its own profile from the same form as GetWlanSystemProfile below, so both
                // see the same values.
                bool adviseIsUpdateRequired = IsUpdateRequired();
                bool isPreferred = wlanProfileView.PreferredWlan.Checked;
                WlanSystemProfile profile = GetWlanSystemProfile();

                string message;
                // Short-circuit: the formal check runs only for updates, and it may change
                // profile.CharacterType through CheckPasswordFormat before UpdateData sees the
                // profile.
                if (adviseIsUpdateRequired && !CheckPasswordFormally(profile, out message))
                {
                    ShowErrorMessage(message);
                    return;
                }

                bool success = model.UpdateData(profile,
                    isPreferred,
                    startVpn,
                    isExistingSsid,
                    adviseIsUpdateRequired);
                if (!success)
                {
                    string errorMessage = string.Format(StringsResolverProxy.GetString(Strings.WLanSystemError), "1");
                    DisplayMessages.DisplayErrorMessage(errorMessage, false);
                }

                if (wlanProfileView != null)
                {
                    wlanProfileView.Close();
                }
            }
            catch (Exception ex)
            {
                // The exception is written at error level to the logger returned for
                // KnownLoggerType.All.
                var logger = LoggerProvider.GetKnownLogger(KnownLoggerType.All);
                logger.Log(TraceLevel.Error, ex);

                if (wlanProfileView != null)
                {
                    wlanProfileView.Close();
                }
            }
        }

        /// <summary>
        /// Opens the WLAN settings topic of the model's help file, with the editor as parent.
        /// </summary>
        private void OnHelpRequested()
        {
            DisplayMessages.ShowHelp(wlanProfileView, 
                                     model.HelpFileUrl, 
                                     HelpNavigator.Topic,
                                     QualaliaHelpTopics.SettingsWLAN);
        }

        /// <summary>
        /// Turns the service's check result into a user message. Ok returns true with an empty
        /// message. Each listed failure returns false with a message, formatted with its allowed
        /// lengths where it has them: WEP ASCII 5 or 13, WEP hex 10 or 26, PSK ASCII 8 to 63, PSK
        /// hex 64. Any result not listed counts as valid.
        /// </summary>
        private bool CheckPasswordFormally(WlanSystemProfile systemProfile, out string message)
        {
            L2WlanPasswordCheckResult checkResult = CheckPasswordFormat(systemProfile);

            switch (checkResult)
            {
                case L2WlanPasswordCheckResult.Ok:
                    message = string.Empty;
                    return true;
                case L2WlanPasswordCheckResult.NoPassword:
                    message = Strings.NetworkKeyEmpty;
                    return false;
                case L2WlanPasswordCheckResult.WepAsciLength:
                    message = string.Format(Strings.NetworkKeyLenghtOption, "5", "13");
                    return false;
                case L2WlanPasswordCheckResult.WepHexLength:
                    message = string.Format(Strings.NetworkKeyLenghtOption, "10", "26");
                    return false;
                case L2WlanPasswordCheckResult.WepWrongByNone:
                    message = Strings.NetworkKeyWrongByNoneOrWep;
                    return false;
                case L2WlanPasswordCheckResult.PskAsciiLength:
                    message = string.Format(Strings.NetworkKeyLenghtInteval, "8", "63");
                    return false;
                case L2WlanPasswordCheckResult.PskHexLength:
                    message = string.Format(Strings.NetworkKeyLenght, "64");
                    return false;
                case L2WlanPasswordCheckResult.PssWrongByNone:
                    message = Strings.NetworkKeyWrongByTkipOrAes;
                    return false;
                case L2WlanPasswordCheckResult.WrongCombination:
                    message = Strings.NetworkKeyWrongCombination;
                    return false;
                case L2WlanPasswordCheckResult.NoneMustNotBePassword:
                    message = Strings.NetworkKeyMustNotBeEmpty;
                    return false;
            }

            message = string.Empty;
            return true;
        }

        #endregion

        #region  IL2WlanSystemProfileHandling Wrapper

        /// <summary>
        /// Passes the character type by ref and writes it back, so the service can change the
        /// profile's key type during the check and callers may see a different CharacterType
        /// afterwards. A null profile throws ArgumentNullException.
        /// </summary>
        private L2WlanPasswordCheckResult CheckPasswordFormat(WlanSystemProfile systemProfile)
        {
            if (systemProfile == null)
            {
                throw new ArgumentNullException("systemProfile");
            }

            L2WlanSystemProfileCharacterType retrievedCharacterType = systemProfile.CharacterType;

            L2WlanPasswordCheckResult checkResult = systemProfileHandling.CheckPasswordFormat(
                systemProfile.AuthenticationType,
                systemProfile.EncryptionType,
                ref retrievedCharacterType,
                systemProfile.NetworkKeyOrPassPhrase);

            systemProfile.CharacterType = retrievedCharacterType;
            return checkResult;
        }

        #endregion

        #endregion
    }
}
