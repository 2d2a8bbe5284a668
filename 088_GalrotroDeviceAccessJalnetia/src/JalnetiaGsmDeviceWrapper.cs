/*
 * Passes commands to one attached GSM device and relays that device's events through the wrapper's
 * own static events. Setting AttachedGsmDevice unhooks the internal handlers from the previous
 * device and hooks them onto the new one. The setter holds the same lock that every command method
 * takes, so a command and a device swap cannot overlap. Each command logs its arguments and runs
 * its FunctionParameterChecker checks before taking the lock. It then checks that a device is
 * attached and calls it. Each internal handler logs its payload, validates it, warns when nothing
 * is subscribed, raises the matching public event through DelegateHandlerProvider.SyncInvoke, and
 * logs and swallows any exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Jalnetia.Contracts;
using Galrotro.DeviceAccess.Jalnetia;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal static class JalnetiaGsmDeviceWrapper
    {
        /// <summary>
        /// Raised only by OnConnectIntern, and only when CallbackParameterChecker accepts the
        /// result; subscribers get the same result object the device passed in.
        /// </summary>
        internal static event Action<IJalnetiaRequestResult> OnConnect;

        internal static event Action<IJalnetiaRequestResult> OnDisconnect;

        internal static event Action<IJalnetiaNetwork> OnNetwork;

        internal static event Action<JalnetiaNetworkRegistrationStatus> OnNetworkRegistrationStatus;

        internal static event Action<IJalnetiaPhonebook> OnPhonebook;

        /// <summary>
        /// Raised with the network list and the request result together, and only when both pass
        /// validation in OnQueryAvailableNetworksIntern.
        /// </summary>
        internal static event Action<IList<IJalnetiaNetworkDescription>, IJalnetiaRequestResult> OnQueryAvailableNetworks;

        /// <summary>
        /// Raised with the preference reported by the device and its request result, and only when
        /// both pass validation.
        /// </summary>
        internal static event Action<JalnetiaRadioAccessPreference, IJalnetiaRequestResult> OnSelectedRadioAccessPreference;

        internal static event Action<IJalnetiaRequestResult> OnOperatorSelection;

        internal static event Action<IJalnetiaRequestResult> OnSetSoftwareEnabled;

        internal static event Action<IJalnetiaSim> OnSim;

        /// <summary>
        /// Carries the device status enum unconverted, after OnStatusChangeIntern has accepted it.
        /// </summary>
        internal static event Action<JalnetiaDeviceStatus> OnStatusChange;

        /// <summary>
        /// Reads and writes of the attached device are serialized with the calls below, all on
        /// jalnetiaGsmDeviceLock.
        /// </summary>
        internal static IJalnetiaGsmDevice AttachedGsmDevice
        {
            get
            {
                lock (jalnetiaGsmDeviceLock)
                {
                    return jalnetiaGsmDevice;
                }
            }
            set
            {
                lock (jalnetiaGsmDeviceLock)
                {
                    // Re-assigning the instance that is already attached returns early. Without
                    // this, the handlers below would be added a second time and each device event
                    // would be relayed twice. The == here compares references, because the
                    // operands are interface-typed.
                    if (jalnetiaGsmDevice != null && value != null && (jalnetiaGsmDevice == value))
                    {
                        return;
                    }
                    // Every handler added further down is removed here before the swap, so the old
                    // device can no longer raise the wrapper's events. An event added to the
                    // subscription list must also be added to this list.
                    if (jalnetiaGsmDevice != null)
                    {
                        jalnetiaGsmDevice.OnConnect -= OnConnectIntern;
                        jalnetiaGsmDevice.OnDisconnect -= OnDisconnectIntern;
                        jalnetiaGsmDevice.OnNetwork -= OnNetworkIntern;
                        jalnetiaGsmDevice.OnNetworkRegistrationStatus -= OnNetworkRegistrationStatusIntern;
                        jalnetiaGsmDevice.OnOperatorSelection -= OnOperatorSelectionIntern;
                        jalnetiaGsmDevice.OnPhonebook -= OnPhonebookIntern;
                        jalnetiaGsmDevice.OnQueryAvailableNetworks -= OnQueryAvailableNetworksIntern;
                        jalnetiaGsmDevice.OnSelectedRadioAccessPreference -= OnSelectedRadioAccessPreferenceIntern;
                        jalnetiaGsmDevice.OnSetSoftwareEnabled -= OnSetSoftwareEnabledIntern;
                        jalnetiaGsmDevice.OnSim -= OnSimIntern;
                        jalnetiaGsmDevice.OnStatusChange -= OnStatusChangeIntern;
                        // The field is cleared before the new value is stored, so it is null for
                        // the rest of this block whenever an old device was attached.
                        jalnetiaGsmDevice = null;
                        logger.Log(TraceLevel.Verbose, "Old IJalnetiaGsmDevice is detached");
                    }
                    // Assigning null detaches the current device and leaves the wrapper empty.
                    // From then on, every call checked by CheckJalnetiaGsmDevice throws until a device
                    // is assigned again.
                    jalnetiaGsmDevice = value;
                    if (jalnetiaGsmDevice == null)
                    {
                        return;
                    }
                    // This subscription list mirrors the removal list above one for one. Both
                    // lists run inside the lock, so a command can never see a device that is only
                    // half hooked up.
                    jalnetiaGsmDevice.OnConnect += OnConnectIntern;
                    jalnetiaGsmDevice.OnDisconnect += OnDisconnectIntern;
                    jalnetiaGsmDevice.OnNetwork += OnNetworkIntern;
                    jalnetiaGsmDevice.OnNetworkRegistrationStatus += OnNetworkRegistrationStatusIntern;
                    jalnetiaGsmDevice.OnOperatorSelection += OnOperatorSelectionIntern;
                    jalnetiaGsmDevice.OnPhonebook += OnPhonebookIntern;
                    jalnetiaGsmDevice.OnQueryAvailableNetworks += OnQueryAvailableNetworksIntern;
                    jalnetiaGsmDevice.OnSelectedRadioAccessPreference += OnSelectedRadioAccessPreferenceIntern;
                    jalnetiaGsmDevice.OnSetSoftwareEnabled += OnSetSoftwareEnabledIntern;
                    jalnetiaGsmDevice.OnSim += OnSimIntern;
                    jalnetiaGsmDevice.OnStatusChange += OnStatusChangeIntern;
                    logger.Log(TraceLevel.Verbose, "New IJalnetiaGsmDevice is attached");
                }
            }
        }


        /// <summary>
        /// Prefix for log entries and for the exception text built in CheckJalnetiaGsmDevice.
        /// </summary>
        private const string ObjectName = "GsmDevice";

        /// <summary>
        /// Reason text appended to the exception when no device is attached.
        /// </summary>
        private const string ObjectIsMissing = "no JALNETIA GSM device";

        /// <summary>
        /// Reason text for the warning logged when a relayed event has no subscribers.
        /// </summary>
        private const string ListenersAreMissing = "no attached listeners";

        /// <summary>
        /// One shared logger for the whole wrapper, created once with the class.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Connectivity_SDK, "JalnetiaSdkWrapper");

        /// <summary>
        /// The single attached device. It is read and written only while holding
        /// jalnetiaGsmDeviceLock, either in the property or in the command methods.
        /// </summary>
        private static IJalnetiaGsmDevice jalnetiaGsmDevice = null;

        /// <summary>
        /// Guards jalnetiaGsmDevice. The event handlers never take it, so relaying events does not
        /// wait on commands or swaps.
        /// </summary>
        private static readonly object jalnetiaGsmDeviceLock = new object();

        /// <summary>
        /// This must be called while holding jalnetiaGsmDeviceLock. The field is read without locking
        /// here, and the device call that follows relies on the field still being the one that was
        /// checked.
        /// </summary>
        private static void CheckJalnetiaGsmDevice(string functionName)
        {
            // Returns quietly when a device is attached; otherwise the caller's device call never
            // runs because of the throw below.
            if (jalnetiaGsmDevice != null)
            {
                return;
            }
            // The message names the failing call, e.g. "GsmDevice.Connect: no JALNETIA GSM device".
            string message = String.Format("{0}.{1}: {2}", ObjectName, functionName, ObjectIsMissing);
            throw new ApplicationException(message);
        }

        /// <summary>
        /// The log entry is written before validation, so calls rejected by
        /// FunctionParameterChecker are still recorded. Argument checks run outside the lock, so
        /// bad arguments fail without waiting on a swap. The lock is held for the whole device
        /// call, so a swap from another thread waits until that call returns.
        /// </summary>
        internal static void Connect(CallState state)
        {
            var callState = SdkConvert.StateToString(state);
            logger.Log(TraceLevel.Info, "{0}.Connect: state={1}", ObjectName, callState);
            FunctionParameterChecker.CheckState(state);
            lock (jalnetiaGsmDeviceLock)
            {
                CheckJalnetiaGsmDevice("Connect");
                jalnetiaGsmDevice.Connect(state);
            }
        }

        /// <summary>
        /// Same sequence as Connect, with the APN also checked after the call state. It calls the
        /// device's Connect overload that takes the APN string.
        /// </summary>
        internal static void ConnectWithApn(string apn, CallState state)
        {
            var callState = SdkConvert.StateToString(state);
            logger.Log(TraceLevel.Info, "{0}.ConnectWithApn: apn={1}; state={2}", ObjectName, apn, callState);
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckApn(apn);
            lock (jalnetiaGsmDeviceLock)
            {
                CheckJalnetiaGsmDevice("ConnectWithApn");
                jalnetiaGsmDevice.Connect(apn, state);
            }
        }

        /// <summary>
        /// The profile is turned into text for the log before CheckProfile runs, so that conversion
        /// sees the profile exactly as passed in. The device's Connect overload is then called with
        /// the profile object itself.
        /// </summary>
        internal static void ConnectWithProfile(IJalnetiaProfile profile, CallState state)
        {
            var pData = SdkConvert.ToString(profile);
            var callState = SdkConvert.StateToString(state);
            logger.Log(TraceLevel.Info, "{0}.ConnectWithProfile: profile={1}; state={2}", ObjectName, pData, callState);
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckProfile(profile);
            lock (jalnetiaGsmDeviceLock)
            {
                CheckJalnetiaGsmDevice("ConnectWithProfile");
                jalnetiaGsmDevice.Connect(profile, state);
            }
        }

        /// <summary>
        /// Follows the same log, check, lock and call order as Connect, and calls the device's
        /// Disconnect method.
        /// </summary>
        internal static void Disconnect(CallState state)
        {
            var callState = SdkConvert.StateToString(state);
            logger.Log(TraceLevel.Info, "{0}.Disconnect: state={1}", ObjectName, callState);
            FunctionParameterChecker.CheckState(state);
            lock (jalnetiaGsmDeviceLock)
            {
                CheckJalnetiaGsmDevice("Disconnect");
                jalnetiaGsmDevice.Disconnect(state);
            }
        }

        /// <summary>
        /// Returns nothing to its caller. Within this wrapper, network lists reach callers only
        /// through OnQueryAvailableNetworksIntern and the public OnQueryAvailableNetworks event.
        /// </summary>
        internal static void QueryAvailableNetworks(CallState state)
        {
            var callState = SdkConvert.StateToString(state);
            logger.Log(TraceLevel.Info, "{0}.QueryAvailableNetworks: state={1}", ObjectName, callState);
            FunctionParameterChecker.CheckState(state);
            lock (jalnetiaGsmDeviceLock)
            {
                CheckJalnetiaGsmDevice("QueryAvailableNetworks");
                jalnetiaGsmDevice.QueryAvailableNetworks(state);
            }
        }

        /// <summary>
        /// The state, the selection mode and the PLMN are checked in that order, all before the
        /// lock is taken. The PLMN string is written to the log as passed, including when it is
        /// then rejected.
        /// </summary>
        internal static void SelectOperator(JalnetiaOperatorSelectionMode mode, string plmn, CallState state)
        {
            var callState = SdkConvert.StateToString(state);
            logger.Log(TraceLevel.Info, "{0}.SelectOperator: mode={1}; plmn={2}; state={3}", ObjectName, mode, plmn, callState);
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckSelectionMode(mode);
            FunctionParameterChecker.CheckPlmn(plmn);
            lock (jalnetiaGsmDeviceLock)
            {
                CheckJalnetiaGsmDevice("SelectOperator");
                jalnetiaGsmDevice.SelectOperator(mode, plmn, state);
            }
        }

        /// <summary>
        /// The preference is checked here on the way out, and again by CallbackParameterChecker
        /// when the device reports it back through OnSelectedRadioAccessPreferenceIntern.
        /// </summary>
        internal static void SetSelectedRadioAccessPreference(JalnetiaRadioAccessPreference ratPreference, CallState state)
        {
            var callState = SdkConvert.StateToString(state);
            logger.Log(TraceLevel.Info, "{0}.SetSelectedRadioAccessPreference: ratPreference={1}; state={2}", ObjectName, ratPreference, callState);
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckRatPreference(ratPreference);
            lock (jalnetiaGsmDeviceLock)
            {
                CheckJalnetiaGsmDevice("SetSelectedRadioAccessPreference");
                jalnetiaGsmDevice.SetSelectedRadioAccessPreference(ratPreference, state);
            }
        }

        /// <summary>
        /// bool.ToString() puts "True" or "False" in the log entry.
        /// </summary>
        internal static void SetSoftwareEnabled(bool enable, CallState state)
        {
            var callState = SdkConvert.StateToString(state);
            logger.Log(TraceLevel.Info, "{0}.SetSoftwareEnabled: enable={1}; state={2}", ObjectName, enable.ToString(), callState);
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckEnable(enable);
            lock (jalnetiaGsmDeviceLock)
            {
                CheckJalnetiaGsmDevice("SetSoftwareEnabled");
                jalnetiaGsmDevice.SetSoftwareEnabled(enable, state);
            }
        }

        /// <summary>
        /// Every handler below follows the same order: convert the payload for logging, log it,
        /// validate it, warn if there are no subscribers, then invoke. Whatever the device passed
        /// is forwarded unchanged.
        /// </summary>
        private static void OnConnectIntern(IJalnetiaRequestResult result)
        {
            try
            {
                var resultData = SdkConvert.ToString(result);
                logger.Log(TraceLevel.Info, "{0}.OnConnectIntern: result={1}", ObjectName, resultData);
                var isOk = CallbackParameterChecker.IsCorrectRequestResult(result);
                // A rejected result stops here, so OnConnect is not raised for it. The only trace
                // left by this method is the Info entry above.
                if (!isOk)
                {
                    return;
                }
                // The missing-subscriber warning does not stop the call below; SyncInvoke is still
                // reached with the current OnConnect value.
                if (OnConnect == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.OnConnectIntern: {1}", ObjectName, ListenersAreMissing);
                }
                DelegateHandlerProvider.SyncInvoke(OnConnect, result);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Same sequence as OnConnectIntern, for the device's disconnect result.
        /// </summary>
        private static void OnDisconnectIntern(IJalnetiaRequestResult result)
        {
            try
            {
                var resultData = SdkConvert.ToString(result);
                logger.Log(TraceLevel.Info, "{0}.OnDisconnectIntern: result={1}", ObjectName, resultData);
                var isOk = CallbackParameterChecker.IsCorrectRequestResult(result);
                if (!isOk)
                {
                    return;
                }
                if (OnDisconnect == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.OnDisconnectIntern: {1}", ObjectName, ListenersAreMissing);
                }
                DelegateHandlerProvider.SyncInvoke(OnDisconnect, result);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Validates the network with IsCorrectNetwork before it is relayed as OnNetwork.
        /// </summary>
        private static void OnNetworkIntern(IJalnetiaNetwork network)
        {
            try
            {
                var networkData = SdkConvert.ToString(network);
                logger.Log(TraceLevel.Info, "{0}.OnNetworkIntern: network={1}", ObjectName, networkData);
                var isOk = CallbackParameterChecker.IsCorrectNetwork(network);
                if (!isOk)
                {
                    return;
                }
                if (OnNetwork == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.OnNetworkIntern: {1}", ObjectName, ListenersAreMissing);
                }
                DelegateHandlerProvider.SyncInvoke(OnNetwork, network);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// The registration status is an enum, so it is logged directly without SdkConvert.
        /// </summary>
        private static void OnNetworkRegistrationStatusIntern(JalnetiaNetworkRegistrationStatus networkRegistrationStatus)
        {
            try
            {
                logger.Log(TraceLevel.Info, "{0}.OnNetworkRegistrationStatusIntern: networkRegistrationStatus={1}",
                  ObjectName, networkRegistrationStatus);
                var isOk = CallbackParameterChecker.IsCorrectStatus(networkRegistrationStatus);
                if (!isOk)
                {
                    return;
                }
                if (OnNetworkRegistrationStatus == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.OnNetworkRegistrationStatusIntern: {1}", ObjectName, ListenersAreMissing);
                }
                // The type argument is spelled out here; the other handlers let it be inferred.
                DelegateHandlerProvider.SyncInvoke<JalnetiaNetworkRegistrationStatus>(OnNetworkRegistrationStatus, networkRegistrationStatus);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Relays the result of a request made through SelectOperator, once IsCorrectRequestResult
        /// accepts it.
        /// </summary>
        private static void OnOperatorSelectionIntern(IJalnetiaRequestResult result)
        {
            try
            {
                var resultData = SdkConvert.ToString(result);
                logger.Log(TraceLevel.Info, "{0}.OnOperatorSelectionIntern: result={1}", ObjectName, resultData);
                var isOk = CallbackParameterChecker.IsCorrectRequestResult(result);
                if (!isOk)
                {
                    return;
                }
                if (OnOperatorSelection == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.OnOperatorSelectionIntern: {1}", ObjectName, ListenersAreMissing);
                }
                DelegateHandlerProvider.SyncInvoke(OnOperatorSelection, result);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Validates the phonebook with IsCorrectPhonebook before it is relayed as OnPhonebook.
        /// </summary>
        private static void OnPhonebookIntern(IJalnetiaPhonebook phonebook)
        {
            try
            {
                var phonebookData = SdkConvert.ToString(phonebook);
                logger.Log(TraceLevel.Info, "{0}.OnPhonebookIntern: phonebook={1}", ObjectName, phonebookData);
                var isOk = CallbackParameterChecker.IsCorrectPhonebook(phonebook);
                if (!isOk)
                {
                    return;
                }
                if (OnPhonebook == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.OnPhonebookIntern: {1}", ObjectName, ListenersAreMissing);
                }
                DelegateHandlerProvider.SyncInvoke(OnPhonebook, phonebook);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private static void OnQueryAvailableNetworksIntern(IList<IJalnetiaNetworkDescription> networkList, IJalnetiaRequestResult result)
        {
            try
            {
                var networkListData = SdkConvert.ToString(networkList);
                var resultData = SdkConvert.ToString(result);
                logger.Log(TraceLevel.Info, "{0}.OnQueryAvailableNetworksIntern: networkList={1}; result={2}", ObjectName, networkListData, resultData);
                // Both parts must pass. Because && short-circuits, the request result is not
                // checked at all when the list is rejected.
                var isOk = CallbackParameterChecker.IsCorrectNetworkDescriptionList(networkList) && CallbackParameterChecker.IsCorrectRequestResult(result);
                if (!isOk)
                {
                    return;
                }
                if (OnQueryAvailableNetworks == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.OnQueryAvailableNetworksIntern: {1}", ObjectName, ListenersAreMissing);
                }
                // The list and the result are passed on together, as the same objects the device
                // delivered.
                DelegateHandlerProvider.SyncInvoke(OnQueryAvailableNetworks, networkList, result);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private static void OnSelectedRadioAccessPreferenceIntern(JalnetiaRadioAccessPreference ratPreference, IJalnetiaRequestResult result)
        {
            try
            {
                var resultData = SdkConvert.ToString(result);
                logger.Log(TraceLevel.Info, "{0}.OnSelectedRadioAccessPreferenceIntern: ratPreference={1}; result={2}",
                  ObjectName, ratPreference, resultData);
                // Same two-part check as for network queries: when the preference is rejected, the
                // request result is never examined.
                var isOk = CallbackParameterChecker.IsCorrectRatPreference(ratPreference) && CallbackParameterChecker.IsCorrectRequestResult(result);
                if (!isOk)
                {
                    return;
                }
                if (OnSelectedRadioAccessPreference == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.OnSelectedRadioAccessPreferenceIntern: {1}", ObjectName, ListenersAreMissing);
                }
                DelegateHandlerProvider.SyncInvoke(OnSelectedRadioAccessPreference, ratPreference, result);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Relays the result of SetSoftwareEnabled after the same request-result check used for
        /// connect and disconnect.
        /// </summary>
        private static void OnSetSoftwareEnabledIntern(IJalnetiaRequestResult result)
        {
            try
            {
                var resultData = SdkConvert.ToString(result);
                logger.Log(TraceLevel.Info, "{0}.OnSetSoftwareEnabledIntern: result={1}", ObjectName, resultData);
                var isOk = CallbackParameterChecker.IsCorrectRequestResult(result);
                if (!isOk)
                {
                    return;
                }
                if (OnSetSoftwareEnabled == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.OnSetSoftwareEnabledIntern: {1}", ObjectName, ListenersAreMissing);
                }
                DelegateHandlerProvider.SyncInvoke(OnSetSoftwareEnabled, result);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Validates the SIM with IsCorrectSim before it is relayed as OnSim.
        /// </summary>
        private static void OnSimIntern(IJalnetiaSim sim)
        {
            try
            {
                var simData = SdkConvert.ToString(sim);
                logger.Log(TraceLevel.Info, "{0}.OnSimIntern: sim={1}", ObjectName, simData);
                var isOk = CallbackParameterChecker.IsCorrectSim(sim);
                if (!isOk)
                {
                    return;
                }
                if (OnSim == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.OnSimIntern: {1}", ObjectName, ListenersAreMissing);
                }
                DelegateHandlerProvider.SyncInvoke(OnSim, sim);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// The device status is an enum, so it is logged as is, like the registration status.
        /// </summary>
        private static void OnStatusChangeIntern(JalnetiaDeviceStatus status)
        {
            try
            {
                logger.Log(TraceLevel.Info, "{0}.OnStatusChangeIntern: status={1}", ObjectName, status);
                // This is the same IsCorrectStatus name as the one used for registration status,
                // called here with JalnetiaDeviceStatus.
                var isOk = CallbackParameterChecker.IsCorrectStatus(status);
                if (!isOk)
                {
                    return;
                }
                if (OnStatusChange == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}.OnStatusChangeIntern: {1}", ObjectName, ListenersAreMissing);
                }
                // Reached only when the status was accepted; the missing-subscriber warning above
                // still lets the invoke run.
                DelegateHandlerProvider.SyncInvoke(OnStatusChange, status);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }
    }
}
