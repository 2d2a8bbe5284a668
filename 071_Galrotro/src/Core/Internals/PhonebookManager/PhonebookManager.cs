/*
 * Adapts a lower-level phonebook handler to the phonebook contract by converting between its
 * entries, storage kinds and statuses and the data-layer types. Reads for the Sms option skip the
 * handler and build entries from the SMS contact list. Every other read, and every write and
 * delete, first maps the option to a storage kind and then calls the handler. Any option other
 * than Sim or Device becomes None. After a write, the handler's result is examined, and a contact
 * export error is rethrown as an exception.
 */
using System;
using System.Collections.Generic;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

using VFLIB = Galrotro.Data;
using Galrotro.SmsContactManager;
using L2ContactsOption = Galrotro.Data.ContactsOption;

namespace Galrotro.Core.Internals.PhonebookManager
{
	internal class PhonebookManager : IPhonebookHandler
	{
		private readonly IL1PhonebookHandler phonebookHandler;

		#region IPhonebookHandler Members
		public List<VFLIB.PhonebookEntry> ReadContacts(ContactsOption option)
		{
			// The Tracer is disposed when the block exits, including when an exception is thrown.
			using (Tracer trace = new Tracer(option))
			{
				List<VFLIB.PhonebookEntry> result = new List<VFLIB.PhonebookEntry>();

				// Only the read path has this Sms branch, so these contacts come from the SMS
				// contact list and never from phonebook storage.
				if (option == L2ContactsOption.Sms)
				{
					List<Contact> contacts = SmsContactAccessor.ListContact.ReadContactList();
					
					foreach (Contact contact in contacts)
					{
						VFLIB.PhonebookEntry entry = new VFLIB.PhonebookEntry(contact.DisplayName, contact.Phone);
						result.Add(entry);
					}
				}
				else
				{
					L1PhonebookStorage phonebookStorage = ContactsOptionToPhonebookStorage(option);

					List<IL1PhonebookEntry> l1Result = new List<IL1PhonebookEntry>();
					// The handler fills the list passed in instead of returning a new one.
					phonebookHandler.ReadEntries(phonebookStorage, l1Result);

					foreach (IL1PhonebookEntry entry in l1Result)
					{
						VFLIB.PhonebookEntry converted = new VFLIB.PhonebookEntry(entry.Name, entry.Phone);
						result.Add(converted);
					}
				}

				trace.WriteTraceLine("Nb={0}", result.Count);
				return result;
			}
		}
		
		public void SaveContacts(ContactsOption option, List<VFLIB.PhonebookEntry> phonebookEntries)
		{
			// phonebookEntries.Count is read while building the trace text, so a null list throws
			// here, before the try block and before any storage call.
			Tracer trace = new Tracer(string.Format("Option={0} Nb={1}", option, phonebookEntries.Count.ToString()));
			try
			{
				// This method has no Sms branch, so the Sms option reaches the handler as the None
				// storage kind.
				L1PhonebookStorage storage = ContactsOptionToPhonebookStorage(option);
				List<IL1PhonebookEntry> l1Entries = new List<IL1PhonebookEntry>(phonebookEntries.Count);

				foreach (VFLIB.PhonebookEntry entry in phonebookEntries)
				{
					PhonebookEntry el1 = new PhonebookEntry(entry.Name, entry.Phone);
					l1Entries.Add(el1);
				}

				// The examination runs only after the handler has written, so an export error is
				// thrown after some entries may already be stored.
				IL1PhonebookResult l1Result = phonebookHandler.WriteEntries(storage, l1Entries);
				ExamineResult(l1Result);
			}
			finally
			{
				if (trace != null)
					trace.Dispose();
			}
		}

		public PhonebookData ReadPhonebookData()
		{
			IL1PhonebookData l1Data = phonebookHandler.ReadPhonebookData();

			VFLIB.PhonebookData vflibData = new VFLIB.PhonebookData();
			vflibData.SupportsContactsOnSim = l1Data.SupportsContactsOnSim;
			vflibData.SupportsContactsOnDevice = l1Data.SupportsContactsOnDevice;
			
			vflibData.FreeSimContactsCapacity = l1Data.FreeSimContactsCapacity;
			vflibData.FreeDeviceContactsCapacity = l1Data.FreeDeviceContactsCapacity;

			vflibData.NumberSimContactsUsed = l1Data.NumberSimContactsUsed;
			vflibData.NumberDeviceContactsUsed = l1Data.NumberDeviceContactsUsed;
			
			vflibData.PhonebookSupportsUnicode = l1Data.PhonebookSupportsUnicode;
			vflibData.MaxDeviceContactNameLength = l1Data.MaxDeviceContactNameLength;
			vflibData.MaxSimContactNameLength = l1Data.MaxSimContactNameLength;
			vflibData.MaxDeviceContactNumberLength = l1Data.MaxDeviceContactNumberLength;
			vflibData.MaxSimContactNumberLength = l1Data.MaxSimContactNumberLength;

			vflibData.IsReady = PhonebookStatusToInfoMode(l1Data.Status);
			vflibData.AdditionalInfo = l1Data.ErrorInfo;
			// The timestamp records the local time of this conversion; the handler does not supply
			// it.
			vflibData.Timestamp = DateTime.Now;
			
			return vflibData;
		}

		public void RemoveContacts(ContactsOption option)
		{
			using (Tracer trace = new Tracer(option))
			{
				L1PhonebookStorage l1Option = ContactsOptionToPhonebookStorage(option);
				// Only the storage kind is passed, with no list of entries.
				phonebookHandler.DeleteEntries(l1Option);
			}
		}
		#endregion

		/// <summary>
		/// Any status not listed here is reported as Ready.
		/// </summary>
		private Data.InfoMode PhonebookStatusToInfoMode(L1PhonebookStatus status)
		{
			switch (status)
			{
				case L1PhonebookStatus.DeviceError:
					return Data.InfoMode.DeviceError;
				case L1PhonebookStatus.StorageDenied:
					return Data.InfoMode.StorageDenied;
				case L1PhonebookStatus.NotReady:
					return Data.InfoMode.NotReady;
				case L1PhonebookStatus.NoAccess:
					return Data.InfoMode.NoAccess;
				case L1PhonebookStatus.SimNotPresent:
					return Data.InfoMode.SimNotPresent;
				default:
					return Data.InfoMode.Ready;
			}
		}

		/// <summary>
		/// Only Sim and Device have a storage kind. For example, Sms maps to None.
		/// </summary>
		private L1PhonebookStorage ContactsOptionToPhonebookStorage(L2ContactsOption option)
		{
			switch (option)
			{
				case L2ContactsOption.Sim:
					return L1PhonebookStorage.Sim;
				case L2ContactsOption.Device:
					return L1PhonebookStorage.Device;
				default:
					return L1PhonebookStorage.None;
			}
		}

		internal PhonebookManager(IL1PhonebookHandler phonebookHandler)
		{
			if (phonebookHandler == null)
				throw new ArgumentNullException("phonebookHandler");

			this.phonebookHandler = phonebookHandler;
		}

		/// <summary>
		/// A null result counts as success. Of the possible result types, only one that implements
		/// the export error interface throws, carrying its description and the partial write error
		/// id; all others pass silently.
		/// </summary>
		private void ExamineResult(IL1PhonebookResult result)
		{
			if (result == null) return;

			IL1PhonebookResultContactExportError exportError = result as IL1PhonebookResultContactExportError;
			if (exportError != null)
				throw new QualaliaException(exportError.Description, MessageID.ERR_PHONEBOOK_PARTIAL_WRITE_ERROR);
		}
	}
}
