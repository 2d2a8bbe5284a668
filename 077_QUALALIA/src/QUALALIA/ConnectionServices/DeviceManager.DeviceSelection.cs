using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Platform;
using Galrotro.DeviceAccess.Internals;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Common;

// Interfaces to WWAN unmanaged dll
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

#pragma warning disable 162

namespace QUALALIA.ConnectionServices
{
    public partial class DeviceManager
    {
        /// <summary>
        /// The device is chosen in this order: the caller's device, the first usable device, the
        /// current device if still present, then the first present and confirmed device. Returns
        /// false when none is found, when the old device is being powered down, or when the port
        /// does not need to change.
        /// </summary>
        internal bool EstablishCurrentDevice(WAN daDev)
        {
            using (var etrace = new Galrotro.LogEngine.Tracer())
            {
            bool isActive = false;
            bool skipNewDevice = false;

            switch (addingWanDevice)
            {
                case AddingState.Adding:
                case AddingState.KnownDeviceInserted:
                case AddingState.NewDeviceNotConfirmed:
                    skipNewDevice = true;
                    break;
            }

            if (skipNewDevice)
            {
                LG.Log(TraceLevel.Info, "ECD: skipNewDevice is true.");
            }

            // Check whether a valid device has been provided as an argument to this method.
            if (daDev != null)
            {
                // While a device addition is in progress, a new device cannot be taken from the
                // caller. It has to be found again through the list search below.
                isActive = daDev.IsPresent && (!skipNewDevice || !daDev.IsNew);

                if (!isActive)
                {
                    if (daDev.IsPresent)
                    {
                        LG.Log(TraceLevel.Info, "New device not confirmed: {0}", daDev.Name);
                    }
                    else
                    {
                        LG.Log(TraceLevel.Info, "Wanted device not present: {0}", daDev.Name);
                    }
                }
                else if (!daDev.IsFresh && daDev.LastIMSI == string.Empty)
                {
                    // A known (non-fresh) device with an empty last IMSI counts as having no SIM.
                    // It is dropped and selection falls through to the list search.
                    LG.Log(TraceLevel.Info, "Wanted device has no SIM; deselect it: {0}", daDev.Name);
                    isActive = false;
                }

                if (isActive)
                {
                    LG.Log(TraceLevel.Info, "Current device was selected from Preference.");
                }
            }

            // Select a new daDev if daDev==null or !active.
            WANs wans = Galrotro.DataAccessor.MisaliaSettings.Profile.Wans;

            // The new-device rule is passed inverted: new devices are allowed only when no
            // addition is pending.
            Galrotro.Data.WANs.FindCriterion filter1 = delegate(Galrotro.Data.WAN dev)
            {
                return IsPresentAndConfirmedAndUsable(dev, !skipNewDevice);
            };
            Galrotro.Data.WANs.FindCriterion filter2 = delegate(Galrotro.Data.WAN dev)
            {
                return IsPresentAndConfirmed(dev, !skipNewDevice);
            };

            if (!isActive)
            {
                daDev = wans.FindFirst(filter1);
                if (daDev != null)
                {
                    isActive = true;
                    LG.Log(TraceLevel.Info, "Select first usable device on WAN list: {0}, {1}", daDev.Name, daDev.ComPort);
                }
            }

            if (!isActive)
            {
                // The current device is preferred over any other unusable one, to avoid switching
                // between devices that are both unusable.
                daDev = wans.Current;
                if (daDev != null && daDev.IsPresent)
                {
					isActive = true;
                    LG.Log(TraceLevel.Info, "The current device is still present but unusable; keep it selected: {0}, {1}", daDev.Name, daDev.ComPort);
                }
            }

            if (!isActive)
            {
                daDev = wans.FindFirst(filter2);
                if (daDev != null && daDev.IsPresent)
                {
                    isActive = true;
                    LG.Log(TraceLevel.Info, "Select first present (but unusable) device on WAN list: {0}, {1}", daDev.Name, daDev.ComPort);
                }
            }

            // Publishing deviceselection change based on current device
            // deselect current dev if active, unless it is to be physically removed.
            if (!isActive)
            {
                LG.Log(TraceLevel.Info, "No active device was found.");

                // Is a PU NDEV present and selected?
                if (CurDev != null)
                {
                    // Raised while CurDev still refers to the outgoing device. The device and SIM
                    // settings are cleared only afterwards.
                    OnDeviceDeselected();
                    CurDev.IsCurrent = false;
                    CurDev = null;
                    if (CurSim != null)
                    {
                        CurSim.IsCurrent = false;
                        CurSim = null;
                    }
                    DevSettings = null;
                    SimSettings = null;
                }

                // Update the status of the WAN connection
                RM.SetWanConState(ResourceManager.ExtState.CardNotDetected);

                if (callbacks != 0)
                {
                    LG.Log(TraceLevel.Info, "We have received CardDetected, but then the device was removed.");
                }

                DeselectComPort();

                // Returns false after setting the CardNotDetected state and deselecting the port,
                // whether or not a device had been current.
                return false;
            }

            var selectedComPort = MWan.SelectedDevice;
            LG.Log(TraceLevel.Info, "selectedComPort is {0}", selectedComPort);

            // If there was a device already selected, but a different one is to be activated,
            // deselect first
            if (CurDev != null && CurDev != daDev && !deselectingOldDev)
            {
                LG.Log(TraceLevel.Info, "CurDev!=null && CurDev!=daDev && !deselectingOldDev");
                // If PowerDownOnDeselect reports a power-down, the method returns false and leaves
                // deselectingOldDev set. The next call then skips this block and goes on to select
                // daDev, and the flag is cleared below.
                CS.OnPermittedWwanOperationsChanged(true);

                // Check if device should be powered down
                deselectingOldDev = PowerDownOnDeselect(false);

                // If the device was powered down, return.
                if (deselectingOldDev)
                {
                    LG.Log(TraceLevel.Info, "deselectingOldDev");
                    return false;
                }
            }

            // Cleared on every path that reaches selection, so a pending power-down only
            // short-circuits one call.
            deselectingOldDev = false;

            // Notify about the change of device-configuration
            if (CurDev != null && CurDev != daDev)
            {
                OnDeviceDeselected();
            };
            LG.Log(TraceLevel.Info, "Raised DeviceDeselected event");

            // Update configuration of current device if the device has been changed
            ResourceManager.ExtState state;
            // Fresh device and SIM settings are created only when the device changes. Reselecting
            // the same device keeps them.
            if (CurDev == null || CurDev != daDev)
            {
                if (CurDev == null)
                {
                    state = ResourceManager.ExtState.CurrentDevice;
                }
                else
                {
                    state = ResourceManager.ExtState.ChangeDevice;
                }

                CurDev = daDev;
                CurDev.IsCurrent = true;
                DevSettings = new DeviceSettings();
                SimSettings = new SimSettings();

                RM.SetWanConState(state);
            }

            LG.Log(TraceLevel.Info, "DEVICE SELECTION: {0}", CurDev.ToString());

            // Update current IMSI
            MobileConnectProfile vp = MisaliaSettings.Profile;

            // Call IFC unconditionally, to preserve behaviour.
            MisaliaSettings.InitializeServiceModules(vp.Sims.Changed);
            LG.Log(TraceLevel.Info, "Initialised Service modules");
            // Cleared only after InitializeServiceModules has received the flag.
            if (vp.Sims.Changed)
            {
                vp.Sims.Changed = false;
            }

            // CurSim is replaced only for a valid IMSI that has a stored SIM; otherwise it is left
            // unchanged.
            if (WAN.IsValidImsi(CurDev.LastIMSI))
            {
                SIM vpSim = vp.Sims[CurDev.LastIMSI];
                LG.Log(TraceLevel.Info, "CurDev.LastIMSI={0}", CurDev.LastIMSI);
                if (vpSim != null)
                {
                    CurSim = vpSim;
                    if (!CurSim.IsCurrent)
                    {
                        CurSim.IsCurrent = true;
                    }
                    LG.Log(TraceLevel.Info, "SIM SELECTION: {0}", CurSim.ToString());
                }
            }

            // Now select the correct comport
            // Check if we have a new port
            bool newPort = daDev.IsNew && AddingWanDevice == AddingState.NewDeviceConfirmed;
            string portWanted = CurDev.ComPort;
            bool updateVdf = false;
            // A newly confirmed device forces the port to be selected again, even if it already
            // appears selected.
            if (newPort)
            {
                updateVdf = true;
            }

            return SelectComPort(selectedComPort, portWanted, updateVdf);
            }
        }

