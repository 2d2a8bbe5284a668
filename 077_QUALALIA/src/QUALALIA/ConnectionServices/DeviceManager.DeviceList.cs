/*
 * Reconciles the devices reported by the WAN layer with the WAN list stored in
 * MisaliaSettings.Profile.Wans, which every method here reads or changes. UpdateWanDeviceListMDIL
 * makes three passes: it flags and probes devices, then matches each usable device to a stored WAN
 * to update it or add a new one, then marks stored WANs with no live match as absent. It then
 * calls PreferQualaliaLiteDevice to trim and reorder the list for Lite editions, and
 * UpdateWansShowoffs to recompute the Showoffs flags. UpdateIsShowoff and IsQualaliaLiteSupported
 * share one manufacturer mapping, and the WasShowoffPowered methods turn power changes of curDev
 * into showoff flags. The Sac handlers each call SacCleanup before requesting the next
 * SIM-activation phase.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Windows.Forms;
using Microsoft.Win32;

using Galrotro.Base.Win32;
using Rm = Galrotro.Base.Contracts.MessageID;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.TrafficOptimiser;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Internals;
using Galrotro.ReportingManager;
using Galrotro.LogEngine;
using Galrotro.NtServiceMessaging;
using Galrotro.SettingsManager;
using Galrotro.Platform;

using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;


namespace QUALALIA.ConnectionServices {
    public partial class DeviceManager {

        #region Device List Methods

        // Called by the MWan implementation when a device has been inserted or removed from the system.
        // Updates the list of known devices and chooses the device to use.
        internal void UpdateWanDeviceListMDIL(MDeviceInfoList devInfoList, ProbeMethod probing, DeviceType dt) {

            // The tracer is disposed in the finally block, so its scope covers every exit,
            // including an exception part way through a pass.
            Tracer trc = new Tracer(devInfoList.DeviceCount.ToString() + " devices");
            // Set in the second pass only when a known, non-Integral WAN becomes present again.
            // The finally block reads it, so that device is moved to the top even if a later step
            // throws.
            Guid daCurWanGuid = Guid.Empty; // GUID of the WAN device which we have most recently activated.

            try {

                // Counts the devices still flagged RequiresProbe after the first pass.
                // ProbeDevices is called only when this is nonzero.
                int toProbeCount = 0;

                // if no devices are known yet, probe completely.
                if (MisaliaSettings.Profile.Wans.Count == 0) probing = ProbeMethod.Complete;

                LG.Log(TraceLevel.Info, "Probing method is: {0}", probing.ToString());
                // First pass: it only sets the probe flags (and sometimes Invalid) on the reported
                // devices. The stored WAN list is read here but not changed.
                for (int y = 0 ; y < devInfoList.DeviceCount ; ++y) {

                    MDeviceInfo probeDev = devInfoList[y];

                    string commPort = probeDev.CommPort;
                    // A null CommPort becomes empty so that the later string.Empty comparisons
                    // work. Each of the three loops repeats this step.
                    if (commPort == null) commPort = string.Empty;

                    // If device is invalid or removed, continue to next device, no probing needed.
                    if (probeDev.Invalid || probeDev.Removed) continue;


                    // Supported devices that are not already flagged for probing skip this block
                    // and are not counted.
                    if (!probeDev.Supported || probeDev.RequiresProbe) {

                        // These devices are in the list but they don't appear to be modems
                        // Don't waste any more time on them.
                        if (probeDev.DeviceClass != 0 || string.IsNullOrEmpty(probeDev.FriendlyName)) {
                            // Clearing both flags also means the second pass does not skip these
                            // devices at the RequiresProbe or ExtendedProbe checks; they go on to
                            // be matched like any other.
                            probeDev.RequiresProbe = false;
                            probeDev.ExtendedProbe = false;
                            LG.Log(TraceLevel.Info, "Probing suppressed for non-modem device {0}",
                            probeDev.FriendlyName);
                            continue;
                        }

                        // If the probe has already completed, continue to next
                        // device, no new probing needed.

                        if (probeDev.ProbeCompleted) continue;


                        // With complete probing, an unsupported device is set to be probed.
                        if (probing == ProbeMethod.Complete && !probeDev.Supported)
                            probeDev.RequiresProbe = true;



                        // Are there any known devices which match this Modem? If not
                        // and there are already some known devices then we don't want
                        // to spend the time code trying to identify the unknown device,
                        // so set it to not require probing hence it will be excluded from
                        // the probing list.

                        bool matchFound = false;

                        // Only the first stored WAN that matches is examined. A current WAN
                        // suppresses probing, a supported device keeps its flags, and an
                        // unsupported match is flagged for probing.
                        foreach (WAN daDev in MisaliaSettings.Profile.Wans) {
                            if (DevicesAreEqual(probeDev, daDev)) {

                                matchFound = true;

                                // If curdev is already there, its already known key device.
                                if (daDev.IsCurrent) {
                                    probeDev.RequiresProbe = false;
                                    LG.Log(TraceLevel.Info,
                                        "Suppressed probing of current device {0}",
                                    probeDev.FriendlyName);
                                    break;
                                }

                                // A supported device that matches keeps whatever RequiresProbe
                                // value it arrived with.
                                if (probeDev.Supported) break;

                                probeDev.RequiresProbe = true;
                                break;
                            }
                        }
                        // Under NoEx, a device with no stored match is not probed. If it is also
                        // supported it becomes Invalid, so the second pass skips it and no WAN is
                        // added. Example: an unknown supported modem flagged for probing ends with
                        // RequiresProbe false and Invalid true.
                        if (probing == ProbeMethod.NoEx && !matchFound && probeDev.RequiresProbe) {
                            probeDev.RequiresProbe = false;
                            if (probeDev.Supported) {
                                probeDev.Invalid = true;
                            }
                            LG.Log(TraceLevel.Info,
                            "New device excluded from probing and detection: {0}",
                            probeDev.FriendlyName);
                        }
                        if (!probeDev.Supported) {

                            // The identification entry is looked up by friendly name only while
                            // the device still needs probing. An entry with NoProbeRequired then
                            // cancels the probe.
                            Settings stg = Settings.GetSettings;
                            DeviceIdentification id = null;
                            if (probeDev.RequiresProbe) {
                                id = stg.GetIdentificationEntry(probeDev.FriendlyName);
                            }
                            if (id != null && id.NoProbeRequired) {
                                probeDev.RequiresProbe = false;
                                LG.Log(TraceLevel.Info,
                                "Unsupported device excluded from probing: {0}",
                                    probeDev.FriendlyName);
                            }
                            if (probeDev.RequiresProbe) {
                                LG.Log(TraceLevel.Info,
                                "Unsupported device included in probing: {0}",
                                    probeDev.FriendlyName);
                            }
                        }
                        // Reached only for devices that entered the block above, so supported
                        // devices that were not flagged are never counted.
                        if (probeDev.RequiresProbe) toProbeCount++;
                    }
                }

                // if required, probe the list of devices
                if (toProbeCount != 0) {
                    LG.Log(TraceLevel.Info,
                    "Call ProbeDevices to probe {0} devices",
                    toProbeCount.ToString());
                    // ProbeDevices works on the whole list. Its result only chooses the log level;
                    // the second pass relies on each device's ProbeCompleted and
                    // ExtendedProbeCompleted flags.
                    WanResult probeRes = devInfoList.ProbeDevices();
                    // The detection tick is recorded only when a probe actually ran.
                    TickLastDeviceDetection = Utilities.TickCount;
                    LG.Log(probeRes == WanResult.WanSuccess ? TraceLevel.Info : TraceLevel.Error,
                    "ProbeDevices returns {0}, supported={1}",
                        probeRes.ToString(), devInfoList.SupportedDevices);
                }

                // Examine probe result to determine which devices are new, which
                // are good, which are bad, etc.

                LG.Log(TraceLevel.Info,
                "DevClass\tSupp  Rem\tProbe Compl Ext.Probe\tRim   Dis COM\tName");

                // The showoff flags gather changes from the second and third passes and are passed
                // to UpdateWansShowoffs at the end. disabled is declared outside the loop and is
                // only assigned for supported devices reported disabled.
                bool showoffsAdded = false, showoffsRemoved = false, disabled = false;


                // Second pass: each usable device is matched against the stored WANs. A match
                // updates that WAN; otherwise a new WAN may be added.
                for (int y = 0 ; y < devInfoList.DeviceCount ; ++y) {

                    MDeviceInfo probeDev = devInfoList[y];
                    string commPort = probeDev.CommPort;
                    if (commPort == null) commPort = string.Empty;

                    // The setup API is asked whether a supported device reported as disabled is
                    // really enabled. If it is not, the device is marked Invalid and is skipped
                    // just below.
                    if (probeDev.DeviceDisabled && probeDev.Supported) {
                        disabled = !(SetupapiDll.CliIsDeviceEnabled(
                            probeDev.DeviceInstanceId,
                            probeDev.NicInstanceId));

                        if (disabled) {
                            // probing doesn't work, 'cause it enables.
                            probeDev.Invalid = true;
                        }
                    }

                    // The row lines up under the header logged above. Substring(0, 1) shortens
                    // each boolean to "T" or "F".
                    LG.Log(TraceLevel.Info, probeDev.DeviceClass.ToString().PadRight(11) +
                        probeDev.Supported.ToString().PadRight(6) +
                        probeDev.Removed.ToString().PadRight(6) +
                        probeDev.RequiresProbe.ToString().PadRight(6) +
                        probeDev.ProbeCompleted.ToString().PadRight(6) +
                        probeDev.ExtendedProbe.ToString().PadRight(6) +
                        probeDev.ExtendedProbeCompleted.ToString().PadRight(6) +
                        probeDev.RimProbe.ToString().PadRight(6) +
                    probeDev.DeviceDisabled.ToString().Substring(0, 1) + "/" + disabled.ToString().Substring(0, 1) + " " +
                        commPort.PadRight(6) + probeDev.FriendlyName);


                    // Invalid or removed devices, and devices without a friendly name, are never
                    // matched or added.
                    if (probeDev.Invalid || probeDev.Removed ||
                        string.IsNullOrEmpty(probeDev.FriendlyName)) continue;

                    // An unsupported device that matches a stored WAN removes that WAN, and a
                    // removed showoff is recorded. The break right after Remove ends the
                    // enumeration before the changed list is iterated again.
                    if (!probeDev.Supported) {
                        foreach (WAN probedWanDev in MisaliaSettings.Profile.Wans) {
                            if (DevicesAreEqual(probeDev, probedWanDev)) {
                                if (probedWanDev.IsShowoff == TFU.True)
                                    showoffsRemoved = true;

                                MisaliaSettings.Profile.Wans.Remove(
                                    MisaliaSettings.Profile.Wans[probedWanDev.Id]);
                                LG.Log(TraceLevel.Info, "Unsupported, removed from Wan device list");
                                break;
                            }
                        }
                        // Unsupported devices with no COM port stop here. Those with a port go on
                        // and may be matched or added as a new WAN.
                        if (commPort != string.Empty) continue;
                    }


                    // Devices whose basic or extended probe has not finished are left for a later
                    // call.
                    if (probeDev.RequiresProbe && !probeDev.ProbeCompleted) continue;


                    if (probeDev.ExtendedProbe && !probeDev.ExtendedProbeCompleted) continue;

                    // --- start processing for a new modem device or a modem change.
                    // --- create a new wandev, or modify a known wandev.


                    // each pass through this do nothing other than check if
                    // the device being inspected is already known. 
                    WAN daDev = null; // pointer to wan device item
                    // Holds the matched WAN's presence from before this pass changes it, so that
                    // the !isPresent branch fires only on a transition into presence.
                    bool isPresent = false;

                    // Every path through a match ends in a break, so only the first matching
                    // stored WAN is updated.
                    foreach (WAN daCurWan in MisaliaSettings.Profile.Wans) {
                        if (DevicesAreEqual(probeDev, daCurWan)) {
                            // if showoff is not set, set it appropriately.
                            if (daCurWan.IsShowoff == TFU.Unknown) UpdateIsShowoff(daCurWan);

                            daDev = daCurWan;
                            isPresent = daCurWan.IsPresent;

                            // The WanDeviceDisabled exception is raised once while the device
                            // stays reported disabled but the setup API says it is enabled.
                            // IsRejectedShown blocks repeats and is cleared as soon as that case
                            // no longer holds.
                            if (probeDev.Supported) {
                                // device is somehow Disabled; but QUALALIA isn't.
                                if (probeDev.DeviceDisabled && !disabled && !daCurWan.IsRejectedShown) {
                                    RM.AddException(new QualaliaException(Rm.WanDeviceDisabled));
                                    daCurWan.IsRejectedShown = true;
                                    probeDev.Invalid = true;
                                }
                                else {
                                    daCurWan.IsRejectedShown = false;
                                }
                            }

                            // mark as fresh, if wanDev changed from one to another
                            if (!isPresent) {
                                // A pending add that turns out to be a known device is recorded as
                                // KnownDeviceInserted. The new-device branch below can later move
                                // it on to NewDeviceNotConfirmed.
                                if (AddingWanDevice == AddingState.Adding)
                                    AddingWanDevice = AddingState.KnownDeviceInserted;
                                LG.Log(TraceLevel.Info, "Mark card as fresh: {0}", daCurWan.Name);
                                // IsFresh set here lets the final step of this loop set
                                // ActivityStatus to Okay when the COM port checks fall through to
                                // it.
                                daCurWan.IsFresh = true;

                                if (daCurWan.IsShowoff == TFU.True) {
                                    showoffsAdded = true;
                                    LG.Log(TraceLevel.Info, "--001--");
                                }

                                // Integral devices are never chosen for the move to the top in the
                                // finally block.
                                if (daCurWan.Connectivity != ConnectivityType.Integral)
                                    daCurWanGuid = daCurWan.Id;
                            }

                            // --- Manage ActivityMode state changes.

                            if (daCurWan.Type == DeviceType.Embedded && daCurWan.ComPort == string.Empty &&
                                commPort != string.Empty) {
                                // device was hidden, is now visible
                                daCurWan.ComPort = commPort;
                                // An embedded WAN whose port has appeared takes the port and
                                // ConnOkay, then leaves the loop before the checks for the current
                                // device and for a fresh device.
                                daCurWan.ActivityStatus = ActivityMode.ConnOkay;

                                if (daCurWan.IsShowoff == TFU.Unknown) UpdateIsShowoff(daCurWan);
                                if (daCurWan.IsShowoff == TFU.True) showoffsAdded = true;

                                if (daCurWan.DriverVersion == string.Empty)
                                    LG.Log(TraceLevel.Error, "UpdateWanDeviceListMDIL-2: no DriverVersion");
                                break;

                            }

                            // A current WAN whose port is unchanged, or is not reported, is left
                            // as it is.
                            if (daCurWan.IsCurrent && (commPort == daCurWan.ComPort || commPort == string.Empty))

                            // break if (curDev and ComPort did not change) or, (ComPort not available)
                                break;

                            // Embedded ports appear and disappear at random times;
                            // set it to Empty to force automatic device detection.

                            if (daCurWan.Type == DeviceType.Embedded && commPort == string.Empty) {
                                // An embedded WAN with no reported port loses its stored port and
                                // goes back to Fresh.
                                daCurWan.ComPort = commPort;
                                LG.Log(TraceLevel.Info, "{0} comPort set Empty to force automatic device detection.", daCurWan.Name);
                                daCurWan.ActivityStatus = ActivityMode.Fresh;
                                break;
                            }

                            // if ComPort is available, save it.

                            if (commPort != daCurWan.ComPort && !string.IsNullOrEmpty(commPort))
                                daCurWan.ComPort = commPort;

                            // if dev isn't fresh, break.
                            if (!daCurWan.IsFresh) break;
                            // Reached only by a fresh WAN whose port is present, or was saved just
                            // above.
                            daCurWan.ActivityStatus = ActivityMode.Okay;

                            break;

                        } // found it existing in DeviceMgr
                    } // foreach daDev, in known, existing devices.


                    // --- it wasn't found; it's a totally new device.
                    // if it's supported, or is unsupported but with valid comport, then add it.
                    if (daDev == null) {

                        // A new device's identification entry decides whether it is embedded and
                        // supplies its manufacturer and enable or disable defaults. A null entry
                        // leaves all of these unset.
                        Settings stg = Settings.GetSettings;
                        DeviceIdentification id = stg.GetIdentificationEntry(probeDev.FriendlyName);

                        // Only want to add unknown devices if they've been determined to be one
                        // of the supported devices, if they have valid COM ports,
                        // or if they are embedded.

                        bool isEmbedded = false;
                        if (id != null) isEmbedded = id.ConnectivityType == ConnectivityType.Integral;
                        LG.Log(TraceLevel.Info, "{0}: isEmbedded: {1}", probeDev.FriendlyName, isEmbedded.ToString());

                        // A new WAN is added only if the device is supported, has a COM port, or
                        // is identified as Integral. Other new devices are ignored on this pass.
                        if (probeDev.Supported || commPort != string.Empty || isEmbedded) {


                            // adding the known modem.

                            daDev = MisaliaSettings.Profile.Wans.Add(Guid.NewGuid());

                            // device is somehow Disabled; but QUALALIA isn't.
                            if (probeDev.Supported && probeDev.DeviceDisabled && !disabled) {
                                // The same one-time disabled warning as for known devices. Here
                                // IsRejectedShown starts true on the new WAN.
                                RM.AddException(new QualaliaException(Rm.WanDeviceDisabled));
                                daDev.IsRejectedShown = true;
                                probeDev.Invalid = true;
                            }

                            // hardwareId

                            if (probeDev.HardwareId == null || probeDev.HardwareId[0] == null)
                                daDev.HardwareID = string.Empty;

                            else
                                daDev.HardwareID = probeDev.HardwareId[0];


                            // name

                            daDev.Name = probeDev.FriendlyName;


                            // comPort

                            daDev.ComPort = commPort;


                            // DriverVersion

                            string sss = probeDev.DriverVer;
                            // Keeps DriverVersion non-null, so the string.Empty check in the
                            // known-device branch can work on later calls.
                            if (string.IsNullOrEmpty(sss)) sss = string.Empty;
                            daDev.DriverVersion = sss;


                            // Manufacturer

                            if (id != null) daDev.Manufacturer = id.Manufacturer;

                            // With a COM port the new WAN is Okay at once; without one it is
                            // Fresh.
                            if (commPort != string.Empty) {
                                daDev.ActivityStatus = ActivityMode.Okay;
                                if (string.IsNullOrEmpty(daDev.DriverVersion))
                                    LG.Log(TraceLevel.Error, "UpdateWanDeviceListMDIL-1: no DriverVersion");
                            }

                            else

                            // device is not plugged in, but is okay to use any time.
                                daDev.ActivityStatus = ActivityMode.Fresh;

                            // flag as Fresh, for RDRestartModem/updWanDevList
                            LG.Log(TraceLevel.Info, "Mark new card as fresh: {0}", daDev.Name);
                            daDev.IsFresh = true;

                            if (id != null) {
                                LG.Log(TraceLevel.Info, id.ToString());
                                // The identification defaults are applied first, so the PowerOn
                                // feature can then force EnableOnStart on whatever the entry said.
                                daDev.EnableOnStart = id.EnableOnStart;
                                daDev.DisableOnExit = id.DisableOnExit;
                            }
                            if (OpcoSettings.Profile.Features.PowerOn) {
                                daDev.EnableOnStart = true;
                            }
                            daDev.KeepDisabled = false;

                            if (isEmbedded) {
                                daDev.Type = DeviceType.Embedded;
                                daDev.Connectivity = ConnectivityType.Integral;
                                // Marking one embedded WAN sets the global hardware IsEmbedded
                                // flag; nothing in this method sets it back.
                                EnvironmentData.GetInstance().Hardware.IsEmbedded = true;
                            }
                            else {
                                daDev.Type = dt;
                            }

                            // if showoff is not set, set it appropriately, now that name,
                            // manufacturer and type are set.
                            UpdateIsShowoff(daDev);

                            // UpdateIsShowoff runs after Name, Manufacturer and Type are set,
                            // because its decision reads all three.
                            if (daDev.IsShowoff == TFU.True) showoffsAdded = true;


                            #region Adding Code
                            // Either pending add state becomes NewDeviceNotConfirmed once a
                            // genuinely new WAN is created.
                            if (AddingWanDevice == AddingState.Adding ||
                                AddingWanDevice == AddingState.KnownDeviceInserted)
                            AddingWanDevice = AddingState.NewDeviceNotConfirmed;
                            #endregion Adding Code

                        }
                    }
                }

                // check for known wanDev with no matches in list.
                foreach (WAN daKwd in MisaliaSettings.Profile.Wans) {

                    // Third pass. The flag stays true when no valid device matches this WAN, and
                    // also when the match is unsupported but has a COM port. Only a supported
                    // match, or an unsupported one with no port, sets it false.
                    bool daKwdInList = true;

                    for (int y = 0 ; y < devInfoList.DeviceCount ; ++y) {
                        MDeviceInfo probeDev = devInfoList[y];

                        string commPort = probeDev.CommPort;
                        if (commPort == null) commPort = string.Empty;

                        if (probeDev.Invalid || probeDev.Removed) continue;

                        if (DevicesAreEqual(probeDev, daKwd)) {
                            bool supported = probeDev.Supported;
                            if (!supported && commPort != string.Empty) break;
                            daKwdInList = false;
                            break;
                        }
                    }
                    if (daKwdInList) {

                        // If the current WAN has vanished and the connection call shows a nonzero
                        // PppError, the pending disconnection-error sync is cancelled and the
                        // connection is reported as ended by ConnectionDrop.
                        if (daKwd.IsCurrent && SM.GetConnectionCall().PppError != 0) {
                            SY.CancelSyncRequest(SyncDelayKind.GetDisconnectionError);
                            SM.GetConnectionCall().UpdateDisconReason(DisconnectReason.ConnectionDrop);
                            SM.GetConnectionCall().ReportConnectionEnd();
                        }

                        // A WAN with no live match becomes NotPresent and loses IsFresh, so the
                        // second pass will treat its next appearance as a transition into
                        // presence.
                        daKwd.ActivityStatus = ActivityMode.NotPresent;

                        if (daKwd.IsShowoff == TFU.True)
                            showoffsRemoved = true;


                        LG.Log(TraceLevel.Info, "{0}: Mark card as not fresh.", daKwd.Name);
                        daKwd.IsFresh = false;
                    }


                    // hide embedded devices which are not present

                    if (daKwd.Type == DeviceType.Embedded && !daKwd.IsPresent) {
                        // Embedded WANs that are not present are made Unavailable. Any current
                        // device is then marked fresh.
                        daKwd.ActivityStatus = ActivityMode.Unavailable;

                        if (daKwd.IsShowoff == TFU.True)
                            showoffsRemoved = true;

                        if (null != CurDev) CurDev.IsFresh = true;

                    }

                } // 2nd pass


                // Logged after all three passes, so the log shows each WAN's final status before
                // the Lite trimming.
                foreach (WAN daDev in MisaliaSettings.Profile.Wans)
                    LG.Log(TraceLevel.Info, "{0}: New ActivityStatus is {1}", daDev.Name, daDev.ActivityStatus);

                // called by probing, monitoring, forceprobedevices
                PreferQualaliaLiteDevice();

                // This runs after PreferQualaliaLiteDevice, so devices it removed no longer count
                // as present showoffs.
                UpdateWansShowoffs(showoffsAdded, showoffsRemoved);
            }
            finally {

                // Runs even when a pass throws, so a WAN that became present is still moved to the
                // top and the events below are still raised.
                if (daCurWanGuid != Guid.Empty) MisaliaSettings.Profile.Wans.MoveDeviceToTop(daCurWanGuid);

                // called by probing, monitoring, forceprobedevices
                RM.UpdateWanConStateAfterDevSearch();

                // called by probing, monitoring, forceprobedevices
                RM.AddWanEventType(EventType.DevicesListUpdated);

                // Disposing here, not with using, keeps the trace open until the finally steps
                // have run.
                trc.Dispose();
            }
        }

        /// <summary>
        /// Professional editions accept every device, and embedded devices are never accepted
        /// otherwise. The Manufacturer, or failing that the Name, is lower-cased and mapped to a
        /// capitalised token that must appear in the product Vendor. Example: Manufacturer "Sierra
        /// Wireless" gives "Sierra", so a Vendor without "Sierra" returns false.
        /// </summary>
        private static bool IsQualaliaLiteSupported(WAN daDev) {
            if (EnvironmentData.GetInstance().Product.IsQualaliaProfessional) return true;
            if (daDev.Type == DeviceType.Embedded) return false;
            string mfrname;
            if (!string.IsNullOrEmpty(daDev.Manufacturer))
                mfrname = daDev.Manufacturer.ToLower();
            else
                mfrname = daDev.Name.ToLower();

            // The same list and order are used in UpdateIsShowoff, so both decide alike. Checks
            // run in order, so a string holding both "welterex" and "sierra" maps to Welterex.
            if (mfrname.Contains("welterex")) mfrname = "Welterex";
            else if (mfrname.Contains("option")) mfrname = "Option";
            else if (mfrname.Contains("galvorio")) mfrname = "Galvorio";
            else if (mfrname.Contains("samsung")) mfrname = "Samsung";
            else if (mfrname.Contains("sierra")) mfrname = "Sierra";
            else if (mfrname.Contains("zte")) mfrname = "ZTE";
            else if (mfrname.Contains("seiko")) mfrname = "Seiko";
            else mfrname = null;

            // A manufacturer matching none of the tokens gives null and is accepted.
            // Vendor.Contains is case-sensitive, so it is compared with the capitalised tokens.
            if (string.IsNullOrEmpty(mfrname) ||
                EnvironmentData.GetInstance().Product.Vendor.Contains(mfrname)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Decides once, by the same rules as IsQualaliaLiteSupported, whether a device is a showoff
        /// for this edition. A value already set is kept. An exception inside the try is logged and
        /// leaves the value as it was.
        /// </summary>
        private void UpdateIsShowoff(WAN dev) {
            Tracer trc = new Tracer("WANDev=" + dev.Name.ToString());
            try {
                // Returning inside the try still runs the finally block, so the kept value is
                // logged too.
                if (dev.IsShowoff != TFU.Unknown) return;

                // Every device counts as a showoff in Professional editions, regardless of type or
                // manufacturer.
                if (EnvironmentData.GetInstance().Product.IsQualaliaProfessional) {
                    dev.IsShowoff = TFU.True;
                    return;
                }

                if (dev.Type == DeviceType.Embedded) {
                    dev.IsShowoff = TFU.False;
                    return;
                }

                string mfrname;
                if (!string.IsNullOrEmpty(dev.Manufacturer))
                    mfrname = dev.Manufacturer.ToLower();
                else
                    mfrname = dev.Name.ToLower();

                // Example: Name "ZTE MF190" with no Manufacturer lower-cases to "zte mf190", which
                // maps to "ZTE". The device is a showoff only if the Vendor contains "ZTE".
                if (mfrname.Contains("welterex")) mfrname = "Welterex";
                else if (mfrname.Contains("option")) mfrname = "Option";
                else if (mfrname.Contains("galvorio")) mfrname = "Galvorio";
                else if (mfrname.Contains("samsung")) mfrname = "Samsung";
                else if (mfrname.Contains("sierra")) mfrname = "Sierra";
                else if (mfrname.Contains("zte")) mfrname = "ZTE";
                else if (mfrname.Contains("seiko")) mfrname = "Seiko";
                else mfrname = null;

                if (string.IsNullOrEmpty(mfrname) ||
                    EnvironmentData.GetInstance().Product.Vendor.Contains(mfrname)) {
                    dev.IsShowoff = TFU.True;
                }
                else {
                    dev.IsShowoff = TFU.False;
                }
            }
            catch (Exception exc) {
                LG.Log(TraceLevel.Error, exc, "UpdateIsShowoff");
            }
            finally {
                LG.Log(TraceLevel.Info, "dev.IsShowoff=" + dev.IsShowoff.ToString());
                trc.Dispose();
            }
        }
        /// <summary>
        /// Rebuilds the Showoffs flags from the stored WANs and the two flags passed in. visib
        /// keeps the value from before ResetShowoffs, so NotifyShowoffsChanged fires only when the
        /// rebuilt flags differ from it.
        /// </summary>
        internal void UpdateWansShowoffs(bool showoffsAdded, bool showoffsRemoved) {

            WANs wanDevs = MisaliaSettings.Profile.Wans;
            VisibilityInfo visib = wanDevs.Showoffs;
            MisaliaSettings.Profile.Wans.ResetShowoffs();
            using (Tracer trc = new Tracer()) {
                // none are shown off, present.
                bool curWanIsShowoff = false;

                foreach (WAN dev in wanDevs) {

                    if (dev.IsShowoff == TFU.True && dev.IsPresent &&
                        dev.ActivityStatus != ActivityMode.Unavailable) {

                        // A showoff that is not fresh and has an empty LastIMSI does not count as
                        // present.
                        if (!dev.IsFresh && dev.LastIMSI == string.Empty) {
                            LG.Log(TraceLevel.Info, "Skipping device w'out SIM");
                            continue;
                        }


                        wanDevs.Showoffs |= VisibilityInfo.ShowoffsPresent;
                        LG.Log(TraceLevel.Info, "Showoff {0} is Present", dev.Name);
                        curWanIsShowoff = true;
                        // One qualifying showoff is enough to set ShowoffsPresent, so the loop
                        // stops at the first.
                        break;
                    }
                }
                // no showoffs present.
                if (!curWanIsShowoff) {
                    // ShowoffsPresent is cleared explicitly, so it ends up off whatever
                    // ResetShowoffs left in place.
                    wanDevs.Showoffs &= ~(VisibilityInfo.ShowoffsPresent);
                    LG.Log(TraceLevel.Info, "No Showoffs Present");
                }

                // The added and removed bits are only ever set here, from the caller's flags; they
                // are never cleared in this method.
                if (showoffsAdded) wanDevs.Showoffs |= VisibilityInfo.ShowoffAdded;
                if (showoffsRemoved) wanDevs.Showoffs |= VisibilityInfo.ShowoffRemoved;

                LG.Log(TraceLevel.Info, "ShowoffsPresent={0}",
                (Galrotro.Data.VisibilityInfo.ShowoffsPresent &
                wanDevs.Showoffs).ToString());
                LG.Log(TraceLevel.Info, "ShowoffAdded={0}",
                (Galrotro.Data.VisibilityInfo.ShowoffAdded &
                wanDevs.Showoffs).ToString());
                LG.Log(TraceLevel.Info, "ShowoffRemoved={0}",
                (Galrotro.Data.VisibilityInfo.ShowoffRemoved &
                    wanDevs.Showoffs).ToString());

                // The old and new values are compared as whole flag sets, so a change in any one
                // bit triggers the notification.
                if (visib != wanDevs.Showoffs) wanDevs.NotifyShowoffsChanged();
            }
        }
        /// <summary>
        /// Sets showoffsRemoved only when curDev is a showoff, was Fresh or ConnOkay, moves to one
        /// of the listed low-power levels, and the FirstNetworkAvailableRecd callback bit is set.
        /// Any exception resets it to false.
        /// </summary>
        internal void WasShowoffPoweredOff(WanDevPowerLevel p, ActivityMode oldMode, out bool showoffsRemoved) {
            Tracer trc = new Tracer();
            try {
                // The out value is assigned first, so every early return and the catch path leave
                // it defined.
                showoffsRemoved = false;
                // UpdateIsShowoff is called only when the value is still Unknown, and a decided
                // value is never recomputed.
                if (curDev.IsShowoff == TFU.Unknown) {
                    UpdateIsShowoff(curDev);
                }

                // if not a showoff, nothing to signal.
                if (curDev.IsShowoff != TFU.True) {
                    LG.Log(TraceLevel.Info, "At PowerChange, a showoff was not added");
                    return;
                }

                switch (oldMode) {
                case ActivityMode.Fresh:
                case ActivityMode.ConnOkay:
                if (p == WanDevPowerLevel.ECPL_NotSupported ||
                 p == WanDevPowerLevel.ECPL_SuspendImmediate ||
                 p == WanDevPowerLevel.ECPL_Suspended ||
                 p == WanDevPowerLevel.ECPL_Sleep) {

                    // A masked comparison, so other callback bits set alongside
                    // FirstNetworkAvailableRecd do not affect the result.
                    if ((callbacks & CallbackState.FirstNetworkAvailableRecd) ==
                    CallbackState.FirstNetworkAvailableRecd) {
                        LG.Log(TraceLevel.Info, "setting showoffsremoved to true");
                        showoffsRemoved = true;
                    }
                }
                break;
                }
                LG.Log(TraceLevel.Info, "At PowerChange, showoffsRemoved=" + showoffsRemoved.ToString());
            }
            catch (Exception exc) {
                showoffsRemoved = false;
                LG.Log(TraceLevel.Error, exc, "WasShowoffPoweredOff");
            }
            finally {
                trc.Dispose();
            }
        }
        /// <summary>
        /// Sets showoffsAdded only when curDev is a showoff whose old mode was NotPresent,
        /// Unavailable or Okay and whose new level is On, a suspend level or Sleep. Unlike the
        /// powered-off check, it has no try block.
        /// </summary>
        internal void WasShowoffPoweredOn(WanDevPowerLevel p, ActivityMode oldMode, out bool showoffsAdded) {
            showoffsAdded = false;
            if (curDev.IsShowoff == TFU.Unknown) {
                UpdateIsShowoff(curDev);
            }
            // if not a showoff, nothing to signal.
            if (curDev.IsShowoff != TFU.True) {
                showoffsAdded = false;
                LG.Log(TraceLevel.Info, "At PowerChange, a showoff was not added");
                return;
            }

            switch (oldMode) {

            case ActivityMode.NotPresent:
            case ActivityMode.Unavailable:
            case ActivityMode.Okay:
            // The inner switch decides on the new power level; every other level, and every other
            // old mode, leaves the flag false.
            switch (p)
            {
            case (WanDevPowerLevel.ECPL_On):
            case (WanDevPowerLevel.ECPL_SuspendImmediate):
            case (WanDevPowerLevel.ECPL_Suspended):
            case (WanDevPowerLevel.ECPL_Sleep):
                showoffsAdded = true;
                break;
            default:
                showoffsAdded = false;
                break;
            }
            break;
            default:
                showoffsAdded = false;
                break;
            }
            LG.Log(TraceLevel.Info, "At PowerChange, showoffsAdded=" + showoffsAdded.ToString());
        }
        #endregion
        #region Start up code
        /// <summary>
        /// Lite editions only. Devices named Welterex and Integral Welterex devices are dropped
        /// unless the vendor is Welterex, and every Integral Sierra device is dropped. The list is
        /// then reordered. Devices are collected first and removed after the loop, so the list is
        /// not changed while it is enumerated.
        /// </summary>
        private void PreferQualaliaLiteDevice() {
            if (EnvironmentData.GetInstance().Product.IsQualaliaProfessional) return;
            string vendor = EnvironmentData.GetInstance().Product.Vendor;
            using (Tracer trc = new Tracer(vendor)) {
                // Removals are collected first. A device can be added more than once if it meets
                // more than one of the tests.
                List<WAN> itemsToRemove = new List<WAN>();
                foreach (WAN dev in MisaliaSettings.Profile.Wans) {
                    // These Name and Manufacturer checks are case-sensitive, unlike the
                    // lower-cased matching in IsQualaliaLiteSupported.
                    if (dev.Name.Contains("Welterex") && !vendor.Contains("Welterex")) {
                        itemsToRemove.Add(dev);
                    }
                    if (dev.Connectivity == ConnectivityType.Integral &&
                     dev.Manufacturer.Contains("Sierra")) {
                        itemsToRemove.Add(dev);
                    }
                    if (dev.Connectivity == ConnectivityType.Integral &&
                     dev.Manufacturer.Contains("Welterex") && !vendor.Contains("Welterex")) {
                        itemsToRemove.Add(dev);
                    }
                }
                LG.Log(TraceLevel.Info, "QUALALIALite Package is {0}", vendor);
                foreach (WAN item in itemsToRemove) {
                    LG.Log(TraceLevel.Info, "Removing unsupported {0}", item.Name);
                    MisaliaSettings.Profile.Wans.Remove(item);
                }

                // With fewer than two WANs left there is nothing to reorder.
                if (MisaliaSettings.Profile.Wans.Count < 2) return;
                // An Integral WAN at the head of the list is moved to the end before the vendor's
                // own device is moved to the front.
                if (MisaliaSettings.Profile.Wans[0].Connectivity == ConnectivityType.Integral) {
                    WAN dev = MisaliaSettings.Profile.Wans[0];
                    MisaliaSettings.Profile.Wans[0].Remove();
                    MisaliaSettings.Profile.Wans.AddAtEndOfList(dev);
                }

                // Only the first vendor name found in this order is used. Example: a Vendor
                // containing both "Option" and "ZTE" promotes Option devices only.
                if (vendor.Contains("Option")) {
                    PutMyDevFirst("Option");
                }
                else if (vendor.Contains("Welterex")) {
                    PutMyDevFirst("Welterex");
                }
                else if (vendor.Contains("Galvorio")) {
                    PutMyDevFirst("Galvorio");
                }
                else if (vendor.Contains("ZTE")) {
                    PutMyDevFirst("ZTE");
                }
            }
        }
        /// <summary>
        /// Walks the list and stops at the first WAN whose Name contains mfrName and is either
        /// already first or non-Integral. Integral matches are passed over. Example: with [A,
        /// Integral OptionX, OptionY] and "Option", OptionY moves to index 0, giving [OptionY, A,
        /// OptionX].
        /// </summary>
        private void PutMyDevFirst(string mfrName) {
            int index = 0;
            foreach (WAN dev in MisaliaSettings.Profile.Wans) {
                if (dev.Name.Contains(mfrName)) {
                    if (index == 0) return;
                    if (dev.Connectivity != ConnectivityType.Integral) {
                        // The list changes inside the foreach, so the method returns right after
                        // the move and never continues the enumeration.
                        MisaliaSettings.Profile.Wans.Remove(dev);
                        MisaliaSettings.Profile.Wans.Insert(0, dev);
                        LG.Log(TraceLevel.Info, "{0} was moved to top of wanDevList by M3", dev.Name);
                        return;
                    }
                }
                index++;
            }
        }
        #endregion Start up code

        #region Shut down code
        /// <summary>
        /// Applies SetIsFresh to the whole stored WAN list inside a tracing scope.
        /// </summary>
        internal void FreshenDevices() {
            using (new Tracer()) {
                MisaliaSettings.Profile.Wans.SetIsFresh();
            }
        }
        #endregion

        #region Sim Activation Complete Code

        /// <summary>
        /// RSSI updates at or below rssiThreshold are ignored. The first stronger reading cleans up
        /// and requests the Retry phase.
        /// </summary>
        private void SacRetry(object sender, UpdateRssiEventArgs e) {
            if (e.Value <= rssiThreshold) return;
            SacCleanup();
            SY.RequestSync(
            this, new SacSyncEventArgs(SacPhase.Retry));
        }

        /// <summary>
        /// On network availability the handlers are cleaned up and sacExited is set, and no further
        /// phase is requested.
        /// </summary>
        private void SacExit(object sender, NetworkAvailableEventArgs e) {
            LG.Log(TraceLevel.Info, "SAC: SIM is activated.");
            SacCleanup();
            sacExited = true;
        }

        /// <summary>
        /// Unlike the Retry and End requests, this one passes a further argument, 2000.
        /// </summary>
        private void SacContinue(object sender, WanEventArgs e) {
            SacCleanup();
            SY.RequestSync(
            this, new SacSyncEventArgs(SacPhase.Continue), 2000);
        }

        /// <summary>
        /// A null operator array or a null first entry makes it ask for the operator list again,
        /// unless the event is outdated, without cleaning up, so this handler keeps receiving
        /// results. Otherwise the first operator's id is stored for the End phase.
        /// </summary>
        private void SacEnd(object sender, OperatorInfoArrayEventArgs e) {

            MOperatorInfo[] opInfo = e.OpInfo;
            if (opInfo == null || opInfo[0] == null) {
                if (!IsOutdated(e.TickCount))
                    ((MWanImplementation)MWan).QueryAvailableOperators();
                return;
            }

            SacCleanup();
            sacAvOprId = opInfo[0].OperatorId;
            SY.RequestSync(
            this, new SacSyncEventArgs(SacPhase.End));
        }

        /// <summary>
        /// These two overloads adapt the event signatures to the parameterless SacAbandon.
        /// </summary>
        private void SacAbandon(object sender, WanEventArgs e) { SacAbandon(); }
        private void SacAbandon(object sender, CsEventArgs e) { SacAbandon(); }
        /// <summary>
        /// Abandons on Off, Sleep, the suspend levels and NotSupported. Any other new level, such
        /// as On, leaves the activation running.
        /// </summary>
        private void SacAbandonIfNoPower(object sender, PowerChangeEventArgs e) {
            switch (e.NewLevel) {
            case WanDevPowerLevel.ECPL_Off:
            case WanDevPowerLevel.ECPL_Sleep:
            case WanDevPowerLevel.ECPL_Suspended:
            case WanDevPowerLevel.ECPL_SuspendImmediate:
            case WanDevPowerLevel.ECPL_NotSupported:
                SacAbandon();
                break;
            }
        }
        #endregion

    }
}
