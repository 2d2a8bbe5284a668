using System;

namespace Galrotro.SmsProfileManager
{
    /// <summary>
    /// Summary description for Synchronsisation.
    /// </summary>
    [Serializable()]
    public class Synchronsisation
    {
        /// <summary>
        /// Stores this sync type (SIM card or none)
        /// </summary>
        private SynchroniseType synType = SynchroniseType.None;

        /// <summary>
        /// Stores the sync interval
        /// </summary>
        private SynchroniseTimeInterval interval = 
            SynchroniseTimeInterval.Weekly;
        
        /// <summary>
        /// Stores last access date
        /// </summary>
        private DateTime lastAccessDate = DateTime.Now;	

        /// <summary>
        /// Stores last synchronisation date
        /// </summary>
        private DateTime lastSynchronisationDate = DateTime.Now;
		
        /// <summary>
        /// Returns the Synchronsation property values as string.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return "Sync=" + this.synType.ToString() + 
                ";Interval=" + this.interval.ToString() +
                ";LastAcc=" + this.lastAccessDate.ToString() +
                ";LastSync=" + this.lastSynchronisationDate.ToString();
        }

        public Synchronsisation()
        {
            // Defaults: no sync target, a weekly interval, and both dates equal, so a new instance
            // reports nothing due until LastAccessDate moves on.
            this.synType = SynchroniseType.None;
            this.interval = SynchroniseTimeInterval.Weekly;
            this.lastAccessDate = DateTime.Now;
            this.lastSynchronisationDate = DateTime.Now;
        }

        /// <summary>
        /// Gets/sets the type of synchonisation
        /// </summary>
        public SynchroniseType SynchroniseTo
        {
            get { return this.synType; }
            set { this.synType = value; }
        }

        /// <summary>
        /// Gets/sets the time interval
        /// </summary>
        public SynchroniseTimeInterval SynchroniseInterval
        {
            get { return this.interval; }
            set { this.interval = value; }
        }

        /// <summary>
        /// Gets/set last access date
        /// </summary>
        public DateTime LastAccessDate
        {
            get { return this.lastAccessDate; }
            set { this.lastAccessDate = value; }
        }

        /// <summary>
        /// Gets/set last sync date
        /// </summary>
        public DateTime LastSynchronisationDate
        {
            get { return this.lastSynchronisationDate; }
            set { this.lastSynchronisationDate = value; }
        }

        /// <summary>
        /// Tests to see if a synchronisation is still required
        /// </summary>
        /// <param name="syncronisationType">Will contain
        /// the type of synchronisation pending</param>
        /// <returns></returns>
        public bool IsSynchronisationRequired(out SynchroniseType syncronisationType)
        {
            // Work out gap between last access and last shyncronisation
            TimeSpan timeSinceLastSync = lastAccessDate - lastSynchronisationDate;
            // Assigned before the switch so it is set on every path, including false results. The
            // configured type is not checked, so None with a Daily interval can still return true.
            syncronisationType = this.synType;
                
            // The gap is measured to the stored LastAccessDate, not to DateTime.Now, so callers
            // must update that date before asking. An access date earlier than the last sync gives
            // a negative gap, and no interval reports due. Example: an access 7 days 2 hours after
            // the last sync gives TotalDays ≈ 7.08, which is due for Daily and Weekly but not
            // Monthly.
            switch (this.interval)
            {
                    // never, test not required
                case SynchroniseTimeInterval.Never:
                    return false;
                    // if a day or more - sync needed
                case SynchroniseTimeInterval.Daily:
                    if (timeSinceLastSync.TotalDays >= 1)
                        return true;
                    else
                        return false;
                    // if more than a week have passed - sync needed
                case SynchroniseTimeInterval.Weekly:
                    // The test is >=, so exactly 7.0 days already counts as due.
                    if (timeSinceLastSync.TotalDays >= 7)
                        return true;
                    else
                        return false;
                    // if monthly period has passed - sync needed
                case SynchroniseTimeInterval.Monthly:
                    // A month is a fixed 31 days, whatever the calendar month's length.
                    if (timeSinceLastSync.TotalDays >= 31)
                        return true;
                    else
                        return false;
                // Any value outside the four listed members reports not due.
                default:
                    // default behaviour test not required
                    return false;
            }
        }
    }
}
