/*
 * Keeps the latest Network data, the JalnetiaNetwork built from it, and a separate list of
 * NetworkDescription values. SetObject creates, updates or drops the JalnetiaNetwork as the data
 * appears, changes or goes away. Each of the four Trigger methods reads one value from the stored
 * Network, checks it with CallbackParameterChecker, logs it and raises the matching callback on
 * the JalnetiaNetwork. The callback itself runs under informationLock too, so a SetObject on
 * another thread waits until a running callback returns, while the same thread may re-enter
 * because lock is reentrant.
 */
using System;
using System.Collections.Generic;

using CommonObjects.Level0;

using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level1
{
    /// <summary>
    /// Holds the current Network data and the JalnetiaNetwork built from it. Every access goes through
    /// informationLock, so updates and callbacks never see a half-changed pair.
    /// </summary>
    internal class NetworkParent
    {
        private const String ModuleName = "JalnetiaNetwork";

        /// <summary>
        /// Handed to each JalnetiaNetwork that SetObject creates.
        /// </summary>
        private readonly SdkHandling parent;
        private readonly Object informationLock;
        /// <summary>
        /// Readonly, so the list instance never changes; SetDescriptions refills it in place.
        /// </summary>
        private readonly List<NetworkDescription> networkDescriptions;
        /// <summary>
        /// Only SetObject and the constructor write this and network, and they keep the two in
        /// step: jalnetiaNetwork is non-null exactly when network is non-null.
        /// </summary>
        private JalnetiaNetwork jalnetiaNetwork;
        private Network network;

        internal void TriggerOnNetRegistrationDataChanged()
        {
            TriggerCallbackWithNetRegistrationData("OnNetRegistrationDataChanged", CallbackType.NetworkOnNetRegistrationDataChanged);
        }

        internal void TriggerOnRadioAccessTechnologyChanged()
        {
            TriggerCallbackWithRadioAccessTechnology("OnRadioAccessTechnologyChanged", CallbackType.NetworkOnRadioAccessTechnologyChanged);
        }

        internal void TriggerOnRoamingChanged()
        {
            TriggerCallbackWithRoaming("OnRoamingChanged", CallbackType.NetworkOnRoamingChanged);
        }

        internal void TriggerOnSignalStrength()
        {
            TriggerCallbackWithSignalStrength("OnSignalStrength", CallbackType.NetworkOnSignalStrength);
        }

        internal void SetDescriptions(IEnumerable<NetworkDescription> networkDescriptions)
        {
            lock (informationLock)
            {
                // Clearing comes first, so passing null leaves an empty list instead of the old
                // entries.
                this.networkDescriptions.Clear();

                if (networkDescriptions != null)
                {
                    this.networkDescriptions.AddRange(networkDescriptions);
                }
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so a later SetDescriptions does not change what the
        /// reader sees.
        /// </summary>
        internal IEnumerable<NetworkDescription> GetDescriptions()
        {
            lock (informationLock)
            {
                return new List<NetworkDescription>(networkDescriptions);
            }
        }

        internal void SetObject(Network network)
        {
            lock (informationLock)
            {
                this.network = network;

                // Three cases. If data arrives with no object yet, a new one is built. If data is
                // removed while an object exists, the object is dropped. If data changes while an
                // object exists, that same instance is updated, so references returned earlier by
                // GetObject still point to the current object. Null data with no object changes
                // nothing.
                if (!IsCorrectJalnetiaObject() && this.network != null)
                {
                    this.jalnetiaNetwork = new JalnetiaNetwork(parent, this.network);
                }
                else if (IsCorrectJalnetiaObject() && this.network == null)
                {
                    jalnetiaNetwork = null;
                }
                else if (this.network != null)
                {
                    jalnetiaNetwork.Update(this.network);
                }
            }
        }

        internal JalnetiaNetwork GetObject()
        {
            lock (informationLock)
            {
                return jalnetiaNetwork;
            }
        }

        /// <summary>
        /// The comparison happens under the lock, so the answer matches the object at that moment;
        /// it can change as soon as the lock is released.
        /// </summary>
        internal Boolean IsCorrectObject(JalnetiaNetwork child)
        {
            lock (informationLock)
            {
                return IsCorrectChild(child);
            }
        }

        private Boolean IsCorrectJalnetiaObject()
        {
            return (jalnetiaNetwork != null);
        }

        /// <summary>
        /// Given the invariant kept by SetObject, both parts are true together or false together;
        /// checking both guards the reads of network below.
        /// </summary>
        private Boolean IsCorrectJalnetiaObjectAndInfoExists()
        {
            return IsCorrectJalnetiaObject() && (network != null);
        }

        private Boolean IsCorrectChild(JalnetiaNetwork child)
        {
            if (child == null || !IsCorrectJalnetiaObject())
            {
                return false;
            }

            return (this.jalnetiaNetwork == child);
        }

        /// <summary>
        /// Each Trigger method logs an invalid object and returns when no data is held, which
        /// covers the time before the first SetObject and after data is removed.
        /// </summary>
        private void TriggerCallbackWithNetRegistrationData(String functionName, CallbackType callbackType)
        {
            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // Passes the stored Network as its NetRegistrationData view, so the check, the log
                // and the callback all see what SetObject last stored.
                NetRegistrationData netRegistrationInfo = network;

                Boolean isCorrect = CallbackParameterChecker.IsCorrectNetRegistrationData(netRegistrationInfo);

                if (!isCorrect)
                {
                    return;
                }

                String netRegistrationInfoString = SdkConvert.ToString(netRegistrationInfo);
                ParentFunctions.LogParameters(ModuleName, functionName, "netRegistrationData={0}", netRegistrationInfoString);

                // The switch admits only the matching callback type. The public wrapper always
                // passes it, so the default branch logs only a mismatched pairing.
                switch (callbackType)
                {
                    case CallbackType.NetworkOnNetRegistrationDataChanged:
                        this.jalnetiaNetwork.TriggerOnNetRegistrationDataChanged(netRegistrationInfo);
                        break;
                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                }
            }
        }

        private void TriggerCallbackWithRadioAccessTechnology(String functionName, CallbackType callbackType)
        {
            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // The value is read under the lock, so it cannot come from a Network that is
                // replaced between the check and the callback.
                JalnetiaRadioAccessTechnology radioAccessTechnology = network.RadioAccessTechnology;

                Boolean isCorrect = CallbackParameterChecker.IsCorrectRat(radioAccessTechnology);

                if (!isCorrect)
                {
                    return;
                }

                // The raw enum value is logged with its default formatting rather than through
                // SdkConvert.
                ParentFunctions.LogParameters(ModuleName, functionName, "radioAccessTechnology={0}", radioAccessTechnology);

                switch (callbackType)
                {
                    case CallbackType.NetworkOnRadioAccessTechnologyChanged:
                        this.jalnetiaNetwork.TriggerOnRadioAccessTechnologyChanged(radioAccessTechnology);
                        break;
                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                }
            }
        }

        private void TriggerCallbackWithRoaming(String functionName, CallbackType callbackType)
        {
            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // A Boolean still goes through the checker, keeping every Trigger method on the
                // same check-log-raise path.
                Boolean roaming = network.Roaming;

                Boolean isCorrect = CallbackParameterChecker.IsCorrectRoaming(roaming);

                if (!isCorrect)
                {
                    return;
                }

                ParentFunctions.LogParameters(ModuleName, functionName, "roaming={0}", roaming);

                switch (callbackType)
                {
                    case CallbackType.NetworkOnRoamingChanged:
                        this.jalnetiaNetwork.TriggerOnRoamingChanged(roaming);
                        break;
                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                }
            }
        }

        private void TriggerCallbackWithSignalStrength(String functionName, CallbackType callbackType)
        {
            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // A value that the checker rejects is dropped here without a callback, and this
                // method does not log it.
                Int32 strength = network.SignalStrength;

                Boolean isCorrect = CallbackParameterChecker.IsCorrectStrength(strength);

                if (!isCorrect)
                {
                    return;
                }

                ParentFunctions.LogParameters(ModuleName, functionName, "signalStrength={0}", strength);

                switch (callbackType)
                {
                    case CallbackType.NetworkOnSignalStrength:
                        this.jalnetiaNetwork.TriggerOnSignalStrength(strength);
                        break;
                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                }
            }
        }

        /// <summary>
        /// A null parent throws before any field is set. Both data fields start null, so every
        /// Trigger call logs an invalid object until SetObject receives data.
        /// </summary>
        internal NetworkParent(SdkHandling parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;
            this.informationLock = new Object();
            this.networkDescriptions = new List<NetworkDescription>();
            this.jalnetiaNetwork = null;
            this.network = null;
        }
    }
}
