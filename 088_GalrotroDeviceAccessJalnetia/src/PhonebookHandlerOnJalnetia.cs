/*
 * Turns the phonebook SDK wrapper's callback-based requests into blocking read, write and delete
 * operations on device or SIM storage. One lazily created instance subscribes to the wrapper's
 * three result events. ReadEntries and WriteEntries start a read request and then block on a
 * shared static AutoResetEvent until the read callback stores its entries in readEntries and
 * signals. WriteEntries then merges the current entries with the desired list into additions and
 * deletions, assigns storage slot indices, sends one combined write and waits again. Each request
 * registers a call state named after the SDK method, and the result callback removes it.
 * ReadPhonebookData reports storage capacities directly from the attached phonebook without
 * waiting.
 */
using System;
using System.Collections.Generic;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;
using Contracts = Galrotro.DeviceAccess.Contracts;
using System.Threading;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class PhonebookHandlerOnJalnetia : IL1PhonebookHandler {
        private readonly Logger logger;
        private readonly CallStates callStates;
        /// <summary>
        /// Filled by the read callback and read by both ReadEntries and WriteEntries; callers set
        /// it to null before each request and after use, so results from an earlier request are not
        /// reused.
        /// </summary>
        private List<IJalnetiaPhonebookEntry> readEntries;
        /// <summary>
        /// Starts unsignaled and is set only by the read and write callbacks; each Set releases one
        /// WaitOne. The delete callback never sets it, so DeleteEntries does not wait.
        /// </summary>
        private static readonly AutoResetEvent phonebookWaitHandle;
        private static PhonebookHandlerOnJalnetia singleton = null;
        private static readonly object singletonLock = new object();
        static PhonebookHandlerOnJalnetia() {
            phonebookWaitHandle = new AutoResetEvent(false);
        }
        /// <summary>
        /// The lock makes sure only one instance is built, so the constructor's event subscriptions
        /// happen once.
        /// </summary>
        internal static PhonebookHandlerOnJalnetia GetObject() {
            lock (singletonLock) {
                if (singleton == null) {
                    singleton = new PhonebookHandlerOnJalnetia();
                }
                return singleton;
            }
        }
        /// <summary>
        /// Any storage value other than Device or Sim throws ArgumentOutOfRangeException.
        /// </summary>
        private JalnetiaPhonebookStorage PhonebookStorageToJalnetia(L1PhonebookStorage storage) {
            switch (storage) {
                case L1PhonebookStorage.Device:
                    return JalnetiaPhonebookStorage.Device;
                case L1PhonebookStorage.Sim:
                    return JalnetiaPhonebookStorage.Sim;
                default:
                    throw new ArgumentOutOfRangeException("storage");
            }
        }
        /// <summary>
        /// The wrapper events are static, so these handlers stay attached for the life of the
        /// single instance.
        /// </summary>
        private PhonebookHandlerOnJalnetia() {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Jalnetia, "JalnetiaClient");
            callStates = CallStates.GetObject();
            JalnetiaPhonebookWrapper.OnDeleteEntries += Phonebook_OnDeleteEntries;
            JalnetiaPhonebookWrapper.OnReadEntries += Phonebook_OnReadEntries;
            JalnetiaPhonebookWrapper.OnWriteEntries += Phonebook_OnWriteEntries;
        }
        /// <summary>
        /// Orders by ordinal name, then by number. Sorting both lists with this rule and
        /// JalnetiaPhonebookCompare gives the same order that MergePhoneBook's walk relies on.
        /// </summary>
        private static int PhonebookCompare(IL1PhonebookEntry s1, IL1PhonebookEntry s2) {
            int ret = String.Compare(s1.Name, s2.Name, StringComparison.Ordinal);
            if (ret == 0) {
                ret = CompareNumber(s1.Phone, s2.Phone);
            }
            return ret;
        }
        private static int JalnetiaPhonebookCompare(IJalnetiaPhonebookEntry s1, IJalnetiaPhonebookEntry s2) {
                int ret = String.Compare(s1.Name, s2.Name, StringComparison.Ordinal);
                if (ret == 0) {
                    ret = CompareNumber(s1.Phone, s2.Phone);
                }
                return ret;
        }
        /// <summary>
        /// A leading '+' and "00" are treated alike, so "+4912" and "004912" compare equal. A null
        /// number throws NullReferenceException from Replace.
        /// </summary>
        private static int CompareNumber(string n1, string n2) {
            return String.Compare(n1.Replace("+", "00"), n2.Replace("+", "00"), StringComparison.Ordinal);
        }
        /// <summary>
        /// Clears the output first, so it stays empty when the request cannot be sent. Otherwise it
        /// blocks until the read callback signals, then copies each non-null SDK entry into a new
        /// PhonebookEntry.
        /// </summary>
        public void ReadEntries(Contracts.L1PhonebookStorage storage, IList<IL1PhonebookEntry> entries) {
            if (entries == null) {
                throw new ArgumentNullException("entries");
            }
            entries.Clear();
            JalnetiaPhonebookStorage jalnetiaStorage = PhonebookStorageToJalnetia(storage);
            readEntries = null;
            var ret = ReadEntries(jalnetiaStorage);
            if (!ret) {
                return;
            }
            // Blocks with no timeout until a callback sets the event.
            phonebookWaitHandle.WaitOne();
            if (readEntries != null) {
                foreach (IJalnetiaPhonebookEntry jalnetiaEntry in readEntries) {
                    if (jalnetiaEntry != null) {
                        var entry = new PhonebookEntry(jalnetiaEntry.Name, jalnetiaEntry.Phone);
                        entries.Add(entry);
                    }
                }
            }
            readEntries = null;
        }
        /// <summary>
        /// The call state is registered before the request is sent, so the callback can find and
        /// remove it. Any exception is logged and false is returned, so callers skip waiting on the
        /// event.
        /// </summary>
        private bool ReadEntries(JalnetiaPhonebookStorage jalnetiaStorage) {
            try {
                CallState callState = callStates.InsertUniqueCallState("IJalnetiaPhonebook." + "ReadEntries");
                JalnetiaPhonebookWrapper.ReadEntries(jalnetiaStorage, string.Empty, callState);
                return true;
            }
            catch (Exception ex) {
                logger.Log(System.Diagnostics.TraceLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// Returns null both when nothing needs to change and after the write completes; error
        /// results are returned only for failures before the write. The write callback's error code
        /// is logged there but never reaches this result.
        /// </summary>
        public IL1PhonebookResult WriteEntries(Contracts.L1PhonebookStorage storage, IEnumerable<IL1PhonebookEntry> entries) {
            if (entries == null) {
                throw new ArgumentNullException("entries");
            }
            JalnetiaPhonebookStorage jalnetiaStorage = PhonebookStorageToJalnetia(storage);
            readEntries = null;
            var ret = ReadEntries(jalnetiaStorage);
            if (!ret) {
                return new PhonebookResultContactExportError("SDK not reached");
            }
            phonebookWaitHandle.WaitOne();
            if (readEntries == null) {
                return new PhonebookResultContactExportError("readEntries");
            }
            if (JalnetiaPhonebookWrapper.AttachedPhonebook == null || JalnetiaPhonebookWrapper.AttachedPhonebook.PhonebookData == null) {
                return new PhonebookResultContactExportError("PhonebookData");
            }
            IJalnetiaPhonebookData phonebookData = JalnetiaPhonebookWrapper.AttachedPhonebook.PhonebookData;
            IJalnetiaPhonebookStorageDetails storageDetails = null;
            // Uses the first storage details whose type matches the requested storage.
            foreach (var details in phonebookData.StorageDetails) {
                if (details.StorageType == jalnetiaStorage) {
                    storageDetails = details;
                    break;
                }
            }
            if (storageDetails == null) {
                return new PhonebookResultContactExportError("PhonebookData storage");
            }
            List<IL1PhonebookEntry> misaliaEntries = new List<IL1PhonebookEntry>(entries);
            List<IJalnetiaPhonebookEntry> addList, delList;
            // Sorts both lists in place and yields entries to add (index -1) and deletions (empty
            // name and number at the slot index of an existing entry).
            MergePhoneBook(misaliaEntries, readEntries, out addList, out delList);
            if (addList.Count == 0 && delList.Count == 0) {
                logger.Log(System.Diagnostics.TraceLevel.Info, "WriteEntries: all entries equal, nothing to do");
                readEntries = null;
                return null;
            }
            // One flag per 1-based storage slot: 0x02 marks a slot in use, 0x01 a slot to be
            // cleared, and 0 a free slot.
            int slots = storageDetails.FreeEntriesCapacity + storageDetails.NumberEntriesUsed;
            byte[] slotFLags = new byte[slots];
            int slot;
            foreach (IJalnetiaPhonebookEntry writeEntry in readEntries) {
                // Entry indices are 1-based. An index outside the slot range stops the write
                // before anything is sent.
                slot = writeEntry.Index - 1;
                if (slot < 0 || slot >= slots) {
                    logger.Log(System.Diagnostics.TraceLevel.Error, "WriteEntries: invalid index {0}", writeEntry.Index);
                    return new PhonebookResultContactExportError("invalid index");
                }
                slotFLags[slot] = 0x02;
            }
            readEntries = null;
            // Deletions overwrite the 0x02 mark, so slots being cleared become reusable for
            // additions.
            foreach (IJalnetiaPhonebookEntry dpbEntry in delList) {
                slotFLags[dpbEntry.Index - 1] = 0x01;
            }
            slot = -1;
            // Each addition takes the next slot without the 0x02 bit. Example: 3 slots, entries at
            // 1 and 2 give [2,2,0]; deleting index 1 gives [1,2,0]. The first addition takes index
            // 1 and drops that deletion, since writing over the slot replaces it. The second takes
            // index 3. When slots run out, later additions keep index -1.
            foreach (JalnetiaPhonebookEntry entry in addList) {
                while ((++slot) < slots) {
                    if ((slotFLags[slot] & 0x02) != 0x02) {
                        break;
                    }
                }
                if (slot < slots) {
                    entry.Index = slot + 1;
                    foreach (IJalnetiaPhonebookEntry dpbEntry in delList) {
                        if (dpbEntry.Index == slot + 1) {
                            delList.Remove(dpbEntry);
                            break;
                        }
                    }
                }
            }
            // Deletions left over are sent with the additions in one write, as entries with an
            // empty name and number at their index.
            addList.AddRange(delList);
            CallState callState = callStates.InsertUniqueCallState("IJalnetiaPhonebook." + "WriteEntries");
            JalnetiaPhonebookWrapper.WriteEntries(jalnetiaStorage, addList, callState);
            // Waits for the write callback before returning.
            phonebookWaitHandle.WaitOne();

            return null;
        }
        /// <summary>
        /// Walks both sorted lists together like a merge. Equal entries advance both lists. A
        /// smaller desired entry becomes an addition, and a smaller existing entry becomes a
        /// deletion of its index. Example: desired [A, C] against existing [A, B] keeps A, deletes
        /// B, then adds C, because C sorts before the exhausted list's end marker.
        /// </summary>
        private void MergePhoneBook(List<IL1PhonebookEntry> misaliaEntries, List<IJalnetiaPhonebookEntry> simEntries, out List<IJalnetiaPhonebookEntry> addList, out List<IJalnetiaPhonebookEntry> delList) {
            IL1PhonebookEntry misaliaEntry = null;
            int misaliaIndex = 0;
            bool updMisaliaEntry = true;
            IJalnetiaPhonebookEntry simEntry = null;
            int simIndex = 0;
            bool updSimEntry = true;
            addList = new List<IJalnetiaPhonebookEntry>();
            delList = new List<IJalnetiaPhonebookEntry>();
            misaliaEntries.Sort(PhonebookCompare);
            simEntries.Sort(JalnetiaPhonebookCompare);
            do {
                // On the first pass no entries are loaded yet, so comparison is skipped and the
                // step below loads both lists' first entries.
                if (misaliaEntry != null) {
                    int result = String.Compare(misaliaEntry.Name, simEntry.Name, StringComparison.Ordinal);
                    if (result == 0) {
                        result = CompareNumber(misaliaEntry.Phone, simEntry.Phone);
                    }
                    if (result == 0) {
                        updMisaliaEntry = true;
                        updSimEntry = true;
                    } else if (result < 0) {
                        JalnetiaPhonebookEntry dpbEntry = new JalnetiaPhonebookEntry(misaliaEntry.Name, misaliaEntry.Phone, -1);
                        logger.Log(System.Diagnostics.TraceLevel.Info, "Add entry: {0}", dpbEntry);
                        addList.Add(dpbEntry);
                        
                        updMisaliaEntry = true;
                    } else {
                        IJalnetiaPhonebookEntry dpbEntry = new JalnetiaPhonebookEntry(string.Empty, string.Empty, simEntry.Index);
                        logger.Log(System.Diagnostics.TraceLevel.Info, "Delete entry at Index:{0}", dpbEntry.Index);
                        delList.Add(dpbEntry);
                        updSimEntry = true;
                    }
                }
                if (updMisaliaEntry) {
                    if (misaliaIndex < misaliaEntries.Count) {
                        misaliaEntry = misaliaEntries[misaliaIndex];
                        misaliaIndex++;
                    } else {
                        misaliaEntry = new PhonebookEntry("\uFFFF", string.Empty);
                    }
                    updMisaliaEntry = false;
                }
                if (updSimEntry) {
                    if (simIndex < simEntries.Count) {
                        simEntry = simEntries[simIndex];
                        simIndex++;
                    } else {
                        simEntry = new JalnetiaPhonebookEntry("\uFFFF", string.Empty, 0);
                    }
                    updSimEntry = false;
                }
            } while (misaliaEntry.Name != "\uFFFF" || simEntry.Name != "\uFFFF");
        }
        /// <summary>
        /// Returns a default PhonebookData when there is no attached phonebook or no data. An
        /// exception is traced and the data filled so far is returned. For each supported storage
        /// flag, it copies the capacity and length limits from the matching storage details and
        /// marks that storage as supported.
        /// </summary>
        public IL1PhonebookData ReadPhonebookData() {
            using (Tracer tracer = new Tracer()) {
                var pbData = new PhonebookData();
                try {
                    IJalnetiaPhonebook dalPhonebook = JalnetiaPhonebookWrapper.AttachedPhonebook;
                    if (dalPhonebook == null) {
                        return pbData;
                    }
                    var dalPhonebookData = dalPhonebook.PhonebookData;
                    if (dalPhonebookData == null) {
                        return pbData;
                    }
                    // No storage bit set means no storage at all; the result then keeps its
                    // default status and zero capacities.
                    if (dalPhonebookData.SupportedStorage == 0) {
                        return pbData;
                    }
                    pbData.Status = L1PhonebookStatus.Ready;
                    pbData.PhonebookSupportsUnicode = dalPhonebookData.PhonebookSupportsUnicode;
                    if ((dalPhonebookData.SupportedStorage & JalnetiaPhonebookStorage.Device) != 0) {
                        foreach (var dpbStorageDetails in dalPhonebookData.StorageDetails) {
                            if (dpbStorageDetails.StorageType == JalnetiaPhonebookStorage.Device) {
                                pbData.FreeDeviceContactsCapacity = dpbStorageDetails.FreeEntriesCapacity;
                                pbData.MaxDeviceContactNameLength = dpbStorageDetails.MaxEntryNameLength;
                                pbData.MaxDeviceContactNumberLength = dpbStorageDetails.MaxEntryNumberLength;
                                pbData.NumberDeviceContactsUsed = dpbStorageDetails.NumberEntriesUsed;
                                pbData.SupportsContactsOnDevice = true;
                            }
                        }
                    }
                    if ((dalPhonebookData.SupportedStorage & JalnetiaPhonebookStorage.Sim) != 0) {
                        foreach (var dpbStorageDetails in dalPhonebookData.StorageDetails) {
                            if (dpbStorageDetails.StorageType == JalnetiaPhonebookStorage.Sim) {
                                pbData.FreeSimContactsCapacity = dpbStorageDetails.FreeEntriesCapacity;
                                pbData.MaxSimContactNameLength = dpbStorageDetails.MaxEntryNameLength;
                                pbData.MaxSimContactNumberLength = dpbStorageDetails.MaxEntryNumberLength;
                                pbData.NumberSimContactsUsed = dpbStorageDetails.NumberEntriesUsed;
                                pbData.SupportsContactsOnSim = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
                return pbData;
            }
        }
        /// <summary>
        /// Sends a delete request with an empty entry list and returns true once the request is
        /// sent, without waiting for the result. A failure to send is logged and returns false.
        /// </summary>
        public bool DeleteEntries(Contracts.L1PhonebookStorage storage) {
            try {
                JalnetiaPhonebookStorage jalnetiaStorage = PhonebookStorageToJalnetia(storage);
                var entries = new List<IJalnetiaPhonebookEntry>();
                CallState callState = callStates.InsertUniqueCallState("IJalnetiaPhonebook." + "DeleteEntries");
                JalnetiaPhonebookWrapper.DeleteEntries(jalnetiaStorage, entries, callState);
                return true;
            }
            catch (Exception ex) {
                logger.Log(System.Diagnostics.TraceLevel.Error, ex);
                return false;
            }
        }
        /// <summary>
        /// Removes the call state that matches the request name and the result's state. A missing
        /// match is logged but handling continues, and a non-None SDK error is logged by name.
        /// </summary>
        private void Phonebook_ResultCallback(string callbackName, IJalnetiaRequestResult result) {
            logger.Log(System.Diagnostics.TraceLevel.Info, "SdkHandlerEvents.Phonebook_{0}", callbackName);
            string expectedCallback = string.Format("IJalnetiaPhonebook.{0}", callbackName);
            bool ok = callStates.RemoveExistingCallState(expectedCallback, result.State);
            if (!ok) {
                logger.Log(System.Diagnostics.TraceLevel.Error, "Unexpected {0}", expectedCallback);
            }
            if (result.Error != JalnetiaError.None) {
                string error = string.Format("{0} returns {1}", expectedCallback, result.Error);
                CallbackParameterChecker.LogJalnetiaSdkError(error);
            }
        }
        private void Phonebook_OnDeleteEntries(IList<IJalnetiaPhonebookEntry> entries, IJalnetiaRequestResult result) {
            Phonebook_ResultCallback("OnDeleteEntries", result);
        }
        /// <summary>
        /// A null entry list becomes an empty list, so a waiting caller sees a non-null
        /// readEntries. The cast needs the wrapper to pass a List instance; other IList types throw
        /// InvalidCastException. The results are stored before Set, so the released caller reads
        /// this request's entries.
        /// </summary>
        private void Phonebook_OnReadEntries(IList<IJalnetiaPhonebookEntry> entries, IJalnetiaRequestResult result) {
            if (entries == null) {
                entries = new List<IJalnetiaPhonebookEntry>();
            }
            Phonebook_ResultCallback("OnReadEntries", result);
            readEntries = (List<IJalnetiaPhonebookEntry>) entries;
            phonebookWaitHandle.Set();
        }
        /// <summary>
        /// Signals whether or not the write reported an error.
        /// </summary>
        private void Phonebook_OnWriteEntries(IList<IJalnetiaPhonebookEntry> entries, IJalnetiaRequestResult result) {
            Phonebook_ResultCallback("OnWriteEntries", result);
            phonebookWaitHandle.Set();
        }
    }
}
