using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.RasAccess
{
	internal sealed class RasAccess : IRasAccess
	{
		private readonly IL1DialUpHandler dialUpHandler;

		internal RasAccess(IL1DialUpHandler dialUpHandler)
		{
			// No null check; a null handler surfaces only on first use.
			this.dialUpHandler = dialUpHandler;
		}

		public IList<IRasCountry> Countries
		{
			get
			{
				// A new wrapper list is built on every read, so changes to it are not written
				// back.
				List<IRasCountry> l0RasCountries = new List<IRasCountry>();
				var rasCountries = dialUpHandler.RasCountries;
				foreach(var c in rasCountries)
				{
					l0RasCountries.Add(new RasCountry(c));
				}
				return l0RasCountries;
			}
		}

		public IEnumerable<string> RasDeviceNames { get { return dialUpHandler.RasDeviceNames; } }

		public void CreateEntry(string name, string countryId, string phone, string areaCode, string prefix, string device, bool showDialog)
		{
			dialUpHandler.CreateEntry(name, countryId, phone, areaCode, prefix, device, showDialog);				
		}

		public void SetCredentials(string name, string user, string password, string domain)
		{
			dialUpHandler.SetCredentials(name, user, password, domain);
		}

		public void SetDefaultEntry(string name, bool isDefaultEntry)
		{
			dialUpHandler.SetDefaultEntry(name, isDefaultEntry);
		}

		public bool EditEntry(string name, string countryId, string phone, string areaCode, string prefix, string device, bool openDialog)
		{
			return dialUpHandler.EditEntry(name, countryId, phone, areaCode, prefix, device, openDialog);			
		}

		/// <summary>
		/// Updates RAS device settings
		/// Used from UpdateManager within Simple Dialing with Tarif Winner
		/// </summary>
		/// <param name="entryName"></param>
		/// <param name="selectedDevice"></param>
		public void EditSettings(string entryName, string selectedDevice)
		{
			var rasEntry = dialUpHandler.GetEntryEx(entryName);
			var prefix = dialUpHandler.GetPrefix(entryName);

			// The edit dialog is opened with the entry's current values; a device is added only
			// when EditEntry returns false.
			var entryExists = dialUpHandler.EditEntry
                (entryName,
				 rasEntry.CountryId.ToString(),
				 rasEntry.LocalPhoneNumber,
				 rasEntry.AreaCode,
				 prefix,
				 rasEntry.DeviceName,
				 true);

			if (!entryExists)
			{
				// With no selected device, the generic add-or-edit device dialog is used instead
				// of adding a named device.
				if (string.IsNullOrEmpty(selectedDevice))
				{
					dialUpHandler.AddOrEditRasDevices();
				}
				else
				{
					dialUpHandler.AddDeviceForDialUp(selectedDevice);
				}
			}
		}

		public IWin32Rasentry GetEntryEx(string entryName)
		{
			return dialUpHandler.GetEntryEx(entryName);
		}

		public bool DeleteEntry(string entryName)
		{
			return dialUpHandler.DeleteEntry(entryName);
		}	
	
		public IRasCredentials GetCredentials(string entryName)
		{
			string user, password, domain;
			dialUpHandler.GetCredentials(entryName, out user, out password, out domain);
			return new RasCredentials(user, password, domain);
		}

		/// <summary>
		/// Checks if entry name is used by the operator
		/// Used within UpdateManager
		/// </summary>
		/// <param name="entryName"></param>
		/// <returns></returns>
		public bool IsOpcoEntry(string entryName)
		{
			return dialUpHandler.IsOpcoEntry(entryName);
		}

		public Win32ApiResult ValidateEntryName(string entryName)
		{
			return dialUpHandler.ValidateEntryName(entryName);
		}

		/// <summary>
		/// Returns all RAS entries from the provided phonebook
		/// Used within UpdateManager to get AUTOVPN entries during Update of Simple Dialing
		/// </summary>
		/// <param name="phonebookPath"></param>
		/// <returns></returns>
		public IEnumerable<IRasEntryProfile> GetEntryProfiles(string phonebookPath)
		{
			// Lazy iterator: the phonebook is read only when enumeration starts and read again on
			// each new enumeration.
			IList<IL1RasEntryProfile> l1RasEntryProfiles = dialUpHandler.GetEntryProfiles(phonebookPath);

			foreach (IL1RasEntryProfile l1RasEntryProfile in l1RasEntryProfiles)
			{
				yield return new RasEntryProfile(l1RasEntryProfile);
			}
		}

		/// <summary>
		/// Returns prefix for RAS connection name
		/// Used within ConnectionTestParameterMessageHandler
		/// </summary>
		/// <param name="entryName"></param>
		/// <returns></returns>
		public string GetPrefix(string entryName)
		{
			return dialUpHandler.GetPrefix(entryName);
		}

		/// <summary>
		/// Verifies if isAutoVpnEntry value was set to true.
		/// </summary>
		/// <param name="entryName">Entry name</param>
		/// <returns>Returns isAutoVpnEntry value</returns>
		public bool IsAutoVpnEntry(string entryName)
		{
			return dialUpHandler.IsAutoVpnEntry(entryName);
		}

		public void BackupPhonebook()
		{
			dialUpHandler.BackupPhonebook();
		}

		public void SetLockedEntry(string entryName, bool lockedEntry)
		{
			dialUpHandler.SetLockedEntry(entryName, lockedEntry);
		}

		public void SetAutoVpn(string entryName, bool autoVpn)
		{
			dialUpHandler.SetAutoVpnEntry(entryName, autoVpn);
		}

		public bool IsConnected(string entryName)
		{
			return dialUpHandler.IsConnectedEntry(entryName);
		}

	}
}
