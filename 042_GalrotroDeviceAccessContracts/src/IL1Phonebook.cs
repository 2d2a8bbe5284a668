/*
 * Contract for a contact phonebook kept on the SIM or the device. Callers read capacity and length
 * limits, read entries into a list they supply, write a batch with one result, or delete by
 * storage.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.DeviceAccess.Contracts
{
    public enum L1PhonebookStatus
    {
        Unknown,
        NotInitialized,
        NotReady,
        Ready,
        Disposed,
        Error,

        // Names the core uses
        Busy = 6,
        NoPlace = 7,
    }

    public interface IL1PhonebookData
    {
        L1PhonebookStatus Status { get; }
        String ErrorInfo { get; }

        Boolean PhonebookSupportsUnicode { get; }

        Boolean SupportsContactsOnSim { get; }

        Int32 FreeSimContactsCapacity { get; }
        Int32 NumberSimContactsUsed { get; }
        Int32 MaxSimContactNameLength { get; }
        Int32 MaxSimContactNumberLength { get; }

        Boolean SupportsContactsOnDevice { get; }

        Int32 FreeDeviceContactsCapacity { get; }
        Int32 NumberDeviceContactsUsed { get; }
        Int32 MaxDeviceContactNameLength { get; }
        Int32 MaxDeviceContactNumberLength { get; }
    }

    public enum L1PhonebookStorage
    {
        Unknown,
        Sim,
        Device,

        // Names the core uses
        SDKToUiccOrDevice = 3,
        /// <summary>
        /// SDKToSim and SDKToDevice rename Sim (1) and Device (2), while SDKToUiccOrDevice is a
        /// value of its own, 3.
        /// </summary>
        SDKToSim = Sim,
        SDKToDevice = Device,
    }

    public interface IL1PhonebookEntry
    {
        String Name { get; }
        String Phone { get; }
    }

    public interface IL1PhonebookResult
    {
        Boolean Success { get; }
    }

    /// <summary>
    /// A result that carries an error text; a caller holding an IL1PhonebookResult can test for
    /// this type with "is" to read Description.
    /// </summary>
    public interface IL1PhonebookResultContactExportError : IL1PhonebookResult
    {
        String Description { get; }
    }

    public interface IL1PhonebookHandler
    {
        IL1PhonebookData ReadPhonebookData();
        void ReadEntries(L1PhonebookStorage storage, IList<IL1PhonebookEntry> entries);
        IL1PhonebookResult WriteEntries(L1PhonebookStorage storage, IEnumerable<IL1PhonebookEntry> entries);
        Boolean DeleteEntries(L1PhonebookStorage storage);
    }
}
