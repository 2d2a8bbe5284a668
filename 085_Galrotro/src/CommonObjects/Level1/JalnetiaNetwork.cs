/*
 * Wraps a Level0 Network snapshot behind IJalnetiaNetwork. Most properties read straight from the
 * snapshot set last, while Connection asks the owning SdkHandling on every read. Update replaces
 * the snapshot and copies its cell-location fields into one NetRegistrationData object that lives
 * as long as the wrapper, so callers holding NetRegistrationData see new values after each Update.
 * The owner raises the four events through the Trigger methods, each of which hands the subscribed
 * handler chain to DelegateHandler.AsyncInvoke. The constructor goes through Update, so the
 * network field is not null once construction succeeds.
 */
namespace CommonObjects.Level1
{
    using System;
    using System.Collections.Generic;
    using global::CommonObjects.Level0;
    using Galrotro.Jalnetia.Contracts;

    internal class JalnetiaNetwork : IJalnetiaNetwork
    {
        private readonly SdkHandling parent;
        /// <summary>
        /// Created once in the constructor and then changed in place by Update; the
        /// NetRegistrationData getter returns this same instance each time.
        /// </summary>
        private readonly NetRegistrationData netRegistrationData;

        /// <summary>
        /// Replaced on every Update; all snapshot-backed getters read whichever Network was set
        /// last.
        /// </summary>
        private Network network;
        /// <summary>
        /// Backing chains for the custom event accessors; each stays null until something
        /// subscribes.
        /// </summary>
        private Action<int> onSignalStrength;
        private Action<IJalnetiaNetRegistrationData> onNetRegistrationDataChanged;
        private Action<JalnetiaRadioAccessTechnology> onRadioAccessTechnologyChanged;
        private Action<bool> onRoamingChanged;

        public int SignalStrength
        {
            get { return network.SignalStrength; }
        }

        public IJalnetiaNetRegistrationData NetRegistrationData
        {
            get { return netRegistrationData; }
        }

        public bool Roaming
        {
            get { return network.Roaming; }
        }

        public IJalnetiaConnection Connection
        {
            // Not cached here: each read asks the parent and passes this wrapper along with the
            // request.
            get { return parent.NetworkGetConnection(this); }
        }

        public event Action<int> OnSignalStrength
        {
            // Delegate.Combine with a null chain returns value itself, so the first subscriber
            // starts the chain; removing the last handler with Delegate.Remove sets the field back
            // to null.
            add { onSignalStrength = (Action<int>)Delegate.Combine(onSignalStrength, value); }
            remove { onSignalStrength = (Action<int>)Delegate.Remove(onSignalStrength, value); }
        }

        public event Action<IJalnetiaNetRegistrationData> OnNetRegistrationDataChanged
        {
            add { onNetRegistrationDataChanged = (Action<IJalnetiaNetRegistrationData>)Delegate.Combine(onNetRegistrationDataChanged, value); }
            remove { onNetRegistrationDataChanged = (Action<IJalnetiaNetRegistrationData>)Delegate.Remove(onNetRegistrationDataChanged, value); }
        }

        public event Action<JalnetiaRadioAccessTechnology> OnRadioAccessTechnologyChanged
        {
            add { onRadioAccessTechnologyChanged = (Action<JalnetiaRadioAccessTechnology>)Delegate.Combine(onRadioAccessTechnologyChanged, value); }
            remove { onRadioAccessTechnologyChanged = (Action<JalnetiaRadioAccessTechnology>)Delegate.Remove(onRadioAccessTechnologyChanged, value); }
        }

        public event Action<bool> OnRoamingChanged
        {
            add { onRoamingChanged = (Action<bool>)Delegate.Combine(onRoamingChanged, value); }
            remove { onRoamingChanged = (Action<bool>)Delegate.Remove(onRoamingChanged, value); }
        }

        public string Name
        {
            get { return network.Name; }
        }

        public JalnetiaRadioAccessTechnology RadioAccessTechnology
        {
            get { return network.RadioAccessTechnology; }
        }

        public string CarrierId
        {
            get { return network.CarrierId; }
        }

        internal void Update(Network network)
        {
            // Checked before anything is assigned, so a throwing call leaves the previous snapshot
            // and registration data as they were.
            if (network == null)
            {
                throw new ArgumentNullException("network");
            }

            this.network = network;
            // Only these four location fields are copied, and no event is raised here; the owner
            // calls TriggerOnNetRegistrationDataChanged separately.
            netRegistrationData.CellId = this.network.CellId;
            netRegistrationData.Lac = this.network.Lac;
            netRegistrationData.RncId = this.network.RncId;
            netRegistrationData.UtranId = this.network.UtranId;
        }

        internal void TriggerOnNetRegistrationDataChanged(IJalnetiaNetRegistrationData netRegistrationData)
        {
            // The parameter shadows the field, so handlers receive whatever object the caller
            // passes in, not necessarily this wrapper's registration data.
            DelegateHandler.AsyncInvoke(onNetRegistrationDataChanged, netRegistrationData);
        }

        internal void TriggerOnRadioAccessTechnologyChanged(JalnetiaRadioAccessTechnology technology)
        {
            DelegateHandler.AsyncInvoke(onRadioAccessTechnologyChanged, technology);
        }

        internal void TriggerOnRoamingChanged(bool roaming)
        {
            DelegateHandler.AsyncInvoke(onRoamingChanged, roaming);
        }

        internal void TriggerOnSignalStrength(int signalStrength)
        {
            DelegateHandler.AsyncInvoke(onSignalStrength, signalStrength);
        }

        internal JalnetiaNetwork(SdkHandling parent, Network network)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;
            // Must exist before Update runs, because Update writes into it; swapping these two
            // lines would throw a NullReferenceException.
            this.netRegistrationData = new NetRegistrationData();
            // A null network throws here from Update, after parent has already been checked.
            Update(network);
        }
    }
}
