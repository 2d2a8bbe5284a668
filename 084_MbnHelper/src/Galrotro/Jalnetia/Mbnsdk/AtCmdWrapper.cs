/*
 * Runs a background worker thread that carries out AT-command requests against a modem, and holds
 * the static registration, phonebook and bearer-preference data that the rest of the program
 * reads. Start copies the port lists into a StartOptions, launches AtCmdThread.ProcessAtCmd with
 * it, and waits for the worker to say whether an AT interface came up. Each request method then
 * packs its arguments into a small carrier object and adds it to AtCmdQueue with an order code and
 * the caller's state object. The worker takes requests from that queue. Stop raises the shared
 * terminate flag, drains the queue and may join the thread. The request methods need a live
 * worker: most throw ViaAtCommandsNotStartedException without one, while the two bearer-preference
 * methods return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Galrotro.Jalnetia.Contracts;
using System.Diagnostics;

namespace Galrotro.Jalnetia.Mbnsdk
{
    internal class AtCmdWrapper
    {
        /// <summary>
        /// Shared registration data. SetNetRegistrationData rewrites it, and Stop clears it through
        /// the same method.
        /// </summary>
        internal static JalnetiaNetRegistrationData NetworkRegistrationData = new JalnetiaNetRegistrationData();
        /// <summary>
        /// Grows one storage entry at a time through SetPhonebookData; IsPhonebookDataAvailable
        /// reports whether any storage has been added.
        /// </summary>
        internal static JalnetiaPhonebookData PhonebookData = new JalnetiaPhonebookData();

        /// <summary>
        /// Radio Access preference 
        /// </summary>
        internal static JalnetiaRadioAccessPreference LastPref = JalnetiaRadioAccessPreference.Automatic;
        /// <summary>
        /// Recorded by GetBearerPreference before the worker is asked for the current preference.
        /// </summary>
        internal static JalnetiaRadioAccessPreference SupportedPrefs = JalnetiaRadioAccessPreference.Automatic;

        /// <summary>
        /// Null when no worker exists; every request method checks it together with IsAlive before
        /// it queues anything.
        /// </summary>
        private static Thread atCmdThread;

        /// <summary>
        /// Passed as the single parameter of ProcessAtCmd; the worker signals initEvent once it has
        /// its AT-interface result.
        /// </summary>
        internal class StartOptions
        {
            internal List<string> modems;
            internal List<string> otherPorts;
            internal ManualResetEvent initEvent;
            internal MbnHelper.Manufacturer mfr;
        }

        /// <summary>
        /// Queue payload for ReadPhonebook; from and to are passed to the worker unchanged.
        /// </summary>
        internal class ReadPhonebookData
        {
            internal JalnetiaPhonebookStorage storage;
            internal int from;
            internal int to;
        }

        internal class PhonebookList
        {
            internal JalnetiaPhonebookStorage storage;
            internal List<IJalnetiaPhonebookEntry> entries;
        }

        internal class BearerPref
        {
            internal JalnetiaRadioAccessPreference pref;
            internal IDeviceBehaviour deviceBehaviour;
        }

        private AtCmdWrapper()
        {
        }

        [Serializable]
        internal class ViaAtCommandsNotStartedException : Exception
        {
        }

        /// <summary>
        /// Returns true only if the worker sets AtCmdThread.atInterfaceAvailable within the 5
        /// second wait; otherwise the thread stays running and false is returned.
        /// </summary>
        internal static bool Start(List<string> modems, List<string> otherPorts, MbnHelper.Manufacturer mfr)
        {
            JalnetiaLogger.Log(TraceLevel.Verbose, "AtC Start");

        // the predecessor thread may be still alive. No to reuse, discard and create a new one.
            if (atCmdThread != null)
            {
                JalnetiaLogger.Log(TraceLevel.Info, "AtC Start: the predecessor thread may be still alive.");
                // A synchronous stop waits up to 5 seconds and aborts a worker that is still
                // running, so two workers never read the same static queue.
                Stop(true);
            }

            // These static flags are shared with the worker. Resetting them here stops a value
            // left over from the previous worker from ending the new one or from making this Start
            // report success.
            AtCmdThread.terminate = false;
            AtCmdThread.atInterfaceAvailable = false;

            StartOptions sp = new StartOptions();
            // Copies, so later changes to the caller's lists cannot reach the worker thread.
            sp.modems = new List<string>(modems);
            sp.otherPorts = new List<string>(otherPorts);
            sp.mfr = mfr;
            sp.initEvent = new ManualResetEvent(false);

            atCmdThread = new Thread(new ParameterizedThreadStart(AtCmdThread.ProcessAtCmd));
            atCmdThread.IsBackground = true;
            atCmdThread.Name = "AtCmd";
            atCmdThread.Start(sp);

            // The wait result is ignored; only the flag decides. If the signal comes after the 5
            // second timeout, Start still returns false.
            sp.initEvent.WaitOne(5000, false);
            if (!AtCmdThread.atInterfaceAvailable)
            {
                JalnetiaLogger.Log(TraceLevel.Verbose, "AtC Start end: fail");
                return false;
            }

            JalnetiaLogger.Log(TraceLevel.Verbose, "AtC Start end: OK");
            return true;
        }

        /// <summary>
        /// Returns false only if a synchronous join timed out and the thread had to be aborted.
        /// With synchron false, the reference to a live thread is kept and nothing waits for it.
        /// </summary>
        internal static bool Stop(bool synchron)
        {
            bool terminated = true;
            JalnetiaLogger.Log(TraceLevel.Verbose, "AtC Stop synchron={0}, atCmdThread={1}", synchron, atCmdThread != null);
            if (atCmdThread == null)
            {
                return true;
            }

            if (atCmdThread.IsAlive)
            {
                AtCmdThread.terminate = true;
                // clear the message queue
                AtCmdQueue.QueElement elem = null;
                // Reads until the queue returns null, so no pending request is run after terminate
                // is set.
                do
                {
                    elem = AtCmdQueue.QueRead(true);
                } while (elem != null);

                if (synchron)
                {
                    try
                    {
                        // Join can throw ThreadStateException if the thread state changed in the
                        // meantime; that case is only logged.
                        atCmdThread.Join(5000);
                        if (atCmdThread.IsAlive)
                        {
                            terminated = false; // in the case running
                            JalnetiaLogger.Log(TraceLevel.Warning, "AtC Stop synchron: thread did not stop in time.");
                            atCmdThread.Abort();
                        }
                    }
                    catch (ThreadStateException)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "AtC Stop synchron. Thread probably already stopped");
                    }
                    catch (Exception exc)
                    {
                        JalnetiaLogger.Log(TraceLevel.Error, "AtC Stop synchron: {0}", exc);
                    }
                    finally
                    {
                        // Cleared whatever the join outcome, so a later Start creates a fresh
                        // thread.
                        atCmdThread = null;
                    }
                }
            }
            else
            {
                atCmdThread = null;
            }

            // Passing false empties every registration field, so no LAC or cell value outlives the
            // worker.
            SetNetRegistrationData(false, null, null);
            JalnetiaLogger.Log(TraceLevel.Verbose, "AtC Stop end, returns {0}", terminated);
            return terminated;
        }

        internal static void ATMonitoring(bool on,object state)
        {
            // Same guard in each request method below: requests are only queued while a worker is
            // alive.
            if (atCmdThread == null || !(atCmdThread.IsAlive))
            {
                throw new ViaAtCommandsNotStartedException();
            }

            AtCmdQueue.QueAdd(AtCmdQueue.Order.ATMonitoring, on, state);
        }

        internal static void EvaluatePhonebookData(object state)
        {
            if (atCmdThread == null || !(atCmdThread.IsAlive))
            {
                throw new ViaAtCommandsNotStartedException();
            }

            AtCmdQueue.QueAdd(AtCmdQueue.Order.EvaluatePhonebookData, null, state);
        }

        internal static void ReadPhonebook(JalnetiaPhonebookStorage storage, int from, int to, object state)
        {
            if (atCmdThread == null || !(atCmdThread.IsAlive))
            {
                throw new ViaAtCommandsNotStartedException();
            }

            ReadPhonebookData data = new ReadPhonebookData();
            data.storage = storage;
            data.from = from;
            data.to = to;

            AtCmdQueue.QueAdd(AtCmdQueue.Order.ReadPhonebook, data, state);
        }

        internal static void WritePhonebook(JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> jalnetiaPhonebookList, object state)
        {
            if (atCmdThread == null || !(atCmdThread.IsAlive))
            {
                throw new ViaAtCommandsNotStartedException();
            }

            PhonebookList data = new PhonebookList();
            data.storage = storage;
            // The list passed in must really be a List<IJalnetiaPhonebookEntry>, or this cast
            // throws InvalidCastException before anything is queued.
            data.entries = (List<IJalnetiaPhonebookEntry>)jalnetiaPhonebookList;

            AtCmdQueue.QueAdd(AtCmdQueue.Order.WritePhonebook, data, state);
        }

        internal static void DeletePhonebook(JalnetiaPhonebookStorage storage, List<IJalnetiaPhonebookEntry> entries, object state)
        {
            if (atCmdThread == null || !(atCmdThread.IsAlive))
            {
                throw new ViaAtCommandsNotStartedException();
            }

            PhonebookList data = new PhonebookList();
            data.storage = storage;
            data.entries = entries;

            AtCmdQueue.QueAdd(AtCmdQueue.Order.DeletePhonebook, data, state);
        }

        internal static void SendUssd(string message, object state)
        {
            if (atCmdThread == null || !(atCmdThread.IsAlive))
            {
                throw new ViaAtCommandsNotStartedException();
            }

            AtCmdQueue.QueAdd(AtCmdQueue.Order.SendUssd, message, state);
        }

        internal static void SendAtCommand(string command, object state)
        {
            if (atCmdThread == null || !(atCmdThread.IsAlive))
            {
                throw new ViaAtCommandsNotStartedException();
            }

            AtCmdQueue.QueAdd(AtCmdQueue.Order.SendAtCommand, command, state);
        }

        /// <summary>
        /// Returns true when the stored values change. Valid data counts as changed only when the
        /// hex LAC or cell id differs from what is stored; invalid data counts as changed only when
        /// something was stored before.
        /// </summary>
        internal static bool SetNetRegistrationData(bool isValid, string lac, string cellId)
        {
            bool changed = false;
            try
            {
                if (isValid)
                {
                    if (NetworkRegistrationData.hexLac != lac || NetworkRegistrationData.hexCellId != cellId)
                    {
                        changed = true;
                        NetworkRegistrationData.hexLac = lac;
                        NetworkRegistrationData.hexCellId = cellId;
                        int laccode;
                        // Example: lac "1A2B" parses as hex to 6699, so Lac becomes "6699". A
                        // value that fails to parse is logged and stored as an empty string.
                        if (!int.TryParse(lac, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out laccode))
                        {
                            JalnetiaLogger.Log(TraceLevel.Error, "SetNetRegistrationData: invalid Lac {0}", lac);
                            NetworkRegistrationData.Lac = string.Empty;
                        }
                        else
                        {
                            NetworkRegistrationData.Lac = laccode.ToString();
                        }

                        int cellIdCode;
                        if (!int.TryParse(cellId, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out cellIdCode))
                        {
                            JalnetiaLogger.Log(TraceLevel.Error, "SetNetRegistrationData: invalid CellId {0}", cellId);
                            cellIdCode = 0;
                            NetworkRegistrationData.CellId = string.Empty;

                        }
                        else
                        {
                            NetworkRegistrationData.UtranId = cellIdCode.ToString();
                        }
                        // The upper 16 bits give RncId and the lower 16 give CellId. Example:
                        // "0012ABCD" becomes 1223629, RncId "18" and CellId "43981". A cell id
                        // that fails to parse leaves cellIdCode at 0, so both come out "0".
                        NetworkRegistrationData.RncId = ((cellIdCode >> 16) & 0xFFFF).ToString();
                        NetworkRegistrationData.CellId = ((cellIdCode >> 0) & 0xFFFF).ToString();
                    }
                }
                else
                {
                    // Computed before the fields are cleared, so a repeated call with false
                    // returns false.
                    changed = !string.IsNullOrEmpty(NetworkRegistrationData.hexLac) || !string.IsNullOrEmpty(NetworkRegistrationData.hexCellId);
                    NetworkRegistrationData.Lac = string.Empty;
                    NetworkRegistrationData.CellId = string.Empty;
                    NetworkRegistrationData.RncId = string.Empty;
                    NetworkRegistrationData.UtranId = string.Empty;
                    NetworkRegistrationData.hexLac = string.Empty;
                    NetworkRegistrationData.hexCellId = string.Empty;
                }
            }
            catch (Exception exc)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "SetNetRegistrationData: {0} {1}", NetworkRegistrationData != null, exc);
            }

            return changed;
        }
        /// <summary>
        /// Returns false instead of throwing when no worker is alive; true means only that the
        /// request was queued.
        /// </summary>
        internal static bool SetBearerPreference(IDeviceBehaviour deviceBehaviour, JalnetiaRadioAccessPreference pref, object state)
        {
            if (atCmdThread == null || !(atCmdThread.IsAlive))
            {
                return false;
            }

            BearerPref data = new BearerPref();
            data.deviceBehaviour = deviceBehaviour;
            data.pref = pref;

            AtCmdQueue.QueAdd(AtCmdQueue.Order.SetBearerPreference, data, state);
            return true;

        }
        internal static bool GetBearerPreference(IDeviceBehaviour deviceBehaviour, JalnetiaRadioAccessPreference supportedPrefs)
        {
            // Both values are reset before the thread check, so a call that returns false still
            // leaves LastPref at Automatic.
            SupportedPrefs = supportedPrefs;
            LastPref = JalnetiaRadioAccessPreference.Automatic;

            if (atCmdThread == null || !(atCmdThread.IsAlive))
            {
                JalnetiaLogger.Log(TraceLevel.Info, "AtCmdWrapper.GetBearerPreference:atCmdThread=" +
                    (atCmdThread == null ? "NULL" : "NOT NULL"));
                return false;
            }

            BearerPref data = new BearerPref();
            data.deviceBehaviour = deviceBehaviour;
            data.pref = JalnetiaRadioAccessPreference.Automatic;

            // No caller state is supplied, so a new object stands in as the request's state.
            object state = new object();
            AtCmdQueue.QueAdd(AtCmdQueue.Order.GetBearerPreference, data, state);
            return true;
        }

        internal static bool SetPhonebookData(bool unicodeSupported)
        {
            PhonebookData.PhonebookSupportsUnicode = unicodeSupported;
            return true;
        }

        internal static bool SetPhonebookData(JalnetiaPhonebookStorage storage,
            int freeEntries, int usedEntries, int nameLength, int numberLength)
        {
            // SupportedStorage is a flag set. A storage type whose bit is already set updates its
            // existing StorageDetails row; a new one appends a row and sets its bit.
            if ((PhonebookData.SupportedStorage & storage) != 0)
            {
                foreach (JalnetiaPhonebookStorageDetails details in PhonebookData.StorageDetails)
                {
                    if (details.StorageType == storage)
                    {
                        details.FreeEntriesCapacity = freeEntries;
                        details.NumberEntriesUsed = usedEntries;
                        details.MaxEntryNameLength = nameLength;
                        details.MaxEntryNumberLength = numberLength;
                        return true;
                    }
                }
                JalnetiaLogger.Log(TraceLevel.Error, "SetPhonebookData: storage {0} not found in table.", storage);
                // The bit is set but no row matches it, so nothing is changed.
                return false;
            }

            JalnetiaPhonebookStorageDetails storageDetail = new JalnetiaPhonebookStorageDetails();
            storageDetail.StorageType = storage;
            storageDetail.FreeEntriesCapacity = freeEntries;
            storageDetail.NumberEntriesUsed = usedEntries;
            storageDetail.MaxEntryNameLength = nameLength;
            storageDetail.MaxEntryNumberLength = numberLength;
            PhonebookData.StorageDetails.Add(storageDetail);
            PhonebookData.SupportedStorage |= storage;

            return true;
        }

        internal static bool IsPhonebookDataAvailable()
        {
            // True as soon as any storage has been reported by SetPhonebookData.
            return (PhonebookData.SupportedStorage != 0);
        }
    }
}