        /// <summary>
        /// checks devices for presence and confirmation
        /// </summary>
        /// <param name="daDev"></param>
        /// <param name="confirmedDeviceAddition"></param>
        /// <returns></returns>

        private bool IsPresentAndConfirmed(Galrotro.Data.WAN daDev, bool confirmedDeviceAddition)
        {
            if (daDev == null) // sometimes we are passed a null pointer. no idea why
                return false;
            if (!daDev.IsPresent)
            {
                LG.Log(TraceLevel.Info, "Device not present; skip it: {0}", daDev.Name);
                return false;
            }

            if (!daDev.IsCurrent && !confirmedDeviceAddition && daDev.IsNew)
            {
                LG.Log(TraceLevel.Info, "New device, but addition not confirmed; skip it: {0}", daDev.Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// checks if device is usable
        /// </summary>
        /// <param name="daDev"></param>
        /// <param name="confirmedDeviceAddition"></param>
        /// <returns></returns>

        private bool IsPresentAndConfirmedAndUsable(Galrotro.Data.WAN daDev, bool confirmedDeviceAddition)
        {
            // check presented confirmed first
            if (!IsPresentAndConfirmed(daDev, confirmedDeviceAddition))
                return false;

            // Skip devices that don't have a SIM yet (for OH DCPM 3.3 devs only).
            if (!daDev.IsFresh && daDev.LastIMSI == string.Empty)
            {
                LG.Log(TraceLevel.Info, "Device without SIM; skip it: {0}", daDev.Name);
                return false;
            }

            // If it's not current then it's still a candidate
            if (!daDev.IsCurrent)
                return true;

            // If the card is usable, make it the selected card.
            // OemUsable and SimUsable cards are not usable.
            if (daDev.ActivityStatus == ActivityMode.OemUsable ||
                daDev.ActivityStatus == ActivityMode.SimUsable)
            {
                LG.Log(TraceLevel.Info, "Device not usable; skip it: {0}", daDev.Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// selects the comport we are using (either a phisical one or SDK)
        /// if there is an entitlement for an SDK port, it will be used
        /// </summary>
        /// <param name="currentPort"></param>
        /// <param name="port"></param>
        /// <param name="force">If set force the port to be selected again,
        /// even though it appears to be already selected.</param>
        /// <returns>True if a valid device was selected, false otherwise.</returns>
        private bool SelectComPort(string currentPort, string port, bool force)
        {
            using (new Galrotro.LogEngine.Tracer("Currentport=" + currentPort + ";NewPort=" + port + ";force=" + force.ToString()))
            {
                Galrotro.Data.WAN current = curDev;

                // Returns false without any side effects when the port is unchanged. True is
                // returned only when MWan.SelectDevice is called directly.
                if (currentPort == port && !force)
                {
                    LG.Log(TraceLevel.Info, "Already on correct port, return.");
                    return false;
                }

                // Any pending operation is abandoned and the deselect event raised before the port
                // changes, on every path below.
                SacAbandon();
                PowerChangeSeen = false;
                OnComPortDeselected();

                if (port.StartsWith("COM"))
                {
                    string device = string.Empty;
                    if (current != null)
                    {
                        if (!string.IsNullOrEmpty(current.Model))
                        {
                            device = current.Model;
                        }
                        else
                        {
                            device = current.Name;
                        }
                    }
                    // Published with the model, or the name when there is no model, or an empty
                    // string when there is no current device.
                    Galrotro.DataAccessor.Customization.Publisher.Publish(Hotspot.WanHotspot, device, device);
                }

                if (currentPort.StartsWith("COM") && (Callbacks & CallbackState.CardUnstable) != 0)
                {
                    NewPort = port;
                    WSDK.Reset(new WanSdk.ResetCallback(SelectComPortOnSdkReset));
                    // When leaving a COM port while the card is flagged unstable, the SDK is reset
                    // first and the new port is selected from the reset callback. False is
                    // returned because no device has been selected yet.
                    return false;
                }

                // If a reset is already in progress, selection is deferred to its callback in the
                // same way.
                if (WSDK.State != SdkState.Resetting)
                {
                    MWan.SelectDevice(port);
                    return true;
                }

                NewPort = port;
                WSDK.Reset(new WanSdk.ResetCallback(SelectComPortOnSdkReset));
                return false;
            }
        }

        private bool SelectComPortOnSdkReset(MWan mwan)
        {
            // NewPort is read only when the reset completes, so a later SelectComPort call made
            // before then changes which port this selects.
            mwan.SelectDevice(NewPort);
            return true;
        }

        internal void DeselectComPort()
        {
            // Does nothing when the deselect port is already selected, because force is false.
            string port = ComPortDeselect;
            SelectComPort(MWan.SelectedDevice, port, false);
        }

        internal void UpdateComPort()
        {
            // To ensure the correct behaviour we do need to issue the SAC_DeselectComPort
            // call before issuing the select call.
            // If we do not MT_DETECT does not behave correctly.
            if (CurDev == null)
            {
                DeselectComPort();
                return;
            }

            string port;
            if (CurDev.ActivityStatus == ActivityMode.OemUsable)
            {
                // Devices in OEM use are given the dedicated OEM port instead of their own.
                port = ComPortInOemUse;
            }
            else
            {
                port = CurDev.ComPort;
            }
            SelectComPort(MWan.SelectedDevice, port, false);
        }

        private SimSecurity GetSimStatus(MWanEvent wanEvent)
        {
            using (new Galrotro.LogEngine.Tracer(wanEvent))
            {
            // Without SimSettings the modem is not queried. The state goes to Error and
            // PinProtected is returned.
            if (SimSettings == null)
            {
                LG.Log(TraceLevel.Warning, "GetSimStatus({0}): SimSettings is null", wanEvent.ToString());
                RM.WanConState = Galrotro.Data.State.Error;
                return SimSecurity.PinProtected;
            }

            if (wanEvent == MWanEvent.SimUnlocked)
            {
                // Previously LockSimRetValue.SIM_UNLOCK, now never happens because we never
                // get SAC_UNLOCK (comes up empty, also in old DM versions).
                unlockAtStartup = false;

                SimSettings.SimLockState = SimLockState.Unlocked;
                RM.SetWanConState(ResourceManager.ExtState.CardUnlocked);
            }

            // Get the current status from the MWAN component, and set the sim state variables
            // in the SmsIfc component accordinly.
            // For SLC & AM, PIN or PUK of properly left empty
            SimStatus simStatusBm = MWan.GetSimStatusBm();
            // Only the first matching request is handled, in the order PUK1, PIN1, PIN2, PUK2,
            // not-supported. A PUK1 request therefore hides any PIN1 bit set at the same time.
            if ((simStatusBm & SimStatus.PUK1Required) != 0)
            {
                // request PUK1
                LG.Log(TraceLevel.Info, "PUK1 request (->GUI)");
                SimSettings.SimLockState = SimLockState.UnlockWithPuk1;
                RM.WanConState = Galrotro.Data.State.Locked;
                RM.AddWanEventType(EventType.AskUserPuk1);
            }
            else if ((simStatusBm & SimStatus.PIN1Required) != 0)
            {
                // request PIN1
                SimSettings.SimLockState = SimLockState.UnlockWithPin1;
                RM.WanConState = Galrotro.Data.State.Locked;
                RM.AddWanEventType(EventType.NoSimOrLocked);
            }
            else if ((simStatusBm & SimStatus.PIN2Required) != 0)
            {
                //request PIN2
                // We should not be asked for PIN2, but if we are, fake
                // a correct answer to make any SIM operations happy
                // and get ourselves back behind the wall.
                if (unlockAtStartup)
                {

                    LG.Log(TraceLevel.Info, "ignore PIN2 request (initial)");

                    // An automatic empty PIN answer is sent only while unlockAtStartup is set.
                    // FakeCardUnlocked(false) afterwards keeps the card reported as locked.
                    MWan.SetPin("", "");
                    LG.Log(TraceLevel.Info, "Returned from MWan.SetPin.");

                    // But keep the card locked for our purposes
                    MWan.FakeCardUnlocked(false);
                }
                else
                {
                    LG.Log(TraceLevel.Info, "ignore PIN2 request ({0})", wanEvent.ToString());
                }
            }
            else if ((simStatusBm & SimStatus.PUK2Required) != 0)
            {
                // At startup the PUK2 request is auto-answered once; clearing ignorePuk2Request
                // stops a repeat. After that, PUK2 goes to the GUI only on a Puk2Required event,
                // and other events just log it.
                if (unlockAtStartup && ignorePuk2Request)
                {
                    LG.Log(TraceLevel.Info, "ignore PUK2 request (first, initial)");

                    MWan.SetPin("", "");
                    LG.Log(TraceLevel.Info, "Returned from MWan.SetPin.");

                    ignorePuk2Request = false;

                    // But keep the card locked for our purposes
                    MWan.FakeCardUnlocked(false);
                }
                else if (wanEvent == MWanEvent.Puk2Required)
                {
                    LG.Log(TraceLevel.Info, "PUK2 request (->GUI)");
                    SimSettings.SimLockState = SimLockState.UnlockWithPuk2;
                    RM.WanConState = Galrotro.Data.State.Locked;
                    RM.AddWanEventType(EventType.AskUserPuk2);
                }
                else
                {
                    LG.Log(TraceLevel.Info, "ignore PUK2 request ({0})", wanEvent.ToString());
                }
            }
            else if ((simStatusBm & SimStatus.PinPukNotSupported) != 0)
            {
                // We should be able to disable this codepath, as we never call SacUnlock*Sim.
                // However, MT_DETECT always gives us SAC_SIM_NOT_COMPATIBLE.
                RM.AddWanEventType(EventType.SimNotSupportedOrNetworkOnly);
                LG.Log(TraceLevel.Warning, "Sim locked, unknown (0x{0})", simStatusBm.ToString("X"));
            }

            // set security
            if ((simStatusBm & SimStatus.SimNetworkLocked) != 0)
            {
                SimSettings.SimSecurity = SimSecurity.NetworkProtected;
            }
            else if ((simStatusBm & SimStatus.CorporateLocked) != 0)
            {
                SimSettings.SimSecurity = SimSecurity.CorporateProtected;
            }
            else if ((simStatusBm & SimStatus.SimPinActive) != 0)
            {
                SimSettings.SimSecurity = SimSecurity.PinProtected;
            }
            else
            {
                SimSettings.SimSecurity = SimSecurity.Unlocked;
            }

            if (CurSim != null)
            {
                CurSim.SimSecurity = SimSettings.SimSecurity;
            }

            // Raised on every call, even when the status did not change.
            RM.AddWanEventType(EventType.SimStatusChanged);
            LG.Log(TraceLevel.Info, "simStatusBm={0}, SimSettings.SimSecurity={1}", simStatusBm.ToString("X"), SimSettings.SimSecurity.ToString());
            return SimSettings.SimSecurity;
            }
        }

        /// <summary>
        /// This method will start the fetch of Available Networks, either automatically after Init,
        /// or triggered from the GUI on the main page. Since the manual trigger from the GUI is made
        /// only on the available networks screen, it is ok to push that to the front.
        /// </summary>
        /// <remarks>Synchronous.</remarks>
        internal void QueryAvailableNetworks(bool retrying)
        {
            LG.Log(TraceLevel.Verbose, "QueryAvailableNetworks: retrying={0}; retryQAO={1}", retrying.ToString(), retryQAO.ToString());

            // enable UTRAN when fetching the list of available operators
            PreferredWanConnection cos = PreferredWanConnection.Unknown;
            // Needs DevSettings and CurDev to be non-null. The preference set through the ref
            // argument is copied onto the current device.
            DevSettings.OpServSel.SetServSelPref(ref cos);
            CurDev.PreferredConnection = cos;
            DevSettings.OpServSel.UseChosenServSelPref(); // initiate use of current server-selector setting

            // Subscribe before clearing the flag and before querying, so a reply that arrives
            // during the query is not missed.
            OperatorInfoReadyAdd();
            operatorInfoReceived = false; // used to detect if info is ready already, when subscription is added

            try
            {
                if (!retrying)
                {
                    retryQAO = 0;
                }
                else if (++retryQAO > 3)
                {
                    OperatorInfoReadyRemove();

                    // Send signal to the GUI that we didn't succeed in getting anything.
                    RM.ViewingAvailableMobile = false;
                    RM.WanEventData.Networks = null;
                    RM.AddWanEventType(EventType.AckQueryAvailableNwFailed);
                    return;
                }

                MWan.QueryAvailableOperators();
            }
            catch (Exception ex)
            {
                LG.Log(TraceLevel.Error, ex, "QueryAvailableNetworks");
                throw;
            }
        }

        /// <summary>
        /// removes a trailing "#n" instance number from the device name (enchanced variants),
        /// otherwise removes a trailing number together with the word before it
        /// and a preceding '-' separator
        /// test cases: 
        ///     Icon 505#1 -> Icon 505
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string MakeFriendlierName(string name)
        {
            // Look for the longest suffix whose characters are all digits, 
            // and then look for a separator char.

            int i = name.Length;

            // If the name does not end in a number then do nothing

            char[] asz = name.ToCharArray();

            // Worked examples. "Icon 505#1" gives "Icon 505". "Modem - Port 3" gives "Modem",
            // because the digits, the word before them and a '-' are all dropped. "Model 7" and
            // "505" both give an empty string. A name ending in ")" is returned unchanged.
            int n = i;

            while (n > 0 && Char.IsDigit(asz[n - 1]))
            {
                n--;
            }

            if (n == i)
            {
                return name;
            }

            // str[n-1] is the last non-digit, if any

            if (n > 0 && asz[n - 1] == '#')
            {
                --n;
                // Only Unicode separator characters such as space are skipped; tabs are not.
                while (n > 0 && Char.IsSeparator(asz[n - 1]))
                {
                    --n;
                }
                // The name is valid.
            }
            else
            {
                while (n > 0 && Char.IsSeparator(asz[n - 1]))
                {
                    --n;
                }

                while (n > 0 && (!Char.IsSeparator(asz[n - 1])))
                {
                    --n;
                }

                while (n > 0 && Char.IsSeparator(asz[n - 1]))
                {
                    --n;
                }

                if (n > 0 && asz[n - 1] == '-')
                {
                    --n;
                    while (n > 0 && Char.IsSeparator(asz[n - 1]))
                    {
                        --n;
                    }
                }
            }

            return name.Substring(0, n);
        }

        /// <summary>
        /// removes comport from device name
        /// (used for replaced dongle detection)
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string StripComPort(string name)
        {
            int i = name.Length;

            char[] asz = name.ToCharArray();

            // If the name ends in ')', look for a "(COMx)" at the end.

            if (i > 0 && asz[i - 1] == ')')
            {
                // "Modem (COM12)" gives "Modem". At least one digit is required, and "(COM" must
                // be in upper case, so "Modem(COM)" is returned unchanged.
                int n = i - 1;

                while (n > 0 && Char.IsDigit(asz[n - 1]))
                {
                    n--;
                }

                if (n < i - 1 && n >= 4 && asz[n - 4] == '(' &&
                    asz[n - 3] == 'C' && asz[n -2] == 'O' && asz[n -1] == 'M')
                {
                    n -= 4;
                    while (n > 0 && Char.IsSeparator(asz[n - 1]))
                    {
                        --n;
                    }
                   return name.Substring(0, n);
                }
            } 
            return name;
        }

        /// <summary>
        /// Returns true if the OBRIDEX device representation and the TT device representation
        /// describe the same device.
        ///
        /// If the names from the speed protocol are (ok)
        ///
        /// ClientDevModel: "GlobeTrotter Max Galrotro"
        ///         Model: "GlobeTrotter Max Vod. "
        ///
        /// Then ModelOption will need to be compared with prefix "GlobeTrotter Max"
        /// Otherwise we will detect a Dongle Die/Resurrection Dance on every boot of the GUI.
        ///
        /// Returns true if they represent the same device.
        /// </summary>
        /// <param name="diDev">OBRIDEX device object.</param>
        /// <param name="daiDev">TT device object.</param>
        /// <returns>True if the two objects represent the same device.</returns>
        private static bool DevicesAreEqual(MDeviceInfo diDev, WAN daiDev)
        {
        	string name = diDev.FriendlyName;
			string ifcName = daiDev.Name;
        	string commPort = diDev.CommPort; // From COM driver registry
            string ifcPort = daiDev.ComPort;
            string hwId = string.Empty;
            string ifcHwId = daiDev.HardwareID;
            if (diDev.HardwareId != null && diDev.HardwareId[0] != null)
            {
                hwId = diDev.HardwareId[0];
            }

            // An empty friendly name never matches.
            if (string.IsNullOrEmpty(name)) 
            {
                return false; // New Dev from MT_DETECT incomplete, dev is not completely registered yet
            }
		
            name = MakeFriendlierName(name);
            ifcName = MakeFriendlierName(ifcName);

            // Empty ports are turned into null so that empty and null compare as equal in the
            // checks below.
            if (commPort == string.Empty)
            {
                commPort = null; // Qualalia FT
            }

            if (ifcPort == string.Empty)
            {
                ifcPort = null; // FT or boot
            }
           
            if (ifcPort == commPort && name.CompareTo(ifcName) == 0)
            {
                return true; // Same "type"
            }

            // Swaps the two sides so that "name" holds the shorter name, the prefix candidate, and
            // "ifcName" the longer one. The hardware ids are swapped along with them so each stays
            // paired with its own name.
            if ((ifcPort == null && commPort != null)
                || (ifcPort == commPort && ifcName.Length < name.Length))
            {
                if (ifcPort != commPort)
                {
                    // The port value moves to ifcPort and commPort becomes null. The prefix check
                    // below then passes on names alone, and because the ports now differ, the
                    // replaced-dongle check also runs.
                    ifcPort = commPort; // Use "value with value", even in partial match, this has to wait for the PN NDEV
                    commPort = null;
                }

                string tmp = ifcName;
                ifcName = name;
                name = tmp;
                tmp = ifcHwId;
                ifcHwId = hwId;
                hwId = tmp;
            }

            if (commPort == null || ifcPort == commPort)
            {
                // Matches when the longer name is the shorter name plus optional whitespace and an
                // optional "(COMn)" with at least one digit. For example, "Modem" against "Modem
                // (COM4)" is equal, but "Modem" against "Modem X" is not.
                if (ifcName.StartsWith(name))
                {
                    int x;
                    for (x = name.Length; x < ifcName.Length && Char.IsWhiteSpace(ifcName, x); ++x) { }

                    string name2 = ifcName.Substring(x);

                    if (name2 == string.Empty)
                    {
                        return true;
                    }
                    if (name2.StartsWith("(COM") && name2.EndsWith(")"))
                    {
                        // Now check its all digits
                        for (x = 4; x < name2.Length - 1 && Char.IsDigit(name2, x); ++x) { }

                        if (x == name2.Length - 1)
                        {
                            return true;
                        }
                    }
                }
            }

            // Replaced dongle check: same name without the COM port and same hardware id.
            if (ifcPort != commPort)
            {
                name = StripComPort(name);
                ifcName = StripComPort (ifcName);
                if (ifcName == name && ifcHwId == hwId)
                {
                    return true;
                } 
            }

            return false;
        }

		internal void DetectAndProbeDevices(ProbeMethod probing, Galrotro.Data.DeviceType dt)
		{
            TraceLevel level = TraceLevel.Info;

            using (new Galrotro.LogEngine.Tracer())
            {
                MDeviceInfoList diList;

                WanResult result;

                // Query room shows that we have spurious failures to detect.
                // Do up to 3 more tries.
                // If we fail, all failures are END_WAN_NO_RESOURCE.

                int loopCount = 3;
                // Up to four attempts in all (one plus three retries), because loopCount is
                // post-decremented from 3 to 0. Only EndWanNoResource is retried; any other
                // result, success included, ends the loop at once.
                do
                {
                    level = TraceLevel.Info;
                    diList = new MDeviceInfoList();
                    result = diList.DetectDevices();
                    TickLastDeviceDetection = Galrotro.Data.Utilities.TickCount;

                    // The trace level is reset on each attempt, so only the final attempt's result
                    // decides the level.
                    if (result != WanResult.ResultOk) level = TraceLevel.Error;

                    LG.Log(level, "DetectDevices: {0}", result.ToString());
                    // Only EndWanNoResource is retried.
                    if (result != WanResult.EndWanNoResource) break;
                } while (loopCount-- > 0);
   
                if (result == WanResult.ResultOk)
                {
                    // FindSupportedDevices is skipped when no devices were detected, but the list
                    // is still passed on as long as the result is ok.
                    if (diList.DeviceCount != 0)
                    {
                        result = diList.FindSupportedDevices();
                        if (result != WanResult.ResultOk) level = TraceLevel.Error;
                        LG.Log(level, "FindSupportedDevices: {0}", result.ToString());
                    }
                }

                if (result == WanResult.ResultOk)
                {
                    UpdateWanDeviceListMDIL(diList, probing, dt);
                }

                diList.Dispose();
            }
        }
    }
}
