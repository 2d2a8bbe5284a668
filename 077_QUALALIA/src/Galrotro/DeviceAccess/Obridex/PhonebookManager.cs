/*
 * Caches the SIM and device phonebooks read through the WWAN phonebook interface, turns their
 * entries into name and number pairs, and rewrites a whole phonebook from parallel name and number
 * arrays. One shared PhonebookManager holds each cached entry list together with its status
 * object. Both are loaded on first read and dropped together when the card is not detected, the
 * device is deselected, or a write replaces that memory. The nested PhonebookInfo reads the
 * phonebook parameters and gets its status objects through the manager's cached getters. Reading
 * PbInfo copies its limits into the manager's fields, which OverwritePhonebook checks, so until
 * PbInfo is read the limits are zero and no length check is made.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

using Galrotro.Data;
using Galrotro.Base.Win32;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.DeviceAccess.Contracts;

using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

namespace Galrotro.DeviceAccess.Obridex
{
	internal class PhonebookManager : SmsPbHelper
	{
		#region Singleton
		/// <summary>
		/// The single shared instance, created on first call to GetPhonebookManager.
		/// </summary>
		private static PhonebookManager pbManager;
		#endregion

		#region QUALALIA properties and variables
		private static DeviceManager DM { get { return ObraTo.DM; } }
		private static MWan MWan { get { return ObraTo.MWan; } }
		private static Logger LG { get { return ObraTo.logger; } }
		#endregion

		#region PhonebookInfo properties and variables
		/// <summary>
		/// Filled only when PbInfo is read. Until then the flag is false, so non-ASCII names are
		/// rejected, and the limits are zero, which OverwritePhonebook treats as no limit.
		/// </summary>
		internal bool phonebookSupportsUnicode;
		internal uint maxSimPbNameLength;
		internal uint maxDevPbNameLength;
		internal uint maxSimPbNumberLength;
		internal uint maxDevPbNumberLength;
		#endregion

		#region Phonebook caching variables
		/// <summary>
		/// A list and its status are loaded and cleared as a pair; null means that memory has not
		/// been read since the last clear.
		/// </summary>
		private MWanPbEntryList simPhonebook = null;
		private MWanPbEntryList devPhonebook = null;
		private MWanPbStatus simPbStatus = null;
		private MWanPbStatus devPbStatus = null;
		#endregion

		#region Construction and finalization
		private PhonebookManager() { }

		internal static PhonebookManager GetPhonebookManager()
		{
			// Locking on the type object makes concurrent first callers share one instance.
			lock (typeof(PhonebookManager)) {
				if (pbManager == null)
				    pbManager = new PhonebookManager();

				return pbManager;
			}
		}

		// Register to the events which clear the PhonebookManager cache
		internal void RegisterListeners()
		{
			// Either event drops both caches, so the next read goes back to the hardware instead
			// of serving entries from a removed or deselected device.
			MWan.CardNotDetected += ClearPbCacheOnCardNotDetected;
			DM.DeviceDeselected += ClearPbCacheOnDeviceDeselected;
		}

		// Deregister from the events which clear the PhonebookManager cache
		internal void DeregisterListeners()
		{
			MWan.CardNotDetected -= ClearPbCacheOnCardNotDetected;
			DM.DeviceDeselected -= ClearPbCacheOnDeviceDeselected;
		}
		#endregion

		#region Internal properties and methods
		// A "tool" to make it more easy to get a handle to the phone book interface.
		private static MWanPbInterface PbIntfc {
			get { return ((MWanImplementation)MWan).PbInterface; }
		}

		// Get Phonebook information
		internal PhonebookInfo PbInfo
		{
			get {
				// Each read builds a fresh PhonebookInfo, which queries the parameters and may
				// load whole phonebooks through the cache.
				PhonebookInfo pbInfo = new PhonebookInfo();

				phonebookSupportsUnicode = pbInfo.PhonebookSupportsUnicode;
				maxSimPbNameLength = pbInfo.MaxSimPbNameLength;
				maxDevPbNameLength = pbInfo.MaxDevPbNameLength;
				maxSimPbNumberLength = pbInfo.MaxSimPbNumberLength;
				maxDevPbNumberLength = pbInfo.MaxDevPbNumberLength;

				return pbInfo;
			}
		}

		// Get the List of SIM Phonebook entries
		private MWanPbEntryList GetSimPhonebook()
		{
			// Only the first call after a clear talks to the device, fetching the status and then
			// the entries; later calls return the same list object.
			if (simPhonebook == null) {
				MWanPbInterface PbIntfc = ((MWanImplementation)MWan).PbInterface;
				simPbStatus = PbIntfc.GetPbStatus(WanDevMem.WAN_DEVMEM_SIM);
				simPhonebook = PbIntfc.ReadPhonebook(WanDevMem.WAN_DEVMEM_SIM);
			}
			return simPhonebook;
		}

		// Get the List of Device Phonebook entries
		private MWanPbEntryList GetDevPhonebook()
		{
			if (devPhonebook == null) {
				MWanPbInterface PbIntfc = ((MWanImplementation)MWan).PbInterface;
				devPbStatus = PbIntfc.GetPbStatus(WanDevMem.WAN_DEVMEM_NV);
				devPhonebook = PbIntfc.ReadPhonebook(WanDevMem.WAN_DEVMEM_NV);
			}
			return devPhonebook;
		}

		// Get the SIM Phonebook Status entry
		private MWanPbStatus GetSimPbStatus()
		{
			// The status is filled only as a side effect of loading the list, so the load is
			// needed even though its result is ignored.
			GetSimPhonebook();
			return simPbStatus;
		}

		// Get the Device Phonebook Status entry
		private MWanPbStatus GetDevPbStatus()
		{
			GetDevPhonebook();
			return devPbStatus;
		}

		/// <summary>
		/// Disposes the given list, then works out by reference which cache it belongs to. A list
		/// that is neither cached one is disposed without touching either cache.
		/// </summary>
		private void ClearPhonebookCache(MWanPbEntryList phonebook)
		{
			if (phonebook != null)
				phonebook.Dispose();
			if (phonebook == simPhonebook) {
				if (simPbStatus != null)
					simPbStatus.Dispose();
				simPhonebook = null;
				simPbStatus = null;
			}
			else if (phonebook == devPhonebook) {
				if (devPbStatus != null)
					devPbStatus.Dispose();
				devPhonebook = null;
				devPbStatus = null;
			}
		}

		private void ClearPhonebookCache(ContactsOption memType)
		{
			MWanPbEntryList phonebook;
			// Passes the currently cached list without loading it; an unknown option passes null.
			if (memType == ContactsOption.CONTACTS_SIM)
				phonebook = simPhonebook;
			else if (memType == ContactsOption.CONTACTS_DEVICE)
				phonebook = devPhonebook;
			else
				phonebook = null;
			ClearPhonebookCache(phonebook);
		}

		private void ClearPbCacheOnCardNotDetected(object sender, WanEventArgs e)
		{
			ClearPhonebookCache(ContactsOption.CONTACTS_SIM);
			ClearPhonebookCache(ContactsOption.CONTACTS_DEVICE);
		}

		private void ClearPbCacheOnDeviceDeselected(object sender, TickCountEventArgs e)
		{
			ClearPhonebookCache(ContactsOption.CONTACTS_SIM);
			ClearPhonebookCache(ContactsOption.CONTACTS_DEVICE);
		}

		internal bool GetPhonebookEntries(ContactsOption memType, List<PhonebookEntry> contactList)
		{
			try {
				MWanPbEntryList phonebook;
				if (memType == ContactsOption.CONTACTS_SIM)
					phonebook = GetSimPhonebook();
				else if (memType == ContactsOption.CONTACTS_DEVICE)
					phonebook = GetDevPhonebook();
				else
					phonebook = null;
				if (phonebook == null)
					return false;

				int index = 0;
				// Walks the list until the indexer yields null. An entry is used only if it has
				// exactly one name field and at least one number field. Each number becomes its
				// own contact with that name, so a name with two numbers adds two contacts;
				// entries with no name or two names add nothing.
				while (phonebook[index] != null) {
					MWanPbEntry entry = phonebook[index++];

					int namecount = 0, numberCount = 0;
					String name = null;
					for (int i = 0; i < entry.NumFields; i++) {
						if (entry.get_Fields(i).Type == WanPbField.WAN_PBFIELD_NAME) {
							name = entry.get_Fields(i).FieldString; namecount++;
						}
						else if (entry.get_Fields(i).Type == WanPbField.WAN_PBFIELD_NUMBER)
							numberCount++;
					}

					if (namecount == 1 && numberCount != 0) {
						for (int j = 0; j < entry.NumFields; j++) {
							if (entry.get_Fields(j).Type == WanPbField.WAN_PBFIELD_NUMBER) {
								PhonebookEntry contact = new PhonebookEntry(name, entry.get_Fields(j).FieldString);
								contactList.Add(contact);
							}
						}
					}
				}
				// Also true when nothing was added. The caller's list is appended to, never
				// cleared.
				return true;
			}
			catch (Exception E) {
				LG.Log(TraceLevel.Error, "GetPhonebookEntries: {0}", E);
				return false;
			}
		}

		// NOTE: name and number will be null if an exception is thrown!
		internal bool GetPhonebookEntry(ContactsOption memType, int index, out string name, out string number)
		{
			try {
				MWanPbEntryList phonebook;
				if (memType == ContactsOption.CONTACTS_SIM)
					phonebook = GetSimPhonebook();
				else if (memType == ContactsOption.CONTACTS_DEVICE)
					phonebook = GetDevPhonebook();
				else
					phonebook = null;

				// Set before any early return, because out parameters must be assigned on every
				// path.
				name = null;
				number = null;

				if (phonebook == null || phonebook[index] == null)
					return false;

				MWanPbEntry entry = phonebook[index];
				// Stops at the first field at which both a name and a number have been seen. With
				// fields number, number, name it returns the second number. An entry lacking
				// either field returns false.
				for (int i = 0; i < entry.NumFields; i++) {
					if (entry.get_Fields(i).Type == WanPbField.WAN_PBFIELD_NAME)
						name = entry.get_Fields(i).FieldString;
					else if (entry.get_Fields(i).Type == WanPbField.WAN_PBFIELD_NUMBER)
						number = entry.get_Fields(i).FieldString;
					if (name != null && number != null)
						return true;
				}
				return false;
			}
			catch (Exception) {
				LG.Log(TraceLevel.Error, "GetPhonebookEntry: Got a unrecognizeable phomebook entry.");
				name = null;
				number = null;
				return false;
			}
		}

		/// <summary>
		/// The loop runs over names.Length, with numbers indexed in step. count only picks between
		/// the write and dummy paths and is the return value.
		/// </summary>
		internal int OverwritePhonebook(ContactsOption memType, int count, string[] names, string[] numbers)
		{
			WanDevMem devMem;
			uint nameMaxLen = 0u;
			uint numMaxLen = 0u;
			// Limits come from the fields PbInfo copied; they stay zero for an unknown option,
			// which maps to WAN_DEVMEM_INVALID.
			if (memType == ContactsOption.CONTACTS_SIM) { 
				devMem = WanDevMem.WAN_DEVMEM_SIM;
				nameMaxLen = maxSimPbNameLength;
				numMaxLen = maxSimPbNumberLength;
			}
			else if (memType == ContactsOption.CONTACTS_DEVICE) {
				devMem = WanDevMem.WAN_DEVMEM_NV;
				nameMaxLen = maxDevPbNameLength;
				numMaxLen = maxDevPbNumberLength;
			}
			else
				devMem = WanDevMem.WAN_DEVMEM_INVALID;

			// Cleared before writing so later reads reload from the device. If a check below
			// throws, nothing is written but the cache is already gone.
			ClearPhonebookCache(memType);

			MWanPbEntryList entries = new MWanPbEntryList();
			if (count > 0) {
				for (int i = 0; i < names.Length; i++) {
					WanPbEncodingType encodingType;
					int nameLen = names[i].Length;
					int numLen = numbers[i].Length;
					if (is_ascii_string(names[i]))
						encodingType = WanPbEncodingType.WAN_PBENCODING_ASCII;
					else if (phonebookSupportsUnicode) {
						encodingType = WanPbEncodingType.WAN_PBENCODING_UCS2;
						// UCS2 length in bytes: two per character plus two, so a 3-character name
						// counts as 8 against the name limit.
						nameLen = nameLen * 2 + 2;
					}
					else
						throw new QualaliaException("Non-ASCII names in phonebook not supported", MessageManager.MsgID_MOBILE_NOT_SUPPORTED);
					// A limit of zero skips the check.
					if (nameMaxLen > 0 && nameLen > nameMaxLen)
						throw new OneParamException("Phonebook name field exceeds " + nameMaxLen + "characters", MessageManager.MsgID_CONTACT_NAME_TOO_LONG, nameMaxLen.ToString());
					if (numMaxLen > 0 && numLen > numMaxLen)
						throw new OneParamException("Phonebook number field exceeds " + numMaxLen + "characters", MessageManager.MsgID_CONTACT_NUMBER_TOO_LONG, numMaxLen.ToString());

					MWanPbEntry entry = new MWanPbEntry();
					MWanPbField name = new MWanPbField();
					MWanPbField number = new MWanPbField();
					name.Type = WanPbField.WAN_PBFIELD_NAME;
					name.FieldString = names[i];
					number.Type = WanPbField.WAN_PBFIELD_NUMBER;
					number.FieldString = numbers[i];

					entry.Encoding = encodingType;
					entry.Memory = devMem;
					// Name goes in field 0 and number in field 1, the two field types the readers
					// above look for.
					entry.set_Fields(0, name);
					entry.set_Fields(1, number);

					entries[i] = entry;
				}
			}
			else { // Dummy entry, to clear the phonebook
				MWanPbEntry entry = new MWanPbEntry();
				MWanPbField name = new MWanPbField();
				MWanPbField number = new MWanPbField();
				name.Type = WanPbField.WAN_PBFIELD_NAME;
				name.FieldString = "DUMMY";
				number.Type = WanPbField.WAN_PBFIELD_NUMBER;
				number.FieldString = "1234";

				entry.Memory = devMem;
				entry.set_Fields(0, name);
				entry.set_Fields(1, number);

				entries[0] = entry;
			}

			// The whole list is written in one call. Any result other than OK is logged and
			// thrown.
			WanResult res = PbIntfc.WritePhonebook(devMem, entries);
			if (res != WanResult.WAN_WAN_RESULT_OK) {
				LG.Log(TraceLevel.Error, "OverwritePhonebook: Cannot write to phonebook. WritePhonebook returns {0}", res);
				throw new QualaliaException("WritePhonebook returns " + res, MessageManager.MsgID_PROD_INFO_ERROR);
			}

			if (count == 0) { // Delete dummy entry
				// The cache was cleared before the write, so this reads the phonebook freshly from
				// the device, and entry 0 is taken to be the dummy just written.
				if (memType == ContactsOption.CONTACTS_SIM)
					entries = GetSimPhonebook();
				else if (memType == ContactsOption.CONTACTS_DEVICE)
					entries = GetDevPhonebook();
				else
					entries = null;

				res = PbIntfc.DeleteEntry(devMem, entries[0].Index);
				if (res != WanResult.WAN_WAN_RESULT_OK) {
					LG.Log(TraceLevel.Error, "OverwritePhonebook: Cannot clear phonebook. DeleteEntry returns {0}", res);
					throw new QualaliaException("DeleteEntry returns " + res, MessageManager.MsgID_PROD_INFO_ERROR);
				}

				// The reloaded list is the cached one, so this disposes it and empties that cache,
				// and the next read shows the deleted state.
				ClearPhonebookCache(entries);
			}

			return count;
		}
		#endregion

		#region class PhonebookInfo
		/// <summary>
		/// A snapshot of the phonebook parameters and of the SIM and device status taken at
		/// construction.
		/// </summary>
		internal class PhonebookInfo
		{
			#region QUALALIA properties and variables
			private static PhonebookManager PB { get { return ObraTo.PB; } }
			private static MWan MWan { get { return ObraTo.MWan; } }
			#endregion

			#region Member variables
			private MWanPbParams par;
			private MWanPbStatus simStat, devStat;
			private InfoMode ready;
			#endregion

			#region Construction and Destruction
			internal PhonebookInfo()
			{
				MWanPbInterface PbIntfc = ((MWanImplementation)MWan).PbInterface;

				// Parameters not ready give Initializing, null parameters give Error, and anything
				// else gives Fetched.
				try {
					par = PbIntfc.PbParams;
					ready = (par != null ? InfoMode.Fetched : InfoMode.Error);
				}
				catch (PbParamsNotReadyException) {
					par = null;
					ready = InfoMode.Initializing;
				}

				// A status is fetched only for memories the parameters list, and fetching it loads
				// that whole phonebook into the manager's cache. With no parameters both stay
				// null.
				simStat = (PhonebookOnSim ? PB.GetSimPbStatus() : null);
				devStat = (PhonebookOnDevice ? PB.GetDevPbStatus() : null);
			}
			#endregion

			#region Internal properties
			internal bool PhonebookOnSim {
				get {
					if (par == null) return false;
					// SupportedMems is a bitmask tested against the memory's flag value.
					return ((par.SupportedMems & (uint)WanDevMem.WAN_DEVMEM_SIM) != 0);
				}
			}

			internal bool PhonebookOnDevice {
				get {
					if (par == null) return false;
					return ((par.SupportedMems & (uint)WanDevMem.WAN_DEVMEM_NV) != 0);
				}
			}

			internal uint CurrentPbSimEntries
			{
				get {
					if (simStat == null)
						return 0u;
					return simStat.CurrentEntries;
				}
			}

			internal int FreePbSimEntries
			{
				get {
					// -1 means unknown, either no status or a reported maximum of zero. A maximum
					// of 250 with 12 used gives 238.
					if (simStat == null || (simStat.MaxEntries == 0u))
						return -1;
					return (int)(simStat.MaxEntries - simStat.CurrentEntries);
				}
			}

			internal uint CurrentPbDevEntries
			{
				get {
					if (devStat == null)
						return 0u;
					return devStat.CurrentEntries;
				}
			}

			internal int FreePbDevEntries
			{
				get {
					if (devStat == null || (devStat.MaxEntries == 0u))
						return -1;
					return (int)(devStat.MaxEntries - devStat.CurrentEntries);
				}
			}

			internal uint MaxSimPbNameLength {
				get {
					// Zero when there is no status or the field type is unsupported;
					// OverwritePhonebook reads zero as no limit.
					if (simStat != null && simStat.get_SupportedFieldTypes(WanPbField.WAN_PBFIELD_NAME))
						return simStat.get_MaxFieldLength(WanPbField.WAN_PBFIELD_NAME);
					return 0u;
				}
			}

			internal uint MaxSimPbNumberLength {
				get {
					if (simStat != null && simStat.get_SupportedFieldTypes(WanPbField.WAN_PBFIELD_NUMBER))
						return simStat.get_MaxFieldLength(WanPbField.WAN_PBFIELD_NUMBER);
					return 0u;
				}
			}

			internal uint MaxDevPbNameLength {
				get {
					if (devStat != null && devStat.get_SupportedFieldTypes(WanPbField.WAN_PBFIELD_NAME))
						return devStat.get_MaxFieldLength(WanPbField.WAN_PBFIELD_NAME);
					return 0u;
				}
			}

			internal uint MaxDevPbNumberLength {
				get {
					if (devStat != null && devStat.get_SupportedFieldTypes(WanPbField.WAN_PBFIELD_NUMBER))
						return devStat.get_MaxFieldLength(WanPbField.WAN_PBFIELD_NUMBER);
					return 0u;
				}
			}

			internal bool PhonebookSupportsUnicode {
				get {
					if (par == null)
						return false;
					// True only when the UCS2 bit is set in SupportedEncoding; that flag enables
					// UCS2 for non-ASCII names in OverwritePhonebook.
					return ((par.SupportedEncoding & (uint)WanPbEncodingType.WAN_PBENCODING_UCS2) != 0);
				}
			}

			internal InfoMode IsReady
			{
				get { return ready; }
			}
			#endregion
		}
		#endregion
	}
}
