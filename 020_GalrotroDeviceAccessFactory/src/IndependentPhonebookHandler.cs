/*
 * Wraps a phonebook driver interface behind the same IL1PhonebookHandler contract, so callers keep
 * one object whether or not a driver is set underneath. Each call takes the inherited reader lock
 * and forwards to sdkDependentInterface when one is set, storing the result. When none is set, it
 * returns the last stored result instead. There are no events to forward.
 */
using System;
using System.Collections.Generic;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Factory
{
    class IndependentPhonebookHandler : IndependentBase<IL1PhonebookHandler>, IL1PhonebookHandler
    {
        /// <summary>
        /// The driver fills this shared buffer in ReadEntries. It is also the lock object, because
        /// several reader-lock holders can run ReadEntries at the same time.
        /// </summary>
        private readonly List<IL1PhonebookEntry> lastReadEntriesReturnValue;
        /// <summary>
        /// The last results from the driver, returned unchanged while no driver is set; they start
        /// as null, null and false.
        /// </summary>
        private IL1PhonebookResult lastWriteEntriesReturnValue;
        private IL1PhonebookData lastReadPhonebookDataReturnValue;
        private bool lastDeleteEntriesReturnValue;

        /// <summary>
        /// Empty because the phonebook contract has no events, so there is nothing to subscribe or
        /// unsubscribe.
        /// </summary>
        protected override void RegisterEvents()
        {
        }

        protected override void UnregisterEvents()
        {
        }

        public void ReadEntries(L1PhonebookStorage storage, IList<IL1PhonebookEntry> entries)
        {
            // A timeout of -1 waits indefinitely; being a reader lock, it lets concurrent calls
            // proceed together.
            interfaceLock.AcquireReaderLock(-1);
            try
            {
                if (entries == null)
                {
                    throw new ArgumentNullException("entries");
                }
                // The caller's list is emptied first, so afterwards it holds exactly the copied
                // entries, even when no driver is set.
                entries.Clear();
                // Locking the shared buffer keeps one caller's fill and copy from interleaving
                // with another caller's.
                lock (lastReadEntriesReturnValue)
                {
                    if (sdkDependentInterface != null)
                    {
                        // The driver writes into the cached list, not the caller's. With no
                        // driver, the caller gets whatever the last read left there; for example,
                        // three entries read earlier are returned again.
                        sdkDependentInterface.ReadEntries(storage, lastReadEntriesReturnValue);
                    }
                    foreach (var val in this.lastReadEntriesReturnValue)
                    {
                        entries.Add(val);
                    }
                }
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        public Galrotro.DeviceAccess.Contracts.IL1PhonebookResult WriteEntries(L1PhonebookStorage storage, IEnumerable<Galrotro.DeviceAccess.Contracts.IL1PhonebookEntry> entries)
        {
            interfaceLock.AcquireReaderLock(-1);
            try
            {
                if (sdkDependentInterface != null)
                {
                    // With no driver nothing is written, and the result of the previous write is
                    // returned, or null if there has been none.
                    lastWriteEntriesReturnValue = sdkDependentInterface.WriteEntries(storage, entries);
                }
                return lastWriteEntriesReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        public Galrotro.DeviceAccess.Contracts.IL1PhonebookData ReadPhonebookData()
        {
            interfaceLock.AcquireReaderLock(-1);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastReadPhonebookDataReturnValue = sdkDependentInterface.ReadPhonebookData();
                }
                return lastReadPhonebookDataReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        public bool DeleteEntries(L1PhonebookStorage storage)
        {
            interfaceLock.AcquireReaderLock(-1);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastDeleteEntriesReturnValue = sdkDependentInterface.DeleteEntries(storage);
                }
                return lastDeleteEntriesReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Unlike the other wrappers, this one gets no delegate handler, since it has no events to
        /// dispatch.
        /// </summary>
        internal IndependentPhonebookHandler()
        {
            lastReadEntriesReturnValue = new List<IL1PhonebookEntry>();
            lastWriteEntriesReturnValue = null;
            lastReadPhonebookDataReturnValue = null;
            lastDeleteEntriesReturnValue = false;
        }
    }
}
