/*
 * Holds a replaceable NetworkDescription snapshot and exposes its status, name, radio technology
 * and carrier id through IJalnetiaNetworkDescription. Update swaps the snapshot after a null
 * check, and the constructor goes through Update, so the getters do not see a null field after
 * construction.
 */
namespace CommonObjects.Level1
{
    using System;
    using global::CommonObjects.Level0;
    using Galrotro.Jalnetia.Contracts;

    internal partial class JalnetiaNetworkDescription : IJalnetiaNetworkDescription
    {
        /// <summary>
        /// Set only through Update; every getter reads it on each call, so values change as soon as
        /// a new description is passed in.
        /// </summary>
        private NetworkDescription networkDescription;
        private Action<IJalnetiaRequestResult> onUnlockNetwork;

        public JalnetiaNetworkStatus Status
        {
            get { return networkDescription.Status; }
        }

        /// <summary>
        /// Only the subscription is held here; UnlockNetwork raises the event.
        /// </summary>
        public event Action<IJalnetiaRequestResult> OnUnlockNetwork
        {
            // Combining with a null chain yields value itself, and removing the last handler
            // returns the field to null.
            add { onUnlockNetwork = (Action<IJalnetiaRequestResult>)Delegate.Combine(onUnlockNetwork, value); }
            remove { onUnlockNetwork = (Action<IJalnetiaRequestResult>)Delegate.Remove(onUnlockNetwork, value); }
        }

        public string Name
        {
            get { return networkDescription.Name; }
        }

        public JalnetiaRadioAccessTechnology RadioAccessTechnology
        {
            get { return networkDescription.RadioAccessTechnology; }
        }

        public string CarrierId
        {
            get { return networkDescription.CarrierId; }
        }

        internal void Update(NetworkDescription networkDescription)
        {
            if (networkDescription == null)
            {
                throw new ArgumentNullException("networkDescription");
            }

            this.networkDescription = networkDescription;
        }

        internal JalnetiaNetworkDescription(NetworkDescription networkDescription)
        {
            // A null description throws from Update, so no instance can be built without one.
            Update(networkDescription);
        }
    }
}
