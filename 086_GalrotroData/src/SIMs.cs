/*
 * Keeps the SIM objects known to the data layer, one per IMSI, and raises PropertyChanged after
 * each change so listeners can react. Every list access goes through one static ReaderWriterLock
 * shared by all instances, clones included, with a 1000 ms timeout. Readers either get a copied
 * snapshot (Read, ReadHomeOpIds, ReadCloned) or hold the reader lock for a whole enumeration
 * (GetEnumerator). ReadCloned returns a detached copy with every Action cleared. Update applies
 * another SIMs whose entries carry Create, Update or Delete, sending each to Add, the IMSI indexer
 * or Remove. Notifications are raised after the writer lock is released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;
using Galrotro.Common;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Data
{
    [Serializable]
    [ComVisible(false)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class SIMs
    {
        /// <summary>
        /// The field: target keeps the handler delegate out of binary serialization, so subscribers
        /// are not serialized with the collection; ReadCloned still sets the clone's event to null
        /// explicitly.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = null;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Force propertyChange for specific sim (overriden)
        /// </summary>
        public void NotifyPropertyChanged(SIM sim, string info)
        {
            if (PropertyChanged != null)
            {
                // The sender is the SIM rather than the collection, so a listener can tell which
                // entry changed from the sender argument.
                PropertyChanged(sim, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Update sims, from cloned ones.
        /// </summary>
        /// <param name="cloned">Cloned sims</param>
        /// <returns>Modified or not flag </returns>
        /// <exception cref="ArgumentNullException"></exception>
        public bool Update(SIMs cloned)
        {
            // Validated before the tracer is created, so a null argument throws without tracing.
            if(cloned == null)
            {
                throw new ArgumentNullException("cloned");
            }

            // The trace text includes the whole clone through SIMs.ToString, which takes the
            // shared reader lock, so this also waits on any writer.
            using (var tracer = new Tracer("Caller=" + StackHandler.GetCaller() + Environment.NewLine + cloned.ToString()))
            {
                try
                {
                    // This local hides the Modified field; the field is set only through Add and
                    // Remove below.
                    bool modified = false;
                    // Enumerating a snapshot of the clone, so the shared static read lock is not
                    // held while Add and Remove below take the write lock from the same thread.
                    foreach(SIM sim in cloned.Read())
                    {
                        tracer.WriteTraceLine(sim);

                        // Entries whose Action is Unknown or any other value are skipped.
                        // ReadCloned resets every Action to Unknown, so a clone passed back
                        // unchanged modifies nothing and returns false.
                        switch(sim.Action)
                        {
                            case CUD.Create:
                                // Add throws InvalidOperationException if the IMSI is already
                                // present; the catch below traces and rethrows it, and entries
                                // applied before it stay applied.
                                SIM simToUpdate = this.Add(sim.IMSI ,sim.IccId, sim.HomeOpId);
                                UpdateSIM(sim, simToUpdate);
                                modified = true;
                                break;

                            case CUD.Update:
                                // The match is by IMSI, and IMSI is written back with the same
                                // value, so an entry's IMSI itself cannot be changed through this
                                // path.
                                simToUpdate = this[sim.IMSI];
                                simToUpdate.HomeOpId = sim.HomeOpId;
                                simToUpdate.IccId = sim.IccId;
                                simToUpdate.IMSI = sim.IMSI;
                                UpdateSIM(sim, simToUpdate);
                                modified = true;
                                break;
                            case CUD.Delete:
                                // Remove throws InvalidOperationException when the IMSI is absent,
                                // ending the loop through the catch below.
                                this.Remove(sim.IMSI);
                                modified = true;
                                break;
                            default:
                                break;
                        }
                    }

                    // Add and Remove have already raised their own "Add" and "Remove"
                    // notifications; this one extra "Update" is raised once for the whole batch.
                    // For a clone with two Creates and one Delete, listeners see Add, Add, Remove,
                    // then Update.
                    if(modified)
                    {
                        this.NotifyPropertyChanged("Update");
                    }

                    return modified;
                }
                catch(Exception ex)
                {
                    // Logged and rethrown unchanged, so callers still see the original exception
                    // type.
                    tracer.WriteErrorLine(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Copies the state fields from the incoming SIM to the stored one; identity fields (IMSI,
        /// IccId, HomeOpId) are set by the caller.
        /// </summary>
        private static void UpdateSIM(SIM original, SIM destination)
        {
            destination.IsCurrent = original.IsCurrent;
            destination.OwnNumber = original.OwnNumber;
            destination.SimSecurity = original.SimSecurity;
            destination.UltraCard = original.UltraCard;
            destination.Subscribed = original.Subscribed;
            destination.SubscriptionTested = original.SubscriptionTested;
            // Clearing Action marks the stored SIM as applied, so it carries no pending Create,
            // Update or Delete.
            destination.Action = CUD.Unknown;
        }

        /// <summary>
        /// Milliseconds passed to every AcquireReaderLock and AcquireWriterLock call; when it
        /// expires, ReaderWriterLock throws an ApplicationException instead of waiting longer.
        /// </summary>
        private int lockTimeOut = 1000;

        /// <summary>
        /// The SIMs, guarded by rwLock.
        /// </summary>
        private List<SIM> simList;

        /// <summary>
        /// Constructor
        /// </summary>
        public SIMs()
        {
            this.simList = new List<SIM>();
            this.ppStat = new PinPukStatus();
        }

        public SIMs ReadCloned()
        {
            try
            {
                // Held during the deep clone so no writer changes simList while it is being
                // copied.
                rwLock.AcquireReaderLock(lockTimeOut);

                SIMs cloned = DeepClone<SIMs>.Clone(this);
                // The clone's SIMs lose their Parent and Action, so edits on the copy never notify
                // or mark this collection.
                cloned.ResetParents();
                // A clone starts with no subscribers, whatever the cloning copied.
                cloned.PropertyChanged = null;
                return cloned;
            }
            finally
            {
                rwLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Static, so every SIMs instance, including clones from ReadCloned, contends for this one
        /// lock; a thread holding the reader lock on one instance cannot take the writer lock on
        /// another.
        /// </summary>
        private static ReaderWriterLock rwLock = new ReaderWriterLock();

        /// <summary>
        /// Modified. Indicates whether collection has changed
        /// (this will only be used by the ConfigManager...)
        /// </summary>
        [XmlAttribute("Modified")]
        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }

        private bool modified;
        
        /// <summary>
        /// IMSI. The unique IMSI of the SIM.
        /// </summary>
        [XmlAttribute("IMSI")]
        public string IMSI
        {
            get { return imsi; }
            set { imsi = value; }
        }

        private string imsi;
        /// <summary>
        /// Excluded from binary serialization and, through XmlIgnore on PpStat, from XML, so it is
        /// not part of the persisted collection.
        /// </summary>
        [NonSerialized]
        private PinPukStatus ppStat;

        [XmlIgnore]
        public PinPukStatus PpStat
        {
            get { return this.ppStat; }
        }
        
        /// <summary>
        /// Changed. Indicates whether the collection has changed from what is in the
        /// registry. 
        /// </summary>
        [XmlAttribute("Changed")]
        public bool Changed
        {
            get;
            set;
        }
        
        /// <summary>
        /// SimList. The collection of all SIM objects that have been detected on at least one device.
        /// </summary>
        [XmlElement("Sim", typeof(Galrotro.Data.SIM))]
        public List<SIM> SimList
        {
            get { return this.simList; }
            set
            {
                // Replaces the whole list under the writer lock; the getter returns the live list
                // without locking, and callers that change it bypass the lock and notifications.
                rwLock.AcquireWriterLock(lockTimeOut);
            
                simList = value;
                
                rwLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Returns a read-only view over a copy, so callers can iterate and then call Add or Remove
        /// without holding the lock.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<SIM> Read()
        {
            try
            {
                rwLock.AcquireReaderLock(lockTimeOut);

                // ReadOnlyCollection wraps a copy of the list taken under the lock. Changes made
                // to simList after the lock is released do not show through the returned view.
                System.Collections.ObjectModel.ReadOnlyCollection<SIM> ret = new System.Collections.ObjectModel.ReadOnlyCollection<SIM>(new List<SIM>(simList));

                return ret;
            }
            finally
            {
                rwLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Returns at most one SIM for each distinct HomeOpId, keeping the first in list order: for
        /// HomeOpIds A, B, A it returns the first A and the B. The result is a new list, so it is
        /// detached from simList like Read.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<SIM> ReadHomeOpIds()
        {
            try
            {
                rwLock.AcquireReaderLock(lockTimeOut);

                

                List<SIM> mySIMs = new List<SIM>();
                foreach(SIM sim in simList)
                {
                    //in case you have 2 sims in 1 tower which are different and not faulty remove the below check be careful
                    if(!IsInHomeOpIds(mySIMs, sim))
                    {
                        mySIMs.Add(sim);
                    }  
                }

                System.Collections.ObjectModel.ReadOnlyCollection<SIM> ret = new System.Collections.ObjectModel.ReadOnlyCollection<SIM>(mySIMs);

                return ret;
            }
            finally
            {
                rwLock.ReleaseReaderLock();
            }
        }


        /// <summary>
        /// Linear scan with string equality; called once for each SIM, so ReadHomeOpIds costs O(n²)
        /// comparisons.
        /// </summary>
        private static bool IsInHomeOpIds(List<SIM> mySIMs, SIM simToAdd)
        {
            bool retval = false;
            foreach(SIM sim in mySIMs)
            {
                if(sim.HomeOpId == simToAdd.HomeOpId)
                {
                    retval = true;
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Iterator method, so the reader lock is taken on the first MoveNext and released when the
        /// loop ends or the enumerator is disposed, which foreach does.
        /// </summary>
        public IEnumerator<SIM> GetEnumerator()
        {
            try
            {
                rwLock.AcquireReaderLock(lockTimeOut);

                foreach(SIM sim in simList)
                {
                    // The reader lock stays held while the caller's loop body runs. Calling Add,
                    // Remove or Clear from inside such a loop asks this thread for the writer lock
                    // while its own reader lock blocks it, and fails once lockTimeOut expires.
                    yield return sim;
                }
            }
            finally
            {
                rwLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Count. Count of elements in collection.
        /// </summary>
        public int Count
        {
            get
            {
                // Read without the lock, so the value can be stale by the time it is used.
                return simList.Count;
            }
        }

        /// <summary>
        /// Clears the collection and notifies 
        /// the listeners of the change.
        /// </summary>
        public void Clear()
        {
            // Clear does not set Modified, unlike Add and Remove.
            rwLock.AcquireWriterLock(lockTimeOut);
            
            simList.Clear();
            
            rwLock.ReleaseWriterLock();
            // Raised after the lock is released, so handlers can read the collection without
            // blocking on this thread's writer lock.
            this.NotifyPropertyChanged("Clear");
        }

        /// <summary>
        /// Gets the element at the specified index.
        /// </summary>
        [XmlIgnore]
        public SIM this[int index]
        {
            get
            {
                try
                {
                    rwLock.AcquireReaderLock(lockTimeOut);
                    
                    // Checked inside the try, so the finally still releases the reader lock when
                    // the exception is thrown.
                    if(index < 0 || index >= simList.Count)
                    {
                        throw new ArgumentOutOfRangeException("index");
                    }

                    SIM sim = simList[index];
                
                    return sim;
                }
                finally
                {
                    rwLock.ReleaseReaderLock();
                }
            }
        }
        
        /// <summary>
        /// Gets the element with the specified IMSI.
        /// Returns null if not found...
        /// </summary>
        [XmlIgnore]
        public SIM this[string imsi]
        {
            get
            {
                // A null key throws ArgumentNullException before the lock is taken; a missing key
                // returns null.
                if(imsi == null)
                {
                    throw new ArgumentNullException("imsi");
                }
                
                try
                {
                    rwLock.AcquireReaderLock(lockTimeOut);
                    
                    foreach(SIM sim in simList)
                    {
                        // String == is an ordinal comparison, so IMSIs must match exactly,
                        // including case and whitespace.
                        if(sim.IMSI == imsi)
                        {
                            return sim;
                        }
                    }
                    
                    return null;
                }
                finally
                {
                    rwLock.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Adds a SIM to the collection.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public SIM Add(string imsi)
        {
            // IccId and HomeOpId default to empty strings, which pass the null checks in the
            // four-argument overload.
            return this.Add(imsi, string.Empty, string.Empty, false);
        }

        /// <summary>
        /// Mainly for test purposes. 
        /// </summary>
        public SIM Add(string imsi, string iccId, string homeOpId)
        {
            // The new SIM is not marked current.
            return this.Add(imsi, iccId, homeOpId, false);
        }

        /// <summary>
        /// Add a SIM that contains all the information needed.
        /// Mainly for test purposes.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public SIM Add(string imsi, string iccId, string homeOpId, bool isCurrent)
        {
            // All three arguments are checked before the writer lock is taken, so a null never
            // leaves the lock held.
            if(imsi == null)
            {
                throw new ArgumentNullException("imsi");
            }

            if(iccId == null)
            {
                throw new ArgumentNullException("iccId");
            }

            if(homeOpId == null)
            {
                throw new ArgumentNullException("homeOpId");
            }

            SIM s = null;
            try
            {
                rwLock.AcquireWriterLock(lockTimeOut);
                
                // Duplicates are rejected by IMSI; the exception leaves through the finally, so
                // the lock is released and no "Add" notification is raised.
                foreach(SIM eachSim in simList)
                {
                    if(eachSim.IMSI == imsi)
                    {
                        throw new InvalidOperationException("SIM.Add: IMSI=" + imsi + " already in list!");
                    }
                }
                
                s = new SIM(imsi, iccId, homeOpId);
                
                simList.Add(s);
                
                // Parent links the SIM back to this collection, and IsCurrent is set after the SIM
                // is already in the list.
                s.Parent = this;
                s.IsCurrent = isCurrent;
                
                // Tells later code that reads Modified that the collection changed since the flag
                // was last cleared.
                this.modified = true;
            }
            finally
            {
                rwLock.ReleaseWriterLock();
            }
            
            // Raised after the writer lock is released, with the collection as sender.
            this.NotifyPropertyChanged("Add");
            return s;
        }

        /// <summary>
        /// Set parent on all sim objects.
        /// </summary>
        public void SetParents()
        {
            // Runs without the lock and restores every SIM's link to this collection.
            foreach(SIM sim in simList)
            {
                sim.Parent = this;
            }
        }

        /// <summary>
        /// Override parents on all sims (used on clones of SIMs object)
        /// </summary>
        public void ResetParents()
        {
            // No lock is taken here; ReadCloned calls this on a fresh clone that no other code
            // holds yet.
            foreach(SIM sim in simList)
            {
                sim.Parent = null;
                sim.Action = CUD.Unknown;
            }
        }

        /// <summary>
        /// Gets the Current SIM.
        /// </summary>
        public SIM Current
        {
            get
            {
                try
                {
                    rwLock.AcquireReaderLock(lockTimeOut);
                    
                    // Returns the first SIM with IsCurrent set; Check is what detects more than
                    // one.
                    foreach(SIM sim in simList)
                    {
                        if(sim.IsCurrent)
                        {
                            return sim;
                        }
                    }
                }
                finally
                {
                    rwLock.ReleaseReaderLock();
                }
                
                // Reached when no SIM is current, including an empty list.
                return null;
            }
        }

        /// <summary>
        /// Gets/Sets the CurrentIsVerified.
        /// Monitoring this property gives the user interface control of the "Verifying message" show/hide.
        /// </summary>
        [XmlIgnore]
        public bool CurrentIsVerified
        {
            // The setter notifies only when the value actually changes, so repeated writes of the
            // same value raise nothing.
            get { return this.currentIsVerified; }
            set
            {
                // If the register is the same, don't do nothing...
                if(value == currentIsVerified)
                {
                    return;
                }
            
                currentIsVerified = value;
            
                // Register was changed...
                this.NotifyPropertyChanged("CurrentIsVerified");
            }
        }
        
        private bool currentIsVerified;

        /// <summary>
        /// Remove a specific element from the collection.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public void Remove(SIM del)
        {
            // The SIM is matched by IMSI, not by reference, so a copy with the same IMSI removes
            // the stored entry.
            if(del == null)
            {
                throw new ArgumentNullException("del");
            }
            
            bool found = false;
            try
            {
                rwLock.AcquireWriterLock(lockTimeOut);
                
                // Scans from the end and stops at the first match; Add keeps IMSIs unique, so at
                // most one entry is expected to match.
                int count = simList.Count - 1;
                
                for(int i = (count); i >= 0; i--)
                {
                    SIM s = simList[i];
                    if(s.IMSI == del.IMSI)
                    {
                        simList.Remove(s);
                        modified = true;
                        found = true;
                        break;
                    }
                }
            }
            finally
            {
                rwLock.ReleaseWriterLock();
            }
            
            // The missing-IMSI exception is thrown only after the lock is released, so a failed
            // Remove never leaves the lock held.
            if(found)
            {
                this.NotifyPropertyChanged("Remove");
            }
            else
            {
                // Remove failed...
                throw new InvalidOperationException("SIMs.Remove: IMSI=" + del.IMSI + " not in list!");
            }
        }

        /// <summary>
        /// Removes the element with the specified IMSI from the collection.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public void Remove(string imsi)
        {
            // Same search and removal rules as Remove(SIM), keyed on the string directly.
            if(imsi == null)
            {
                throw new ArgumentNullException("imsi");
            }
            
            bool found = false;
            try
            {
                rwLock.AcquireWriterLock(lockTimeOut);
                
                int count = simList.Count - 1;
                
                // For a list [X, Y, Z] and imsi Y, the scan checks Z then Y, removes Y and stops.
                for(int i = (count); i >= 0; i--)
                {
                    SIM s = simList[i];
                    if(s.IMSI == imsi)
                    {
                        simList.Remove(s);
                        modified = true;
                        found = true;
                        break;
                    }
                }
            }
            finally
            {
                rwLock.ReleaseWriterLock();
            }

            if(found)
            {
                this.NotifyPropertyChanged("Remove");
            }
            else
            {
                // Remove failed...
                throw new InvalidOperationException("SIMs.Remove: IMSI=" + imsi + " not in list!");
            }
        }
        
        /// <summary>
        /// Checks that we dont have multiple current SIMs...
        /// </summary>
        public bool Check()
        {
            try
            {
                rwLock.AcquireReaderLock(lockTimeOut);
                
                // An empty list skips the count and returns true without logging.
                int currentCount = 0;
                
                if(simList.Count > 0)
                {
                    foreach(SIM s in simList)
                    {
                        if(s.IsCurrent)
                        {
                            currentCount++;
                        }
                    }

                    // Logging calls this.ToString, which takes the reader lock again on this
                    // thread; ReaderWriterLock allows that nested read.
                    if(currentCount > 1)
                    {
                        RemotingFactory.BsLogger.Log(TraceLevel.Error, "IsCurrent=" + currentCount.ToString() + Environment.NewLine + this.ToString());
                        return false;
                    }
                    else
                    {
                        RemotingFactory.BsLogger.Log(TraceLevel.Verbose, "IsCurrent=" + currentCount.ToString() + Environment.NewLine + this.ToString());
                        return true;
                    }
                }
            
                // Also returned when the list is empty, so an empty collection counts as
                // consistent.
                return true;
            }
            finally
            {
                rwLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// ToString override...
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            
            try
            {
                // The header line is built before the lock is taken; only the SIM lines are read
                // under it.
                sb.AppendLine("IMSI=" + imsi + ";Modified=" + FormatHandler.TF(modified) + ";IsVerified=" + FormatHandler.TF(currentIsVerified) + ";Changed=" + FormatHandler.TF(this.Changed));

                try
                {
                    // The reader lock waits for any writer, so ToString can block for up to
                    // lockTimeOut.
                    rwLock.AcquireReaderLock(lockTimeOut);
                
                    foreach(SIM s in simList)
                    {
                        sb.AppendLine(s.ToString());
                    }

                    return sb.ToString();
                }
                finally
                {
                    rwLock.ReleaseReaderLock();
                }
            }
            catch(Exception ex)
            {
                // Any failure, including a lock timeout, is returned as text rather than thrown,
                // so ToString can be used in traces and log calls.
                return "Error: " + ex.ToString();
            }
        }
    }
}
