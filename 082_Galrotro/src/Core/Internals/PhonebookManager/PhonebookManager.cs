/*
 * Adapts the device phonebook handler given to the constructor to the IPhonebookHandler contract.
 * It maps each ContactsOption to an L1PhonebookStorage, copies entries between the data-layer
 * PhonebookEntry and IL1PhonebookEntry, and turns the handler's status data into PhonebookData.
 * Reading with SDKToSmsDatabase uses the SMS contact list instead of the handler. A write result
 * carrying a contact export error becomes a QualaliaException.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.SmsContactManager;

namespace Galrotro.Core.Internals.PhonebookManager
{
    internal class PhonebookManager : IPhonebookHandler
    {
        /// <summary>
        /// Set once in the constructor, which rejects null, so the members never check it again.
        /// </summary>
        private readonly IL1PhonebookHandler phonebookHandler;

        #region IPhonebookHandler Members

        public List<Galrotro.Data.PhonebookEntry> ReadContacts(ContactsOption option)
        {
            // The using block disposes the tracer even if reading throws.
            using (var tracer = new Tracer(option))
            {
                var result = new List<Galrotro.Data.PhonebookEntry>();

                // Contacts here come from SmsContactAccessor, not from phonebookHandler, and the
                // name is taken from DisplayName.
                if (option == ContactsOption.SDKToSmsDatabase)
                {
                    var contactList = SmsContactAccessor.ListContact.ReadContactList();

                    foreach (Contact contact in contactList)
                    {
                        var entry = new Galrotro.Data.PhonebookEntry(contact.DisplayName, contact.Phone);
                        result.Add(entry);
                    }
                }
                else
                {
                    var storage = ContactsOptionToPhonebookStorage(option);
                    var entries = new List<IL1PhonebookEntry>();

                    // The handler fills the list passed in rather than returning one.
                    phonebookHandler.ReadEntries(storage, entries);

                    foreach (IL1PhonebookEntry l1Entry in entries)
                    {
                        var entry = new Galrotro.Data.PhonebookEntry(l1Entry.Name, l1Entry.Phone);
                        result.Add(entry);
                    }
                }
                // Logs how many entries are returned, from either path.
                tracer.WriteTraceLine("Nb={0}", result.Count);

                return result;
            }
        }

        /// <summary>
        /// phonebookEntries must not be null, since its Count is read for the tracer before the try
        /// block. There is no SMS database branch, so SDKToSmsDatabase is written to
        /// SDKToUiccOrDevice.
        /// </summary>
        public void SaveContacts(ContactsOption option, List<Galrotro.Data.PhonebookEntry> phonebookEntries)
        {
            // The try/finally does what using does in the other methods: the tracer is disposed
            // even when ExamineResult throws.
            var tracer = new Tracer(string.Format("Option={0} Nb={1}", option, phonebookEntries.Count));
            try
            {
                L1PhonebookStorage storage = ContactsOptionToPhonebookStorage(option);

                // Preallocated to the input count; each entry is copied into the PhonebookEntry
                // type that implements IL1PhonebookEntry.
                var l1PhonebookEntries = new List<IL1PhonebookEntry>(phonebookEntries.Count);
                foreach (Galrotro.Data.PhonebookEntry phonebookEntry in phonebookEntries)
                {
                    var l1PhonebookEntry = new PhonebookEntry(phonebookEntry.Name, phonebookEntry.Phone);
                    l1PhonebookEntries.Add(l1PhonebookEntry);
                }

                IL1PhonebookResult result = phonebookHandler.WriteEntries(storage, l1PhonebookEntries);
                // Throws if the handler reports an export error; a null result is treated as
                // success.
                ExamineResult(result);
            }
            finally
            {
                if (tracer != null)
                {
                    tracer.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies the handler's data field by field and stamps it with the local time of this read;
        /// unlike the other members it is not traced.
        /// </summary>
        public PhonebookData ReadPhonebookData()
        {
            IL1PhonebookData l1PhonebookData = phonebookHandler.ReadPhonebookData();

            var phonebookData = new PhonebookData();
            phonebookData.SupportsContactsOnSim = l1PhonebookData.SupportsContactsOnSim;
            phonebookData.SupportsContactsOnDevice = l1PhonebookData.SupportsContactsOnDevice;
            phonebookData.FreeSimContactsCapacity = l1PhonebookData.FreeSimContactsCapacity;
            phonebookData.FreeDeviceContactsCapacity = l1PhonebookData.FreeDeviceContactsCapacity;
            phonebookData.NumberSimContactsUsed = l1PhonebookData.NumberSimContactsUsed;
            phonebookData.NumberDeviceContactsUsed = l1PhonebookData.NumberDeviceContactsUsed;
            phonebookData.PhonebookSupportsUnicode = l1PhonebookData.PhonebookSupportsUnicode;
            phonebookData.MaxDeviceContactNameLength = l1PhonebookData.MaxDeviceContactNameLength;
            phonebookData.MaxSimContactNameLength = l1PhonebookData.MaxSimContactNameLength;
            phonebookData.MaxDeviceContactNumberLength = l1PhonebookData.MaxDeviceContactNumberLength;
            phonebookData.MaxSimContactNumberLength = l1PhonebookData.MaxSimContactNumberLength;
            // IsReady receives an InfoMode, not a bool, mapped from the handler status.
            phonebookData.IsReady = PhonebookStatusToInfoMode(l1PhonebookData.Status);
            phonebookData.AdditionalInfo = l1PhonebookData.ErrorInfo;
            phonebookData.Timestamp = DateTime.Now;

            // set support to false when there can't be read contacts
            if (phonebookData.SupportsContactsOnSim &&
                phonebookData.FreeSimContactsCapacity == 0 &&
                phonebookData.NumberSimContactsUsed == 0)
            {
                // Example: SIM support reported with 0 free and 0 used means no capacity at all,
                // so support is cleared; 0 free but 5 used keeps it.
                phonebookData.SupportsContactsOnSim = false;
            }

            // Same rule for device storage.
            if (phonebookData.SupportsContactsOnDevice &&
                phonebookData.FreeDeviceContactsCapacity == 0 &&
                phonebookData.NumberDeviceContactsUsed == 0)
            {
                phonebookData.SupportsContactsOnDevice = false;
            }

            return phonebookData;
        }

        /// <summary>
        /// Asks the handler to delete the entries of the mapped storage; SDKToSmsDatabase maps to
        /// SDKToUiccOrDevice here too.
        /// </summary>
        public void RemoveContacts(ContactsOption option)
        {
            using (new Tracer(option))
            {
                L1PhonebookStorage storage = ContactsOptionToPhonebookStorage(option);
                phonebookHandler.DeleteEntries(storage);
            }
        }

        #endregion IPhonebookHandler Members

        #region Internals

        /// <summary>
        /// Any status not listed maps to InfoMode.Off.
        /// </summary>
        private InfoMode PhonebookStatusToInfoMode(L1PhonebookStatus status)
        {
            switch (status)
            {
                case L1PhonebookStatus.Busy:
                    return InfoMode.Busy;
                case L1PhonebookStatus.NoPlace:
                    return InfoMode.NoPlace;
                case L1PhonebookStatus.Ready:
                    return InfoMode.Ready;
                case L1PhonebookStatus.NotReady:
                    return InfoMode.NotReady;
                case L1PhonebookStatus.Error:
                    return InfoMode.Error;
                default:
                    return InfoMode.Off;
            }
        }

        /// <summary>
        /// Only SDKToDevice and SDKToSim map one to one; every other option, SDKToSmsDatabase
        /// included, becomes SDKToUiccOrDevice.
        /// </summary>
        private L1PhonebookStorage ContactsOptionToPhonebookStorage(ContactsOption option)
        {
            switch (option)
            {
                case ContactsOption.SDKToDevice:
                    return L1PhonebookStorage.SDKToDevice;
                case ContactsOption.SDKToSim:
                    return L1PhonebookStorage.SDKToSim;
                default:
                    return L1PhonebookStorage.SDKToUiccOrDevice;
            }
        }

        private void ExamineResult(IL1PhonebookResult result)
        {
            if (result == null)
            {
                return;
            }
            // Only the IL1PhonebookResultContactExportError result type counts as failure; any
            // other result type passes without error.
            var resultContactExportError = result as IL1PhonebookResultContactExportError;
            if (resultContactExportError != null)
            {
                // The error's description becomes the exception message, tagged with
                // MessageID.ContactImportExportError.
                throw new QualaliaException(resultContactExportError.Description, MessageID.ContactImportExportError);
            }
        }

        /// <summary>
        /// Fails fast on a null handler so that no member has to check it later.
        /// </summary>
        internal PhonebookManager(IL1PhonebookHandler phonebookHandler)
        {
            if (null == phonebookHandler)
                throw new ArgumentNullException("phonebookHandler");
            this.phonebookHandler = phonebookHandler;
        }

        #endregion Internals
    }
}
