using System.Collections.Generic;

namespace Galrotro.Jalnetia.Contracts
{
    /// <summary>
    /// Phonebook access; every call completes through its event, with the entry list null on device
    /// error.
    /// </summary>
    public interface IJalnetiaPhonebook
    {
        //Properties

        /// <summary>
        /// General phonebook information.
        /// </summary>
        IJalnetiaPhonebookData PhonebookData { get; }


        //Methods

        /// <summary> Read entries
        /// Example:
        /// JalnetiaPhonebookStorage.Sim, 5
        /// JalnetiaPhonebookStorage.Sim | JalnetiaPhonebookStorage.Device, "4-9"
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="range"></param>
        /// <param name="state"></param>
        void ReadEntries(JalnetiaPhonebookStorage storage, string range, object state);

        /// <summary> Write entries
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="entries"></param>
        /// <param name="state"></param>
        void WriteEntries(JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, object state);

        /// <summary> Delete entries
        /// Example:
        /// JalnetiaPhonebookStorage.Sim, List<IJalnetiaPhonebookEntry> { new JalnetiaPhonebookEntry("", "", 2) }
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="entries"></param>
        /// <param name="state"></param>
        void DeleteEntries(JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, object state);

        //Events

        //IList<IJalnetiaPhonebookEntry> is null when device returns error
        event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnReadEntries;

        //IList<IJalnetiaPhonebookEntry> is null when device returns error
        event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnWriteEntries;

        //IList<IJalnetiaPhonebookEntry> is null when device returns error
        event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnDeleteEntries;
    }

    /// <summary>
    /// Capabilities, with a detail entry for each storage type.
    /// </summary>
    public interface IJalnetiaPhonebookData
    {
        /// <summary>
        /// Supported storage
        /// </summary>
        JalnetiaPhonebookStorage SupportedStorage { get; }

        /// <summary>
        /// Storage details
        /// </summary>
        IList<IJalnetiaPhonebookStorageDetails> StorageDetails { get; }

        /// <summary>
        /// Supports unicode
        /// </summary>
        bool PhonebookSupportsUnicode { get; }
    }

    public interface IJalnetiaPhonebookEntry
    {
        /// <summary>
        /// Name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Phone number
        /// </summary>
        string Phone { get; }

        /// <summary>
        /// Index
        /// </summary>
        int Index { get; }
    }

    /// <summary>
    /// Capacity limits; the length limits apply to entries written to this storage.
    /// </summary>
    public interface IJalnetiaPhonebookStorageDetails
    {
        /// <summary>
        /// Storage type
        /// </summary>
        JalnetiaPhonebookStorage StorageType { get; }

        /// <summary>
        /// Free capacity
        /// </summary>
        int FreeEntriesCapacity { get; }

        /// <summary>
        /// Max name length
        /// </summary>
        int MaxEntryNameLength { get; }

        /// <summary>
        /// Max number length
        /// </summary>
        int MaxEntryNumberLength { get; }

        /// <summary>
        /// Number of entries used
        /// </summary>
        int NumberEntriesUsed { get; }
    }
}
