/*
 * Drives a modal dialog for creating or editing a WLAN system profile. The model raises a request
 * event, and the presenter builds a fresh CreateOrEditWlanProfile form, fills its combo boxes
 * using the model's SystemProfileHandling rules, and shows it over the main form. The combo boxes
 * form a chain: connection type decides the connection modes and security types, security type
 * decides the encryption types, and security plus encryption decide whether a key and its
 * character type are needed. Each current* field must therefore be stored before the next list is
 * built. Selection handlers are attached only after the initial fill; they rebuild the lists
 * further down the chain and recheck the OK button. On OK the form's values are packed into a
 * WlanSystemProfile, compared with the values kept from the request, optionally checked for key
 * format, and passed to the model's UpdateData.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;
using Galrotro.Resources;
using IWlanModel = Galrotro.Contracts.Model.IWlanModel;


namespace Galrotro.View.SecondaryWindows
{
    internal class WlanPresenter
    {
        private readonly IWlanModel wlanModel;
        private readonly IUserDialogsModel userDialogs;

        /// <summary>
        /// The form currently shown. ViewProfile replaces it with a new instance on every call, and
        /// every handler and Set* method works on whichever instance is stored here.
        /// </summary>
        private CreateOrEditWlanProfile wlanProfileView;
        /// <summary>
        /// Every view event handler takes this lock. A C# lock is re-entrant on one thread, so a
        /// handler that changes another combo box's selection, and so raises that box's handler
        /// inside the lock, does not block.
        /// </summary>
        private readonly object wlanProfileViewLock = new object();

        /// <summary>
        /// Values of the profile as it was when the dialog opened. IsUpdateRequired compares the
        /// form against it, and SetOkButton clears its key when Open security is in effect. It must
        /// be non-null before ViewProfile runs, which both model event handlers ensure.
        /// </summary>
        private WlanSystemProfile wlanProfile;
        /// <summary>
        /// True when the dialog was opened without an SSID, meaning a new profile is being created.
        /// In that case the SSID box stays editable, the connection type may be changed, and
        /// OnOkClick passes the flag as createNewWlanConfig.
        /// </summary>
        private bool ssidIsEmpty;

        /// <summary>
        /// Each combo box has a cached text (the …SelectedItem field) and a flag telling whether
        /// that text was null. The Update*SelectedValue methods compare the box's selection with
        /// this pair to tell a real change from a repeated event. The flags start true, so the
        /// first non-null selection counts as a change.
        /// </summary>
        private bool securityTypeSelectedItemIsNull;
        private bool connectionModeSelectedItemIsNull;
        private bool connectionTypeSelectedItemIsNull;
        
        /// <summary>
        /// The current* enums mirror the combo box selections and are what the list builders and
        /// SetOkButton read. A selection of the default option, or no selection, maps to
        /// NotConfigured (NotSet for the key type).
        /// </summary>
        private L2WlanConnectionType currentConnectionType;
        private string connectionTypeSelectedItem;

        private L2WlanConnectionProfileMode currentConnectionMode;
        private string connectionModeSelectedItem;

        private L2WlanAuthenticationType currentSecurityType;
        private string securityTypeSelectedItem;

        private L2WlanEncryptionType currentEncryptionType;
        private string encryptionTypeSelectedItem;
        private bool encryptionTypeSelectedItemIsNull;

        /// <summary>
        /// Whether the key fields are shown and a key type is required for OK. SetPasswordTypes
        /// sets it from the model, and SetOkButton forces it false for Open security.
        /// </summary>
        private bool isPasswordNeeded;

        private L2WlanSystemProfileCharacterType currentPasswordType;
        private string passwordTypeSelectedItem;
        private bool passwordTypeSelectedItemIsNull;

        /// <summary>
        /// Starts every selection as unset, then subscribes to the model's two request events;
        /// nothing is shown until the model raises one of them.
        /// </summary>
        public WlanPresenter(IWlanModel wlanModel, IUserDialogsModel userDialogs)
        {
            this.wlanModel = wlanModel;
            this.userDialogs = userDialogs;

            connectionTypeSelectedItemIsNull = true;
            connectionModeSelectedItemIsNull = true;
            securityTypeSelectedItemIsNull = true;
            currentConnectionType = L2WlanConnectionType.NotConfigured;
            connectionTypeSelectedItem = null;
            currentConnectionMode = L2WlanConnectionProfileMode.NotConfigured;
            connectionModeSelectedItem = null;
            currentSecurityType = L2WlanAuthenticationType.NotConfigured;
            securityTypeSelectedItem = null;
            currentEncryptionType = L2WlanEncryptionType.NotConfigured;
            encryptionTypeSelectedItem = null;
            encryptionTypeSelectedItemIsNull = true;
            isPasswordNeeded = false;
            currentPasswordType = L2WlanSystemProfileCharacterType.NotSet;
            passwordTypeSelectedItem = null;
            passwordTypeSelectedItemIsNull = true;

            this.wlanModel.ViewProfileRequest += ViewProfileRequest;
            this.wlanModel.ViewEmptyProfileRequest += CreateEmptyProfile;
        }

        /// <summary>
        /// Handles a request to edit an existing profile. It copies the fields later used for
        /// change detection into wlanProfile, reusing the object if one exists, and opens the
        /// dialog with the request's values; a non-empty SSID puts the dialog in edit mode.
        /// </summary>
        private void ViewProfileRequest(IWlanProfileViewData data)
        {
            if (wlanProfile == null)
            {
                wlanProfile = new WlanSystemProfile();
            }

            wlanProfile.AuthenticationType = data.SecurityType;
            wlanProfile.ConnectionMode = data.ConnectionMode;
            wlanProfile.ConnectionType = data.ConnectionType;
            wlanProfile.CharacterType = data.CharacterType;
            wlanProfile.NetworkKeyOrPassPhrase = data.Password;

            ViewProfile(data.Ssid, data.IsPreferred, data.ConnectionType, data.ConnectionMode,
                data.SecurityType, data.EncryptionType, data.CharacterType, data.Password, data.IsAutoVpn);
        }

        /// <summary>
        /// Handles a request for a new profile. It starts from a fresh wlanProfile and an empty
        /// SSID, so the dialog opens in create mode with Infrastructure, Manual, Open, no
        /// encryption, no key type and the preferred option checked.
        /// </summary>
        private void CreateEmptyProfile()
        {
            wlanProfile = new WlanSystemProfile();

            ViewProfile(string.Empty, true, L2WlanConnectionType.Infrastructure, L2WlanConnectionProfileMode.Manual,
                L2WlanAuthenticationType.Open, L2WlanEncryptionType.None, L2WlanSystemProfileCharacterType.NotSet, string.Empty, false);
        }

        /// <summary>
        /// Builds and shows the dialog, returning only after the modal form closes. Initial values
        /// are applied before any handler is attached, so the programmatic selections made here
        /// don't start the handler chain.
        /// </summary>
        public void ViewProfile(string ssid, bool isPreferred, L2WlanConnectionType initialConnectionType,
            L2WlanConnectionProfileMode initialConnectionMode, L2WlanAuthenticationType initialSecurityType,
            L2WlanEncryptionType initialEncryptionType, L2WlanSystemProfileCharacterType initialCharacterType, 
            string initialPassword, bool isAutoVpn)
        {
            wlanProfileView = new CreateOrEditWlanProfile();

            // An empty or null SSID selects create mode for the whole life of this dialog, even if
            // the user types an SSID later.
            ssidIsEmpty = string.IsNullOrEmpty(ssid);

            wlanProfileView.Ssid.Text = ssid;

            // In create mode the SSID must be typed, so the box gets focus; in edit mode the SSID
            // identifies the existing profile and is locked.
            if (ssidIsEmpty)
            {
                wlanProfileView.Ssid.Focus();
            }
            else
            {
                wlanProfileView.Ssid.Enabled = false;
            }

            // The preferred/other choice can only be changed when editing. In create mode the
            // radio buttons are still checked from isPreferred but disabled.
            wlanProfileView.PreferredWlan.Enabled = !ssidIsEmpty;
            wlanProfileView.PreferredWlan.Checked = isPreferred;

            wlanProfileView.OtherWlan.Enabled = !ssidIsEmpty;
            wlanProfileView.OtherWlan.Checked = !isPreferred;

            // Order matters here: each Update*SelectedValue call stores the enum that the next
            // Set*Types call reads. For example, SetConnectionModes asks the model about
            // currentConnectionType, which must already hold the initial connection type.
            SetConnectionTypes();
            SetConnectionType(initialConnectionType);
            UpdateConnectionTypeSelectedValue();
            // The connection type can be chosen only when creating; editing keeps the existing
            // type.
            wlanProfileView.ConnectionType.Enabled = ssidIsEmpty;

            SetConnectionModes();
            SetConnectionMode(initialConnectionMode);
            UpdateConnectionModeSelectedValue();

            SetSecurityTypes();
            SetSecurityType(initialSecurityType);
            UpdateSecurityTypeSelectedValue();

            SetEncryptionTypes();
            SetEncryptionType(initialEncryptionType);
            UpdateEncryptionTypeSelectedValue();

            // SetPasswordTypes decides from the current security and encryption whether the key
            // fields are visible. SetPasswordLength then limits the key box using the key type
            // just stored.
            SetPasswordTypes();
            SetPasswordType(initialCharacterType);
            UpdatePasswordTypeSelectedValue();
            SetPasswordLength();

            wlanProfileView.NetworkKey.Text = initialPassword;

            wlanProfileView.ShowKey.Checked = false;

            // The VPN option keeps its checked state from the request even when hidden; OnOkClick
            // ignores that state unless IsStartVpnVisible is true.
            wlanProfileView.StartVpn.Enabled = true;
            wlanProfileView.StartVpn.Checked = isAutoVpn;

            wlanProfileView.StartVpn.Visible = wlanModel.IsStartVpnVisible;

            // First evaluation of OK, which also applies the Open-security rules to the initial
            // values.
            SetOkButton();

            // These handlers belong to this form instance only; a later ViewProfile call creates a
            // new form with its own handlers.
            wlanProfileView.Ssid.TextChanged += (sender, e) => OnSsidTextChanged();

            wlanProfileView.ConnectionType.SelectedValueChanged += (sender, e) => OnConnectionTypeSelectedValueChanged();

            wlanProfileView.ConnectionMode.SelectedValueChanged += (sender, e) => OnConnectionModeSelectedValueChanged();

            wlanProfileView.SecurityType.SelectedValueChanged += (sender, e) => OnSecurityTypeSelectedValueChanged();

            wlanProfileView.EncryptionType.SelectedValueChanged += (sender, e) => OnEncryptionTypeSelectedValueChanged();

            wlanProfileView.PasswordType.SelectedValueChanged += (sender, e) => OnPasswordTypeSelectedValueChanged();

            wlanProfileView.ConnectionMode.DropDown += (sender, e) => OnConnectionModeDropDown();

            wlanProfileView.SecurityType.DropDown += (sender, e) => OnSecurityTypeDropDown();

            wlanProfileView.EncryptionType.DropDown += (sender, e) => OnEncryptionTypeDropDown();

            wlanProfileView.PasswordType.DropDown += (sender, e) => OnPasswordTypeDropDown();

            wlanProfileView.ShowKey.CheckedChanged += (sender, e) => OnShowKeyCheckedChanged();

            wlanProfileView.Ok.Click += (sender, e) => OnOkClick();

            wlanProfileView.HelpRequested += (sender, e) => OnHelpRequested();

            wlanModel.IsPreferred = isPreferred;

            // ShowDialog keeps execution here until the form is closed.
            wlanProfileView.ShowDialog(userDialogs.MainForm);
        }

        /// <summary>
        /// Two fixed entries with no default option, unlike every other list in this dialog.
        /// </summary>
        private void SetConnectionTypes()
        {
            wlanProfileView.ConnectionType.Items.Clear();

            wlanProfileView.ConnectionType.Items.Add(Strings.WLanConnectionTypeInfrastructure);
            wlanProfileView.ConnectionType.Items.Add(Strings.WLanConnectionTypeAdHoc);
        }

        /// <summary>
        /// Selects the entry whose text matches the given type; if the text is not found, the
        /// selection is left unchanged. The parameter hides the field of the same name, so
        /// currentConnectionType itself is not changed here; the Update call that follows does
        /// that.
        /// </summary>
        private void SetConnectionType(L2WlanConnectionType currentConnectionType)
        {
            string strConnectionType = ConnectionTypeToString(currentConnectionType);

            int index = wlanProfileView.ConnectionType.Items.IndexOf(strConnectionType);

            if (index < 0)
            {
                return;
            }

            SetConnectionTypeSelectedIndex(index);
        }

        private void SetConnectionTypeSelectedIndex(int selectedIndex)
        {
            wlanProfileView.ConnectionType.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Builds the mode list from currentConnectionType. When the model allows automatic mode,
        /// the list is [default, Manual, Automatic] and editable; otherwise it is just [Manual] and
        /// disabled, with no default option.
        /// </summary>
        private void SetConnectionModes()
        {
            wlanProfileView.ConnectionMode.Items.Clear();

            bool isAutomaticModeAllowed = wlanModel.SystemProfileHandling.IsAutomaticModeAllowed(currentConnectionType);

            if (isAutomaticModeAllowed)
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
        /// Selects the given mode and drops the default option, since a real value is now chosen.
        /// The index is looked up again after removal: Manual at index 1 in [default, Manual,
        /// Automatic] becomes index 0 in [Manual, Automatic]. If the mode isn't listed, the default
        /// option stays.
        /// </summary>
        private void SetConnectionMode(L2WlanConnectionProfileMode currentConnectionMode)
        {
            string strConnectionMode = ConnectionModeToString(currentConnectionMode);

            int index = wlanProfileView.ConnectionMode.Items.IndexOf(strConnectionMode);

            if (index < 0)
            {
                return;
            }

            bool removed = RemoveComboBoxDefaultOption(wlanProfileView.ConnectionMode);

            if (removed)
            {
                index = wlanProfileView.ConnectionMode.Items.IndexOf(strConnectionMode);
            }

            SetConnectionModeSelectedIndex(index);
        }

        private void SetConnectionModeSelectedIndex(int selectedIndex)
        {
            wlanProfileView.ConnectionMode.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// The list always starts with the default option. If the model rejects
        /// currentConnectionType, the box holds only that option and is disabled. Otherwise Open
        /// and Shared follow, plus WPA-PSK and WPA2-PSK when the model's isAutomatic out flag is
        /// set.
        /// </summary>
        private void SetSecurityTypes()
        {
            wlanProfileView.SecurityType.Items.Clear();
            wlanProfileView.SecurityType.Items.Add(Strings.DefaultOptionValue);

            bool isAutomatic;
            bool correctOption = wlanModel.SystemProfileHandling.IsCorrectConnectionType(currentConnectionType, out isAutomatic);

            if (!correctOption)
            {
                wlanProfileView.SecurityType.Enabled = false;
                return;
            }
            
            wlanProfileView.SecurityType.Enabled = true;
            wlanProfileView.SecurityType.Items.Add(Strings.WLanAuthenticationTypeOpen);
            wlanProfileView.SecurityType.Items.Add(Strings.WLanAuthenticationTypeShared);

            if (isAutomatic)
            {
                wlanProfileView.SecurityType.Items.Add(Strings.WLanAuthenticationTypeWpapsk);
                wlanProfileView.SecurityType.Items.Add(Strings.WLanAuthenticationTypeWpa2psk);
            }
        }

        /// <summary>
        /// Same pattern as SetConnectionMode: find the entry, remove the default option, then look
        /// the index up again because every entry after the default option moved down by one.
        /// </summary>
        private void SetSecurityType(L2WlanAuthenticationType currentSecurityType)
        {
            string strSecurityType = SecurityTypeToString(currentSecurityType);

            int index = wlanProfileView.SecurityType.Items.IndexOf(strSecurityType);

            if (index < 0)
            {
                return;
            }

            bool removed = RemoveComboBoxDefaultOption(wlanProfileView.SecurityType);

            if (removed)
            {
                index = wlanProfileView.SecurityType.Items.IndexOf(strSecurityType);
            }

            SetSecurityTypeSelectedIndex(index);
        }

        private void SetSecurityTypeSelectedIndex(int selectedIndex)
        {
            wlanProfileView.SecurityType.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Returns whether the default option was present and removed. Callers use the result to
        /// know that indices shifted or that a new selection is needed.
        /// </summary>
        private bool RemoveComboBoxDefaultOption(ComboBox comboBox)
        {
            if (!comboBox.Items.Contains(Strings.DefaultOptionValue))
            {
                return false;
            }

            comboBox.Items.Remove(Strings.DefaultOptionValue);

            return true;
        }

        /// <summary>
        /// Built from currentSecurityType, so it must run after the security selection is stored. A
        /// rejected type leaves only the default option and disables the box. Otherwise
        /// non-automatic types get None and WEP, and automatic ones get AES and TKIP, each listed
        /// after the default option.
        /// </summary>
        private void SetEncryptionTypes()
        {
            wlanProfileView.EncryptionType.Items.Clear();
            wlanProfileView.EncryptionType.Items.Add(Strings.DefaultOptionValue);

            bool isAutomatic;
            bool correctOption = wlanModel.SystemProfileHandling.IsCorrectAuthenticationType(currentSecurityType, out isAutomatic);

            if (!correctOption)
            {
                wlanProfileView.EncryptionType.Enabled = false;
                return;
            }

            wlanProfileView.EncryptionType.Enabled = true;

            if (!isAutomatic)
            {
                wlanProfileView.EncryptionType.Items.Add(Strings.WLanEncryptionTypeNone);
                wlanProfileView.EncryptionType.Items.Add(Strings.WLanEncryptionTypeWep);

                return;
            }

            wlanProfileView.EncryptionType.Items.Add(Strings.WLanEncryptionTypeAes);
            wlanProfileView.EncryptionType.Items.Add(Strings.WLanEncryptionTypeTkip);
        }

        /// <summary>
        /// Same select-and-drop-default pattern as the other Set* methods.
        /// </summary>
        private void SetEncryptionType(L2WlanEncryptionType currentEncryptionType)
        {
            string strEncryptionType = EncryptionTypeToString(currentEncryptionType);

            int index = wlanProfileView.EncryptionType.Items.IndexOf(strEncryptionType);

            if (index < 0)
            {
                return;
            }

            bool removed = RemoveComboBoxDefaultOption(wlanProfileView.EncryptionType);

            if (removed)
            {
                index = wlanProfileView.EncryptionType.Items.IndexOf(strEncryptionType);
            }

            SetEncryptionTypeSelectedIndex(index);
        }

        private void SetEncryptionTypeSelectedIndex(int selectedIndex)
        {
            wlanProfileView.EncryptionType.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// The key type list always holds the default option, ASCII and Hex; what varies is
        /// visibility. The model decides from the current security and encryption whether a key is
        /// allowed, and that one answer shows or hides the key type box, the key box, both labels
        /// and the show-key option.
        /// </summary>
        private void SetPasswordTypes()
        {
            wlanProfileView.PasswordType.Items.Clear();
            wlanProfileView.PasswordType.Items.Add(Strings.DefaultOptionValue);
            wlanProfileView.PasswordType.Items.Add(Strings.WLanKeyTypeAscii);
            wlanProfileView.PasswordType.Items.Add(Strings.WLanKeyTypeHex);

            isPasswordNeeded = wlanModel.SystemProfileHandling.IsNetworkKeyOrPassPhraseAllowed(currentSecurityType, currentEncryptionType);

            wlanProfileView.KeyTypeLabel.Visible = isPasswordNeeded;
            wlanProfileView.PasswordType.Visible = isPasswordNeeded;
            wlanProfileView.NetworkKeyLabel.Visible = isPasswordNeeded;
            wlanProfileView.NetworkKey.Visible = isPasswordNeeded;
            wlanProfileView.ShowKey.Visible = isPasswordNeeded;
        }

        /// <summary>
        /// Same pattern; a key type whose text is not in the list leaves both the selection and the
        /// default option as they are.
        /// </summary>
        private void SetPasswordType(L2WlanSystemProfileCharacterType currentPasswordType)
        {
            string strPasswordType = PasswordTypeToString(currentPasswordType);

            int index = wlanProfileView.PasswordType.Items.IndexOf(strPasswordType);

            if (index < 0)
            {
                return;
            }

            bool removed = RemoveComboBoxDefaultOption(wlanProfileView.PasswordType);

            if (removed)
            {
                index = wlanProfileView.PasswordType.Items.IndexOf(strPasswordType);
            }

            SetPasswordTypeSelectedIndex(index);
        }

        private void SetPasswordTypeSelectedIndex(int selectedIndex)
        {
            wlanProfileView.PasswordType.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Asks the model whether the current security, encryption and key type form a valid
        /// combination and what key length it allows. An invalid combination leaves MaxLength and
        /// the text untouched. Otherwise longer text is cut: with a limit of 13 and a 20-character
        /// key, Remove(13) keeps the first 13 characters.
        /// </summary>
        private void SetPasswordLength()
        {
            int maxPasswordLength;
            bool correctPasswordLength = wlanModel.SystemProfileHandling.IsCorrectCombination(
                currentSecurityType, currentEncryptionType, currentPasswordType, out maxPasswordLength);

            if (!correctPasswordLength)
            {
                return;
            }

            wlanProfileView.NetworkKey.MaxLength = maxPasswordLength;

            int textLength = wlanProfileView.NetworkKey.Text.Length;

            if (textLength > maxPasswordLength)
            {
                wlanProfileView.NetworkKey.Text = wlanProfileView.NetworkKey.Text.Remove(maxPasswordLength);
            }
        }

        /// <summary>
        /// Recomputes whether OK is enabled from the current* fields and the SSID text. Open
        /// security first forces no encryption and clears both the key box and the stored key, so
        /// the key is dropped whenever Open is in effect at this check.
        /// </summary>
        private void SetOkButton()
        {
            if (currentSecurityType == L2WlanAuthenticationType.Open)
            {
                isPasswordNeeded = false;
                currentEncryptionType = L2WlanEncryptionType.None;
                SetSelectedEncryptionType(L2WlanEncryptionType.None);
                wlanProfileView.NetworkKey.Text = string.Empty;
                wlanProfile.NetworkKeyOrPassPhrase = string.Empty;
            }

            // All four selections must be real values and the SSID must contain non-blank text; an
            // SSID of three spaces trims to empty and keeps OK disabled.
            bool enable = (!string.IsNullOrEmpty(wlanProfileView.Ssid.Text.Trim()))
                       && (currentConnectionType != L2WlanConnectionType.NotConfigured)
                       && (currentConnectionMode != L2WlanConnectionProfileMode.NotConfigured)
                       && (currentSecurityType != L2WlanAuthenticationType.NotConfigured)
                       && (currentEncryptionType != L2WlanEncryptionType.NotConfigured);

            // A key type is required only when the key fields are in use; Open security has
            // already cleared this flag above.
            if (isPasswordNeeded)
            {
                enable = enable && (currentPasswordType != L2WlanSystemProfileCharacterType.NotSet);
            }

            wlanProfileView.Ok.Enabled = enable;
        }

        /// <summary>
        /// Copies the connection type box's selection into the cache and currentConnectionType,
        /// returning true only when it differs from the cached value. Both null, or both the same
        /// text, returns false. Null to text, text to null, or different text returns true. Null
        /// maps to NotConfigured.
        /// </summary>
        private bool UpdateConnectionTypeSelectedValue()
        {
            string comboBoxSelectedItem = wlanProfileView.ConnectionType.SelectedItem as string;

            bool nullComboBoxSelectedItem = (comboBoxSelectedItem == null);

            if (nullComboBoxSelectedItem == connectionTypeSelectedItemIsNull)
            {
                if (nullComboBoxSelectedItem)
                {
                    return false;
                }

                if (comboBoxSelectedItem == connectionTypeSelectedItem)
                {
                    return false;
                }
            }

            connectionTypeSelectedItem = comboBoxSelectedItem;
            connectionTypeSelectedItemIsNull = nullComboBoxSelectedItem;
            currentConnectionType = StringToConnectionType(comboBoxSelectedItem);

            return true;
        }

        /// <summary>
        /// Same change test as UpdateConnectionTypeSelectedValue, applied to the connection mode.
        /// </summary>
        private bool UpdateConnectionModeSelectedValue()
        {
            string comboBoxSelectedItem = wlanProfileView.ConnectionMode.SelectedItem as string;

            bool nullComboBoxSelectedItem = (comboBoxSelectedItem == null);

            if (nullComboBoxSelectedItem == connectionModeSelectedItemIsNull)
            {
                if (nullComboBoxSelectedItem)
                {
                    return false;
                }

                if (comboBoxSelectedItem == connectionModeSelectedItem)
                {
                    return false;
                }
            }

            connectionModeSelectedItem = comboBoxSelectedItem;
            connectionModeSelectedItemIsNull = nullComboBoxSelectedItem;
            currentConnectionMode = StringToConnectionMode(comboBoxSelectedItem);

            return true;
        }

        /// <summary>
        /// Same change test, applied to the security type; the default option's text maps to
        /// NotConfigured.
        /// </summary>
        private bool UpdateSecurityTypeSelectedValue()
        {
            string comboBoxSelectedItem = wlanProfileView.SecurityType.SelectedItem as string;

            bool nullComboBoxSelectedItem = (comboBoxSelectedItem == null);

            if (nullComboBoxSelectedItem == securityTypeSelectedItemIsNull)
            {
                if (nullComboBoxSelectedItem)
                {
                    return false;
                }

                if (comboBoxSelectedItem == securityTypeSelectedItem)
                {
                    return false;
                }
            }

            securityTypeSelectedItem = comboBoxSelectedItem;
            securityTypeSelectedItemIsNull = nullComboBoxSelectedItem;
            currentSecurityType = StringToSecurityType(comboBoxSelectedItem);

            return true;
        }

        /// <summary>
        /// Any SSID edit only rechecks OK; create mode is not re-evaluated.
        /// </summary>
        private void OnSsidTextChanged()
        {
            lock (wlanProfileViewLock)
            {
                SetOkButton();
            }
        }

        /// <summary>
        /// A real change of connection type rebuilds the mode and security lists, which depend on
        /// it, and selects their first entries. Assigning SelectedIndex raises
        /// SelectedValueChanged, so the mode and security handlers run next and carry the change
        /// further. Where a list starts with the default option, index 0 selects it and the
        /// matching field becomes NotConfigured, so OK stays off until the user picks a value.
        /// </summary>
        private void OnConnectionTypeSelectedValueChanged()
        {
            lock (wlanProfileViewLock)
            {
                bool selectedItemChanged = UpdateConnectionTypeSelectedValue();

                if (!selectedItemChanged)
                {
                    return;
                }

                SetConnectionModes();
                SetSecurityTypes();

                SetConnectionModeSelectedIndex(0);
                SetSecurityTypeSelectedIndex(0);
            }
        }

        /// <summary>
        /// Opening the list removes the default option so the user picks from real entries, and the
        /// first real entry is selected at once, e.g. Manual from [Manual, Automatic].
        /// </summary>
        private void OnConnectionModeDropDown()
        {
            lock (wlanProfileViewLock)
            {
                bool removed = RemoveComboBoxDefaultOption(wlanProfileView.ConnectionMode);

                if (removed)
                {
                    SetConnectionModeSelectedIndex(0);
                }
            }
        }

        /// <summary>
        /// On a real mode change, the key is cleared, the key type list is rebuilt and reset to
        /// index 0, and OK is rechecked.
        /// </summary>
        private void OnConnectionModeSelectedValueChanged()
        {
            lock (wlanProfileViewLock)
            {
                bool selectedItemChanged = UpdateConnectionModeSelectedValue();

                if (!selectedItemChanged)
                {
                    return;
                }

                wlanProfileView.NetworkKey.Text = string.Empty;

                SetPasswordTypes();

                SetPasswordTypeSelectedIndex(0);
                SetOkButton();
            }
        }

        /// <summary>
        /// Same as OnConnectionModeDropDown: a list of [default, Open, Shared, …] becomes [Open,
        /// Shared, …] and Open is selected.
        /// </summary>
        private void OnSecurityTypeDropDown()
        {
            lock (wlanProfileViewLock)
            {
                bool removed = RemoveComboBoxDefaultOption(wlanProfileView.SecurityType);

                if (removed)
                {
                    SetSecurityTypeSelectedIndex(0);
                }
            }
        }

        /// <summary>
        /// A real security change rebuilds the encryption list from the new type and selects its
        /// first entry. If that changes the encryption selection, the encryption handler rebuilds
        /// the key types and rechecks OK. The key is cleared afterwards either way.
        /// </summary>
        private void OnSecurityTypeSelectedValueChanged()
        {
            lock (wlanProfileViewLock)
            {
                bool selectedItemChanged = UpdateSecurityTypeSelectedValue();

                if (!selectedItemChanged)
                {
                    return;
                }

                SetEncryptionTypes();

                SetEncryptionTypeSelectedIndex(0);
                wlanProfileView.NetworkKey.Text = string.Empty;
            }
        }

        /// <summary>
        /// Same default-option removal as the other DropDown handlers.
        /// </summary>
        private void OnEncryptionTypeDropDown()
        {
            lock (wlanProfileViewLock)
            {
                bool removed = RemoveComboBoxDefaultOption(wlanProfileView.EncryptionType);

                if (removed)
                {
                    SetEncryptionTypeSelectedIndex(0);
                }
            }
        }

        /// <summary>
        /// Same change test as the other Update methods, applied to the encryption type.
        /// </summary>
        private bool UpdateEncryptionTypeSelectedValue()
        {
            string comboBoxSelectedItem = wlanProfileView.EncryptionType.SelectedItem as string;

            bool nullComboBoxSelectedItem = (comboBoxSelectedItem == null);

            if (nullComboBoxSelectedItem == encryptionTypeSelectedItemIsNull)
            {
                if (nullComboBoxSelectedItem)
                {
                    return false;
                }

                if (comboBoxSelectedItem == encryptionTypeSelectedItem)
                {
                    return false;
                }
            }

            encryptionTypeSelectedItem = comboBoxSelectedItem;
            encryptionTypeSelectedItemIsNull = nullComboBoxSelectedItem;
            currentEncryptionType = StringToEncryptionType(comboBoxSelectedItem);

            return true;
        }

        /// <summary>
        /// On a real encryption change, the key type list and key visibility are rebuilt, the first
        /// key type entry is selected, the key is cleared, and OK is rechecked.
        /// </summary>
        private void OnEncryptionTypeSelectedValueChanged()
        {
            lock (wlanProfileViewLock)
            {
                bool selectedItemChanged = UpdateEncryptionTypeSelectedValue();

                if (!selectedItemChanged)
                {
                    return;
                }

                SetPasswordTypes();

                SetPasswordTypeSelectedIndex(0);
                wlanProfileView.NetworkKey.Text = string.Empty;
                SetOkButton();
            }
        }

        /// <summary>
        /// Same default-option removal; from [ASCII, Hex] the ASCII entry becomes selected.
        /// </summary>
        private void OnPasswordTypeDropDown()
        {
            lock (wlanProfileViewLock)
            {
                bool removed = RemoveComboBoxDefaultOption(wlanProfileView.PasswordType);

                if (removed)
                {
                    SetPasswordTypeSelectedIndex(0);
                }
            }
        }

        /// <summary>
        /// Same change test as the other Update methods, except that a real change also clears the
        /// key text.
        /// </summary>
        private bool UpdatePasswordTypeSelectedValue()
        {
            string comboBoxSelectedItem = wlanProfileView.PasswordType.SelectedItem as string;

            bool nullComboBoxSelectedItem = (comboBoxSelectedItem == null);

            if (nullComboBoxSelectedItem == passwordTypeSelectedItemIsNull)
            {
                if (nullComboBoxSelectedItem)
                {
                    return false;
                }

                if (comboBoxSelectedItem == passwordTypeSelectedItem)
                {
                    return false;
                }
            }

            passwordTypeSelectedItem = comboBoxSelectedItem;
            passwordTypeSelectedItemIsNull = nullComboBoxSelectedItem;
            currentPasswordType = StringToPasswordType(comboBoxSelectedItem);
            wlanProfileView.NetworkKey.Text = string.Empty;

            return true;
        }

        /// <summary>
        /// After a real key type change, the length limit is reapplied for the new type and OK is
        /// rechecked.
        /// </summary>
        private void OnPasswordTypeSelectedValueChanged()
        {
            lock (wlanProfileViewLock)
            {
                bool selectedItemChanged = UpdatePasswordTypeSelectedValue();

                if (!selectedItemChanged)
                {
                    return;
                }

                SetPasswordLength();
                SetOkButton();
            }
        }

        /// <summary>
        /// Checked shows the key as typed, because a PasswordChar of '\0' with no system character
        /// turns masking off. Unchecked sets UseSystemPasswordChar, which takes precedence over the
        /// PasswordChar value, so the system mask is shown.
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
        /// Collects the form into a profile, validates the key when needed, and hands everything to
        /// the model. The form closes after UpdateData whether or not it succeeded, and also after
        /// any exception, which is logged. Only a failed key check returns with the dialog still
        /// open.
        /// </summary>
        private void OnOkClick()
        {
            try
            {
                // The auto-start choice counts only while the option is visible.
                bool secondPrivateWlanAutoStart = wlanProfileView.StartVpn.Checked && wlanModel.IsStartVpnVisible;
                bool createNewWlanConfig = ssidIsEmpty;

                bool membersChanged = IsUpdateRequired();

                bool applyAsDefaultWlan = wlanProfileView.PreferredWlan.Checked;

                WlanSystemProfile systemProfile = GetWlanSystemProfile();

                string passwordCheckerErrorMessage;

                // The key is checked only when something changed and a key is in use, and then
                // only if it differs from the original or both are empty. For example, original
                // 'abc' with 'abc' typed skips the check, while original empty with empty typed
                // runs it.
                if (membersChanged && isPasswordNeeded)
                {
                    if (wlanProfile.NetworkKeyOrPassPhrase != wlanProfileView.NetworkKey.Text
                        || (wlanProfile.NetworkKeyOrPassPhrase == string.Empty
                            && wlanProfileView.NetworkKey.Text == string.Empty))
                    {
                        if (!wlanModel.CheckPasswordFormally(systemProfile, out passwordCheckerErrorMessage))
                        {
                            // Leaves the dialog open with focus on the key box so the key can be
                            // corrected.
                            ShowErrorMessage(passwordCheckerErrorMessage);
                            return;
                        }
                    }
                }

                bool updateSucceed = wlanModel.UpdateData(systemProfile, applyAsDefaultWlan, secondPrivateWlanAutoStart, createNewWlanConfig, membersChanged);

                // A failed update shows the formatted system error, then the dialog closes below
                // just as on success.
                if (!updateSucceed)
                {
                    string text = string.Format(
                        StringsResolverProxy.GetString(Strings.WLanSystemError), "1");

                    userDialogs.DisplayMessage(text);
                }

                wlanProfileView.Close();
            }
            catch (Exception exception)
            {
                Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.View);
                logger.Log(TraceLevel.Error, exception);

                if (wlanProfileView != null)
                {
                    wlanProfileView.Close();
                }
            }
        }

        /// <summary>
        /// Shows the message and moves focus back to the key box.
        /// </summary>
        private void ShowErrorMessage(string messageText)
        {
            userDialogs.DisplayMessage(messageText);
            wlanProfileView.NetworkKey.Focus();
        }

        /// <summary>
        /// Returns false only when editing an existing profile, a key type is selected, and
        /// authentication, connection mode, connection type, key type and key text all match the
        /// values kept in wlanProfile. Create mode, or no key type selected, always counts as a
        /// change.
        /// </summary>
        private bool IsUpdateRequired()
        {
            if (!ssidIsEmpty && (wlanProfileView.PasswordType.SelectedItem != null))
            {
                WlanSystemProfile systemProfile = GetWlanSystemProfile();

                if ((wlanProfile.AuthenticationType == systemProfile.AuthenticationType)
                    && (wlanProfile.ConnectionMode == systemProfile.ConnectionMode)
                    && (wlanProfile.ConnectionType == systemProfile.ConnectionType)
                    && (wlanProfile.CharacterType == systemProfile.CharacterType)
                    && (wlanProfile.NetworkKeyOrPassPhrase == wlanProfileView.NetworkKey.Text))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a new profile from what the form shows now, mapping each combo text back to its
        /// enum; a default-option or empty selection becomes NotConfigured. CharacterType is set
        /// only when a key type is selected and otherwise keeps the new object's initial value.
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
        /// Opens help at the SettingsWLAN topic of the model's help file, with the dialog as owner.
        /// </summary>
        private void OnHelpRequested()
        {
            userDialogs.ShowHelp(wlanProfileView, wlanModel.HelpFileUrl, HelpNavigator.Topic, QualaliaHelpTopics.SettingsWLAN);
        }

        /// <summary>
        /// Maps display text back to an enum; any unmatched text, including the default option and
        /// null, gives NotConfigured.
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

            return L2WlanConnectionType.NotConfigured;
        }

        /// <summary>
        /// Inverse of StringToConnectionType; values without display text, such as NotConfigured,
        /// give null.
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

        private static L2WlanConnectionProfileMode StringToConnectionMode(string value)
        {
            if (value == Strings.WLanConnectionModeAutomatic)
            {
                return L2WlanConnectionProfileMode.Auto;
            }

            if (value == Strings.WLanConnectionModeManual)
            {
                return L2WlanConnectionProfileMode.Manual;
            }

            return L2WlanConnectionProfileMode.NotConfigured;
        }

        private static string ConnectionModeToString(L2WlanConnectionProfileMode value)
        {
            switch (value)
            {
                case L2WlanConnectionProfileMode.Auto:
                    return Strings.WLanConnectionModeAutomatic;
                case L2WlanConnectionProfileMode.Manual:
                    return Strings.WLanConnectionModeManual;
            }

            return null;
        }

        /// <summary>
        /// Unmatched text, including the default option, gives NotConfigured, which SetOkButton
        /// treats as no choice.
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
                return L2WlanAuthenticationType.Wpa2psk;
            }

            if (value == Strings.WLanAuthenticationTypeWpapsk)
            {
                return L2WlanAuthenticationType.Wpapsk;
            }

            return L2WlanAuthenticationType.NotConfigured;
        }

        private static string SecurityTypeToString(L2WlanAuthenticationType value)
        {
            switch (value)
            {
                case L2WlanAuthenticationType.Shared:
                    return Strings.WLanAuthenticationTypeShared;
                case L2WlanAuthenticationType.Open:
                    return Strings.WLanAuthenticationTypeOpen;
                case L2WlanAuthenticationType.Wpa2psk:
                    return Strings.WLanAuthenticationTypeWpa2psk;
                case L2WlanAuthenticationType.Wpapsk:
                    return Strings.WLanAuthenticationTypeWpapsk;
            }

            return null;
        }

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

            return L2WlanEncryptionType.NotConfigured;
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
        /// Both the 'none' key text and any unmatched text, including the default option, give
        /// NotSet.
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
                return L2WlanSystemProfileCharacterType.NotSet;
            }

            return L2WlanSystemProfileCharacterType.NotSet;
        }

        /// <summary>
        /// NotSet maps to the 'none' key text rather than to null, unlike the other *ToString
        /// methods.
        /// </summary>
        private static string PasswordTypeToString(L2WlanSystemProfileCharacterType value)
        {
            switch (value)
            {
                case L2WlanSystemProfileCharacterType.Ascii:
                    return Strings.WLanKeyTypeAscii;
                case L2WlanSystemProfileCharacterType.Hex:
                    return Strings.WLanKeyTypeHex;
                case L2WlanSystemProfileCharacterType.NotSet:
                    return Strings.WLanKeyTypeNone;
            }

            return null;
        }

        /// <summary>
        /// Reads the selection fresh from the box rather than from the cached fields.
        /// </summary>
        private L2WlanConnectionType GetSelectedConnectionType()
        {
            var value = wlanProfileView.ConnectionType.SelectedItem as string;

            return StringToConnectionType(value);
        }

        /// <summary>
        /// Selects by text; values with no display text leave the selection alone.
        /// </summary>
        private void SetSelectedConnectionType(L2WlanConnectionType value)
        {
            string text = ConnectionTypeToString(value);

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            wlanProfileView.ConnectionType.SelectedItem = text;
        }

        private L2WlanConnectionProfileMode GetSelectedConnectionMode()
        {
            var value = wlanProfileView.ConnectionMode.SelectedItem as string;

            return StringToConnectionMode(value);
        }

        private void SetSelectedConnectionMode(L2WlanConnectionProfileMode value)
        {
            string text = ConnectionModeToString(value);

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            wlanProfileView.ConnectionMode.SelectedItem = text;
        }

        private L2WlanAuthenticationType GetSelectedSecurityType()
        {
            var value = wlanProfileView.SecurityType.SelectedItem as string;

            return StringToSecurityType(value);
        }

        private void SetSelectedAuthenticationType(L2WlanAuthenticationType value)
        {
            string text = SecurityTypeToString(value);

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            wlanProfileView.SecurityType.SelectedItem = text;
        }

        private L2WlanEncryptionType GetSelectedEncryptionType()
        {
            var value = wlanProfileView.EncryptionType.SelectedItem as string;

            return StringToEncryptionType(value);
        }

        /// <summary>
        /// Used by SetOkButton to show no encryption when Open is chosen; values with no display
        /// text leave the selection alone.
        /// </summary>
        private void SetSelectedEncryptionType(L2WlanEncryptionType value)
        {
            string text = EncryptionTypeToString(value);

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            wlanProfileView.EncryptionType.SelectedItem = text;
        }

        private L2WlanSystemProfileCharacterType GetSelectedPasswordType()
        {
            var value = wlanProfileView.PasswordType.SelectedItem as string;

            return StringToPasswordType(value);
        }

        private void SetSelectedPasswordType(L2WlanSystemProfileCharacterType value)
        {
            string text = PasswordTypeToString(value);

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            wlanProfileView.PasswordType.SelectedItem = text;
        }
    }
}
