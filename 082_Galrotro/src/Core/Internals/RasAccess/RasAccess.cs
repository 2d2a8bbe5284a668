namespace Galrotro.Core.Internals.RasAccess
{
	using System.Collections.Generic;
	using System.Security;

	using Galrotro.Base.Contracts;
	using Galrotro.Core.Contracts;
	using Galrotro.DeviceAccess.Contracts;

	/// <summary>
	/// Implementation of the IRasAccess interface.
	/// </summary>
	internal sealed class RasAccess : IRasAccess
	{
		#region Fields

		/// <summary>
		/// The instance of the actual L1 dial up handler.
		/// </summary>
		private readonly IL1DialUpHandler dialUpHandler;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="RasAccess"/> class.
		/// </summary>
		/// <param name="dialUpHandler">The actual instance of the L1 <see cref="IL1DialUpHandler"/>.</param>
		internal RasAccess(IL1DialUpHandler dialUpHandler)
		{
			// Stored without a null check; every member below forwards to this handler, so a null
			// one fails only at first use.
			this.dialUpHandler = dialUpHandler;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the list of <see cref="IRasCountry"/> countries.
		/// </summary>
		public IList<IRasCountry> Countries
		{
			get
			{
				// A fresh list is built on every read, so callers may change it without touching
				// the handler's data, and each read queries the handler again.
				List<IRasCountry> result = new List<IRasCountry>();

				var l1RasCountries = this.dialUpHandler.RasCountries;
				foreach (var l1RasCountry in l1RasCountries)
				{
					// Each L1 country is wrapped so callers see only the IRasCountry contract.
					result.Add(new RasCountry(l1RasCountry));
				}
				return result;
			}
		}

		/// <summary>
		/// Gets the list of RAS device names.
		/// </summary>
		public IEnumerable<string> RasDeviceNames
		{
			get
			{
				// Returned as the handler gives it, with no copy or wrapping.
				return dialUpHandler.RasDeviceNames;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates the specified RAS entry.
		/// </summary>
		/// <param name="name">The name of the entry to create.</param>
		/// <param name="countryId">The country identifier.</param>
		/// <param name="phone">The phone number.</param>
		/// <param name="areaCode">The area code.</param>
		/// <param name="prefix">The prefix before number.</param>
		/// <param name="device">The device to associate to the entry.</param>
		/// <param name="showDialog">If set to <c>true</c> shows the RAS dialog.</param>
		public void CreateEntry(string name, string countryId, string phone, string areaCode, string prefix, string device, bool showDialog)
		{
			dialUpHandler.CreateEntry(name, countryId, phone, areaCode, prefix, device, showDialog);
		}

		/// <summary>
		/// Sets the RAS entry password.
		/// </summary>
		/// <param name="name">The name of the entry.</param>
		/// <param name="user">The user name.</param>
		/// <param name="password">The password.</param>
		/// <param name="domain">The user network domain.</param>
		public void SetCredentials(string name, string user, string password, string domain)
		{
			dialUpHandler.SetCredentials(name, user, password, domain);
		}

		/// <summary>
		/// Sets the default entry.
		/// </summary>
		/// <param name="name">The name of the entry.</param>
		/// <param name="isDefaultEntry">The value that indicates if the entry is default.</param>
		public void SetDefaultEntry(string name, bool isDefaultEntry)
		{
			dialUpHandler.SetDefaultEntry(name, isDefaultEntry);
		}

		/// <summary>
		/// Modifies the RAS entry.
		/// </summary>
		/// <param name="name">The name of the entry to modify.</param>
		/// <param name="countryId">The country id.</param>
		/// <param name="phone">The new phone number.</param>
		/// <param name="areaCode">The area code.</param>
		/// <param name="prefix">The prefix before number.</param>
		/// <param name="device">The device name to associated to the entry.</param>
		/// <param name="openDialog">If set to <c>true</c> opens the RAS dialog.</param>
		/// <returns><c>true</c> if the entry is correctly modified; otherwise <c>false</c>.</returns>
		public bool EditEntry(string name, string countryId, string phone, string areaCode, string prefix, string device, bool openDialog)
		{	
			return dialUpHandler.EditEntry(name, countryId, phone, areaCode, prefix, device, openDialog);
		}

		/// <summary>
		/// Edits the phone number.
		/// </summary>
		/// <param name="entryName">Name of the entry.</param>
		/// <param name="selectedDevice">The selected device.</param>
		public void EditSettings(string entryName, string selectedDevice)
		{
			// The stored entry and prefix are read first so the edit below reopens the entry with
			// its current values rather than blanks.
			var rasEntry = this.dialUpHandler.GetEntryEx(entryName);
			
			// Get the prefix.
			var entryPrefix = this.dialUpHandler.GetPrefix(entryName);

			// The country id is turned into text because EditEntry takes every field as a string;
			// the last argument always opens the dialog.
			bool success = dialUpHandler.EditEntry(entryName, rasEntry.CountryId.ToString(), rasEntry.LocalPhoneNumber, rasEntry.AreaCode, entryPrefix, rasEntry.DeviceName, true);

			// Nothing more happens when the edit succeeds; the device steps run only on failure.
			if (!success)
			{
				// Without a chosen device the general device dialog is opened and no device is
				// added.
				if (string.IsNullOrEmpty(selectedDevice))
				{
					dialUpHandler.AddOrEditRasDevices();
					return;
				}

				// With a chosen device, that device is set up for dial-up instead.
				dialUpHandler.AddDeviceForDialUp(selectedDevice);
			}
		}

		/// <summary>
		/// Gets an entry information.
		/// </summary>
		/// <param name="entryName">Name of the entry.</param>
		/// <returns>An <see cref="IWin32Rasentry"/>.</returns>
		public IWin32Rasentry GetEntryEx(string entryName)
		{
			return dialUpHandler.GetEntryEx(entryName);
		}

		/// <summary>
		/// Deletes the RAS entry.
		/// </summary>
		/// <param name="entryName">The name of the entry to delete.</param>
		/// <returns><c>true</c> if the entry is correctly deleted; otherwise <c>false</c>.</returns>
		public bool DeleteEntry(string entryName)
		{
			return dialUpHandler.DeleteEntry(entryName);
		}

		/// <summary>
		/// Gets the credentials.
		/// </summary>
		/// <param name="entryName">The entry name.</param>
		/// <returns>The <see cref="IRasCredentials"/>.</returns>
		public IRasCredentials GetCredentials(string entryName)
		{
			// Filled only through the out parameters of the handler call below.
			string user, password, domain;

			dialUpHandler.GetCredentials(entryName, out user, out password, out domain);

			// The three values are passed on exactly as the handler gives them, including null or
			// empty ones.
			return new RasCredentials(user, password, domain);
		}

		/// <summary>
		/// Determines whether the current entry is an Opco entry.
		/// </summary>
		/// <param name="entryName">The user profile.</param>
		/// <returns>A value indicating if the entry is an Opco entry.</returns>
		public bool IsOpcoEntry(string entryName)
		{
			return dialUpHandler.IsOpcoEntry(entryName);
		}

		/// <summary>
		/// Validates the name of the entry.
		/// </summary>
		/// <param name="entryName">Name of the entry.</param>
		/// <returns>
		/// An <see cref="Win32ApiResult"/> that indicates the validity of the operation.
		/// </returns>
		public Win32ApiResult ValidateEntryName(string entryName)
		{
			return this.dialUpHandler.ValidateEntryName(entryName);
		}

		/// <summary>
		/// Gets the entries profile.
		/// </summary>
		/// <param name="phonebookPath">The phone book path.</param>
		/// <returns>The <see cref="IRasEntryProfile"/> entries.</returns>
		public IEnumerable<IRasEntryProfile> GetEntryProfiles(string phonebookPath)
		{
			// Runs lazily because of yield return: the handler is not called until the caller
			// starts to enumerate, and it is called again on each new enumeration.
			var l1RasEntryProfiles = dialUpHandler.GetEntryProfiles(phonebookPath);
			foreach (var l1RasEntryProfile in l1RasEntryProfiles)
			{
				// Each L1 profile is wrapped as it is reached, not all at once.
				yield return new RasEntryProfile(l1RasEntryProfile);
			}
		}

		/// <summary>
		/// Gets the prefix to appended before the RAS number.
		/// </summary>
		/// <param name="entryName">The name of the entry.</param>
		/// <returns>The prefix to appended.</returns>
		public string GetPrefix(string entryName)
		{
			return this.dialUpHandler.GetPrefix(entryName);
		}

		/// <summary>
		/// Indicates whether the <see cref="IRasEntryProfile"/> is a VPN entry.
		/// </summary>
		/// <param name="entryName">The entry name.</param>
		/// <returns><code>true</code> if is a VPN entry, otherwise <code>false</code>.</returns>
		public bool IsAutoVpnEntry(string entryName)
		{
			return this.dialUpHandler.IsAutoVpnEntry(entryName);
		}

		/// <summary>
		/// Backups the phone book.
		/// </summary>
		public void BackupPhonebook()
		{
			this.dialUpHandler.BackupPhonebook();
		}

		/// <summary>
		/// Sets the locked entry.
		/// </summary>
		/// <param name="entryName">Name of the entry.</param>
		/// <param name="lockedEntry">if set to <c>true</c> [locked entry].</param>
		public void SetLockedEntry(string entryName, bool lockedEntry)
		{
			this.dialUpHandler.SetLockedEntry(entryName, lockedEntry);
		}

		/// <summary>
		/// Sets the automatic VPN.
		/// </summary>
		/// <param name="entryName">Name of the entry.</param>
		/// <param name="autoVpn">if set to <c>true</c> [automatic VPN].</param>
		public void SetAutoVpn(string entryName, bool autoVpn)
		{
			// The interface says SetAutoVpn while the handler method is SetAutoVpnEntry; both take
			// the same arguments.
			this.dialUpHandler.SetAutoVpnEntry(entryName, autoVpn);
		}

		/// <summary>
		/// Determines whether the provided entry is connected.
		/// </summary>
		/// <param name="entryName">Name of the entry.</param>
		/// <returns>
		///   <c>true</c> if connected; otherwise, <c>false</c>.
		/// </returns>
		public bool IsConnected(string entryName)
		{
			// Forwards to IsConnectedEntry; the public name differs but the meaning is the same
			// entry check.
			return this.dialUpHandler.IsConnectedEntry(entryName);
		}

		#endregion
	}
}
