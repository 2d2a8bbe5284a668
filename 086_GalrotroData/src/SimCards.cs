using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Threading;

namespace Galrotro.Data
{
    /// <summary>
    /// Implements a simple wrapper for multiple SIMs.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class SimCards
    {
        /// <summary>
        /// Indicates the no market segment information available case ...
        /// </summary>
        public const String NoMarketSegment = "?";
        /// <summary>
        /// Static, so one lock is shared by every SimCards instance: a writer on one list blocks
        /// readers of all lists.
        /// </summary>
        private static ReaderWriterLock readerWriterLock = new ReaderWriterLock();
        /// <summary>
        /// Milliseconds, i.e. two minutes. If a lock cannot be taken in time, ReaderWriterLock
        /// throws instead of waiting, which is why every release first checks that the lock is
        /// held.
        /// </summary>
        private const int LockTimeout = 120000;
        private List<SimCard> simList;
        private Boolean currentIsVerified;

        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        /// <summary>
        /// Raised with the SIM as sender rather than the list, so handlers can tell from the sender
        /// which SIM changed.
        /// </summary>
        internal void NotifyPropertyChanged(SimCard sim, String info)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(sim, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Indicates, whether the IMSI is the current one, or has been checked (good for prepaid) ...
        /// </summary>
        [XmlIgnore]
        public Boolean CurrentIsVerified
        {
            get
            {
                return this.currentIsVerified;
            }
            set
            {
                // Setting the same value is silent; only a real change raises PropertyChanged.
                if (value == this.currentIsVerified)
                {
                    return;
                }

                this.currentIsVerified = value;
                this.NotifyPropertyChanged("CurrentIsVerified");
            }
        }

        /// <summary>
        /// International mobile subscriber identity of the last (sic) SIM.
        /// </summary>
        [XmlAttribute("IMSI")]
        public String IMSI
        {
            get;
            set;
        }

        /// <summary>
        /// List of all sims, current and other ones
        /// </summary>
        [XmlElement("Sim", typeof(SimCard))]
        public List<SimCard> SimList
        {
            get
            {
                return this.simList;
            }
            set
            {
                readerWriterLock.AcquireWriterLock(LockTimeout);
                this.simList = value;
                if (readerWriterLock.IsWriterLockHeld)
                {
                    readerWriterLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// Fetches the Sims from the list.
        /// </summary>
        /// <param name="cloned">If <b>true</b>, then the sims will be cloned.</param>
        /// <param name="sims">This list will be fed with all stored sims.</param>
        /// <exception cref="ArgumentNullException">Is thrown, if any parameter is null.</exception>
        public void GetSims(Boolean cloned, IList<SimCard> sims)
        {
            // The target is cleared before locking, so on a lock timeout it is left empty rather
            // than holding old entries.
            if (sims == null) { throw new ArgumentNullException("sims"); }

            sims.Clear();
            try
            {
                readerWriterLock.AcquireReaderLock(LockTimeout);
                if (this.simList != null)
                {
                    foreach (SimCard sim in this.simList)
                    {
                        // Null entries are skipped, so the result may be shorter than SimList.
                        if (sim != null)
                        {
                            SimCard target;
                            if (cloned)
                            {
                                // Clones carry no Parent, so changing them does not affect this
                                // list. Without cloning, the caller gets the live instances.
                                target = new SimCard(sim);
                            }
                            else
                            {
                                target = sim;
                            }
                            sims.Add(target);
                        }
                    }
                }
            }
            finally
            {
                if (readerWriterLock.IsReaderLockHeld)
                {
                    readerWriterLock.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Sets the parents this instance is assigned to.
        /// </summary>
        public void SetParents()
        {
            // Parent is XmlIgnore. After deserializing or assigning SimList, this must be called
            // before changes to IsCurrent, HomeOpId or OwnNumber reach the list and its
            // PropertyChanged event.
            foreach (SimCard sim in simList)
            {
                sim.Parent = this;
            }
        }

        /// <summary>
        /// Resets the parents (such as deserializing this instance).
        /// </summary>
        public void ResetParents()
        {
            // Detached SIMs change only their own fields: they do not clear other SIMs or raise
            // events.
            foreach (SimCard sim in simList)
            {
                sim.Parent = null;
            }
        }

        /// <summary>
        /// Returns the <see cref="SimCard"/> with <see cref="SimCard.IsCurrent"/> set to true, or <b>null</b>, if none available.
        /// </summary>
        public SimCard Current
        {
            get
            {
                try
                {
                    readerWriterLock.AcquireReaderLock(LockTimeout);
                    // Returns the first SIM flagged current. IsCurrent keeps at most one flag set
                    // only among SIMs whose Parent is this list.
                    foreach (SimCard sim in simList)
                    {
                        if (sim.IsCurrent)
                        {
                            return sim;
                        }
                    }
                }
                finally
                {
                    if (readerWriterLock.IsReaderLockHeld)
                    {
                        readerWriterLock.ReleaseReaderLock();
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the first SIM for each distinct home operator ID, in list order.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<SimCard> ReadHomeOpIds()
        {
            List<SimCard> sims = new List<SimCard>();
            this.GetSims(false, sims);
            List<SimCard> homeOpIds = new List<SimCard>();
            foreach (SimCard sim in sims)
            {
                if (!homeOpIds.Exists(s => s.HomeOpId == sim.HomeOpId))
                {
                    homeOpIds.Add(sim);
                }
            }
            return homeOpIds.AsReadOnly();
        }

        /// <summary>
        /// Resets all market segments.
        /// </summary>
        internal void ResetMarketSegments()
        {
            foreach (SimCard sim in simList)
            {
                // "?" marks an unknown market segment.
                sim.MarketSegment = NoMarketSegment;
            }
        }

        #region C'tor

        /// <summary>
        /// Standard constructor, needed for XML serialization.
        /// </summary>
        public SimCards()
        {
            // IMSI and the list start empty rather than null; Current, SetParents, ResetParents
            // and Add enumerate the list directly.
            this.IMSI = String.Empty;
            this.simList = new List<SimCard>();
        }

        /// <summary>
        /// Clears the list.
        /// </summary>
        internal void Clear()
        {
            readerWriterLock.AcquireWriterLock(LockTimeout);
            // Only the list is emptied; IMSI and CurrentIsVerified keep their values.
            this.simList.Clear();
            if (readerWriterLock.IsWriterLockHeld)
            {
                readerWriterLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Adds a new <see cref="SimCard"/> to the list. Throws, if a matching instance already exists.
        /// </summary>
        /// <param name="imsi">IMSI of the new Sim.</param>
        /// <param name="iccId">IccId of the new Sim.</param>
        /// <param name="homeOpId">HomeOperator-ID (MCC/MNC)</param>
        /// <param name="isCurrent">Rrepresenting, if new sim is the current one.</param>
        /// <returns>The newly created <see cref="SimCard"/> instance.</returns>
        /// <exception cref="InvalidOperationException">Is thrown, if the sim is already in the list.</exception>
        internal SimCard Add(String imsi, String iccId, String homeOpId, Boolean isCurrent)
        {
            if (imsi == null) { throw new ArgumentNullException("imsi"); }
            if (iccId == null) { throw new ArgumentNullException("iccId"); }
            if (homeOpId == null) { throw new ArgumentNullException("homeOpId"); }

            SimCard sim = null;
            try
            {
                readerWriterLock.AcquireWriterLock(LockTimeout);
                foreach (SimCard s in simList)
                {
                    // A duplicate is anything SimCard.Equals accepts, so a match by IMSI or by
                    // ICC-ID (also pair-swapped) under its rules throws, and nothing is added.
                    if (s.Equals(imsi, iccId))
                    {
                        throw new InvalidOperationException("SIM.Add: IMSI=" + imsi + " already in list!");
                    }
                }

                sim = new SimCard(imsi, iccId, homeOpId);
                simList.Add(sim);
                // Parent must be set before IsCurrent. Otherwise making the new SIM current would
                // neither clear the others nor update the list's IMSI.
                sim.Parent = this;
                sim.IsCurrent = isCurrent;
            }
            finally
            {
                if (readerWriterLock.IsWriterLockHeld)
                {
                    readerWriterLock.ReleaseWriterLock();
                }
            }
            return sim;
        }

        #endregion

        /// <summary>
        /// Just for simple debugging.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(240);
            String log;
            try
            {
                // The header line is built before the lock is taken. A lock timeout or any other
                // error replaces the whole text with "Error:" and the exception.
                sb.AppendLine ( "IMSI=" + IMSI + ";IsVerified=" + Utilities.TF(this.currentIsVerified) );
                readerWriterLock.AcquireReaderLock(LockTimeout);
                foreach (SimCard sim in this.simList)
                {
                    sb.AppendLine(sim.ToString());
                }
                log = sb.ToString();
            }
            catch (Exception e)
            {
                log = "Error: " + e.ToString();
            }
            finally
            {
                if (readerWriterLock.IsReaderLockHeld)
                {
                    readerWriterLock.ReleaseReaderLock();
                }
            }
            return log;
        }
    }
}
