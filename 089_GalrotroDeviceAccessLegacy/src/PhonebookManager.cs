/*
 * Caches one SIM phonebook and one device phonebook, each read through the MWan phonebook
 * interface, and turns them into name/number contact entries. It also reports capacity and field
 * limits, and overwrites a whole phonebook from a list of contacts. A phonebook and its status are
 * always fetched together and cleared together. The cache is emptied when the card is lost, when
 * the device is deselected, and before every overwrite. OverwritePhonebook relies on the Unicode
 * flag and the number-length limits that the PbInfo getter stores, so PbInfo should be read before
 * an overwrite.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.DeviceAccess.LegacyWrapper;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// One shared instance, obtained through GetPhonebookManager. Its cached lists and limits are
    /// instance state that every public member reads or changes.
    /// </summary>
    internal class PhonebookManager : SmsPbHelper
    {
        /// <summary>
        /// Created lazily on the first call to GetPhonebookManager and then returned to every
        /// caller.
        /// </summary>
        private static PhonebookManager pbManager = null;
        private bool phonebookSupportsUnicode;
        private int maxSimPbNameLength;     // SIM Maximum Name Field Length
        private int maxDevPbNameLength;     // Device Maximum Name Field Length
        private int maxSimPbNumberLength;   // SIM Maximum Number Field Length
        private int maxDevPbNumberLength;   // Device Maximum Number Field Length
        /// <summary>
        /// Null means nothing is cached, and the next read fetches the list from the hardware
        /// again. Each list is paired with the status field of the same memory below.
        /// </summary>
        private MWanPbEntryList simPhonebook;
        private MWanPbEntryList devPhonebook;
        private MWanPbStatus simPbStatus;
        private MWanPbStatus devPbStatus;

        // Avoid having to typecast MWan / DM every time we want to use it
        private static DeviceManager DM { get { return ObraTo.DM; } }
        private static MWan MWan { get { return ObraTo.MWan; } }
        private static Logger LG { get { return ObraTo.logger; } }

        private PhonebookManager() { }

        internal static PhonebookManager GetPhonebookManager()
        {
            // The lock on the type object makes the null check and the creation one step, so two
            // threads cannot each create an instance.
            lock (typeof(PhonebookManager))
            {
                if (pbManager == null)
                {
                    pbManager = new PhonebookManager();
                }
                return pbManager;
            }
        }

        internal void RegisterListeners()
        {
            // Cached phonebooks belong to the card or device that was present when they were read,
            // so losing either one drops the cache.
            MWan.CardNotDetected += new EventHandler<WanEventArgs>(ClearPbCacheOnCardNotDetected);
            DM.DeviceDeselected += new EventHandler<Galrotro.DeviceAccess.Contracts.TickCountEventArgs>(ClearPbCacheOnDeviceDeselected);
        }

        internal void DeregisterListeners()
        {
            // Removing a newly created delegate works because delegates compare equal when they
            // have the same target and method.
            MWan.CardNotDetected -= new EventHandler<WanEventArgs>(ClearPbCacheOnCardNotDetected);
            DM.DeviceDeselected -= new EventHandler<Galrotro.DeviceAccess.Contracts.TickCountEventArgs>(ClearPbCacheOnDeviceDeselected);
        }

        /// <summary>
        /// Throws InvalidCastException if MWan is not an MWanImplementation.
        /// </summary>
        private static MWanPbInterface PbIntfc { get { return ((MWanImplementation)MWan).PbInterface; } }

        /// <summary>
        /// Builds a fresh snapshot on every get. Reading the SIM or device status also reads and
        /// caches that whole phonebook when it is not already cached.
        /// </summary>
        internal PhonebookData PbInfo
        {
            get
            {
                PhonebookData info = new PhonebookData();
                MWanPbInterface pbIntfc = ((MWanImplementation)MWan).PbInterface;
                MWanPbParams pbParams;
                try
                {
                    // A null PbParams means the phonebook is not available. The not-ready
                    // exception is reported as its own status, and in that case the support flags
                    // keep PhonebookData's defaults.
                    pbParams = pbIntfc.PbParams;
                    info.Status = (pbParams != null) ? Contracts.L1PhonebookStatus.PHONEBOOK_AVAILABLE : Contracts.L1PhonebookStatus.PHONEBOOK_NOT_AVAILABLE;
                }
                catch (PbParamsNotReadyException)
                {
                    pbParams = null;
                    info.Status = Contracts.L1PhonebookStatus.PHONEBOOK_NOT_READY_YET;
                }
                if (pbParams != null)
                {
                    // SupportedMems and SupportedEncoding are bit masks, so each capability is
                    // tested with its own bit.
                    info.SupportsContactsOnSim = ((pbParams.SupportedMems & (uint)WanDevMem.simMemory) != 0);
                    info.SupportsContactsOnDevice = ((pbParams.SupportedMems & (uint)WanDevMem.device) != 0);
                    info.PhonebookSupportsUnicode = ((pbParams.SupportedEncoding & (uint)WanPbEncodingType.Unicode) != 0);
                }
                // A status is only fetched for a memory the parameters say is supported, which
                // avoids reading a phonebook that cannot exist.
                MWanPbStatus simPbStat = (info.SupportsContactsOnSim) ? GetSimPbStatus() : null;
                MWanPbStatus devPbStat = (info.SupportsContactsOnDevice) ? GetDevPbStatus() : null;
                if (simPbStat != null)
                {
                    info.NumberSimContactsUsed = (int)simPbStat.CurrentEntries;
                    // Free capacity is only set when the maximum is known. For example, MaxEntries
                    // 250 and CurrentEntries 40 give 210 free entries.
                    if (simPbStat.MaxEntries != 0)
                    {
                        info.FreeSimContactsCapacity = (int)simPbStat.MaxEntries - info.NumberSimContactsUsed;
                    }
                    // Field limits are copied only for field types the memory reports as
                    // supported. The others keep their default values.
                    if (simPbStat.get_SupportedFieldTypes(WanPbField.Name))
                    {
                        info.MaxSimContactNameLength = (int)simPbStat.get_MaxFieldLength(WanPbField.Name);
                    }
                    if (simPbStat.get_SupportedFieldTypes(WanPbField.Phone))
                    {
                        info.MaxSimContactNumberLength = (int)simPbStat.get_MaxFieldLength(WanPbField.Phone);
                    }
                }
                if (devPbStat != null)
                {
                    info.NumberDeviceContactsUsed = (int)devPbStat.CurrentEntries;
                    if (devPbStat.MaxEntries != 0)
                    {
                        info.FreeDeviceContactsCapacity = (int)devPbStat.MaxEntries - info.NumberDeviceContactsUsed;
                    }
                    if (devPbStat.get_SupportedFieldTypes(WanPbField.Name))
                    {
                        info.MaxDeviceContactNameLength = (int)devPbStat.get_MaxFieldLength(WanPbField.Name);
                    }
                    if (devPbStat.get_SupportedFieldTypes(WanPbField.Phone))
                    {
                        info.MaxDeviceContactNumberLength = (int)devPbStat.get_MaxFieldLength(WanPbField.Phone);
                    }
                }
                // dump values in here for future use by Overwrite Phonebook
                this.phonebookSupportsUnicode = info.PhonebookSupportsUnicode;
                // A limit of 0 turns off the number-length check in OverwritePhonebook, and that
                // is the value in place if PbInfo was never read.
                this.maxSimPbNameLength = info.MaxSimContactNameLength;
                this.maxDevPbNameLength = info.MaxDeviceContactNameLength;
                this.maxSimPbNumberLength = info.MaxSimContactNumberLength;
                this.maxDevPbNumberLength = info.MaxDeviceContactNumberLength;

                return info;
            }
        }

        /// <summary>
        /// Read phonebook from SIM and cache the value.
        /// </summary>
        /// <returns>MWanPbEntryList</returns>
        private MWanPbEntryList GetSimPhonebook()
        {
            // The status is read before the list, so a cached list always has its status set as
            // well.
            if (this.simPhonebook == null)
            {
                MWanPbInterface pbIntfc = ((MWanImplementation)MWan).PbInterface;
                this.simPbStatus = pbIntfc.GetPbStatus(WanDevMem.simMemory);
                this.simPhonebook = pbIntfc.ReadPhonebook(WanDevMem.simMemory);
            }

            return this.simPhonebook;
        }

        /// <summary>
        /// Same lazy read as GetSimPhonebook, but for the device memory.
        /// </summary>
        private MWanPbEntryList GetDevPhonebook()
        {
            if (this.devPhonebook == null)
            {
                MWanPbInterface pbIntfc = ((MWanImplementation)MWan).PbInterface;
                this.devPbStatus = pbIntfc.GetPbStatus(WanDevMem.device);
                this.devPhonebook = pbIntfc.ReadPhonebook(WanDevMem.device);
            }

            return this.devPhonebook;
        }

        /// <summary>
        /// Called only for its side effect of filling simPbStatus. The returned list is ignored.
        /// </summary>
        private MWanPbStatus GetSimPbStatus()
        {
            this.GetSimPhonebook();
            return this.simPbStatus;
        }

        private MWanPbStatus GetDevPbStatus()
        {
            this.GetDevPhonebook();
            return this.devPbStatus;
        }

        /// <summary>
        /// Disposes the given list. If it is one of the cached lists, it also disposes the matching
        /// status and nulls both fields. The SIM list is compared first, so a null argument matches
        /// whichever cached list is also null, starting with SIM.
        /// </summary>
        private void ClearPhonebookCache(MWanPbEntryList phonebook)
        {
            if (phonebook != null) { phonebook.Dispose(); }
            if (phonebook == this.simPhonebook)
            {
                if (this.simPbStatus != null) { this.simPbStatus.Dispose(); }
                this.simPhonebook = null;
                this.simPbStatus = null;
            }
            else if (phonebook == this.devPhonebook)
            {
                if (this.devPbStatus != null) { this.devPbStatus.Dispose(); }
                this.devPhonebook = null;
                this.devPbStatus = null;
            }
        }

        /// <summary>
        /// Any storage value other than SIM or device passes null on to the overload above.
        /// </summary>
        private void ClearPhonebookCache(Contracts.L1PhonebookStorage storage)
        {
            MWanPbEntryList phonebook = null;
            if (storage == Contracts.L1PhonebookStorage.PHONEBOOK_SIM_STORAGE)
            {
                phonebook = simPhonebook;
            }
            else if (storage == Contracts.L1PhonebookStorage.PHONEBOOK_DEVICE_STORAGE)
            {
                phonebook = devPhonebook;
            }
            this.ClearPhonebookCache(phonebook);
        }

        /// <summary>
        /// Clears SIM first and then device, which is what both event handlers use.
        /// </summary>
        private void ClearPhonebookCache()
        {
            this.ClearPhonebookCache(Contracts.L1PhonebookStorage.PHONEBOOK_SIM_STORAGE);
            this.ClearPhonebookCache(Contracts.L1PhonebookStorage.PHONEBOOK_DEVICE_STORAGE);
        }
        
        private void ClearPbCacheOnCardNotDetected(object sender, WanEventArgs e)
        {
            this.ClearPhonebookCache();
        }

        private void ClearPbCacheOnDeviceDeselected(object sender, Galrotro.DeviceAccess.Contracts.TickCountEventArgs e)
        {
            this.ClearPhonebookCache();
        }

        /// <summary>
        /// Fills contactList from the cached or freshly read phonebook. It returns false when the
        /// storage is neither SIM nor device or when reading fails, and true otherwise, even if
        /// nothing was added.
        /// </summary>
        internal bool GetPhonebookEntries(Contracts.L1PhonebookStorage storage, IList<Contracts.IL1PhonebookEntry> contactList)
        {
            // The list is cleared even when the method then returns false.
            contactList.Clear();
            
            try
            {
                MWanPbEntryList phonebook = null;
                if (storage == Contracts.L1PhonebookStorage.PHONEBOOK_SIM_STORAGE)
                {
                    phonebook = this.GetSimPhonebook();
                }
                else if (storage == Contracts.L1PhonebookStorage.PHONEBOOK_DEVICE_STORAGE)
                {
                    phonebook = this.GetDevPhonebook();
                }
                // Only an unrecognised storage value leaves phonebook null here.
                if (phonebook == null)
                {
                    return false;
                }

                int index = 0;
                if (phonebook.NumEntries > 0)
                {
                    // The loop stops at the first null slot, so it depends on the indexer
                    // returning null past the last entry rather than on NumEntries.
                    while (phonebook[index] != null)
                    {
                        MWanPbEntry entry = phonebook[index];
                        index++;

                        int numberOfName = 0;
                        int numberOfNumber = 0;
                        string name = null;
                        for (int i = 0; i < entry.NumFields; i++)
                        {
                            if (entry.get_Fields(i).Type == WanPbField.Name)
                            {
                                name = entry.get_Fields(i).FieldString;
                                numberOfName++;
                            }
                            else if (entry.get_Fields(i).Type == WanPbField.Phone)
                            {
                                numberOfNumber++;
                            }
                        }
                        // Entries with no name, more than one name, or no phone number are
                        // skipped. An entry with one name and two phone fields gives two contacts
                        // that share the name.
                        if (numberOfName == 1 && numberOfNumber > 0)
                        {
                            for (int j = 0; j < entry.NumFields; j++)
                            {
                                if (entry.get_Fields(j).Type == WanPbField.Phone)
                                {
                                    PhonebookEntry contact = new PhonebookEntry(name, entry.get_Fields(j).FieldString);
                                    contactList.Add(contact);
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged and turned into a false result rather than thrown to the
                // caller.
                LG.Log(TraceLevel.Error, ex, "GetPhonebookEntries");
                return false;
            }
        }

        /// <summary>
        /// Returns null on success, or a result object describing the first error. Validation
        /// failures return before anything is written.
        /// </summary>
        internal Contracts.IL1PhonebookResult OverwritePhonebook(Contracts.L1PhonebookStorage storage, IEnumerable<Contracts.IL1PhonebookEntry> entries)
        {
            // With an unrecognised storage, mem stays 0 and no number-length limit applies.
            WanDevMem mem = 0;
            int maxNumberLen = 0;
            if (storage == Contracts.L1PhonebookStorage.PHONEBOOK_SIM_STORAGE)
            {
                mem = WanDevMem.simMemory;
                maxNumberLen = maxSimPbNumberLength;
            }
            else if (storage == Contracts.L1PhonebookStorage.PHONEBOOK_DEVICE_STORAGE)
            {
                mem = WanDevMem.device;
                maxNumberLen = maxDevPbNumberLength;
            }

            // The write changes what is on the hardware, so the old cached list must not be served
            // afterwards. The empty case below also needs a fresh read.
            ClearPhonebookCache(storage); // reset our cached phonebook, in case the pb entries have changed

            // Create a new, empty phonebook.
            MWanPbEntryList phonebook = new MWanPbEntryList();

            // Copying the entries into a list means the enumerable is walked only once and can be
            // indexed by position.
            List<Contracts.IL1PhonebookEntry> contactList = new List<Contracts.IL1PhonebookEntry>();
            if (entries != null)
            {
                contactList.AddRange(entries);
            }

            // A count of zero selects the dummy-entry path below.
            int size = contactList.Count;

            // Create MWAN phonebook record, containing name/number pairs
            if (size > 0)
            {
                for (int i = 0; i < size; i++)
                {
                    string name = contactList[i].Name;
                    string number = contactList[i].Phone;

                    // Encoding needs to be Ascii or Unicode... this should have been checked already, and if it was unicode it should have been converted to ascii (if possible)
                    int nameLen = name.Length;
                    int numberLen = number.Length;
                    WanPbEncodingType encodingType;

                    // ASCII names are always accepted. Other names are accepted only if PbInfo
                    // last reported Unicode support.
                    if (SmsPbHelper.IsAsciiString(name))
                    {
                        encodingType = WanPbEncodingType.Ascii;
                    }
                    else if (this.phonebookSupportsUnicode)
                    {
                        encodingType = WanPbEncodingType.Unicode;
                        nameLen *= 2;
                        nameLen += 2;
                    }
                    else
                    {
                        // name contains non-ascii characters and phonebook doesn't support unicode; we shouldn't get to this point if import/export has been implemented correctly
                        return new PhonebookResultNonAsciiError();
                    }

                    // Phonebook may have a limit on how long the number can be (ME version of SIM pb may have smaller max no. length)
                    if (maxNumberLen > 0 && numberLen > maxNumberLen)
                    {
                        // For example, with a limit of 20 a 24-digit number returns this error
                        // carrying 20, and none of the contacts are written.
                        return new PhonebookResultNumberLengthError(maxNumberLen);
                    }

                    // We'll put name and number fields in each phonebook entry
                    MWanPbEntry newEntry = new MWanPbEntry();
                    MWanPbField nameField = new MWanPbField();
                    MWanPbField numberField = new MWanPbField();
                    nameField.Type = WanPbField.Name;
                    nameField.FieldString = name;
                    numberField.Type = WanPbField.Phone;
                    numberField.FieldString = number;

                    newEntry.Encoding = encodingType;
                    newEntry.Memory = mem;
                    // Every record has exactly two fields, with the name at slot 0 and the number
                    // at slot 1, and contact i goes to position i.
                    newEntry.set_Fields(0, nameField);
                    newEntry.set_Fields(1, numberField);

                    phonebook[i] = newEntry;
                }
            }
            else
            {
                // The API does not support clearing phonebooks, so upload a dummy entry and delete it afterwards
                MWanPbEntry newEntry = new MWanPbEntry();
                MWanPbField nameField = new MWanPbField();
                MWanPbField numberField = new MWanPbField();
                nameField.Type = WanPbField.Name;
                nameField.FieldString = "DUMMY";
                numberField.Type = WanPbField.Phone;
                numberField.FieldString = "1234";

                newEntry.Memory = mem;
                newEntry.set_Fields(0, nameField);
                newEntry.set_Fields(1, numberField);

                // This path stores a single placeholder record, which is removed after the write
                // succeeds.
                phonebook[0] = newEntry;
            }
            // The whole list is written in one call. Any result other than Success is logged and
            // returned as an export error.
            WanResult res = PbIntfc.WritePhonebook(mem, phonebook);
            if (res != WanResult.Success)
            {
                LG.Log(TraceLevel.Error, "OverwritePhonebook: Cannot write to phonebook. WritePhonebook returns {0}", res);
                return new PhonebookResultContactExportError("WritePhonebook returns " + res.ToString());
            }

            // The cache was cleared before the write, so this read fetches what is now on the
            // hardware, and the entry at position 0 is the one deleted.
            if (size == 0)
            {
                if (storage == Contracts.L1PhonebookStorage.PHONEBOOK_SIM_STORAGE)
                {
                    phonebook = this.GetSimPhonebook();
                }
                else if (storage == Contracts.L1PhonebookStorage.PHONEBOOK_DEVICE_STORAGE)
                {
                    phonebook = this.GetDevPhonebook();
                }
                else
                {
                    phonebook = null;
                }
                // DeleteEntry needs the index assigned by the hardware, so it is taken from the
                // re-read entry rather than from the list that was written.
                res = PbIntfc.DeleteEntry(mem, phonebook[0].Index);
                if (res != WanResult.Success)
                {
                    LG.Log(TraceLevel.Error, "OverwritePhonebook: Cannot clear phonebook. DeleteEntry returns {0}", res);
                    return new PhonebookResultContactExportError("DeleteEntry returns " + res.ToString());
                }
                // Drops the list read above, so the next read shows the emptied phonebook.
                this.ClearPhonebookCache(phonebook);
            }
            // A null result is the success signal that callers check for.
            return null; // Success
        }// OverwritePhonebook
    }
}
