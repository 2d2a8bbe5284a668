/*
 * Presents a GsmDevice's profiles through IJalnetiaProfiles. Available and Current read from the
 * device set last by Update, and the owner reports changes with TriggerOnAvailable and
 * TriggerOnCurrent, which pass the value and a ticks count to subscribers through
 * DelegateHandler.AsyncInvoke. It holds no parent reference, so nothing here starts a request.
 */
namespace CommonObjects.Level1
{
    using System;
    using System.Collections.Generic;
    using global::CommonObjects.Level0;
    using Galrotro.Jalnetia.Contracts;

    internal class JalnetiaProfiles : IJalnetiaProfiles
    {
        /// <summary>
        /// Replaced only by Update, whose null check means it is set once construction succeeds.
        /// </summary>
        private GsmDevice gsmDevice;

        private JalnetiaActionWithTicks<IList<IJalnetiaProfile>> onAvailable;
        private JalnetiaActionWithTicks<IJalnetiaProfile> onCurrent;

        public IList<IJalnetiaProfile> Available
        {
            // Returns a fresh copy on each read. Every element must be a Profile, or the cast throws.
            get
            {
                var result = new List<IJalnetiaProfile>();
                foreach (Profile profile in gsmDevice.AvailableProfiles)
                {
                    result.Add(profile);
                }
                return result;
            }
        }

        public IJalnetiaProfile Current
        {
            // Returned directly, without the copy that Available makes.
            get { return gsmDevice.CurrentProfile; }
        }

        public event JalnetiaActionWithTicks<IList<IJalnetiaProfile>> OnAvailable
        {
            // Combining with a null chain yields value itself; removing the last handler returns
            // the field to null.
            add { onAvailable = (JalnetiaActionWithTicks<IList<IJalnetiaProfile>>)Delegate.Combine(onAvailable, value); }
            remove { onAvailable = (JalnetiaActionWithTicks<IList<IJalnetiaProfile>>)Delegate.Remove(onAvailable, value); }
        }

        public event JalnetiaActionWithTicks<IJalnetiaProfile> OnCurrent
        {
            add { onCurrent = (JalnetiaActionWithTicks<IJalnetiaProfile>)Delegate.Combine(onCurrent, value); }
            remove { onCurrent = (JalnetiaActionWithTicks<IJalnetiaProfile>)Delegate.Remove(onCurrent, value); }
        }

        internal void Update(GsmDevice gsmDevice)
        {
            if (gsmDevice == null)
            {
                throw new ArgumentNullException("gsmDevice");
            }
            this.gsmDevice = gsmDevice;
        }

        internal void TriggerOnAvailable(IList<IJalnetiaProfile> availableProfiles, long ticks)
        {
            // The list given here goes to handlers as is, unlike Available, which copies.
            DelegateHandler.AsyncInvoke(onAvailable, availableProfiles, ticks);
        }

        internal void TriggerOnCurrent(IJalnetiaProfile currentProfile, long ticks)
        {
            DelegateHandler.AsyncInvoke(onCurrent, currentProfile, ticks);
        }

        internal JalnetiaProfiles(GsmDevice gsmDevice)
        {
            Update(gsmDevice);
        }
    }
}
