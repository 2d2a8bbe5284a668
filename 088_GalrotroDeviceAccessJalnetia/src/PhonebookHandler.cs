/*
 * Turns the asynchronous phonebook SDK wrapper into blocking L1 phonebook calls. The constructor
 * subscribes three callbacks to the wrapper's static events. ReadEntries and WriteEntries reset
 * one shared AutoResetEvent, send a request and wait with a timeout; the read or write callback
 * then stores its entries and success flag in shared fields and sets the event. WriteEntries first
 * reads the stored entries, merges them against the wanted list to find additions and deletions,
 * gives each addition a free slot index, and sends one combined list. ReadPhonebookData reads
 * capacities straight from the attached phonebook, and DeleteEntries sends its request without
 * waiting for the reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class PhonebookHandler : IL1PhonebookHandler
    {
        /// <summary>
        /// Timeout in milliseconds for each WaitOne on the phonebook event.
        /// </summary>
        private const int PhonebookTimeout = 5000;
        /// <summary>
        /// End marker that MergePhoneBook uses as the name of an exhausted list; under ordinal
        /// comparison it sorts after any name whose first character is below U+FFFF, so the other
        /// list drains first.
        /// </summary>
        private const string strEof = "\uFFFF";

        private readonly Logger logger;
        private readonly CallStates callStates;

        /// <summary>
        /// Set by Phonebook_OnReadEntries and read after the wait; null means no read reply has
        /// arrived since it was last cleared.
        /// </summary>
        private List<IJalnetiaPhonebookEntry> readEntries;
        /// <summary>
        /// Set by both the read and the write callback; WaitOne consumes the signal, so each wait
        /// pairs with one callback.
        /// </summary>
        private readonly AutoResetEvent phonebookWaitHandle;
        /// <summary>
        /// Success flag from the most recent read or write callback; WriteEntries checks it after
        /// each wait.
        /// </summary>
        private bool result;

        /// <summary>
        /// Any storage value other than SimCard or Device throws ArgumentOutOfRangeException;
        /// ReadEntries and WriteEntries let it reach the caller, while DeleteEntries catches it and
        /// returns false.
        /// </summary>
        private JalnetiaPhonebookStorage PhonebookStorageToJalnetia(L1PhonebookStorage storage)
        {
            switch (storage)
            {
                case L1PhonebookStorage.SimCard:
                    return JalnetiaPhonebookStorage.SimCard;
                case L1PhonebookStorage.Device:
                    return JalnetiaPhonebookStorage.Device;
                default:
                    throw new ArgumentOutOfRangeException("storage");
            }
        }
        
        /// <summary>
        /// The events are static on the wrapper, so every subscribed handler receives each
        /// phonebook reply the wrapper raises.
        /// </summary>
        internal PhonebookHandler()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.JalnetiaErrors, "JalnetiaClient");
            callStates = CallStates.GetObject();
            this.phonebookWaitHandle = new AutoResetEvent(false);

            // The subscriptions must be in place before any request is sent; otherwise no reply
            // would set the wait handle, and every wait would run to its timeout.
            JalnetiaPhonebookWrapper.OnDeleteEntries += this.Phonebook_OnDeleteEntries;
            JalnetiaPhonebookWrapper.OnReadEntries += this.Phonebook_OnReadEntries;
            JalnetiaPhonebookWrapper.OnWriteEntries += this.Phonebook_OnWriteEntries;
        }

        /// <summary>
        /// This ordering must be the same as the comparison in MergePhoneBook and
        /// JalnetiaPhonebookCompare. The merge relies on both lists being sorted by the same rule.
        /// </summary>
        private static int PhonebookCompare(IL1PhonebookEntry s1, IL1PhonebookEntry s2)
        {
            int result = String.Compare(s1.Name, s2.Name, StringComparison.Ordinal);
            if (result == 0)
            {
                result = CompareNumber(s1.Phone, s2.Phone);
            }
            return result;
        }

        /// <summary>
        /// Same ordering as PhonebookCompare, applied to SDK entries, so both lists that
        /// MergePhoneBook walks are sorted alike.
        /// </summary>
        private static int JalnetiaPhonebookCompare(IJalnetiaPhonebookEntry s1, IJalnetiaPhonebookEntry s2)
        {
            int result = String.Compare(s1.Name, s2.Name, StringComparison.Ordinal);
            if (result == 0)
            {
                result = CompareNumber(s1.Phone, s2.Phone);
            }
            return result;
        }

        /// <summary>
        /// Each "+" is read as "00", so "+4912" and "004912" compare equal and a stored number
        /// matches the wanted number written the other way; a null number throws
        /// NullReferenceException.
        /// </summary>
        private static int CompareNumber(string n1, string n2)
        {
            return String.Compare(n1.Replace("+", "00"), n2.Replace("+", "00"), StringComparison.Ordinal);
        }

        /// <summary>
        /// The caller's list is cleared first, so after an SDK failure or a timeout it stays empty.
        /// Null entries are skipped, and only the name and number are copied, not the slot index.
        /// </summary>
        public void ReadEntries(L1PhonebookStorage storage, IList<IL1PhonebookEntry> entries)
        {
            if (entries == null)
            {
                throw new ArgumentNullException("entries");
            }

            entries.Clear();
            JalnetiaPhonebookStorage jalnetiaStorage = this.PhonebookStorageToJalnetia(storage);
            // Cleared before sending, so a null after the wait means that no reply came.
            this.readEntries = null;
            // Drops any signal left over from an earlier reply that nobody waited for, so this
            // wait only ends on the new reply.
            phonebookWaitHandle.Reset();
            bool settled = this.ReadEntries(jalnetiaStorage);
            if (!settled)
            {
                return;
            }
            // The wait's return value is ignored; readEntries is checked instead.
            phonebookWaitHandle.WaitOne(PhonebookTimeout);
            // The longest total wait is therefore 6000 ms: 5000 ms on the event plus this 1000 ms
            // sleep.
            if (this.readEntries == null)
            {
                //reached especially, when userreadentry async comes later than expected
                Thread.Sleep(1000);
                
            }
            if (this.readEntries != null)
            {
                foreach (IJalnetiaPhonebookEntry entry in this.readEntries)
                {
                    if (entry != null)
                    {
                        PhonebookEntry newEntry = new PhonebookEntry(entry.Name, entry.Phone);
                        entries.Add(newEntry);
                    }
                }
                
            }
            // Cleared so a later call cannot pick up this reply's entries.
            this.readEntries = null;
        }

        /// <summary>
        /// Returns false only if registering the call state or sending throws; true means the
        /// request went out, and its outcome arrives later in Phonebook_OnReadEntries.
        /// </summary>
        private bool ReadEntries(JalnetiaPhonebookStorage jalnetiaStorage)
        {
            try
            {
                CallState state = callStates.InsertUniqueCallState("IJalnetiaPhonebook.ReadEntries");
                JalnetiaPhonebookWrapper.ReadEntries(jalnetiaStorage, string.Empty, state);

                return true;
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc);
                return false;
            }
        }

        /// <summary>
        /// Returns null on success or when nothing changed, and otherwise an error result naming
        /// the step that failed. The steps run in order: read the stored entries, look up the
        /// storage capacity, merge, assign slots, then write.
        /// </summary>
        public IL1PhonebookResult WriteEntries(L1PhonebookStorage storage, IEnumerable<IL1PhonebookEntry> entries)
        {
            if (entries == null)
            {
                throw new ArgumentNullException("entries");
            }

            JalnetiaPhonebookStorage jalnetiaStorage = this.PhonebookStorageToJalnetia(storage);
            this.readEntries = null;

            phonebookWaitHandle.Reset();
            bool settled = this.ReadEntries(jalnetiaStorage);
            if (!settled)
            {
                return new PhonebookResultContactExportError("SDK not reached");
            }
            phonebookWaitHandle.WaitOne(PhonebookTimeout);
            if (this.result == false)
            {
                return new PhonebookResultContactExportError("Read entries");
            }
            
            if (this.readEntries == null)
            {
                return new PhonebookResultContactExportError("readEntries");
            }
            // Capacity for the target storage comes from the attached phonebook's data, not from
            // the read reply.
            if (JalnetiaPhonebookWrapper.AttachedPhonebook == null || JalnetiaPhonebookWrapper.AttachedPhonebook.PhonebookData == null)
            {
                return new PhonebookResultContactExportError("PhonebookData");
            }
            IJalnetiaPhonebookData jalnetiaPhonebookData = JalnetiaPhonebookWrapper.AttachedPhonebook.PhonebookData;
            IJalnetiaPhonebookStorageDetails jalnetiaStorageDetails = null;
            foreach (IJalnetiaPhonebookStorageDetails details in jalnetiaPhonebookData.StorageDetails)
            {
                if (details.StorageType == jalnetiaStorage)
                {
                    jalnetiaStorageDetails = details;
                    break;
                }
            }
            if (jalnetiaStorageDetails == null)
            {
                return new PhonebookResultContactExportError("PhonebookData storage");
            }

            List<IJalnetiaPhonebookEntry> modifyList;
            List<IJalnetiaPhonebookEntry> origPhone;
            // Copied, so MergePhoneBook sorts this copy and not the caller's sequence.
            List<IL1PhonebookEntry> newPhone = new List<IL1PhonebookEntry>(entries);
            // modifyList gets the additions with Index -1, and origPhone gets the deletions, each
            // with its stored Index and an empty name and number.
            this.MergePhoneBook(newPhone, this.readEntries, out modifyList, out origPhone);
            // Only write if something has changed
            if (modifyList.Count == 0 && origPhone.Count == 0)
            {
                logger.Log(TraceLevel.Info, "WriteEntries: all entries equal, nothing to do");
                this.readEntries = null;
                return null;
            }
            // Slots are 1-based, so for example 10 used plus 240 free gives 250 slots with indexes
            // 1 to 250, and slot n sits at array position n-1.
            int maxEntries = jalnetiaStorageDetails.FreeEntriesCapacity + jalnetiaStorageDetails.NumberEntriesUsed;

            // The reported free capacity might not be correct if we write to SimCard
            // sDkSdcEntrieslot that might not be an index in the list of used slots so we have to
            // calculate all free slots by ourselves
            // This problem happens when the same contact has been deleted but not pushed and
            // then added again. Then there is a hole in the index sequence on the phone.

            byte[] SlotState = new byte[maxEntries];
            // SlotState codes: 0 means not reported as used, 2 means occupied and 1 means occupied
            // but to be deleted. Additions may take a slot marked 0 or 1.
            foreach (IJalnetiaPhonebookEntry entry in this.readEntries)
            {
                int i = entry.Index - 1;

                // One index outside 1 to maxEntries aborts the whole write before anything is
                // sent.
                if ((i < 0) || (i >= maxEntries))
                {
                    logger.Log(TraceLevel.Error, "WriteEntries: invalid index {0}", entry.Index);
                    return new PhonebookResultContactExportError("invalid index");
                }
                SlotState[i] = 2; // Not free
            }
            this.readEntries = null;
            // These indexes come from readEntries, which the loop above has already range-checked.
            foreach (JalnetiaPhonebookEntry entry in origPhone)
            {
                int i = entry.Index - 1;
                SlotState[i] = 1;   // Free
            }

            // Now we can find enough free slots and remove the slots from origPhone
            int ix = -1;
            // ix only moves forward, so each addition gets the next slot not marked 2. For
            // example, with states [2,1,0,2] and two additions, they get indexes 2 and 3. Once ix
            // reaches maxEntries, the remaining additions keep Index -1 and are still sent.
            foreach (JalnetiaPhonebookEntry entry in modifyList)
            {
                while (++ix < maxEntries)
                {
                    if (SlotState[ix] != 2)
                    {
                        // Free
                        break;
                    }
                }
                if (ix < maxEntries)
                {
                    entry.Index = ix + 1;
                    // Not more to delete from origPhone, so remove it
                    foreach (JalnetiaPhonebookEntry ent in origPhone)
                    {
                        if (ent.Index == ix + 1)
                        {
                            // Breaking right after Remove ends the enumeration, which would
                            // otherwise throw InvalidOperationException on its next step. The
                            // dropped deletion is no longer needed because the addition now goes
                            // into that slot.
                            origPhone.Remove(ent);
                            break;
                        }
                    }
                }
            }

            // Add modified list to delete list
            modifyList.AddRange(origPhone);

            // One write request carries the additions with their slot indexes and the remaining
            // deletions as empty entries at their indexes.
            CallState state = callStates.InsertUniqueCallState("IJalnetiaPhonebook.WriteEntries");

            phonebookWaitHandle.Reset();
            JalnetiaPhonebookWrapper.WriteEntries(jalnetiaStorage, modifyList, state);
            // Unlike the read, this wait's result is checked, so a timeout is reported as a failed
            // write.
            bool signalled = phonebookWaitHandle.WaitOne(PhonebookTimeout);

            if (!signalled || this.result == false)
            {
                return new PhonebookResultContactExportError("Write entries");
            }

            return null;
        }

        /// <summary>
        /// This is a sorted merge of the wanted list (misaliaEntries) against the stored list
        /// (simEntries), both sorted by name and then number. Despite the local names, simEntry
        /// walks the wanted list and misaliaEntry walks the stored list. A wanted entry with no stored
        /// match goes to addList with Index -1. A stored entry with no wanted match goes to delList
        /// with its Index. Matches go to neither. Both input lists are sorted in place.
        /// </summary>
        private void MergePhoneBook(
            List<IL1PhonebookEntry> misaliaEntries,
            List<IJalnetiaPhonebookEntry> simEntries,
            out List<IJalnetiaPhonebookEntry> addList,
            out List<IJalnetiaPhonebookEntry> delList)
        {
            IL1PhonebookEntry simEntry = null;
            int ims = 0;
            bool getSim = true;
            IJalnetiaPhonebookEntry misaliaEntry = null;
            int imv = 0;
            bool getMisalia = true;

            addList = new List<IJalnetiaPhonebookEntry>();
            delList = new List<IJalnetiaPhonebookEntry>();
            misaliaEntries.Sort(PhonebookCompare);
            simEntries.Sort(JalnetiaPhonebookCompare);
            // On the first pass both current entries are null, so the loop only fetches. Each
            // later pass compares the current pair, then advances one side or both. Example:
            // wanted [A,C] and stored [A,B]. A equals A, so both advance. C is greater than B, so
            // B is deleted. C is less than the end marker, so C is added. The loop stops when both
            // sides hold the marker.
            do
            {
                if (simEntry != null)
                {
                    // Uses the same name-then-number rule as the two sort comparers, which the
                    // merge depends on.
                    int result = String.Compare(simEntry.Name, misaliaEntry.Name, StringComparison.Ordinal);
                    if (result == 0)
                    {
                        result = CompareNumber(simEntry.Phone, misaliaEntry.Phone);
                    }
                    if (result == 0)
                    {
                        // Identical name -> voice number
                        getSim = true;
                        getMisalia = true;
                    }
                    else if (result < 0)
                    {
                        // MISALIA have extra entries

                        IJalnetiaPhonebookEntry os = new JalnetiaPhonebookEntry(simEntry.Name, simEntry.Phone, -1);
                        logger.Log(TraceLevel.Verbose, "Add entry: {0}", os.ToString());
                        addList.Add(os);
                        getSim = true;
                    }
                    else
                    {
                        // MISALIA lack entries

                        IJalnetiaPhonebookEntry os = new JalnetiaPhonebookEntry(string.Empty, string.Empty, misaliaEntry.Index);
                        logger.Log(TraceLevel.Verbose, "Delete entry at Index:{0}", os.Index);
                        delList.Add(os);
                        getMisalia = true;
                    }
                }

                if (getSim)
                {
                    if (ims >= misaliaEntries.Count)
                    {
                        // EOF
                        // Insert an extra phonebook entry at end, to avoid "eof" check later
                        simEntry = new PhonebookEntry(strEof, string.Empty);
                    }
                    else
                    {
                        simEntry = misaliaEntries[ims++];
                    }
                    getSim = false;
                }

                if (getMisalia)
                {
                    if (imv >= simEntries.Count)
                    {
                        // EOF
                        // Insert an extra phonebook entry at end, to avoid "eof" check later
                        misaliaEntry = new JalnetiaPhonebookEntry(strEof, string.Empty, 0);
                    }
                    else
                    {
                        misaliaEntry = simEntries[imv++];
                    }
                    getMisalia = false;
                }
            }
            while (simEntry.Name != strEof || misaliaEntry.Name != strEof);
        }

        /// <summary>
        /// With no attached phonebook, no data or no supported storage, a default PhonebookData is
        /// returned and Status is not set to Complete. An exception is logged and whatever has been
        /// filled in so far is returned.
        /// </summary>
        public IL1PhonebookData ReadPhonebookData()
        {
            using (Tracer tracer = new Tracer())
            {
                PhonebookData result = new PhonebookData();

                try
                {
                    IJalnetiaPhonebook jalnetiaPhonebook = JalnetiaPhonebookWrapper.AttachedPhonebook;
                    if (jalnetiaPhonebook == null)
                    {
                        return result;
                    }

                    IJalnetiaPhonebookData jalnetiaPhonebookData = jalnetiaPhonebook.PhonebookData;
                    if (jalnetiaPhonebookData == null)
                    {
                        return result;
                    }

                    if (jalnetiaPhonebookData.SupportedStorage == JalnetiaPhonebookStorage.None)
                    {
                        return result;
                    }
                    result.Status = L1PhonebookStatus.Complete;
                    result.PhonebookSupportsUnicode = jalnetiaPhonebookData.PhonebookSupportsUnicode;

                    // SupportedStorage is tested as bit flags, so Device and SimCard can both be
                    // reported.
                    if ((jalnetiaPhonebookData.SupportedStorage & JalnetiaPhonebookStorage.Device) != 0)
                    {
                        // The loop does not break, so if several details match, the last one wins.
                        foreach (IJalnetiaPhonebookStorageDetails details in jalnetiaPhonebookData.StorageDetails)
                        {
                            if (details.StorageType == JalnetiaPhonebookStorage.Device)
                            {
                                result.FreeDeviceContactsCapacity = details.FreeEntriesCapacity;
                                result.MaxDeviceContactNameLength = details.MaxEntryNameLength;
                                result.MaxDeviceContactNumberLength = details.MaxEntryNumberLength;
                                result.NumberDeviceContactsUsed = details.NumberEntriesUsed;
                                result.SupportsContactsOnDevice = true;
                            }
                        }
                    }
                    if ((jalnetiaPhonebookData.SupportedStorage & JalnetiaPhonebookStorage.SimCard) != 0)
                    {
                        foreach (IJalnetiaPhonebookStorageDetails details in jalnetiaPhonebookData.StorageDetails)
                        {
                            if (details.StorageType == JalnetiaPhonebookStorage.SimCard)
                            {
                                result.FreeSimContactsCapacity = details.FreeEntriesCapacity;
                                result.MaxSimContactNameLength = details.MaxEntryNameLength;
                                result.MaxSimContactNumberLength = details.MaxEntryNumberLength;
                                result.NumberSimContactsUsed = details.NumberEntriesUsed;
                                result.SupportsContactsOnSim = true;
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    tracer.WriteErrorLine(exc);
                }
                return result;
            }
        }

        /// <summary>
        /// Sends the request with an empty entry list and returns true once it is sent. It does not
        /// wait; the reply's error is only logged by Phonebook_ResultCallback.
        /// </summary>
        public bool DeleteEntries(L1PhonebookStorage storage)
        {
            try
            {
                JalnetiaPhonebookStorage jalnetiaStorage = PhonebookStorageToJalnetia(storage);

                List<IJalnetiaPhonebookEntry> dpEntries = new List<IJalnetiaPhonebookEntry>();

                CallState state = callStates.InsertUniqueCallState("IJalnetiaPhonebook.DeleteEntries");

                JalnetiaPhonebookWrapper.DeleteEntries(jalnetiaStorage, dpEntries, state);

                return true;
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc);
                return false;
            }
        }

        #region SDK Callbacks

        /// <summary>
        /// Removes the call state named "IJalnetiaPhonebook." followed by callbackName for
        /// result.State, and logs "Unexpected" if none was found. Any error other than JalnetiaOK
        /// goes to LogJalnetiaSdkError. It does not touch the wait handle.
        /// </summary>
        private void Phonebook_ResultCallback(string callbackName, IJalnetiaRequestResult result)
        {
            this.logger.Log(TraceLevel.Verbose, "SdkHandlerEvents.Phonebook_{0}", callbackName);

            string callStateString = string.Format("IJalnetiaPhonebook.{0}", callbackName);

            bool settled = this.callStates.RemoveExistingCallState(callStateString, result.State);
            if (!settled)
            {
                this.logger.Log(TraceLevel.Error, "Unexpected {0}", callStateString);
            }

            if (result.Error == JalnetiaError.JalnetiaOK)
            {
                return;
            }

            string txt = string.Format("{0} returns {1}", callStateString, result.Error);
            CallbackParameterChecker.LogJalnetiaSdkError(txt);
        }

        private void Phonebook_OnDeleteEntries(IList<IJalnetiaPhonebookEntry> entries, IJalnetiaRequestResult result)
        {
            this.Phonebook_ResultCallback("OnDeleteEntries", result);
        }

        private void Phonebook_OnReadEntries(IList<IJalnetiaPhonebookEntry> entries, IJalnetiaRequestResult result)
        {
            if (entries == null)
            {
                // To prevent crash in WriteEntries...
                entries = new List<IJalnetiaPhonebookEntry>();
            }

            this.Phonebook_ResultCallback("OnReadEntries", result);
            // The cast needs the SDK to pass a List; any other IList throws InvalidCastException
            // here, before the event is set.
            this.readEntries = (List<IJalnetiaPhonebookEntry>)entries;
            this.result = (result.Error == JalnetiaError.JalnetiaOK);
            // Set is called last, so the woken waiter sees both readEntries and result already
            // assigned.
            phonebookWaitHandle.Set();
        }

        private void Phonebook_OnWriteEntries(IList<IJalnetiaPhonebookEntry> entries, IJalnetiaRequestResult result)
        {
            this.Phonebook_ResultCallback("OnWriteEntries", result);
            // The write callback updates only the success flag; readEntries is left as it is.
            this.result = (result.Error == JalnetiaError.JalnetiaOK);
            phonebookWaitHandle.Set();
        }
        #endregion
    }
}
