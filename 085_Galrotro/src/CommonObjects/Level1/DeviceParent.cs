/*
 * Routes requests from a JalnetiaGsmDevice wrapper out to worker threads, and routes device
 * callbacks back into that wrapper. On the way out, the calling wrapper must be the one currently
 * held. Its parameters are then logged, checked with FunctionParameterChecker, and handed to
 * ParentFunctions.PerformThreadOperation together with the subscribed delegate for that request
 * kind. On the way back, the Trigger methods build or read the callback data, validate it with
 * CallbackParameterChecker, log it and forward it to the held wrapper. SetObject creates, updates
 * or drops that wrapper as raw GsmDevice data arrives. informationLock guards the wrapper, the raw
 * device and the description list, while the eight event fields are updated without a lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using CommonObjects.Level0;

using Galrotro.Jalnetia.Contracts;


namespace CommonObjects.Level1
{
    /// <summary>
    /// Holds at most one JalnetiaGsmDevice wrapper and the raw GsmDevice it was built from. Each
    /// request entry point checks that its caller is that wrapper, and each callback entry point
    /// delivers to it.
    /// </summary>
    internal class DeviceParent
    {
        /// <summary>
        /// Module tag passed to every log call made for device requests and device callbacks.
        /// </summary>
        private const string ModuleName = "JalnetiaGsmDevice";
        /// <summary>
        /// Module tag used in place of ModuleName by the two profile callbacks, so profile log
        /// entries are grouped apart from device entries.
        /// </summary>
        private const string SubModuleName = "JalnetiaProfiles";

        /// <summary>
        /// Handed to each new JalnetiaGsmDevice that SetObject creates; it cannot be null after
        /// construction because the constructor rejects null.
        /// </summary>
        private readonly SdkHandling parent;

        /// <summary>
        /// Guards deviceDescriptions, gsmDevice and jalnetiaGsmDevice. The private IsCorrect
        /// helpers read those fields without locking, and every call to them in this class is made
        /// with this lock held.
        /// </summary>
        private readonly object informationLock;

        /// <summary>
        /// Created once and never replaced. SetDescriptions refills it in place and GetDescriptions
        /// hands out copies, so this list instance itself never leaves the class.
        /// </summary>
        private readonly List<DeviceDescription> deviceDescriptions;

        /// <summary>
        /// Wrapper given to callers; null until SetObject first receives a non-null device, and
        /// null again after SetObject receives null.
        /// </summary>
        private JalnetiaGsmDevice jalnetiaGsmDevice;
        /// <summary>
        /// Latest raw device data. The status, registration status, radio access preference and
        /// profile callbacks read their values from it under the lock.
        /// </summary>
        private GsmDevice gsmDevice;

        /// <summary>
        /// Subscriber lists for the eight request kinds. The matching request method passes each
        /// one as the thread function to ParentFunctions.PerformThreadOperation. A field is null
        /// while nothing is subscribed, because it starts null and Delegate.Remove returns null
        /// once the last handler is gone.
        /// </summary>
        private Action<object>                                                                           connectCalled;
        private SdkAction<string, object>                                                                connectWithApnCalled;
        private SdkAction<IJalnetiaProfile, object>                                                          connectWithProfileCalled;
        private Action<object>                                                                           disconnectCalled;
        private Action<object>                                                                           queryAvailableNetworksCalled;
        private SdkAction<JalnetiaOperatorSelectionMode, string, object>                                     selectOperatorCalled;
        private SdkAction<JalnetiaRadioAccessPreference, object>                                             setSelectedRadioAccessPreferenceCalled;
        private SdkAction<bool, object>                                                                  setSoftwareEnabledCalled;

        /// <summary>
        /// Explicit accessors update connectCalled without a lock; the seven events below repeat
        /// this same pattern, each on its own field.
        /// </summary>
        internal event Action<object> ConnectCalled
        {
            // Optimistic update: read the current list, build a combined list from it, and publish
            // that only if the field still holds what was read.
            add
            {
                Action<object> handler = connectCalled;

                Action<object> assumption;

                // Each failed pass retries with the value CompareExchange found, so a concurrent
                // add or remove is not overwritten. For example, if two handlers are added at
                // once, one swap fails; its loop rereads a list that already contains the other
                // handler, and both end up subscribed.
                do
                {
                    assumption = handler;

                    // Delegate.Combine returns value itself when assumption is null and otherwise
                    // builds a new list. The published list is never modified in place, which is
                    // what lets the compare-and-swap detect changes.
                    Action<object> combination = (Action<object>) Delegate.Combine(assumption, value);

                    // CompareExchange writes combination only if connectCalled still equals
                    // assumption, and it returns what the field held before. The casts to object
                    // in the loop condition force a reference comparison, since delegate equality
                    // would treat two distinct lists holding the same handlers as equal.
                    handler = Interlocked.CompareExchange(ref connectCalled, combination, assumption);
                }
                while ((object)handler != (object)assumption);
            }
            // Mirror of add. Delegate.Remove drops the last occurrence of value and returns null
            // once the list is empty. If value is not subscribed, it returns the same list and the
            // swap just republishes that instance.
            remove
            {
                Action<object> handler = connectCalled;

                Action<object> assumption;

                do
                {
                    assumption = handler;

                    Action<object> removal = (Action<object>) Delegate.Remove(assumption, value);

                    handler = Interlocked.CompareExchange(ref connectCalled, removal, assumption);
                }
                while ((object)handler != (object)assumption);
            }
        }

        /// <summary>
        /// Same lock-free add/remove loop on connectWithApnCalled; the matching request packs its
        /// arguments as APN, then state.
        /// </summary>
        internal event SdkAction<string, object> ConnectWithApnCalled
        {
            add
            {
                SdkAction<string, object> handler = connectWithApnCalled;

                SdkAction<string, object> assumption;

                do
                {
                    assumption = handler;

                    SdkAction<string, object> combination = (SdkAction<string, object>)Delegate.Combine(assumption, value);

                    handler = Interlocked.CompareExchange(ref connectWithApnCalled, combination, assumption);
                }
                while ((object)handler != (object)assumption);
            }
            remove
            {
                SdkAction<string, object> handler = connectWithApnCalled;

                SdkAction<string, object> assumption;

                do
                {
                    assumption = handler;

                    SdkAction<string, object> removal = (SdkAction<string, object>)Delegate.Remove(assumption, value);

                    handler = Interlocked.CompareExchange(ref connectWithApnCalled, removal, assumption);
                }
                while ((object)handler != (object)assumption);
            }
        }

        /// <summary>
        /// Same loop on connectWithProfileCalled, for connects that carry an IJalnetiaProfile.
        /// </summary>
        internal event SdkAction<IJalnetiaProfile, object> ConnectWithProfileCalled
        {
            add
            {
                SdkAction<IJalnetiaProfile, object> handler = connectWithProfileCalled;

                SdkAction<IJalnetiaProfile, object> assumption;

                do
                {
                    assumption = handler;

                    SdkAction<IJalnetiaProfile, object> combination = (SdkAction<IJalnetiaProfile, object>)Delegate.Combine(assumption, value);

                    handler = Interlocked.CompareExchange(ref connectWithProfileCalled, combination, assumption);
                }
                while ((object)handler != (object)assumption);
            }
            remove
            {
                SdkAction<IJalnetiaProfile, object> handler = connectWithProfileCalled;

                SdkAction<IJalnetiaProfile, object> assumption;

                do
                {
                    assumption = handler;

                    SdkAction<IJalnetiaProfile, object> removal = (SdkAction<IJalnetiaProfile, object>)Delegate.Remove(assumption, value);

                    handler = Interlocked.CompareExchange(ref connectWithProfileCalled, removal, assumption);
                }
                while ((object)handler != (object)assumption);
            }
        }

        /// <summary>
        /// Same loop on disconnectCalled, whose request passes only the caller's state.
        /// </summary>
        internal event Action<object> DisconnectCalled
        {
            add
            {
                Action<object> handler = disconnectCalled;

                Action<object> assumption;

                do
                {
                    assumption = handler;

                    Action<object> combination = (Action<object>)Delegate.Combine(assumption, value);

                    handler = Interlocked.CompareExchange(ref disconnectCalled, combination, assumption);
                }
                while ((object)handler != (object)assumption);
            }
            remove
            {
                Action<object> handler = disconnectCalled;

                Action<object> assumption;

                do
                {
                    assumption = handler;

                    Action<object> removal = (Action<object>)Delegate.Remove(assumption, value);

                    handler = Interlocked.CompareExchange(ref disconnectCalled, removal, assumption);
                }
                while ((object)handler != (object)assumption);
            }
        }

        /// <summary>
        /// Same loop on queryAvailableNetworksCalled, whose request also passes only the state.
        /// </summary>
        internal event Action<object> QueryAvailableNetworksCalled
        {
            add
            {
                Action<object> handler = queryAvailableNetworksCalled;

                Action<object> assumption;

                do
                {
                    assumption = handler;

                    Action<object> combination = (Action<object>)Delegate.Combine(assumption, value);

                    handler = Interlocked.CompareExchange(ref queryAvailableNetworksCalled, combination, assumption);
                }
                while ((object)handler != (object)assumption);
            }
            remove
            {
                Action<object> handler = queryAvailableNetworksCalled;

                Action<object> assumption;

                do
                {
                    assumption = handler;

                    Action<object> removal = (Action<object>)Delegate.Remove(assumption, value);

                    handler = Interlocked.CompareExchange(ref queryAvailableNetworksCalled, removal, assumption);
                }
                while ((object)handler != (object)assumption);
            }
        }

        /// <summary>
        /// Same loop on selectOperatorCalled, whose request passes three arguments: mode, PLMN and
        /// state.
        /// </summary>
        internal event SdkAction<JalnetiaOperatorSelectionMode, string, object> SelectOperatorCalled
        {
            add
            {
                SdkAction<JalnetiaOperatorSelectionMode, string, object> handler = selectOperatorCalled;

                SdkAction<JalnetiaOperatorSelectionMode, string, object> assumption;

                do
                {
                    assumption = handler;

                    SdkAction<JalnetiaOperatorSelectionMode, string, object> combination = (SdkAction<JalnetiaOperatorSelectionMode, string, object>)Delegate.Combine(assumption, value);

                    handler = Interlocked.CompareExchange(ref selectOperatorCalled, combination, assumption);
                }
                while ((object)handler != (object)assumption);
            }
            remove
            {
                SdkAction<JalnetiaOperatorSelectionMode, string, object> handler = selectOperatorCalled;

                SdkAction<JalnetiaOperatorSelectionMode, string, object> assumption;

                do
                {
                    assumption = handler;

                    SdkAction<JalnetiaOperatorSelectionMode, string, object> removal = (SdkAction<JalnetiaOperatorSelectionMode, string, object>)Delegate.Remove(assumption, value);

                    handler = Interlocked.CompareExchange(ref selectOperatorCalled, removal, assumption);
                }
                while ((object)handler != (object)assumption);
            }
        }

        /// <summary>
        /// Same loop on setSelectedRadioAccessPreferenceCalled.
        /// </summary>
        internal event SdkAction<JalnetiaRadioAccessPreference, object> SetSelectedRadioAccessPreferenceCalled
        {
            add
            {
                SdkAction<JalnetiaRadioAccessPreference, object> handler = setSelectedRadioAccessPreferenceCalled;

                SdkAction<JalnetiaRadioAccessPreference, object> assumption;

                do
                {
                    assumption = handler;

                    SdkAction<JalnetiaRadioAccessPreference, object> combination = (SdkAction<JalnetiaRadioAccessPreference, object>)Delegate.Combine(assumption, value);

                    handler = Interlocked.CompareExchange(ref setSelectedRadioAccessPreferenceCalled, combination, assumption);
                }
                while ((object)handler != (object)assumption);
            }
            remove
            {
                SdkAction<JalnetiaRadioAccessPreference, object> handler = setSelectedRadioAccessPreferenceCalled;

                SdkAction<JalnetiaRadioAccessPreference, object> assumption;

                do
                {
                    assumption = handler;

                    SdkAction<JalnetiaRadioAccessPreference, object> removal = (SdkAction<JalnetiaRadioAccessPreference, object>)Delegate.Remove(assumption, value);

                    handler = Interlocked.CompareExchange(ref setSelectedRadioAccessPreferenceCalled, removal, assumption);
                }
                while ((object)handler != (object)assumption);
            }
        }

        /// <summary>
        /// Same loop on setSoftwareEnabledCalled, whose request passes the enable flag and the
        /// state.
        /// </summary>
        internal event SdkAction<bool, object> SetSoftwareEnabledCalled
        {
            add
            {
                SdkAction<bool, object> handler = setSoftwareEnabledCalled;

                SdkAction<bool, object> assumption;

                do
                {
                    assumption = handler;

                    SdkAction<bool, object> combination = (SdkAction<bool, object>)Delegate.Combine(assumption, value);

                    handler = Interlocked.CompareExchange(ref setSoftwareEnabledCalled, combination, assumption);
                }
                while ((object)handler != (object)assumption);
            }
            remove
            {
                SdkAction<bool, object> handler = setSoftwareEnabledCalled;

                SdkAction<bool, object> assumption;

                do
                {
                    assumption = handler;

                    SdkAction<bool, object> removal = (SdkAction<bool, object>)Delegate.Remove(assumption, value);

                    handler = Interlocked.CompareExchange(ref setSoftwareEnabledCalled, removal, assumption);
                }
                while ((object)handler != (object)assumption);
            }
        }

        /// <summary>
        /// Like every request method here, this forwards to a shared helper with a log name, a
        /// FunctionType and the value its delegate field holds at the moment of the call. Handlers
        /// subscribed after this point are not used for this request.
        /// </summary>
        internal void Connect(JalnetiaGsmDevice child, object state)
        {
            FunctionWithState(child, state, "Connect", FunctionType.DeviceConnect, connectCalled);
        }

        /// <summary>
        /// All three Connect overloads log under the name "Connect" and differ only in FunctionType
        /// and delegate field, so their log entries are told apart by the parameters shown.
        /// </summary>
        internal void Connect(JalnetiaGsmDevice child, string apn, object state)
        {
            FunctionWithApnAndState(child, apn, state, "Connect", FunctionType.DeviceConnectWithApn, connectWithApnCalled);
        }

        internal void Connect(JalnetiaGsmDevice child, IJalnetiaProfile profile, object state)
        {
            FunctionWithProfileAndState(child, profile, state, "Connect", FunctionType.DeviceConnectWithProfile, connectWithProfileCalled);
        }

        internal void Disconnect(JalnetiaGsmDevice child, object state)
        {
            FunctionWithState(child, state, "Disconnect", FunctionType.DeviceDisconnect, disconnectCalled);
        }

        internal void QueryAvailableNetworks(JalnetiaGsmDevice child, object state)
        {
            FunctionWithState(child, state, "QueryAvailableNetworks", FunctionType.DeviceQueryAvailableNetworks, queryAvailableNetworksCalled);
        }

        /// <summary>
        /// mode and plmn are forwarded unchanged; they are validated only inside
        /// FunctionWithModeAndPlmnAndState.
        /// </summary>
        internal void SelectOperator(JalnetiaGsmDevice child, JalnetiaOperatorSelectionMode mode, string plmn, object state)
        {
            FunctionWithModeAndPlmnAndState(child, mode, plmn, state, "SelectOperator", FunctionType.DeviceSelectOperator, selectOperatorCalled);
        }

        internal void SetSelectedRadioAccessPreference(JalnetiaGsmDevice child, JalnetiaRadioAccessPreference ratPreference, object state)
        {
            FunctionWithRatPreferenceAndState(child, ratPreference, state, "SetSelectedRadioAccessPreference", FunctionType.DeviceSetSelectedRadioAccessPreference, setSelectedRadioAccessPreferenceCalled);
        }

        internal void SetSoftwareEnabled(JalnetiaGsmDevice child, bool enable, object state)
        {
            FunctionWithEnableAndState(child, enable, state, "SetSoftwareEnabled", FunctionType.DeviceSetSoftwareEnabled, setSoftwareEnabledCalled);
        }

        /// <summary>
        /// The Trigger methods are the callback direction. Each picks a helper by the shape of its
        /// data and fixes the CallbackType that the helper's switch handles, so no call made
        /// through them reaches a switch's default branch.
        /// </summary>
        internal void TriggerOnConnect(object state, JalnetiaError error, JalnetiaErrorDescription errorDescription)
        {
            TriggerCallbackWithResult(state, error, errorDescription, "OnConnect", CallbackType.DeviceOnConnect);
        }

        /// <summary>
        /// Disconnect, select-operator and set-software-enabled results carry no error description,
        /// so default(JalnetiaErrorDescription) goes to the shared result helper; only OnConnect
        /// supplies a real one.
        /// </summary>
        internal void TriggerOnDisconnect(object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, default(JalnetiaErrorDescription), "OnDisconnect", CallbackType.DeviceOnDisconnect);
        }

        /// <summary>
        /// Network, phonebook and SIM data arrive as arguments. Registration status, device status,
        /// radio access preference and profiles are instead read from gsmDevice inside their
        /// helpers.
        /// </summary>
        internal void TriggerOnNetwork(JalnetiaNetwork network)
        {
            TriggerCallbackWithNetwork(network, "OnNetwork", CallbackType.DeviceOnNetwork);
        }

        internal void TriggerOnNetworkRegistrationStatus()
        {
            TriggerCallbackWithRegistrationStatus("OnNetworkRegistrationStatus", CallbackType.DeviceOnNetworkRegistrationStatus);
        }

        internal void TriggerOnPhonebook(JalnetiaPhonebook phonebook)
        {
            TriggerCallbackWithPhonebook(phonebook, "OnPhonebook", CallbackType.DeviceOnPhonebook);
        }

        /// <summary>
        /// The raw NetworkDescription items are wrapped one by one before validation, and state
        /// with error becomes the request result.
        /// </summary>
        internal void TriggerOnQueryAvailableNetworks(IEnumerable<NetworkDescription> descriptions, object state, JalnetiaError error)
        {
            TriggerCallbackWithNetworkListAndResult(descriptions, state, error, "OnQueryAvailableNetworks", CallbackType.DeviceOnQueryAvailableNetworks);
        }

        internal void TriggerOnSelectedRadioAccessPreference(object state, JalnetiaError error)
        {
            TriggerCallbackWithPreferenceAndResult(state, error, "OnSelectedRadioAccessPreference", CallbackType.DeviceOnSelectedRadioAccessPreference);
        }

        internal void TriggerOnSelectOperator(object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, default(JalnetiaErrorDescription), "OnSelectOperator", CallbackType.DeviceOnSelectOperator);
        }

        internal void TriggerOnSetSoftwareEnabled(object state, JalnetiaError error)
        {
            TriggerCallbackWithResult(state, error, default(JalnetiaErrorDescription), "OnSetSoftwareEnabled", CallbackType.DeviceOnSetSoftwareEnabled);
        }

        internal void TriggerOnSim(JalnetiaSim sim)
        {
            TriggerCallbackWithSim(sim, "OnSim", CallbackType.DeviceOnSim);
        }

        internal void TriggerOnStatusChange()
        {
            TriggerCallbackWithStatus("OnStatusChange", CallbackType.DeviceOnStatusChange);
        }

        /// <summary>
        /// The two profile callbacks log as "OnAvailable" and "OnCurrent" under SubModuleName and
        /// attach a tick count read when the helper starts.
        /// </summary>
        internal void TriggerOnAvailableProfiles()
        {
            TriggerCallbackWithProfileList("OnAvailable", CallbackType.ProfilesOnAvailable);
        }

        internal void TriggerOnCurrentProfile()
        {
            TriggerCallbackWithProfile("OnCurrent", CallbackType.ProfilesOnCurrent);
        }

        /// <summary>
        /// Swaps the whole description set under the lock, so GetDescriptions sees either the old
        /// set or the new one. The argument's items are copied, so later changes to the caller's
        /// collection are not seen.
        /// </summary>
        internal void SetDescriptions(IEnumerable<DeviceDescription> deviceDescriptions)
        {
            lock (informationLock)
            {
                // Clearing first means a null argument leaves an empty list rather than the
                // previous descriptions.
                this.deviceDescriptions.Clear();

                if (deviceDescriptions != null)
                {
                    this.deviceDescriptions.AddRange(deviceDescriptions);
                }
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while SetDescriptions
        /// runs on another thread. An empty set yields an empty list, not null.
        /// </summary>
        internal IEnumerable<DeviceDescription> GetDescriptions()
        {
            lock (informationLock)
            {
                return new List<DeviceDescription>(deviceDescriptions);
            }
        }

        /// <summary>
        /// Reconciles the wrapper with the incoming raw device in four cases. No wrapper plus a
        /// device creates one; a wrapper plus null clears it; a wrapper plus a device updates it in
        /// place; no wrapper plus null changes nothing. gsmDevice is assigned first, so every
        /// branch tests the new value.
        /// </summary>
        internal void SetObject(GsmDevice gsmDevice)
        {
            lock (informationLock)
            {
                this.gsmDevice = gsmDevice;

                if (!IsCorrectJalnetiaObject() && this.gsmDevice != null)
                {
                    // The new wrapper is a fresh instance, so any wrapper dropped by an earlier
                    // SetObject(null) still fails IsCorrectChild.
                    jalnetiaGsmDevice = new JalnetiaGsmDevice(parent, this.gsmDevice);
                }
                else if (IsCorrectJalnetiaObject() && this.gsmDevice == null)
                {
                    // Once the wrapper is dropped, IsCorrectChild rejects the old instance, so its
                    // later requests are logged as invalid and not dispatched.
                    jalnetiaGsmDevice = null;
                }
                else if (this.gsmDevice != null)
                {
                    // Updating in place keeps the same wrapper instance, so a caller holding it
                    // keeps passing the child check across device updates.
                    jalnetiaGsmDevice.Update(this.gsmDevice);
                }
            }
        }

        /// <summary>
        /// Returns null before the first device arrives and after SetObject(null).
        /// </summary>
        internal JalnetiaGsmDevice GetObject()
        {
            lock (informationLock)
            {
                return jalnetiaGsmDevice;
            }
        }

        /// <summary>
        /// Locked form of IsCorrectChild for callers outside this class; the answer can change as
        /// soon as the lock is released.
        /// </summary>
        internal bool IsCorrectObject(JalnetiaGsmDevice child)
        {
            lock (informationLock)
            {
                return IsCorrectChild(child);
            }
        }

        /// <summary>
        /// The caller must hold informationLock. This returns true whenever a wrapper exists,
        /// whatever gsmDevice holds.
        /// </summary>
        private bool IsCorrectJalnetiaObject()
        {
            return jalnetiaGsmDevice != null;
        }

        /// <summary>
        /// Needed by the callbacks that read from gsmDevice and deliver to jalnetiaGsmDevice. With
        /// SetObject's branches both fields are set or both are null, and this checks each one.
        /// </summary>
        private bool IsCorrectJalnetiaObjectAndInfoExists()
        {
            return IsCorrectJalnetiaObject() && gsmDevice != null;
        }

        /// <summary>
        /// A null child and a missing wrapper both fail, so a request is accepted only from the
        /// wrapper currently held. For example, a wrapper obtained before SetObject(null) fails
        /// even after a later device creates a new wrapper.
        /// </summary>
        private bool IsCorrectChild(JalnetiaGsmDevice child)
        {
            if (child == null || !IsCorrectJalnetiaObject())
                return false;

            return (jalnetiaGsmDevice == child);
        }

        /// <summary>
        /// Shared path for requests whose only argument is state. The caller is checked under the
        /// lock, and the lock is released before logging, parameter checks and dispatch, so none of
        /// those steps run with informationLock held.
        /// </summary>
        private void FunctionWithState(JalnetiaGsmDevice child, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                // A rejected caller produces only a log entry; no parameters are logged or checked
                // and nothing is dispatched.
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);

                    return;
                }
            }

            // Logging comes before the checks, so the values as passed are recorded whatever
            // FunctionParameterChecker then decides.
            string stateString = SdkConvert.StateToString(state);

            ParentFunctions.LogParameters(ModuleName, functionName, "state={0}", stateString);

            FunctionParameterChecker.CheckState(state);

            // Arguments go into an object array in the order of the delegate's parameters; here
            // the single element is state, matching Action<object>.
            ParentFunctions.PerformThreadOperation(functionType, threadFunction, new object[] {state});
        }

        /// <summary>
        /// Same flow as FunctionWithState, with apn added to the log line, the checks and the
        /// argument array.
        /// </summary>
        private void FunctionWithApnAndState(JalnetiaGsmDevice child, string apn, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);

                    return;
                }
            }

            string stateString = SdkConvert.StateToString(state);
            
            ParentFunctions.LogParameters(ModuleName, functionName, "apn={0}; state={1}", apn, stateString);

            FunctionParameterChecker.CheckState(state);
            // State is checked before the APN; every request helper here checks state first.
            FunctionParameterChecker.CheckApn(apn);
            
            // apn precedes state, matching SdkAction<string, object>.
            ParentFunctions.PerformThreadOperation(functionType, threadFunction, new object[] {apn, state});
        }

        /// <summary>
        /// Same flow for a profile; SdkConvert.ToString formats the profile for the log before
        /// CheckProfile runs.
        /// </summary>
        private void FunctionWithProfileAndState(JalnetiaGsmDevice child, IJalnetiaProfile profile, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);

                    return;
                }
            }

            string profileString = SdkConvert.ToString(profile);
            string stateString   = SdkConvert.StateToString(state);
            
            ParentFunctions.LogParameters(ModuleName, functionName, "profile={0}; state={1}", profileString, stateString);

            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckProfile(profile);
            
            // The order here is profile, then state, matching SdkAction<IJalnetiaProfile, object>.
            ParentFunctions.PerformThreadOperation(functionType, threadFunction, new object[] {profile, state});
        }

        /// <summary>
        /// Same flow for an operator selection mode and a PLMN, each checked after state in that
        /// order.
        /// </summary>
        private void FunctionWithModeAndPlmnAndState(JalnetiaGsmDevice child, JalnetiaOperatorSelectionMode mode, string plmn, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);

                    return;
                }
            }

            string stateString = SdkConvert.StateToString(state);
            
            ParentFunctions.LogParameters(ModuleName, functionName, "mode={0}; plmn={1}; state={2}", mode, plmn, stateString);

            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckSelectionMode(mode);
            FunctionParameterChecker.CheckPlmn(plmn);
            
            // The order here is mode, plmn, then state, matching
            // SdkAction<JalnetiaOperatorSelectionMode, string, object>.
            ParentFunctions.PerformThreadOperation(functionType, threadFunction, new object[] {mode, plmn, state});
        }

        /// <summary>
        /// Same flow for a radio access preference, which is logged as passed and checked after
        /// state.
        /// </summary>
        private void FunctionWithRatPreferenceAndState(JalnetiaGsmDevice child, JalnetiaRadioAccessPreference ratPreference, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);

                    return;
                }
            }

            string stateString = SdkConvert.StateToString(state);
            
            ParentFunctions.LogParameters(ModuleName, functionName, "ratPreference={0}; state={1}", ratPreference, stateString);

            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckRatPreference(ratPreference);
            
            // The order here is ratPreference, then state, matching
            // SdkAction<JalnetiaRadioAccessPreference, object>.
            ParentFunctions.PerformThreadOperation(functionType, threadFunction, new object[] {ratPreference, state});
        }

        /// <summary>
        /// Same flow for a bool flag, which is logged and checked like the other parameters.
        /// </summary>
        private void FunctionWithEnableAndState(JalnetiaGsmDevice child, bool enable, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock (informationLock)
            {
                if (!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);

                    return;
                }
            }

            string stateString = SdkConvert.StateToString(state);
            
            ParentFunctions.LogParameters(ModuleName, functionName, "enable={0}; state={1}", enable, stateString);

            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckEnable(enable);
            
            // enable precedes state, matching SdkAction<bool, object>.
            ParentFunctions.PerformThreadOperation(functionType, threadFunction, new object[] {enable, state});
        }

        /// <summary>
        /// This path reads the wrapper under the lock, and a callback with no wrapper held is logged
        /// and dropped. An invalid result is dropped without logging.
        /// </summary>
        private void TriggerCallbackWithResult(object state, JalnetiaError error, JalnetiaErrorDescription errorDescription, string functionName, CallbackType callbackType)
        {
            // The caller's state, the error and its description are bundled first, because
            // CallbackParameterChecker judges the combined result rather than each part.
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, error, errorDescription);

            bool resultCorrect = CallbackParameterChecker.IsCorrectRequestResult(result);

            if (!resultCorrect)
                return;

            string resultString = SdkConvert.ToString(result);
            
            ParentFunctions.LogParameters(ModuleName, functionName, "result={0}", resultString);

            // The wrapper reference is copied under the lock and used after release, so delivery
            // runs without informationLock held, unlike the state-reading helpers below. If
            // SetObject replaces the wrapper after the copy, the copied wrapper still receives
            // this result.
            JalnetiaGsmDevice device;

            lock (informationLock)
            {
                device = jalnetiaGsmDevice;
            }

            if (device == null)
            {
                ParentFunctions.LogInvalidObject(ModuleName, functionName);

                return;
            }

            // Four result callbacks share this helper, and the switch maps each CallbackType to
            // its wrapper method. For example, DeviceOnSelectOperator from TriggerOnSelectOperator
            // goes to device.TriggerOnSelectOperator.
            switch (callbackType)
            {
                case CallbackType.DeviceOnConnect:
                    device.TriggerOnConnect(result);
                    break;

                case CallbackType.DeviceOnDisconnect:
                    device.TriggerOnDisconnect(result);
                    break;

                case CallbackType.DeviceOnSelectOperator:
                    device.TriggerOnSelectOperator(result);
                    break;

                case CallbackType.DeviceOnSetSoftwareEnabled:
                    device.TriggerOnSetSoftwareEnabled(result);
                    break;

                default:
                    ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                    break;
            };
        }

        /// <summary>
        /// Validates the network first and returns without logging if the check fails, then logs it
        /// and forwards it to the held wrapper.
        /// </summary>
        private void TriggerCallbackWithNetwork(JalnetiaNetwork network, string functionName, CallbackType callbackType)
        {
            bool networkCorrect = CallbackParameterChecker.IsCorrectNetwork(network);

            if (!networkCorrect)
                return;

            string networkString = SdkConvert.ToString(network);
            
            ParentFunctions.LogParameters(ModuleName, functionName, "network={0}", networkString);

            // Only DeviceOnNetwork is handled; any other type is logged as invalid and nothing is
            // delivered.
            switch(callbackType)
            {
                case CallbackType.DeviceOnNetwork:
                    jalnetiaGsmDevice.TriggerOnNetwork(network);
                    break;

                default:
                    ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                    break;
            };
        }

        /// <summary>
        /// Takes no data from the caller: the status is read from gsmDevice, so the value delivered
        /// is whatever the last SetObject stored.
        /// </summary>
        private void TriggerCallbackWithRegistrationStatus(string functionName, CallbackType callbackType)
        {
            lock (informationLock)
            {
                // Both fields are needed here, since the value comes from gsmDevice and goes to
                // jalnetiaGsmDevice.
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);

                    return;
                }

                // Reading, validation, logging and delivery all happen inside the lock, so
                // SetObject cannot swap gsmDevice or the wrapper between reading the status and
                // handing it on. The wrapper's trigger method therefore runs with the lock held.
                JalnetiaNetworkRegistrationStatus registrationStatus = gsmDevice.NetworkRegistrationStatus;

                bool statusCorrect = CallbackParameterChecker.IsCorrectStatus(registrationStatus);

                if (!statusCorrect)
                    return;

                ParentFunctions.LogParameters(ModuleName, functionName, "status={0}", registrationStatus);

                switch(callbackType)
                {
                    case CallbackType.DeviceOnNetworkRegistrationStatus:
                        jalnetiaGsmDevice.TriggerOnNetworkRegistrationStatus(registrationStatus);
                        break;

                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                };
            }
        }

        /// <summary>
        /// Same validate, log and forward sequence as the network helper, for a phonebook supplied
        /// by the caller.
        /// </summary>
        private void TriggerCallbackWithPhonebook(JalnetiaPhonebook phonebook, string functionName, CallbackType callbackType)
        {
            bool phonebookCorrect = CallbackParameterChecker.IsCorrectPhonebook(phonebook);

            if (!phonebookCorrect)
                return;

            string phonebookString = SdkConvert.ToString(phonebook);
            
            ParentFunctions.LogParameters(ModuleName, functionName, "phonebook={0}", phonebookString);

            switch(callbackType)
            {
                case CallbackType.DeviceOnPhonebook:
                    jalnetiaGsmDevice.TriggerOnPhonebook(phonebook);
                    break;

                default:
                    ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                    break;
            };
        }
        
        /// <summary>
        /// Builds the wrapper-facing list before validation. Each NetworkDescription is wrapped in
        /// a JalnetiaNetworkDescription in enumeration order; for example, three raw entries give a
        /// three-item list in the same order.
        /// </summary>
        private void TriggerCallbackWithNetworkListAndResult(IEnumerable<NetworkDescription> networkList, object state, JalnetiaError error, string functionName, CallbackType callbackType)
        {
            List<IJalnetiaNetworkDescription> jalnetiaNetworkList = new List<IJalnetiaNetworkDescription>();

            foreach (NetworkDescription networkDescription in networkList)
            {
                JalnetiaNetworkDescription jalnetiaNetworkDescription = new JalnetiaNetworkDescription(networkDescription);

                jalnetiaNetworkList.Add(jalnetiaNetworkDescription);
            }

            JalnetiaRequestResult result = new JalnetiaRequestResult(state, error);
            
            // Both the list and the result must pass. The && skips the result check when the list
            // fails, and either failure returns without logging.
            bool resultCorrect = CallbackParameterChecker.IsCorrectNetworkDescriptionList(jalnetiaNetworkList) && CallbackParameterChecker.IsCorrectRequestResult(result);

            if (!resultCorrect)
                return;
            
            string jalnetiaNetworkListString = SdkConvert.ToString(jalnetiaNetworkList);
            string resultString = SdkConvert.ToString(result);
            
            ParentFunctions.LogParameters(ModuleName, functionName, "networkInfoList={0}; result={1}", jalnetiaNetworkListString, resultString);
            
            switch(callbackType)
            {
                case CallbackType.DeviceOnQueryAvailableNetworks:
                    // The list and the result are delivered together in a single call to the
                    // wrapper.
                    jalnetiaGsmDevice.TriggerOnQueryAvailableNetworks(jalnetiaNetworkList, result);
                    break;

                default:
                    ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                    break;
            };
        }

        /// <summary>
        /// Combines a result from the caller with the radio access preference stored in gsmDevice.
        /// </summary>
        private void TriggerCallbackWithPreferenceAndResult(object state, JalnetiaError error, string functionName, CallbackType callbackType)
        {
            // The result is built before the lock, but it is validated only after the preference
            // has been read, because both are checked together.
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, error);

            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);

                    return;
                }

                // The preference delivered is the one in the last stored GsmDevice, not a value
                // carried by the request that produced this result.
                JalnetiaRadioAccessPreference preference = gsmDevice.SelectedRadioAccessPreference;

                bool resultCorrect = CallbackParameterChecker.IsCorrectRequestResult(result) && CallbackParameterChecker.IsCorrectRatPreference(preference);

                if (!resultCorrect)
                    return;

                string resultString = SdkConvert.ToString(result);
                
            ParentFunctions.LogParameters(ModuleName, functionName, "preference={0}; result={1}", preference, resultString);

                switch (callbackType)
                {
                    case CallbackType.DeviceOnSelectedRadioAccessPreference:
                        jalnetiaGsmDevice.TriggerOnSelectedRadioAccessPreference(preference, result);
                        break;

                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                };
            }
        }

        /// <summary>
        /// Same validate, log and forward sequence as the network helper, for SIM data supplied by
        /// the caller.
        /// </summary>
        private void TriggerCallbackWithSim(JalnetiaSim sim, string functionName, CallbackType callbackType)
        {
            bool simCorrect = CallbackParameterChecker.IsCorrectSim(sim);

            if (!simCorrect)
                return;

            string simString = SdkConvert.ToString(sim);
            
            ParentFunctions.LogParameters(ModuleName, functionName, "sim={0}", simString);

            switch(callbackType)
            {
                case CallbackType.DeviceOnSim:
                    jalnetiaGsmDevice.TriggerOnSim(sim);
                    break;

                default:
                    ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                    break;
            };
        }

        /// <summary>
        /// Device-status counterpart of the registration-status helper: same lock scope, with
        /// gsmDevice.Status as the value.
        /// </summary>
        private void TriggerCallbackWithStatus(string functionName, CallbackType callbackType)
        {
            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);

                    return;
                }

                JalnetiaDeviceStatus status = gsmDevice.Status;

                bool statusCorrect = CallbackParameterChecker.IsCorrectStatus(status);

                if (!statusCorrect)
                    return;
                    
                ParentFunctions.LogParameters(ModuleName, functionName, "status={0}", status);

                switch (callbackType)
                {
                    case CallbackType.DeviceOnStatusChange:
                        jalnetiaGsmDevice.TriggerOnStatusChange(status);
                        break;

                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                };
            }
        }

        /// <summary>
        /// Ticks are read before entering the lock, so time spent waiting for informationLock does
        /// not move the timestamp. They are validated with AreCorrectTicks alongside the list.
        /// </summary>
        private void TriggerCallbackWithProfileList(string functionName, CallbackType callbackType)
        {
            long ticks = TickProvider.GetTickCount();

            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(SubModuleName, functionName);

                    return;
                }

                // The available profiles are copied into a new List<IJalnetiaProfile>, so the
                // wrapper receives a list separate from gsmDevice's collection; the foreach casts
                // each element to Profile.
                List<IJalnetiaProfile> profileList = new List<IJalnetiaProfile>();

                foreach (Profile profile in gsmDevice.AvailableProfiles)
                {
                    profileList.Add(profile);
                }

                // An empty profile list still goes to IsCorrectProfileList, which decides whether
                // it is acceptable. The ticks check runs only if the list passes.
                bool profileListCorrect = CallbackParameterChecker.IsCorrectProfileList(profileList) && CallbackParameterChecker.AreCorrectTicks(ticks);

                if (!profileListCorrect)
                    return;

                string profileListString = SdkConvert.ToString(profileList);

                ParentFunctions.LogParameters(SubModuleName, functionName, "profileList={0}; ticks={1}", profileListString, ticks);

                switch(callbackType)
                {
                    case CallbackType.ProfilesOnAvailable:
                        jalnetiaGsmDevice.TriggerOnAvailableProfiles(profileList, ticks);
                        break;

                    default:
                        ParentFunctions.LogInvalidCallbackType(SubModuleName, functionName, callbackType);
                        break;
                }
            }
        }

        /// <summary>
        /// Same pattern for the single current profile, read from gsmDevice.CurrentProfile, with
        /// ticks again taken before the lock.
        /// </summary>
        private void TriggerCallbackWithProfile(string functionName, CallbackType callbackType)
        {
            long ticks = TickProvider.GetTickCount();

            lock (informationLock)
            {
                if (!IsCorrectJalnetiaObjectAndInfoExists())
                {
                    ParentFunctions.LogInvalidObject(SubModuleName, functionName);

                    return;
                }

                IJalnetiaProfile profile = gsmDevice.CurrentProfile;

                bool profileCorrect = CallbackParameterChecker.IsCorrectProfile(profile) && CallbackParameterChecker.AreCorrectTicks(ticks);

                if (!profileCorrect)
                    return;

                string profileString = SdkConvert.ToString(profile);

                ParentFunctions.LogParameters(SubModuleName, functionName, "profile={0}; ticks={1}", profileString, ticks);

                switch(callbackType)
                {
                    case CallbackType.ProfilesOnCurrent:
                        jalnetiaGsmDevice.TriggerOnCurrentProfile(profile, ticks);
                        break;

                    default:
                        ParentFunctions.LogInvalidCallbackType(SubModuleName, functionName, callbackType);
                        break;
                }
            }
        }

        /// <summary>
        /// The parent is required because every JalnetiaGsmDevice created in SetObject is built from
        /// it. Both device references start null, so until SetObject receives a device every
        /// request is rejected as an invalid object and the state-reading callbacks log and return.
        /// </summary>
        internal DeviceParent(SdkHandling parent)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            this.parent = parent;
            
            // The lock object and the list are created once and, being readonly, are never
            // replaced, so every lock statement in the class synchronizes on the same object.
            informationLock    = new object();
            deviceDescriptions = new List<DeviceDescription>();
            
            jalnetiaGsmDevice      = null;
            gsmDevice          = null;
        }
    }
}
