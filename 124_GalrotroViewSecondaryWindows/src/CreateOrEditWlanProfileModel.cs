/*
 * Runs a modal dialog for creating or editing a wireless network profile and keeps a shared
 * ICreateOrEditWlanProfileArguments object in step with the form's controls. ShowDialog fills the
 * form from the arguments: it populates each combo box, selects the initial value and syncs the
 * arguments, and only then attaches the change handlers and shows the form. The combo boxes form a
 * cascade. Connection type rebuilds connection modes and security types, security type rebuilds
 * encryption types, encryption type rebuilds password types, and password type sets the key length
 * limit. Validity is not decided here: each check raises ProfileShouldBeChecked and reads the
 * Result its subscriber fills in, and OK raises ProfileShouldBeSaved the same way.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace Galrotro.View.SecondaryWindows
{
	/// <summary>
	/// Holds the form plus per-combo caches of the last seen selection, and mirrors user choices
	/// into the arguments object as the cascade runs.
	/// </summary>
	internal class CreateOrEditWlanProfileModel
	{
		/// <summary>
		/// Taken by the selection, drop-down, SSID and show-key handlers. A C# lock can be
		/// re-entered on the same thread, so a handler whose control changes start another handler
		/// runs that nested handler without blocking.
		/// </summary>
		private readonly object createOrEditWlanProfileLock;
		/// <summary>
		/// Read for the initial values and as input to every checker query, and written back by the
		/// Update*SelectedValue methods and UpdateArguments, so it always holds the latest known
		/// choices.
		/// </summary>
		private readonly ICreateOrEditWlanProfileArguments arguments;
		private readonly CreateOrEditWlanProfile createOrEditWlanProfile;

		/// <summary>
		/// Each combo box has a cached selected string and a flag marking it as null. The
		/// Update*SelectedValue methods compare the current selection against them so that a
		/// repeated event for the same item does nothing.
		/// </summary>
		private bool securityTypeSelectedItemIsNull;
		private bool connectionModeSelectedItemIsNull;
		private bool connectionTypeSelectedItemIsNull;

		private string connectionTypeSelectedItem;
		private string connectionModeSelectedItem;
		private string securityTypeSelectedItem;
		private string encryptionTypeSelectedItem;
		private bool encryptionTypeSelectedItemIsNull;
		/// <summary>
		/// Set by SetPasswordTypes from the checker's answer. It decides whether the key controls
		/// are visible and whether SetOkButton requires a password type.
		/// </summary>
		private bool isPasswordNeeded;

		private string passwordTypeSelectedItem;
		private bool passwordTypeSelectedItemIsNull;

		#region Events

		/// <summary>
		/// Each event starts with an empty delegate, so raising it with no subscriber does not
		/// throw; subscribers must fill the Result of the passed arguments before returning.
		/// </summary>
		internal event Action<ICheckWlanProfileArguments> ProfileShouldBeChecked = delegate { };

		internal event Action<ISaveWlanProfileArguments> ProfileShouldBeSaved = delegate { };

		internal event Action<Form> HelpShouldBeDisplayed = delegate { };
		#endregion

		#region Functions

		/// <summary>
		/// Blocks until the form closes, because CreateOrEditProfile ends with a modal
		/// Form.ShowDialog.
		/// </summary>
		internal void ShowDialog()
		{
			CreateOrEditProfile(
				arguments.Owner,
				arguments.Ssid,
				arguments.ProfilePreferenceCanBeChanged,
				arguments.ProfileIsPreferred,
				arguments.ConnectionType,
				arguments.ConnectionMode,
				arguments.SecurityType,
				arguments.EncryptionType,
				arguments.CharacterType,
				arguments.Password,
				arguments.AutoVpnIsAllowed,
				arguments.AutoVpnIsConfigured);
		}

		/// <summary>
		/// Populates in the order connection type, mode, security, encryption, password type,
		/// because each later Set*s method reads the arguments field that the previous
		/// Update*SelectedValue call has just written.
		/// </summary>
		private void CreateOrEditProfile(
			Form owner,
			string ssid,
			bool preferenceCanBeChanged,
			bool profileIsPreferred,
			L2WlanConnectionType initialConnectionType,
			L2WlanConnectionProfileMode initialConnectionMode,
			L2WlanAuthenticationType initialSecurityType,
			L2WlanEncryptionType initialEncryptionType,
			L2WlanSystemProfileCharacterType initialCharacterType,
			string initialPassword,
			bool autoVpnIsAllowed,
			bool autoVpnIsConfigured)
		{
			// An empty or null SSID means a new profile: the SSID box stays editable and takes
			// focus. Otherwise the SSID box and, further down, the connection type box are
			// disabled for editing.
			bool ownCreateNewProfile = String.IsNullOrEmpty(ssid);

			createOrEditWlanProfile.Ssid.Text = ssid;
			if (ownCreateNewProfile)
			{
				createOrEditWlanProfile.Ssid.Focus();
			}
			else
			{
				createOrEditWlanProfile.Ssid.Enabled = false;
			}
			// The two radio buttons are set as a pair, so exactly one of them starts checked, and
			// both lock together when the preference may not change.
			createOrEditWlanProfile.PreferredWlan.Enabled = preferenceCanBeChanged;
			createOrEditWlanProfile.PreferredWlan.Checked = profileIsPreferred;
			createOrEditWlanProfile.OtherWlan.Enabled = preferenceCanBeChanged;
			createOrEditWlanProfile.OtherWlan.Checked = !profileIsPreferred;
			SetConnectionTypes();
			SetConnectionType(initialConnectionType);
			// Called by hand because the handlers are not attached yet. It caches the selection
			// and writes it to arguments.ConnectionType, which SetConnectionModes and
			// SetSecurityTypes then read.
			UpdateConnectionTypeSelectedValue();
			createOrEditWlanProfile.ConnectionType.Enabled = ownCreateNewProfile;
			SetConnectionModes();
			SetConnectionMode(initialConnectionMode);
			UpdateConnectionModeSelectedValue();
			SetSecurityTypes();
			SetSecurityType(initialSecurityType);
			UpdateSecurityTypeSelectedValue();
			SetEncryptionTypes();
			SetEncryptionType(initialEncryptionType);
			UpdateEncryptionTypeSelectedValue();
			SetPasswordTypes();
			SetPasswordType(initialCharacterType);
			UpdatePasswordTypeSelectedValue();
			// Queries the checker with the security, encryption and character types just synced
			// into the arguments.
			SetPasswordLength();
			createOrEditWlanProfile.NetworkKey.Text = initialPassword;
			// Set before CheckedChanged is wired, so OnShowKeyCheckedChanged does not run here and
			// the initial masking is whatever the form already has.
			createOrEditWlanProfile.ShowKey.Checked = false;
			createOrEditWlanProfile.StartVpn.Enabled = true;
			createOrEditWlanProfile.StartVpn.Checked = autoVpnIsConfigured;
			createOrEditWlanProfile.StartVpn.Visible = autoVpnIsAllowed;
			// Uses isPasswordNeeded as just set by SetPasswordTypes, so the OK state matches the
			// initial choices.
			SetOkButton();
			// Handlers are attached only after the initial population, so the programmatic
			// selections above neither restart the cascade nor clear the initial password.
			createOrEditWlanProfile.Ssid.TextChanged += (sender, e) => OnSsidTextChanged();
			createOrEditWlanProfile.ConnectionType.SelectedValueChanged += (sender, e) => OnConnectionTypeSelectedValueChanged();
			createOrEditWlanProfile.ConnectionMode.SelectedValueChanged += (sender, e) => OnConnectionModeSelectedValueChanged();
			createOrEditWlanProfile.SecurityType.SelectedValueChanged += (sender, e) => OnSecurityTypeSelectedValueChanged();
			createOrEditWlanProfile.EncryptionType.SelectedValueChanged += (sender, e) => OnEncryptionTypeSelectedValueChanged();
			createOrEditWlanProfile.PasswordType.SelectedValueChanged += (sender, e) => OnPasswordTypeSelectedValueChanged();

			createOrEditWlanProfile.ConnectionMode.DropDown += (sender, e) => OnConnectionModeDropDown();
			createOrEditWlanProfile.SecurityType.DropDown += (sender, e) => OnSecurityTypeDropDown();
			createOrEditWlanProfile.EncryptionType.DropDown += (sender, e) => OnEncryptionTypeDropDown();
			createOrEditWlanProfile.PasswordType.DropDown += (sender, e) => OnPasswordTypeDropDown();

			createOrEditWlanProfile.ShowKey.CheckedChanged += (sender, e) => OnShowKeyCheckedChanged();
			createOrEditWlanProfile.Ok.Click += (sender, e) => OnOkClick();
			createOrEditWlanProfile.HelpRequested += (sender, e) => OnHelpRequested();
			createOrEditWlanProfile.ShowDialog(owner);
		}

		/// <summary>
		/// This list has no placeholder entry, so a connection type can only be preselected, not
		/// left as a prompt.
		/// </summary>
		private void SetConnectionTypes()
		{
			createOrEditWlanProfile.ConnectionType.Items.Clear();
			createOrEditWlanProfile.ConnectionType.Items.Add(Strings.WLanConnectionTypeInfrastructure);
			createOrEditWlanProfile.ConnectionType.Items.Add(Strings.WLanConnectionTypeAdHoc);
		}

		/// <summary>
		/// If the mapped string is not in the list, the method returns and leaves the selection
		/// unchanged.
		/// </summary>
		private void SetConnectionType(L2WlanConnectionType currentConnectionType)
		{
			string connectionType = ConnectionTypeToString(currentConnectionType);
			int index = createOrEditWlanProfile.ConnectionType.Items.IndexOf(connectionType);
			if (index < 0)
			{
				return;
			}
			SetConnectionTypeSelectedIndex(index);
		}

		private void SetConnectionTypeSelectedIndex(int selectedIndex)
		{
			createOrEditWlanProfile.ConnectionType.SelectedIndex = selectedIndex;
		}

		private void SetConnectionModes()
		{
			createOrEditWlanProfile.ConnectionMode.Items.Clear();
			bool allowed;
			// Asks the checker about the type already written to arguments.ConnectionType, not the
			// value the form was opened with.
			IsAutomaticModeAllowed(arguments.ConnectionType, out allowed);

			// When automatic mode is allowed, index 0 is the placeholder followed by Manual and
			// Automatic. Otherwise the only item, Manual, sits at index 0 and the box is locked.
			if (allowed)
			{
				createOrEditWlanProfile.ConnectionMode.Items.Add(Strings.DefaultOptionValue);
				createOrEditWlanProfile.ConnectionMode.Items.Add(Strings.WLanConnectionModeManual);
				createOrEditWlanProfile.ConnectionMode.Items.Add(Strings.WLanConnectionModeAutomatic);
				createOrEditWlanProfile.ConnectionMode.Enabled = true;
			}
			else
			{
				createOrEditWlanProfile.ConnectionMode.Items.Add(Strings.WLanConnectionModeManual);
				createOrEditWlanProfile.ConnectionMode.Enabled = false;
			}
		}

		/// <summary>
		/// Example: items [placeholder, Manual, Automatic] with an initial Automatic give index 2.
		/// The placeholder is then removed, the index is looked up again as 1, and Automatic is
		/// selected.
		/// </summary>
		private void SetConnectionMode(L2WlanConnectionProfileMode currentConnectionMode)
		{
			string connectionMode = ConnectionModeToString(currentConnectionMode);
			int index = createOrEditWlanProfile.ConnectionMode.Items.IndexOf(connectionMode);
			if (index < 0)
			{
				return;
			}
			// Removing the placeholder shifts every later item up by one, so the index found
			// before removal would point one item too far.
			bool removed = RemoveComboBoxDefaultOption(createOrEditWlanProfile.ConnectionMode);
			if (removed)
			{
				index = createOrEditWlanProfile.ConnectionMode.Items.IndexOf(connectionMode);
			}
			SetConnectionModeSelectedIndex(index);
		}

		private void SetConnectionModeSelectedIndex(int selectedIndex)
		{
			createOrEditWlanProfile.ConnectionMode.SelectedIndex = selectedIndex;
		}

		private void SetSecurityTypes()
		{
			createOrEditWlanProfile.SecurityType.Items.Clear();
			createOrEditWlanProfile.SecurityType.Items.Add(Strings.DefaultOptionValue);

			bool correct;
			bool pskAllowed;
			// The checker reports whether the connection type is valid and whether pre-shared-key
			// security may be offered.
			IsCorrectConnectionType(arguments.ConnectionType, out correct, out pskAllowed);
			// For an invalid connection type, the list holds only the placeholder and is disabled.
			if (!correct)
			{
				createOrEditWlanProfile.SecurityType.Enabled = false;
				return;
			}

			createOrEditWlanProfile.SecurityType.Enabled = true;
			createOrEditWlanProfile.SecurityType.Items.Add(Strings.WLanAuthenticationTypeOpen);
			createOrEditWlanProfile.SecurityType.Items.Add(Strings.WLanAuthenticationTypeShared);
			if (pskAllowed)
			{
				createOrEditWlanProfile.SecurityType.Items.Add(Strings.WLanAuthenticationTypeWpapsk);
				createOrEditWlanProfile.SecurityType.Items.Add(Strings.WLanAuthenticationTypeWpa2psk);
			}
		}

		private void SetSecurityType(L2WlanAuthenticationType currentSecurityType)
		{
			string securityType = SecurityTypeToString(currentSecurityType);
			int index = createOrEditWlanProfile.SecurityType.Items.IndexOf(securityType);
			if (index < 0)
			{
				return;
			}
			bool removed = RemoveComboBoxDefaultOption(createOrEditWlanProfile.SecurityType);
			if (removed)
			{
				index = createOrEditWlanProfile.SecurityType.Items.IndexOf(securityType);
			}
			SetSecurityTypeSelectedIndex(index);
		}

		private void SetSecurityTypeSelectedIndex(int selectedIndex)
		{
			createOrEditWlanProfile.SecurityType.SelectedIndex = selectedIndex;
		}

		/// <summary>
		/// Returns whether the placeholder was present and removed. Callers use that to recompute
		/// an index or to select the first real option.
		/// </summary>
		private bool RemoveComboBoxDefaultOption(ComboBox comboBox)
		{
			bool containsDefaultOption = comboBox.Items.Contains(Strings.DefaultOptionValue);
			if (!containsDefaultOption)
			{
				return false;
			}
			comboBox.Items.Remove(Strings.DefaultOptionValue);
			return true;
		}

		private void SetEncryptionTypes()
		{
			createOrEditWlanProfile.EncryptionType.Items.Clear();
			createOrEditWlanProfile.EncryptionType.Items.Add(Strings.DefaultOptionValue);

			bool correct;
			bool aesAndTkipAreAllowed;
			// Reads arguments.SecurityType, which the security-type change handling updates before
			// this runs.
			IsCorrectAuthenticationType(arguments.SecurityType, out correct, out aesAndTkipAreAllowed);
			if (!correct)
			{
				createOrEditWlanProfile.EncryptionType.Enabled = false;
				return;
			}

			createOrEditWlanProfile.EncryptionType.Enabled = true;
			// The checker's answer picks one of two fixed lists: None and WEP, or AES and TKIP.
			if (!aesAndTkipAreAllowed)
			{
				createOrEditWlanProfile.EncryptionType.Items.Add(Strings.WLanEncryptionTypeNone);
				createOrEditWlanProfile.EncryptionType.Items.Add(Strings.WLanEncryptionTypeWep);
			}
			else
			{
				createOrEditWlanProfile.EncryptionType.Items.Add(Strings.WLanEncryptionTypeAes);
				createOrEditWlanProfile.EncryptionType.Items.Add(Strings.WLanEncryptionTypeTkip);
			}
		}

		private void SetEncryptionType(L2WlanEncryptionType currentEncryptionType)
		{
			string encryptionType = EncryptionTypeToString(currentEncryptionType);
			int index = createOrEditWlanProfile.EncryptionType.Items.IndexOf(encryptionType);
			if (index < 0)
			{
				return;
			}
			bool removed = RemoveComboBoxDefaultOption(createOrEditWlanProfile.EncryptionType);
			if (removed)
			{
				index = createOrEditWlanProfile.EncryptionType.Items.IndexOf(encryptionType);
			}
			SetEncryptionTypeSelectedIndex(index);
		}

		private void SetEncryptionTypeSelectedIndex(int selectedIndex)
		{
			createOrEditWlanProfile.EncryptionType.SelectedIndex = selectedIndex;
		}

		/// <summary>
		/// The item list is fixed. Only the visibility of the key type, network key and show-key
		/// controls depends on the checker.
		/// </summary>
		private void SetPasswordTypes()
		{
			createOrEditWlanProfile.PasswordType.Items.Clear();
			createOrEditWlanProfile.PasswordType.Items.Add(Strings.DefaultOptionValue);
			createOrEditWlanProfile.PasswordType.Items.Add(Strings.WLanKeyTypeAscii);
			createOrEditWlanProfile.PasswordType.Items.Add(Strings.WLanKeyTypeHex);

			bool allowed;
			// Whether a key is needed depends on both the security and encryption types currently
			// held in the arguments.
			IsNetworkKeyOrPassPhraseAllowed(arguments.SecurityType, arguments.EncryptionType, out allowed);
			isPasswordNeeded = allowed;
			createOrEditWlanProfile.KeyTypeLabel.Visible = isPasswordNeeded;
			createOrEditWlanProfile.PasswordType.Visible = isPasswordNeeded;
			createOrEditWlanProfile.NetworkKeyLabel.Visible = isPasswordNeeded;
			createOrEditWlanProfile.NetworkKey.Visible = isPasswordNeeded;
			createOrEditWlanProfile.ShowKey.Visible = isPasswordNeeded;
		}

		private void SetPasswordType(L2WlanSystemProfileCharacterType currentPasswordType)
		{
			string passwordType = PasswordTypeToString(currentPasswordType);
			int index = createOrEditWlanProfile.PasswordType.Items.IndexOf(passwordType);
			if (index < 0)
			{
				return;
			}
			bool removed = RemoveComboBoxDefaultOption(createOrEditWlanProfile.PasswordType);
			if (removed)
			{
				index = createOrEditWlanProfile.PasswordType.Items.IndexOf(passwordType);
			}
			SetPasswordTypeSelectedIndex(index);
		}

		private void SetPasswordTypeSelectedIndex(int selectedIndex)
		{
			createOrEditWlanProfile.PasswordType.SelectedIndex = selectedIndex;
		}

		/// <summary>
		/// Asks the checker for the key length limit that fits the current security, encryption and
		/// character types.
		/// </summary>
		private void SetPasswordLength()
		{
			bool correct;
			int maxPassswordLength;
			IsCorrectCombination(
				arguments.SecurityType,
				arguments.EncryptionType,
				arguments.CharacterType,
				out correct,
				out maxPassswordLength);
			// When the combination is reported as not correct, MaxLength keeps its previous limit
			// and the text is left alone.
			if (!correct)
			{
				return;
			}

			createOrEditWlanProfile.NetworkKey.MaxLength = maxPassswordLength;
			int passwordLength = createOrEditWlanProfile.NetworkKey.Text.Length;
			// TextBox.MaxLength only limits typing and does not trim text already present, so the
			// text is trimmed here. Example: a limit of 13 and a 20-character key give Remove(13),
			// which keeps the first 13 characters.
			if (passwordLength > maxPassswordLength)
			{
				createOrEditWlanProfile.NetworkKey.Text = createOrEditWlanProfile.NetworkKey.Text.Remove(maxPassswordLength);
			}
		}

		/// <summary>
		/// The trimmed SSID must be non-empty and every choice must differ from None (for the
		/// encryption Unknown), which is what the placeholder and an empty selection map to.
		/// Choosing "no encryption" maps to None_, so it still counts as a choice.
		/// </summary>
		private void SetOkButton()
		{
			bool enable = !String.IsNullOrEmpty(createOrEditWlanProfile.Ssid.Text.Trim()) &&
				arguments.ConnectionType != L2WlanConnectionType.None &&
				arguments.ConnectionMode != L2WlanConnectionProfileMode.None &&
				arguments.SecurityType != L2WlanAuthenticationType.None &&
				arguments.EncryptionType != L2WlanEncryptionType.Unknown;
			// A password type is required only when SetPasswordTypes last reported that a key is
			// needed; otherwise the key controls are hidden and their type is ignored.
			if (isPasswordNeeded)
			{
				enable = enable && arguments.CharacterType != L2WlanSystemProfileCharacterType.None;
			}
			createOrEditWlanProfile.Ok.Enabled = enable;
		}

		/// <summary>
		/// Returns false if both the current and cached selections are null, or if both are the
		/// same string. Otherwise it updates the cache, writes the mapped enum and returns true.
		/// Example: cache null with flag true and a current "Ad hoc" item gives different flags, so
		/// it updates and returns true. A later event for the same item returns false.
		/// </summary>
		private bool UpdateConnectionTypeSelectedValue()
		{
			string currentConnectionTypeSelectedItem = createOrEditWlanProfile.ConnectionType.SelectedItem as string;
			bool isNull = (currentConnectionTypeSelectedItem == null);
			if (isNull == connectionTypeSelectedItemIsNull)
			{
				if (isNull)
				{
					return false;
				}
				if (currentConnectionTypeSelectedItem == connectionTypeSelectedItem)
				{
					return false;
				}
			}
			connectionTypeSelectedItem = currentConnectionTypeSelectedItem;
			connectionTypeSelectedItemIsNull = isNull;
			// A null selection maps to L2WlanConnectionType.None, which keeps OK disabled.
			arguments.ConnectionType = StringToConnectionType(currentConnectionTypeSelectedItem);
			return true;
		}

		/// <summary>
		/// Same change test as UpdateConnectionTypeSelectedValue; the placeholder or no selection
		/// maps to L2WlanConnectionProfileMode.None.
		/// </summary>
		private bool UpdateConnectionModeSelectedValue()
		{
			string currentConnectionModeSelectedItem = createOrEditWlanProfile.ConnectionMode.SelectedItem as string;
			bool isNull = (currentConnectionModeSelectedItem == null);
			if (isNull == connectionModeSelectedItemIsNull)
			{
				if (isNull)
				{
					return false;
				}
				if (currentConnectionModeSelectedItem == connectionModeSelectedItem)
				{
					return false;
				}
			}
			connectionModeSelectedItem = currentConnectionModeSelectedItem;
			connectionModeSelectedItemIsNull = isNull;
			arguments.ConnectionMode = StringToConnectionMode(currentConnectionModeSelectedItem);
			return true;
		}

		/// <summary>
		/// Same change test; the placeholder or no selection maps to L2WlanAuthenticationType.None.
		/// </summary>
		private bool UpdateSecurityTypeSelectedValue()
		{
			string currentSecurityTypeSelectedItem = createOrEditWlanProfile.SecurityType.SelectedItem as string;
			bool isNull = (currentSecurityTypeSelectedItem == null);
			if (isNull == securityTypeSelectedItemIsNull)
			{
				if (isNull)
				{
					return false;
				}
				if (currentSecurityTypeSelectedItem == securityTypeSelectedItem)
				{
					return false;
				}
			}
			securityTypeSelectedItem = currentSecurityTypeSelectedItem;
			securityTypeSelectedItemIsNull = isNull;
			arguments.SecurityType = StringToSecurityType(currentSecurityTypeSelectedItem);
			return true;
		}

		/// <summary>
		/// Only the OK state depends on the SSID, and it needs a non-blank trimmed value.
		/// </summary>
		private void OnSsidTextChanged()
		{
			lock (createOrEditWlanProfileLock)
			{
				SetOkButton();
			}
		}

		/// <summary>
		/// Returns early on an unchanged selection, so a repeated event does not rebuild the
		/// dependent lists and wipe the user's later choices.
		/// </summary>
		private void OnConnectionTypeSelectedValueChanged()
		{
			lock (createOrEditWlanProfileLock)
			{
				bool changed = UpdateConnectionTypeSelectedValue();
				if (!changed)
				{
					return;
				}
				// Both lists depend on arguments.ConnectionType, which the update call just wrote.
				SetConnectionModes();
				SetSecurityTypes();
				// Index 0 is the placeholder for modes when automatic mode is allowed and Manual
				// otherwise. For security types, index 0 is always the placeholder.
				SetConnectionModeSelectedIndex(0);
				SetSecurityTypeSelectedIndex(0);
			}
		}

		/// <summary>
		/// Opening the list drops the placeholder for good and selects the first real option, which
		/// is then treated as a normal selection change.
		/// </summary>
		private void OnConnectionModeDropDown()
		{
			lock (createOrEditWlanProfileLock)
			{
				bool removed = RemoveComboBoxDefaultOption(createOrEditWlanProfile.ConnectionMode);
				if (removed)
				{
					SetConnectionModeSelectedIndex(0);
				}
			}
		}

		private void OnConnectionModeSelectedValueChanged()
		{
			lock (createOrEditWlanProfileLock)
			{
				bool changed = UpdateConnectionModeSelectedValue();
				if (!changed)
				{
					return;
				}
				SetOkButton();
				// A connection mode change discards the typed key.
				ClearPassword();
			}
		}

		private void OnSecurityTypeDropDown()
		{
			lock (createOrEditWlanProfileLock)
			{
				bool removed = RemoveComboBoxDefaultOption(createOrEditWlanProfile.SecurityType);
				if (removed)
				{
					SetSecurityTypeSelectedIndex(0);
				}
			}
		}

		/// <summary>
		/// A new security type rebuilds the encryption list, then selects index 0, which is the
		/// placeholder.
		/// </summary>
		private void OnSecurityTypeSelectedValueChanged()
		{
			lock (createOrEditWlanProfileLock)
			{
				bool changed = UpdateSecurityTypeSelectedValue();
				if (!changed)
				{
					return;
				}
				SetEncryptionTypes();
				SetEncryptionTypeSelectedIndex(0);
			}
		}

		private void OnEncryptionTypeDropDown()
		{
			lock (createOrEditWlanProfileLock)
			{
				bool removed = RemoveComboBoxDefaultOption(createOrEditWlanProfile.EncryptionType);
				if (removed)
				{
					SetEncryptionTypeSelectedIndex(0);
				}
			}
		}

		/// <summary>
		/// Same change test; the placeholder or no selection maps to L2WlanEncryptionType.Unknown,
		/// not to None_.
		/// </summary>
		private bool UpdateEncryptionTypeSelectedValue()
		{
			string currentEncryptionTypeSelectedItem = createOrEditWlanProfile.EncryptionType.SelectedItem as string;
			bool isNull = (currentEncryptionTypeSelectedItem == null);
			if (isNull == encryptionTypeSelectedItemIsNull)
			{
				if (isNull)
				{
					return false;
				}
				if (currentEncryptionTypeSelectedItem == encryptionTypeSelectedItem)
				{
					return false;
				}
			}
			encryptionTypeSelectedItem = currentEncryptionTypeSelectedItem;
			encryptionTypeSelectedItemIsNull = isNull;
			arguments.EncryptionType = StringToEncryptionType(currentEncryptionTypeSelectedItem);
			return true;
		}

		/// <summary>
		/// SetPasswordTypes must run before SetOkButton so that the OK check sees the fresh
		/// isPasswordNeeded value.
		/// </summary>
		private void OnEncryptionTypeSelectedValueChanged()
		{
			lock (createOrEditWlanProfileLock)
			{
				bool changed = UpdateEncryptionTypeSelectedValue();
				if (!changed)
				{
					return;
				}
				SetPasswordTypes();
				SetOkButton();
				// Index 0 is the placeholder, so the user must pick a key type again, and the key
				// is cleared because it was typed for the old encryption.
				SetPasswordTypeSelectedIndex(0);
				ClearPassword();
			}
		}

		private void OnPasswordTypeDropDown()
		{
			lock (createOrEditWlanProfileLock)
			{
				bool removed = RemoveComboBoxDefaultOption(createOrEditWlanProfile.PasswordType);
				if (removed)
				{
					SetPasswordTypeSelectedIndex(0);
				}
			}
		}

		/// <summary>
		/// Same change test; the placeholder or no selection maps to
		/// L2WlanSystemProfileCharacterType.None.
		/// </summary>
		private bool UpdatePasswordTypeSelectedValue()
		{
			string currentPasswordTypeSelectedItem = createOrEditWlanProfile.PasswordType.SelectedItem as string;
			bool isNull = (currentPasswordTypeSelectedItem == null);
			if (isNull == passwordTypeSelectedItemIsNull)
			{
				if (isNull)
				{
					return false;
				}
				if (currentPasswordTypeSelectedItem == passwordTypeSelectedItem)
				{
					return false;
				}
			}
			passwordTypeSelectedItem = currentPasswordTypeSelectedItem;
			passwordTypeSelectedItemIsNull = isNull;
			arguments.CharacterType = StringToPasswordType(currentPasswordTypeSelectedItem);
			return true;
		}

		/// <summary>
		/// A new key type changes the allowed key length, so the limit is updated and the text
		/// trimmed before OK is re-evaluated.
		/// </summary>
		private void OnPasswordTypeSelectedValueChanged()
		{
			lock (createOrEditWlanProfileLock)
			{
				bool changed = UpdatePasswordTypeSelectedValue();
				if (!changed)
				{
					return;
				}
				SetPasswordLength();
				SetOkButton();
			}
		}

		/// <summary>
		/// When checked, a '\0' PasswordChar and no system character show the key in plain text.
		/// When unchecked, UseSystemPasswordChar set to true takes precedence over PasswordChar, so
		/// the system mask character is used.
		/// </summary>
		private void OnShowKeyCheckedChanged()
		{
			lock (createOrEditWlanProfileLock)
			{
				if (createOrEditWlanProfile.ShowKey.Checked)
				{
					createOrEditWlanProfile.NetworkKey.PasswordChar = '\0';
					createOrEditWlanProfile.NetworkKey.UseSystemPasswordChar = false;
				}
				else
				{
					createOrEditWlanProfile.NetworkKey.PasswordChar = '?';
					createOrEditWlanProfile.NetworkKey.UseSystemPasswordChar = true;
				}
			}
		}

		private void ClearPassword()
		{
			createOrEditWlanProfile.NetworkKey.Text = String.Empty;
		}

		/// <summary>
		/// Reads the form into the arguments, lets the ProfileShouldBeSaved subscriber try the
		/// save, and closes the dialog only on success.
		/// </summary>
		private void OnOkClick()
		{
			try
			{
				UpdateArguments();
				var args = new SaveWlanProfileArguments(arguments);
				SaveWlanProfile(args);

				// ProfileIsSaved is filled in by the event subscriber.
				bool saved = args.Result.ProfileIsSaved;
				if (!saved)
				{
					// On a failed save the dialog stays open with focus on the key, so the user
					// can correct it and press OK again.
					createOrEditWlanProfile.NetworkKey.Focus();
					return;
				}
				createOrEditWlanProfile.Close();
			}
			catch (Exception ex)
			{
				var logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GUI_CONTROLLER);
				logger.Log(TraceLevel.Error, ex);
				createOrEditWlanProfile.Close();
			}
		}

		private void SaveWlanProfile(SaveWlanProfileArguments arguments)
		{
			ProfileShouldBeSaved(arguments);
		}


		/// <summary>
		/// Re-reads every relevant control directly, rather than relying only on the values the
		/// change handlers wrote.
		/// </summary>
		private void UpdateArguments()
		{
			arguments.AutoVpnIsConfigured = createOrEditWlanProfile.StartVpn.Checked;
			arguments.Ssid = createOrEditWlanProfile.Ssid.Text;
			arguments.ConnectionType = GetSelectedConnectionType();
			arguments.ConnectionMode = GetSelectedConnectionMode();
			arguments.SecurityType = GetSelectedSecurityType();
			arguments.EncryptionType = GetSelectedEncryptionType();
			arguments.Password = createOrEditWlanProfile.NetworkKey.Text;
			// With no password type selected, CharacterType is set to None explicitly.
			if (createOrEditWlanProfile.PasswordType.SelectedItem != null)
			{
				arguments.CharacterType = GetSelectedPasswordType();
			}
			else
			{
				arguments.CharacterType = L2WlanSystemProfileCharacterType.None;
			}
			arguments.ProfileIsPreferred = createOrEditWlanProfile.PreferredWlan.Checked;
		}

		/// <summary>
		/// Passes the form itself to subscribers.
		/// </summary>
		private void OnHelpRequested()
		{
			HelpShouldBeDisplayed(createOrEditWlanProfile);
		}

		/// <summary>
		/// Display-string to enum mappers compare against the localized resource strings. An
		/// unmatched string or null, including the placeholder, falls through to None.
		/// </summary>
		private static L2WlanConnectionType StringToConnectionType(string value)
		{
			if (value == Strings.WLanConnectionTypeAdHoc)
			{
				return L2WlanConnectionType.AdHoc;
			}
			if (value == Strings.WLanConnectionTypeInfrastructure)
			{
				return L2WlanConnectionType.Infrastructure;
			}
			return L2WlanConnectionType.None;
		}

		/// <summary>
		/// Enum to display-string mappers return null for values without a list entry, such as
		/// None.
		/// </summary>
		private static string ConnectionTypeToString(L2WlanConnectionType value)
		{
			switch (value)
			{
				case L2WlanConnectionType.AdHoc:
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
				return L2WlanConnectionProfileMode.Automatic;
			}
			if (value == Strings.WLanConnectionModeManual)
			{
				return L2WlanConnectionProfileMode.Manual;
			}
			return L2WlanConnectionProfileMode.None;
		}

		private static string ConnectionModeToString(L2WlanConnectionProfileMode value)
		{
			switch (value)
			{
				case L2WlanConnectionProfileMode.Automatic:
					return Strings.WLanConnectionModeAutomatic;
				case L2WlanConnectionProfileMode.Manual:
					return Strings.WLanConnectionModeManual;
			}
			return null;
		}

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
				return L2WlanAuthenticationType.WPA2_PSK;
			}
			if (value == Strings.WLanAuthenticationTypeWpapsk)
			{
				return L2WlanAuthenticationType.WPA_PSK;
			}
			return L2WlanAuthenticationType.None;
		}

		private static string SecurityTypeToString(L2WlanAuthenticationType value)
		{
			switch (value)
			{
				case L2WlanAuthenticationType.Shared:
					return Strings.WLanAuthenticationTypeShared;
				case L2WlanAuthenticationType.Open:
					return Strings.WLanAuthenticationTypeOpen;
				case L2WlanAuthenticationType.WPA2_PSK:
					return Strings.WLanAuthenticationTypeWpa2psk;
				case L2WlanAuthenticationType.WPA_PSK:
					return Strings.WLanAuthenticationTypeWpapsk;
			}
			return null;
		}

		private static L2WlanEncryptionType StringToEncryptionType(string value)
		{
			if (value == Strings.WLanEncryptionTypeAes)
			{
				return L2WlanEncryptionType.AES;
			}
			if (value == Strings.WLanEncryptionTypeTkip)
			{
				return L2WlanEncryptionType.TKIP;
			}
			if (value == Strings.WLanEncryptionTypeWep)
			{
				return L2WlanEncryptionType.WEP;
			}
			// WLanEncryptionTypeNone means "no encryption" and maps to None_, which stays distinct
			// from Unknown, meaning nothing selected.
			if (value == Strings.WLanEncryptionTypeNone)
			{
				return L2WlanEncryptionType.None_;
			}
			// Anything else, including null and the placeholder, means nothing selected.
			return L2WlanEncryptionType.Unknown;
		}

		private static string EncryptionTypeToString(L2WlanEncryptionType value)
		{
			switch (value)
			{
				case L2WlanEncryptionType.AES:
					return Strings.WLanEncryptionTypeAes;
				case L2WlanEncryptionType.TKIP:
					return Strings.WLanEncryptionTypeTkip;
				case L2WlanEncryptionType.WEP:
					return Strings.WLanEncryptionTypeWep;
				case L2WlanEncryptionType.None_:
					return Strings.WLanEncryptionTypeNone;
			}
			return null;
		}

		private static L2WlanSystemProfileCharacterType StringToPasswordType(string value)
		{
			if (value == Strings.WLanKeyTypeAscii)
			{
				return L2WlanSystemProfileCharacterType.ASCII;
			}
			if (value == Strings.WLanKeyTypeHex)
			{
				return L2WlanSystemProfileCharacterType.Hex;
			}
			// Both the explicit WLanKeyTypeNone string and any unmatched value give None.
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
				case L2WlanSystemProfileCharacterType.ASCII:
					return Strings.WLanKeyTypeAscii;
				case L2WlanSystemProfileCharacterType.Hex:
					return Strings.WLanKeyTypeHex;
				case L2WlanSystemProfileCharacterType.None:
					return Strings.WLanKeyTypeNone;
			}
			return null;
		}

		/// <summary>
		/// The Get* helpers convert the current combo selection to its enum, using the same mapping
		/// as the Update*SelectedValue methods.
		/// </summary>
		private L2WlanConnectionType GetSelectedConnectionType()
		{
			var value = createOrEditWlanProfile.ConnectionType.SelectedItem as string;
			return StringToConnectionType(value);
		}

		/// <summary>
		/// The SetSelected* helpers return without touching the combo when the enum has no display
		/// string. Otherwise they select the item equal to that string.
		/// </summary>
		private void SetSelectedConnectionType(L2WlanConnectionType value)
		{
			string item = ConnectionTypeToString(value);
			if (String.IsNullOrEmpty(item))
			{
				return;
			}
			createOrEditWlanProfile.ConnectionType.SelectedItem = item;
		}

		private L2WlanConnectionProfileMode GetSelectedConnectionMode()
		{
			var value = createOrEditWlanProfile.ConnectionMode.SelectedItem as string;
			return StringToConnectionMode(value);
		}

		private void SetSelectedConnectionMode(L2WlanConnectionProfileMode value)
		{
			string item = ConnectionModeToString(value);
			if (String.IsNullOrEmpty(item))
			{
				return;
			}
			createOrEditWlanProfile.ConnectionMode.SelectedItem = item;
		}

		private L2WlanAuthenticationType GetSelectedSecurityType()
		{
			var value = createOrEditWlanProfile.SecurityType.SelectedItem as string;
			return StringToSecurityType(value);
		}

		private void SetSelectedAuthenticationType(L2WlanAuthenticationType value)
		{
			string item = SecurityTypeToString(value);
			if (String.IsNullOrEmpty(item))
			{
				return;
			}
			createOrEditWlanProfile.SecurityType.SelectedItem = item;
		}

		private L2WlanEncryptionType GetSelectedEncryptionType()
		{
			var value = createOrEditWlanProfile.EncryptionType.SelectedItem as string;
			return StringToEncryptionType(value);
		}

		private void SetSelectedEncryptionType(L2WlanEncryptionType value)
		{
			string item = EncryptionTypeToString(value);
			if (String.IsNullOrEmpty(item))
			{
				return;
			}
			createOrEditWlanProfile.EncryptionType.SelectedItem = item;
		}

		private L2WlanSystemProfileCharacterType GetSelectedPasswordType()
		{
			var value = createOrEditWlanProfile.PasswordType.SelectedItem as string;
			return StringToPasswordType(value);
		}

		private void SetSelectedPasswordType(L2WlanSystemProfileCharacterType value)
		{
			string item = PasswordTypeToString(value);
			if (String.IsNullOrEmpty(item))
			{
				return;
			}
			createOrEditWlanProfile.PasswordType.SelectedItem = item;
		}

		/// <summary>
		/// Each Is* helper builds a CheckWlanProfileArguments tagged with the question, fills in
		/// only the inputs that question uses, raises the check event and copies the answer out of
		/// Result.
		/// </summary>
		private void IsAutomaticModeAllowed(
			L2WlanConnectionType type,
			out bool allowed)
		{
			var args = new CheckWlanProfileArguments(CheckWlanProfileType.IsAutomaticModeAllowed);
			args.ConnectionType = type;
			CheckWlanProfile(args);
			allowed = args.Result.Allowed;
		}

		private void IsCorrectConnectionType(
			L2WlanConnectionType type,
			out bool isCorrect,
			out bool isPskAllowed)
		{
			var args = new CheckWlanProfileArguments(CheckWlanProfileType.IsCorrectConnectionType);
			args.ConnectionType = type;
			CheckWlanProfile(args);
			isCorrect = args.Result.Correct;
			isPskAllowed = args.Result.PskAllowed;
		}

		private void IsCorrectAuthenticationType(
			L2WlanAuthenticationType type,
			out bool isCorrect,
			out bool aesAndTkipAreAllowed)
		{
			var args = new CheckWlanProfileArguments(CheckWlanProfileType.IsCorrectAuthenticationType);
			args.AuthenticationType = type;
			CheckWlanProfile(args);
			isCorrect = args.Result.Correct;
			aesAndTkipAreAllowed = args.Result.AesAndTkipAllowed;
		}

		private void IsNetworkKeyOrPassPhraseAllowed(
			L2WlanAuthenticationType type1,
			L2WlanEncryptionType type2,
			out bool allowed)
		{
			var args = new CheckWlanProfileArguments(CheckWlanProfileType.IsNetworkKeyOrPassPhraseAllowed);
			args.AuthenticationType = type1;
			args.EncryptionType = type2;
			CheckWlanProfile(args);
			allowed = args.Result.Allowed;
		}

		private void IsCorrectCombination(
			L2WlanAuthenticationType type1,
			L2WlanEncryptionType type2,
			L2WlanSystemProfileCharacterType type3,
			out bool isCorrect,
			out int maxPasswordLength)
		{
			var args = new CheckWlanProfileArguments(CheckWlanProfileType.IsCorrectCombination);
			args.AuthenticationType = type1;
			args.EncryptionType = type2;
			args.SystemProfileCharacterType = type3;
			CheckWlanProfile(args);
			isCorrect = args.Result.Correct;
			maxPasswordLength = args.Result.MaxPasswordLength;
		}

		/// <summary>
		/// Raised synchronously, so the Result must be complete when the subscribers return; no
		/// subscriber means the default Result is read.
		/// </summary>
		private void CheckWlanProfile(CheckWlanProfileArguments arguments)
		{
			ProfileShouldBeChecked(arguments);
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Creates the form but does not show it. The caches start as null with their null flags
		/// set, so the first Update*SelectedValue call with nothing selected reports no change.
		/// </summary>
		internal CreateOrEditWlanProfileModel(ICreateOrEditWlanProfileArguments arguments)
		{
			createOrEditWlanProfileLock = new object();
			this.arguments = arguments;
			createOrEditWlanProfile = new CreateOrEditWlanProfile();

			connectionTypeSelectedItemIsNull = true;
			connectionModeSelectedItemIsNull = true;
			securityTypeSelectedItemIsNull = true;

			connectionTypeSelectedItem = null;
			connectionModeSelectedItem = null;
			securityTypeSelectedItem = null;
			encryptionTypeSelectedItem = null;
			encryptionTypeSelectedItemIsNull = true;
			isPasswordNeeded = false;

			passwordTypeSelectedItem = null;
			passwordTypeSelectedItemIsNull = true;
		}

		#endregion
	}
}
