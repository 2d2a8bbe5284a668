/*
 * Reconciles the saved WAN device list in the settings profile with a freshly reported list of
 * live device entries, then recomputes the showoff visibility flags and handles the Sac event
 * sequence. UpdateWanDeviceListMDIL walks the live list three times. The first pass decides which
 * entries need probing and probes them all in one call. The second matches each live entry to a
 * saved entry through DevicesAreEqual, then adds, updates or removes saved entries; the third
 * marks saved entries with no valid live counterpart as gone. The saved list is then filtered and
 * reordered, and the gathered added/removed flags go to UpdateWansShowoffs, which notifies only
 * when the combined flags change.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.SettingsManager;
namespace Galrotro.DeviceAccess.Obridex
{
    /// <summary>
    /// Manages the wan device list.
    /// </summary>
    internal partial class DeviceManager
    {
        #region UpdateWanDeviceListMDIL(MDeviceInfoList, ProbeMethod, DeviceType)

        /// <summary>
        /// Recreate the WanDevList, invoked by EvDeviceAvailable handler.
        /// </summary>
        /// <param name="devInfoList">The latest retrieved device info list.</param>
        /// <param name="probing">Instruction for device querying.</param>
        /// <param name="dt">The device type.</param>
        internal void UpdateWanDeviceListMDIL(QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.MDeviceInfoList devInfoList, ProbeMethod probing, Galrotro.Data.DeviceType dt)
        {
            // The try/finally below has no catch, so an exception from any pass propagates to the
            // caller, but the two calls in the finally block still run on every exit path.
            using (Tracer t = new Tracer((devInfoList.DeviceCount).ToString() + " devices"))
            {
                try
                {
                    // Counts the live entries left flagged for probing by the first pass;
                    // ProbeDevices is called only when this ends above zero.
                    int toBeProbed = 0;

                    // If there is no existing device registered in a case where the
                    // application was not normally shut down, new devices will be fully
                    // probed regardless of what the caller of UpdateWanDeviceListMM requested.
                    if (MisaliaSettings.Profile.Wans.Count == 0)
                    {
                        // With an empty saved list no entry can match, so forcing Complete means
                        // every unsupported, unprobed entry with an undefined class and a name is
                        // flagged for probing, whatever mode the caller asked for.
                        probing = ProbeMethod.Complete;
                    }

                    LG.Log(TraceLevel.Info, "Probing method is: {0}", probing.ToString());

                    // Count how many devices are marked 'RequiresProbing'...
                    for (int i = 0; i < devInfoList.DeviceCount; i++)
                    {
                        // Referencing an element of a native array causes coping.
                        MDeviceInfo devInfo = devInfoList[i];

                        string commPort = devInfo.CommPort;
                        if (commPort == null)
                        {
                            commPort = string.Empty;
                        }

                        if (devInfo.Invalid || devInfo.Removed)
                        {
                            continue; // Do not auto-update registry for these devices since they will not be probed.
                        }

                        // Modem devices will be added when a port number is known.
                        if (!devInfo.Supported || devInfo.RequiresProbe)
                        {
                            // Auto-configure ignores and does not probe non-modem devices
                            // since the class is 0 (WanClassUndefined).
                            if (devInfo.DeviceClass != WanDevClass.WanClassUndefined || string.IsNullOrEmpty(devInfo.FriendlyName))
                            {
                                // Any entry whose class is defined, or that has no friendly name,
                                // gets both probe flags cleared, so it is never counted below and
                                // never probed.
                                devInfo.RequiresProbe = false;
                                devInfo.ExtendedProbe = false;
                                LG.Log(TraceLevel.Info, "Probing suppressed for non-modem device {0}", devInfo.FriendlyName);
                            }
                            else
                            {
                                // Entries whose probe already completed skip the whole decision,
                                // keep their flags as they are and are not counted again.
                                if (!devInfo.ProbeCompleted)
                                {
                                    if (probing == ProbeMethod.Complete && devInfo.Supported == false)
                                    {
                                        // Only Complete mode forces probing of an unsupported
                                        // entry; in other modes the entry keeps whatever
                                        // RequiresProbe value the live list reported.
                                        devInfo.RequiresProbe = true;
                                    }

                                    // Records whether the live entry matches any saved entry; the
                                    // WhenNew exclusion below reads it, and the loop stops at the
                                    // first match.
                                    bool detected = false;
                                    foreach (Galrotro.Data.WanDevice dev in MisaliaSettings.Profile.Wans)
                                    {
                                        if (DevicesAreEqual(devInfo, dev))
                                        {
                                            detected = true;
                                            if (dev.IsCurrent)
                                            {
                                                // Always suppress probing for the "current device".
                                                devInfo.RequiresProbe = false;
                                                // The current device is never probed, even when it
                                                // is unsupported or when Complete mode set the flag
                                                // just above.
                                                LG.Log(TraceLevel.Info, "Suppressed probing of current device {0}", devInfo.FriendlyName);
                                                break;
                                            }
                                            // Known generic devices (type undefined) going through automatic detection must be reprobed.
                                            if (devInfo.Supported)
                                            {
                                                // A matched supported entry keeps its incoming
                                                // RequiresProbe value unchanged.
                                                break;
                                            }
                                            // A matched unsupported entry is reprobed in every
                                            // mode, so a known device that failed detection
                                            // earlier gets another try.
                                            devInfo.RequiresProbe = true;
                                            break;
                                        }
                                    }

                                    // Excluding unkown device (2)
                                    if (probing == ProbeMethod.WhenNew && detected == false && devInfo.RequiresProbe)
                                    {
                                        // In WhenNew mode an unmatched entry is not probed. A
                                        // supported one is also marked Invalid, which makes the
                                        // second pass skip it and the third pass ignore it, so no
                                        // saved entry is created for it.
                                        devInfo.RequiresProbe = false;
                                        if (devInfo.Supported)
                                        {
                                            devInfo.Invalid = true;
                                        }
                                        LG.Log(TraceLevel.Info, "New device excluded from probing and detection: {0}", devInfo.FriendlyName);
                                    }

                                    if (!devInfo.Supported)
                                    {
                                        // The identification lookup runs only while the entry is
                                        // still flagged; an entry whose NoProbeRequired setting is
                                        // true is dropped from probing.
                                        Settings settings = Settings.GetSettings;
                                        DeviceIdentification iden = null;
                                        if (devInfo.RequiresProbe)
                                            iden = settings.GetIdentificationEntry(devInfo.FriendlyName);

                                        // If an HKCU entry states that no probe of this device is required, set RequiresProbe false
                                        if (iden != null && iden.NoProbeRequired)
                                        {
                                            devInfo.RequiresProbe = false;
                                            LG.Log(TraceLevel.Info, "Unsupported device excluded from probing: {0}", devInfo.FriendlyName);
                                        }
                                        if (devInfo.RequiresProbe)
                                        {
                                            LG.Log(TraceLevel.Info, "Unsupported device included in probing: {0}", devInfo.FriendlyName);
                                        }
                                    }

                                    // Count next probing device.
                                    if (devInfo.RequiresProbe)
                                    {
                                        // Example: three flagged entries, one matching the current
                                        // device and one new in WhenNew mode, leave a count of 1,
                                        // so ProbeDevices runs once.
                                        toBeProbed++;
                                    }
                                }
                            }
                        }
                    }

                    if (toBeProbed != 0)
                    {
                        LG.Log(TraceLevel.Info, "Call ProbeDevices to probe {0} devices", toBeProbed.ToString());
                        // All flagged entries are probed by this single call. Its result only
                        // selects the trace level, so a failure does not stop the passes below,
                        // which work from whatever flags the entries now hold.
                        WanResult retVal = devInfoList.ProbeDevices();
                        TickLastDeviceDetection = TickProvider.GetTickCount();
                        LG.Log(retVal == WanResult.WanSuccess ? TraceLevel.Info : TraceLevel.Error, "ProbeDevices returns {0}, supported={1}", retVal.ToString(), devInfoList.SupportedDevices);
                    }

                    // Column header for the per-entry line written in the next loop; the widths
                    // match the PadRight values used there.
                    LG.Log(TraceLevel.Info, "DevClass\tSupp  Rem\tProbe Compl Ext.Probe\tRim   Dis COM\tName");

                    // These flags collect across the second and third passes and are passed to
                    // UpdateWansShowoffs at the end.
                    bool showoffsAdded = false;
                    bool showoffsRemoved = false;

                    for (int i = 0; i < devInfoList.DeviceCount; i++)
                    {
                        MDeviceInfo devInfo = devInfoList[i];

                        // A null port is turned into an empty string, because the rest of this
                        // pass compares ports with string.Empty and treats empty as "no port
                        // known".
                        string commPort = devInfo.CommPort;
                        if (commPort == null)
                        {
                            commPort = string.Empty;
                        }

                        bool deviceRejected = false;
                        if (devInfo.DeviceDisabled == true  &&  devInfo.Supported == true)
                        {
                            // Only supported, disabled entries are checked with SetupapiDll. If it
                            // reports the device as not enabled, the entry is rejected and marked
                            // Invalid, so it is skipped below. If it reports enabled,
                            // deviceRejected stays false, and the DEVICE_DISABLED message paths
                            // further down can fire.
                            deviceRejected = !SetupapiDll.CliIsDeviceEnabled (devInfo.DeviceInstanceId, devInfo.NicInstanceId);
                            if (deviceRejected)
                            {
                                devInfo.Invalid = true;
                            }
                        }

                        // The disabled and rejected flags print as the first letter of each bool,
                        // so a disabled but not rejected entry shows "T/F".
                        LG.Log(TraceLevel.Info, devInfo.DeviceClass.ToString().PadRight(11) +
                                                devInfo.Supported.ToString().PadRight(6) +
                                                devInfo.Removed.ToString().PadRight(6) +
                                                devInfo.RequiresProbe.ToString().PadRight(6) +
                                                devInfo.ProbeCompleted.ToString().PadRight(6) +
                                                devInfo.ExtendedProbe.ToString().PadRight(6) +
                                                devInfo.ExtendedProbeCompleted.ToString().PadRight(6) +
                                                devInfo.RimProbe.ToString().PadRight(6) +
                                                devInfo.DeviceDisabled.ToString().Substring(0, 1) + "/" + deviceRejected.ToString().Substring(0, 1) + " " +
                                                commPort.PadRight(6) +
                                                devInfo.FriendlyName);

                        // Because of the empty-name test, nameless entries are never matched,
                        // updated or added to the saved list here.
                        if (devInfo.Invalid || devInfo.Removed || string.IsNullOrEmpty(devInfo.FriendlyName))
                        {
                            continue; // Do not auto-update registry for these devices.
                        }

                        if (!devInfo.Supported)
                        {
                            // Those known device objects that have been removed from the Win32 device manager-
                            // must be removed.
                            foreach (Galrotro.Data.WanDevice dev2 in MisaliaSettings.Profile.Wans)
                            {
                                // Removal happens inside the foreach, but the loop breaks right
                                // after it, so enumeration does not continue over the changed
                                // list. A removed showoff device sets showoffsRemoved.
                                if (DevicesAreEqual(devInfo, dev2))
                                {
                                    if (dev2.IsShowoff == TFU.True)
                                    {
                                        showoffsRemoved = true;
                                    }
                                    MisaliaSettings.Profile.Wans.Remove(MisaliaSettings.Profile.Wans[dev2.Id]);
                                    LG.Log(TraceLevel.Info, "Unsupported, removed from Wan device list");
                                    break;
                                }
                            }

                            if (commPort != string.Empty)
                            {
                                // Unsupported entries without a port fall through. A matching
                                // saved entry was already removed above, so such an entry can only
                                // lead to a new saved entry, and only if its identification entry
                                // marks it as tethered.
                                continue; // Exclude suppressed devices so full probe is not necessary
                            }
                        }

                        if (devInfo.RequiresProbe && devInfo.ProbeCompleted == false)
                        {
                            // Entries whose probe or extended probe has not finished are left
                            // untouched until a later call sees the finished results.
                            continue;
                        }

                        if (devInfo.ExtendedProbe && devInfo.ExtendedProbeCompleted == false)
                        {
                            continue;
                        }

                        // mdev stays null when no saved entry matches, which triggers creation of
                        // a new saved entry below. tobeFreshened records whether the saved entry
                        // was already present before this call.
                        Galrotro.Data.WanDevice mdev = null;
                        bool tobeFreshened = false;
                        foreach (Galrotro.Data.WanDevice dev in MisaliaSettings.Profile.Wans)
                        {
                            if (DevicesAreEqual(devInfo, dev))
                            {
                                if (dev.IsShowoff == TFU.Undefined)
                                {
                                    // Showoff state is computed lazily here for saved entries that
                                    // never had it set.
                                    UpdateIsShowoff(dev);
                                }
                                mdev = dev;
                                tobeFreshened = dev.IsPresent;

                                // The chosen device has been (re-)inserted, is present.
                                if (devInfo.Supported)
                                {
                                    // DeviceRejected message is set for devInfo being supported.
                                    // Reset this property for devInfo being supported.
                                    if (devInfo.DeviceDisabled == true && deviceRejected == false && dev.IsRejectedShown == false)
                                    {
                                        // A supported, disabled entry that SetupapiDll did not
                                        // reject raises DEVICE_DISABLED only once: IsRejectedShown
                                        // blocks a repeat until the condition is false and the
                                        // else branch clears it. Marking the entry Invalid makes
                                        // the third pass treat the saved device as gone.
                                        RM.AddException(new QualaliaException(MessageID.DEVICE_DISABLED));
                                        dev.IsRejectedShown = true;
                                        devInfo.Invalid = true;
                                    }
                                    else
                                    {
                                        dev.IsRejectedShown = false;
                                    }
                                }

                                if (!tobeFreshened)
                                {
                                    // If the reserve flag is set because new device insertion is
                                    // simultaneous with another insertion, advance it to the active
                                    // state.
                                    if (AddingWanDevice == AddingState.Adding)
                                    {
                                        // The Adding state becomes KnownDeviceInserted only when a
                                        // known device reappears. A new device moves the state to
                                        // NewDeviceNotConfirmed further down.
                                        AddingWanDevice = AddingState.KnownDeviceInserted;
                                    }

                                    // This branch runs only for a saved entry that was not
                                    // present, meaning the device has just reappeared.
                                    LG.Log(TraceLevel.Info, "Mark card as fresh: {0}", dev.Name);
                                    dev.IsFresh = true;
                                    if (dev.IsShowoff == TFU.True)
                                    {
                                        showoffsAdded = true;
                                    }

                                    // A reappearing non-tethered device is moved to the top of the
                                    // list, so it is the first saved entry.
                                    if (dev.Connectivity != ConnectivityType.Tethered)
                                    {
                                        // Tethered devices are never moved to the top here;
                                        // PreferQualaliaLiteDevice also moves a tethered first device
                                        // to the end.
                                        MisaliaSettings.Profile.Wans.MoveDeviceToTop(dev.Id);
                                    }
                                }

                                // A Wwan entry that had no port gets its first port here and
                                // becomes Connectable. The break skips the port and status updates
                                // below, so the NotConnected step for fresh entries does not
                                // overwrite Connectable.
                                if (dev.Type == Galrotro.Data.DeviceType.Wwan && dev.ComPort == string.Empty && commPort != string.Empty)
                                {
                                    dev.ComPort = commPort;
                                    // A new com-port has been discovered, the device is auto-detected and ready for connection.
                                    dev.ActivityStatus = ActivityMode.Connectable;

                                    if (dev.IsShowoff == TFU.Undefined)
                                    {
                                        UpdateIsShowoff(dev);
                                    }
                                    if (dev.IsShowoff == TFU.True)
                                    {
                                        showoffsAdded = true;
                                    }

                                    if (dev.DriverVersion == string.Empty)
                                    {
                                        LG.Log(TraceLevel.Error, "UpdateWanDeviceListMDIL-2: no DriverVersion");
                                    }
                                    break; // This is the 2nd occurrence of the desired device, the first of which had not been connectable yet even if it might be connected by user before, and is already dropped off
                                }
                                else if (dev.IsCurrent && (commPort == dev.ComPort || commPort == string.Empty))
                                {
                                    // Spurious WM_DEVICECHANGE, device has not changed.
                                    break;
                                }

                                // The current device with an unchanged or empty port has already
                                // left the loop. Any other Wwan entry that now reports no port
                                // gets its port cleared and the NeedPort status.
                                if (dev.Type == Galrotro.Data.DeviceType.Wwan && commPort == string.Empty)
                                {
                                    dev.ComPort = commPort;
                                    LG.Log(TraceLevel.Info, "{0} comPort set Empty to force automatic device detection.", dev.Name);
                                    // Set NeedPort so ConnectableDeviceToneExists will return True when port number is known later.
                                    dev.ActivityStatus = ActivityMode.NeedPort;
                                    break;
                                }

                                // A changed port is taken only when it is non-empty, so an entry
                                // never loses a known port through this step.
                                if (commPort != dev.ComPort && !string.IsNullOrEmpty(commPort))
                                {
                                    dev.ComPort = commPort;
                                }

                                if (dev.IsFresh)
                                {
                                    // This includes entries marked fresh just above, so a
                                    // reappearing device with a known port ends up NotConnected.
                                    dev.ActivityStatus = ActivityMode.NotConnected;
                                }

                                break;
                            }
                        } // end for

                        // No saved entry matched. A new saved entry is created only for a
                        // supported entry, an entry with a port, or one whose identification entry
                        // says tethered; for example, an unsupported, portless, non-tethered entry
                        // adds nothing.
                        if (mdev == null)
                        {
                            Settings settings = Settings.GetSettings;
                            DeviceIdentification iden = settings.GetIdentificationEntry(devInfo.FriendlyName);
                            bool isEmbedded = iden != null && iden.ConnectivityType == ConnectivityType.Tethered;
                            LG.Log(TraceLevel.Info, "{0}: isEmbedded: {1}", devInfo.FriendlyName, isEmbedded.ToString());

                            // Exclude probed-unknown devices
                            if (devInfo.Supported || commPort != string.Empty || isEmbedded)
                            {
                                Galrotro.Data.WanDevices wanDevList = MisaliaSettings.Profile.Wans;
                                // The new saved entry gets a fresh Guid as its Id and is filled in
                                // field by field below.
                                Galrotro.Data.WanDevice dev = wanDevList.Add(Guid.NewGuid());

                                if (devInfo.Supported && devInfo.DeviceDisabled == true && deviceRejected == false)
                                {
                                    // Applies the same DEVICE_DISABLED rule as for matched
                                    // entries, but without a previous IsRejectedShown check, since
                                    // the entry is new.
                                    RM.AddException(new QualaliaException(MessageID.DEVICE_DISABLED));
                                    dev.IsRejectedShown = true;
                                    devInfo.Invalid = true;
                                }

                                // Only the first hardware id is stored; with no ids, or a null
                                // first id, the field is empty.
                                if (devInfo.HardwareId == null || devInfo.HardwareId[0] == null)
                                {
                                    dev.HardwareID = string.Empty;
                                }
                                else
                                {
                                    dev.HardwareID = devInfo.HardwareId[0];
                                }

                                dev.Name = devInfo.FriendlyName;
                                dev.ComPort = commPort;

                                /* Driver version */
                                string version = devInfo.DriverVer;
                                // A null driver version is stored as an empty string, so later
                                // string.Empty comparisons work.
                                if (string.IsNullOrEmpty(version))
                                {
                                    version = string.Empty;
                                }
                                dev.DriverVersion = version;

                                if (iden != null)
                                {
                                    dev.Manufacturer = iden.Manufacturer;
                                }

                                // With a port the device can be used right away (NotConnected);
                                // without one it waits in NeedPort until a later call sets the
                                // port through the Connectable branch above.
                                if (commPort != string.Empty)
                                {
                                    dev.ActivityStatus = ActivityMode.NotConnected;
                                    if (string.IsNullOrEmpty(dev.DriverVersion))
                                    {
                                        LG.Log(TraceLevel.Error, "UpdateWanDeviceListMDIL-1: no DriverVersion");
                                    }
                                }
                                else
                                {
                                    dev.ActivityStatus = ActivityMode.NeedPort;
                                }

                                LG.Log(TraceLevel.Info, "Mark new card as fresh: {0}", dev.Name);
                                dev.IsFresh = true;

                                if (iden != null)
                                {
                                    LG.Log(TraceLevel.Info, iden.ToString());
                                    // The identification entry's start and exit settings come
                                    // first, then the PowerOn feature forces EnableOnStart to true
                                    // whatever that entry said.
                                    dev.EnableOnStart = iden.EnableOnStart;
                                    dev.DisableOnExit = iden.DisableOnExit;
                                }

                                if(OpcoSettings.Profile.Features.PowerOn)
                                {
                                    dev.EnableOnStart = true;
                                }

                                dev.KeepDisabled = false;

                                // An embedded device is always typed Wwan and tethered, whatever
                                // type the caller passed, and the shared hardware data is flagged
                                // as embedded. Since its type is Wwan, UpdateIsShowoff below sets
                                // it to False unless IsQualaliaProfessional is set.
                                if (isEmbedded)
                                {
                                    dev.Type = Galrotro.Data.DeviceType.Wwan;
                                    dev.Connectivity = ConnectivityType.Tethered;
                                    IHardwareData ihd = Galrotro.Base.Factory.BaseFactory.GetInstanceOf<Galrotro.Base.Contracts.IHardwareData>();
                                    ihd.IsEmbedded = true;
                                }
                                else
                                {
                                    dev.Type = dt;
                                }

                                // Name, manufacturer and type are set above, so the showoff rules see them.
                                UpdateIsShowoff(dev);
                                if (dev.IsShowoff == TFU.True)
                                {
                                    showoffsAdded = true;
                                }

                                // Both Adding and KnownDeviceInserted move to
                                // NewDeviceNotConfirmed, so a new device takes priority over a
                                // reappearing known one in the same call.
                                if (AddingWanDevice == AddingState.Adding ||
                                    AddingWanDevice == AddingState.KnownDeviceInserted)
                                {
                                    AddingWanDevice = AddingState.NewDeviceNotConfirmed;
                                }
                            }
                        }
                    }

                    // Third pass: each saved entry is checked against the valid live entries.
                    // foundDevice starts true and is cleared only by a match that is still usable,
                    // so true here means the saved device is treated as gone.
                    foreach (Galrotro.Data.WanDevice dev in MisaliaSettings.Profile.Wans)
                    {
                        bool foundDevice = true;
                        for (int i = 0; i < devInfoList.DeviceCount; i++)
                        {
                            MDeviceInfo devInfo = devInfoList[i];

                            string commPort = devInfo.CommPort;
                            if (commPort == null)
                            {
                                commPort = string.Empty;
                            }

                            // Invalid or removed live entries never count as a match, including
                            // those marked Invalid in the earlier passes.
                            if (devInfo.Invalid || devInfo.Removed)
                            {
                                continue;
                            }
                            if (DevicesAreEqual(devInfo, dev))
                            {
                                // A match that is supported, or has no port, keeps the saved
                                // device. An unsupported match with a port leaves foundDevice
                                // true, so that saved entry is marked gone. Only the first match
                                // is considered.
                                if (devInfo.Supported || commPort == string.Empty)
                                {
                                    foundDevice = false;
                                }
                                break;
                            }
                        }

                        if (foundDevice)
                        {
                            // A device is removed, terminate connection if the current one.
                            if (dev.IsCurrent && SM.GetConnectionCall().PppError != 0)
                            {
                                SY.CancelSyncRequest(SyncDelayKind.GetDisconnectionError);
                                SM.GetConnectionCall().UpdateDisconReason(Galrotro.Data.DisconnectReason.DriverRemoved);
                                SM.GetConnectionCall().ReportConnectionEnd();
                            }

                            // A gone device gets NoSIM and is marked not fresh; a showoff device
                            // among them sets showoffsRemoved.
                            dev.ActivityStatus = ActivityMode.NoSIM;
                            if (dev.IsShowoff == TFU.True)
                            {
                                showoffsRemoved = true;
                            }
                            LG.Log(TraceLevel.Info, "{0}: Mark card as not fresh.", dev.Name);
                            dev.IsFresh = false;
                        }

                        // This check runs for every saved entry, not only gone ones. A Wwan entry
                        // that is not present ends as NoHardware, overriding the NoSIM set just
                        // above, and CurDev, when set, is marked fresh.
                        if (dev.Type == Galrotro.Data.DeviceType.Wwan && dev.IsPresent == false)
                        {
                            dev.ActivityStatus = ActivityMode.NoHardware;
                            if (dev.IsShowoff == TFU.True)
                            {
                                showoffsRemoved = true;
                            }
                            if (CurDev != null)
                            {
                                CurDev.IsFresh = true;
                            }
                        }
                    }

                    foreach (Galrotro.Data.WanDevice dev in MisaliaSettings.Profile.Wans)
                    {
                        LG.Log(TraceLevel.Info, "{0}: New ActivityStatus is {1}", dev.Name, dev.ActivityStatus);
                    }

                    // Filtering and reordering run after all status updates. Entries this step
                    // removes do not change showoffsRemoved, so the flags passed next reflect only
                    // the three passes.
                    PreferQualaliaLiteDevice();

                    UpdateWansShowoffs(showoffsAdded, showoffsRemoved);
                }
                finally
                {
                    // These calls run after every update attempt, whether it completed or threw.
                    RM.UpdateWanConStateAfterDevSearch();
                    RM.AddWanEventType(EventType.DeviceSearchFinished);
                }
            }
        }

        /// <summary>
        /// Once and only once
        /// </summary>
        /// <param name="dev"></param>
        private void UpdateIsShowoff(Galrotro.Data.WanDevice dev)
        {
            // The trace text reads dev.Name, so this line needs a non-null name before the try
            // block starts.
            using (Tracer t = new Tracer("WANDev=" + dev.Name.ToString()))
            {
                try
                {
                    // Once IsShowoff is True or False it is never recomputed, so callers may call
                    // this freely to fill in Undefined values.
                    if (dev.IsShowoff != TFU.Undefined)
                    {
                        return;
                    }

                    // With IsQualaliaProfessional set, every device is a showoff, whatever its
                    // type or vendor.
                    if (EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
                    {
                        dev.IsShowoff = TFU.True;
                        return;
                    }

                    // Otherwise a Wwan device is never a showoff.
                    if (dev.Type == Galrotro.Data.DeviceType.Wwan)
                    {
                        dev.IsShowoff = TFU.False;
                        return;
                    }

                    // e.g., get "welterex" for "Welterex Mobile Broadband Connection"
                    string devVendor;
                    // Manufacturer is preferred over the name. Both are lowercased so "Galvorio
                    // Mobile Connect" matches "galvorio".
                    if (!string.IsNullOrEmpty(dev.Manufacturer))
                    {
                        // The manufacturer is used when present, otherwise the name, lowercased so
                        // the substring tests below match any letter case.
                        devVendor = dev.Manufacturer.ToLower();
                    }
                    else
                    {
                        devVendor = dev.Name.ToLower();
                    }

                    // The tests run in order and the first match wins, so a string containing two
                    // listed substrings maps to the earlier one; the result is a canonical
                    // capitalized vendor compared below.
                    if (devVendor.Contains("welterex"))
                    {
                        devVendor = "Welterex"; // GetWelterexNTLUT doesn't return the produce info so it's hardcoded here.
                    }
                    else if (devVendor.Contains("option"))
                    {
                        devVendor = "Option"; // GetWelterexNTLUT doesn't return the produce info so it's hardcoded here.
                    }
                    else if (devVendor.Contains("galvorio"))
                    {
                        devVendor = "Galvorio"; // GetWelterexNTLUT doesn't return the produce info so it's hardcoded here.
                    }
                    else if (devVendor.Contains("samsung"))
                    {
                        devVendor = "Samsung"; // GetWelterexNTLUT doesn't return the produce info so it's hardcoded here.
                    }
                    else if (devVendor.Contains("sierra"))
                    {
                        devVendor = "Sierra"; // GetWelterexNTLUT doesn't return the produce info so it's hardcoded here.
                    }
                    else if (devVendor.Contains("zte"))
                    {
                        devVendor = "ZTE"; // GetWelterexNTLUT doesn't return the produce info so it's hardcoded here.
                    }
                    else if (devVendor.Contains("seiko"))
                    {
                        devVendor = "Seiko"; // GetWelterexNTLUT doesn't return the produce info so it's hardcoded here.
                    }
                    else
                    {
                        // No listed substring matched; a null vendor makes the device a showoff
                        // below.
                        devVendor = null;
                    }

                    // Example: a manufacturer matching no listed substring gives null and True. A
                    // matched vendor gives True only when the product's Vendor string contains
                    // that canonical name (a case-sensitive test), otherwise False.
                    if (string.IsNullOrEmpty(devVendor) || EnvironmentData.GetInstance().Product.Vendor.Contains(devVendor))
                    {
                        dev.IsShowoff = TFU.True;
                    }
                    else
                    {
                        dev.IsShowoff = TFU.False;
                    }
                }
                catch (Exception exc)
                {
                    // An exception is caught here, so IsShowoff may stay Undefined; callers test
                    // for Undefined again and retry later.
                    LG.Log(TraceLevel.Error, exc, "UpdateIsShowoff");
                }
                finally
                {
                    LG.Log(TraceLevel.Info, "dev.IsShowoff=" + dev.IsShowoff.ToString());
                }
            }
        }

        /// <summary>
        /// Rebuilds the Present, Added and Removed showoff bits for the saved list and raises
        /// NotifyShowoffsChanged only when the result differs from the value held before the reset.
        /// </summary>
        internal void UpdateWansShowoffs(bool showoffsAdded, bool showoffsRemoved)
        {
            Galrotro.Data.WanDevices wandevs = MisaliaSettings.Profile.Wans;
            // The previous value is captured before ResetShowoffs, so the change test at the end
            // compares against what was there on entry.
            VisibilityInfo prevInfo = wandevs.Showoffs;

            MisaliaSettings.Profile.Wans.ResetShowoffs();

            using (Tracer t = new Tracer())
            {
                bool found = false;
                foreach (Galrotro.Data.WanDevice wd in wandevs)
                {
                    // Present is set from the first present showoff device whose status is not
                    // NoHardware; the loop stops there.
                    if (wd.IsShowoff == TFU.True && wd.IsPresent && wd.ActivityStatus != ActivityMode.NoHardware)
                    {
                        // A stale device with no recorded IMSI is skipped, so it never makes
                        // Present true.
                        if (!wd.IsFresh && wd.LastIMSI == string.Empty)
                        {
                            // Windows emits a pointless double notify. The might have one card with an empty
                            // slot, which Windows will treat as another card. We care only about the present one.
                            LG.Log(TraceLevel.Info, "Skipping device w'out SIM");
                            continue;
                        }
                        wandevs.Showoffs = wandevs.Showoffs | VisibilityInfo.Present;
                        LG.Log(TraceLevel.Info, "Showoff {0} is Present", wd.Name);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // Present is cleared explicitly when no device qualifies, so it does not
                    // depend on what ResetShowoffs left behind.
                    wandevs.Showoffs &= ~VisibilityInfo.Present;                    
                    LG.Log(TraceLevel.Info, "No Showoffs Present");
                }
                // Added and Removed are only ever added from the caller's flags here; both can be
                // set together, for example when one showoff appears while another disappears.
                if (showoffsAdded)
                {
                    wandevs.Showoffs = wandevs.Showoffs | VisibilityInfo.Added;
                }
                if (showoffsRemoved)
                {
                    wandevs.Showoffs = wandevs.Showoffs | VisibilityInfo.Removed;
                }

                LG.Log(TraceLevel.Info, "ShowoffsPresent={0}", (VisibilityInfo.Present & wandevs.Showoffs).ToString());
                LG.Log(TraceLevel.Info, "ShowoffAdded={0}", (VisibilityInfo.Added & wandevs.Showoffs).ToString());
                LG.Log(TraceLevel.Info, "ShowoffRemoved={0}", (VisibilityInfo.Removed & wandevs.Showoffs).ToString());

                // While resumeFromStandby is set and no showoff is present, the method returns
                // before notifying, so changes are held back. The first call that finds a present
                // showoff clears the flag and goes on to the notification check.
                if (resumeFromStandby)
                {
                    if (((int)VisibilityInfo.Present & (int)wandevs.Showoffs) == 0)
                    {
                        // No showoffs found yet.
                        return;
                    }
                    else
                    {
                        LG.Log(TraceLevel.Info, "M3 ResumeFromStandby period terminated because a showoff was found.");
                        resumeFromStandby = false;
                    }
                }

                // Example: prev = Present, now no showoff present and showoffsRemoved true gives
                // Removed only, which differs from prev, so listeners are notified.
                if (prevInfo != wandevs.Showoffs)
                {
                    wandevs.NotifyShowoffsChanged();
                }
            }
        }

        #region WasShowoffPoweredOff(MWan.WanDevPowerLevel, ActivityMode, out bool)
        /// <summary>
        /// DeviceAccessInterface calls this function to determine whether 
        /// an event is shown off or not when the current action is to power
        /// off the device.  It is meant to be called from the power change 
        /// callback function which passes in the type of power set.
        /// </summary>
        /// <param name="p">value to set the Device's power </param>
        /// <param name="oldMode">previous mode the device was set to</param>
        /// <param name="showoffsRemoved">an output boolean to set if the new power 
        /// would cause a showoff to be set</param>
        internal void WasShowoffPoweredOff(WanDevPowerLevel p, ActivityMode oldMode, out bool showoffsRemoved)
        {
            using (Tracer t = new Tracer("PwrLevel=" + p.ToString() + ";oldActMode=" + oldMode.ToString()))
            {
                try
                {
                    // Assigned first, so the out parameter has a value on every exit path,
                    // including the early return.
                    showoffsRemoved = false;

                    // curDev is read without a null check, so any exception here goes to the catch
                    // below, which reports false.
                    if (curDev.IsShowoff == TFU.Undefined)
                    {
                        // In probe-less cases, in which no device object has had
                        // IsShowoff set to TFU.Undefined prior to GetCurDev, this guarantees that IsShowoff is up-to-date.
                        UpdateIsShowoff(curDev);
                    }

                    // A device that is not a showoff can never remove one, whatever the power
                    // level.
                    if (curDev.IsShowoff != TFU.True)
                    {
                        showoffsRemoved = false;
                        LG.Log(TraceLevel.Info, "At PowerChange, a showoff was not added");
                        return;
                    }

                    switch (oldMode)
                    {
                        case ActivityMode.NeedPort:
                        case ActivityMode.Connectable:
                            // Only NeedPort and Connectable old modes, combined with power-off,
                            // reserved power-on, reserved enable or enable-reset levels, can
                            // count. Any other mode or level leaves the result false.
                            if (p == WanDevPowerLevel.WanPwrPowerOff || p == WanDevPowerLevel.WanPwrPowerOnReserved ||
                                p == WanDevPowerLevel.WanPwrEnableReserved || p == WanDevPowerLevel.WanPwrEnableReset)
                            {
                                // The result is true only after the FirstNetworkAvailableRecd bit
                                // is set in callbacks; before that first event, powering off does
                                // not report a removal.
                                if ((callbacks & CallbackState.FirstNetworkAvailableRecd) == CallbackState.FirstNetworkAvailableRecd)
                                {
                                    // NetworkAvailable event from netman.
                                    LG.Log(TraceLevel.Info, "setting showoffsremoved to true");
                                    showoffsRemoved = true;
                                }
                            }
                            break;
                    }
                    LG.Log(TraceLevel.Info, "At PowerChange, showoffsRemoved=" + showoffsRemoved.ToString());
                }
                catch (Exception exc)
                {
                    // Any failure reports no removal instead of propagating to the power-change
                    // caller.
                    showoffsRemoved = false;
                    LG.Log(TraceLevel.Error, exc, "WasShowoffPoweredOff");
                }
            }
        }
        #endregion

        #region WasShowoffPoweredOn(MWan.WanDevPowerLevel, ActivityMode, out bool)
        /// <summary>
        /// DeviceAccessInterface calls this function to determine whether 
        /// an event is shown off or not when the current action is to power
        /// on the device.  It is meant to be called from the power change 
        /// callback function which passes in the type of power set.
        /// </summary>
        /// <param name="p">value to set the Device's power </param>
        /// <param name="oldMode">previous mode the device was set to</param>
        /// <param name="showoffsAdded">an output boolean to set if the new power 
        /// would cause a showoff to be set</param>
        internal void WasShowoffPoweredOn(WanDevPowerLevel p, ActivityMode oldMode, out bool showoffsAdded)
        {
            // Unlike the power-off check, this method has no try block, so an exception from
            // curDev or UpdateIsShowoff reaches the caller.
            showoffsAdded = false;

            if (curDev.IsShowoff == TFU.Undefined)
            {
                // In probe-less cases, in which no device object has had
                // IsShowoff set to TFU.Undefined prior to GetCurDev, this guarantees that IsShowoff is up-to-date.
                UpdateIsShowoff(curDev);
            }

            if (curDev.IsShowoff != TFU.True)
            {
                showoffsAdded = false;
                LG.Log(TraceLevel.Info, "At PowerChange, a showoff was not added");
                return;
            }

            // A showoff is added only when the device was NoSIM, NoHardware or NotConnected and
            // the new level is power-on or one of the reserved/reset levels; plain power-off never
            // counts here.
            switch (oldMode)
            {
                case ActivityMode.NoSIM:
                case ActivityMode.NoHardware:
                case ActivityMode.NotConnected:
                    switch (p)
                    {
                        case WanDevPowerLevel.WanPwrPowerOn:
                        case WanDevPowerLevel.WanPwrPowerOnReserved:
                        case WanDevPowerLevel.WanPwrEnableReserved:
                        case WanDevPowerLevel.WanPwrEnableReset:
                            showoffsAdded = true;
                            break;
                    }
                    break;
                // NeedPort and Connectable, which the power-off check accepts, give false here, so
                // one transition cannot report both added and removed.
                default:
                    showoffsAdded = false;
                    break;
            }

            LG.Log(TraceLevel.Info, "At PowerChange, showoffsAdded=" + showoffsAdded.ToString());
        }
        #endregion
        #endregion

        #region PreferQualaliaLiteDevice

        /// <summary>
        /// Filters out unwanted saved devices and reorders the rest so a tethered device is not
        /// first and a device of the product's own vendor comes first. It does nothing when
        /// IsQualaliaProfessional is set.
        /// </summary>
        private void PreferQualaliaLiteDevice()
        {
            if (EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
            {
                return;
            }

            string vendor = EnvironmentData.GetInstance().Product.Vendor;

            using (new Tracer(vendor))
            {
                // Matches are gathered first and removed in a second loop, so the saved list is
                // not changed while it is being enumerated.
                System.Collections.Generic.List<Galrotro.Data.WanDevice> dlist = new System.Collections.Generic.List<Galrotro.Data.WanDevice>();
                foreach (Galrotro.Data.WanDevice dev in MisaliaSettings.Profile.Wans)
                {
                    // These three rules drop, in turn: a device whose name contains one vendor
                    // string the product's Vendor lacks, any tethered device from a second listed
                    // manufacturer, and a tethered device from the first manufacturer under the
                    // same vendor condition. All tests are case-sensitive.
                    if (dev.Name.Contains("Welterex") && !vendor.Contains("Welterex"))
                    {
                        dlist.Add(dev);
                    }
                    if (dev.Connectivity == ConnectivityType.Tethered && dev.Manufacturer.Contains("Sierra"))
                    {
                        dlist.Add(dev);
                    }
                    if (dev.Connectivity == ConnectivityType.Tethered && dev.Manufacturer.Contains("Welterex") && !vendor.Contains("Welterex"))
                    {
                        dlist.Add(dev);
                    }
                }

                LG.Log(TraceLevel.Info, "QUALALIALite Package is {0}", vendor);
                foreach (Galrotro.Data.WanDevice dev in dlist)
                {
                    LG.Log(TraceLevel.Info, "Removing unsupported {0}", dev.Name);
                    MisaliaSettings.Profile.Wans.Remove(dev);
                }

                // With zero or one device left there is nothing to reorder.
                if (MisaliaSettings.Profile.Wans.Count < 2)
                {
                    return;
                }

                // A tethered first device moves to the end; example: [T, A, B] becomes [A, B, T].
                if (MisaliaSettings.Profile.Wans[0].Connectivity == ConnectivityType.Tethered)
                {
                    Galrotro.Data.WanDevice dev = MisaliaSettings.Profile.Wans[0];
                    MisaliaSettings.Profile.Wans[0].Remove();
                    MisaliaSettings.Profile.Wans.AddAtEndOfList(dev);
                }

                // Only the first vendor string found in the product's Vendor is used, so at most
                // one PutMyDevFirst call runs.
                if (vendor.Contains("Option"))
                {
                    PutMyDevFirst("Option");
                }
                else if (vendor.Contains("Welterex"))
                {
                    PutMyDevFirst("Welterex");
                }
                else if (vendor.Contains("Galvorio"))
                {
                    PutMyDevFirst("Galvorio");
                }
                else if (vendor.Contains("ZTE"))
                {
                    PutMyDevFirst("ZTE");
                }
            }
        }

        /// <summary>
        /// Moves the first non-tethered device whose name contains mfrName (case-sensitive) to
        /// index 0. The saved list is changed only right before returning, so the foreach never
        /// continues over a changed list.
        /// </summary>
        private void PutMyDevFirst(string mfrName)
        {
            int wanIndex = 0; // iterating over all the wan devices.
            foreach (Galrotro.Data.WanDevice dev in MisaliaSettings.Profile.Wans)
            {
                if (dev.Name.Contains(mfrName))
                {
                    if (wanIndex == 0)
                    {
                        // Any matching device already at index 0, tethered or not, leaves the
                        // order unchanged.
                        return;
                    }
                    if (dev.Connectivity != ConnectivityType.Tethered)
                    {
                        // Example: [A, B(tethered, match), C(match)] skips B and ends as [C, A,
                        // B].
                        MisaliaSettings.Profile.Wans.Remove(dev);
                        MisaliaSettings.Profile.Wans.Insert(0, dev);
                        LG.Log(TraceLevel.Info, "{0} was moved to top of wanDevList by M3", dev.Name);
                        return;
                    }
                }
                wanIndex++;
            }
        }
        #endregion

        /// <summary>
        /// Marks saved devices fresh through the list's SetIsFresh call.
        /// </summary>
        internal void FreshenDevices()
        {
            using (new Tracer())
            {
                MisaliaSettings.Profile.Wans.SetIsFresh();
            }
        }

        private void SacRetry(object sender, QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.UpdateRssiEventArgs e)
        {
            // Readings at or below rssiThreshold are ignored, so only a stronger signal leads to a
            // retry.
            if (e.Value <= rssiThreshold)
            {
                return;
            }
            SacCleanup();
            SY.RequestSync(this, new SacSyncEventArgs(SacPhase.Retry));
        }

        /// <summary>
        /// The NetworkAvailable event ends the Sac sequence: the pending delayed Continue request
        /// is cancelled and sacExited records the exit.
        /// </summary>
        private void SacExit(object sender, QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.NetworkAvailableEventArgs e)
        {
            LG.Log(TraceLevel.Info, "SAC: SIM is activated.");
            SacCleanup();
            SY.CancelSyncRequest(SyncDelayKind.SacContinue);
            sacExited = true;
        }

        /// <summary>
        /// Runs SacCleanup first, then subscribes SacIgnore and SacExit, and schedules a delayed
        /// Continue request. That request goes ahead only if neither handler cancels it first.
        /// </summary>
        private void SacContinue(object sender, QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs e)
        {
            SacCleanup();
            MWan.SearchingForCarrier += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.SearchingForCarrierEventArgs>(this.SacIgnore);
            MWan.NetworkAvailable += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.NetworkAvailableEventArgs>(this.SacExit);
            // Both SacIgnore and SacExit cancel requests of the SacContinue kind, so either event
            // arriving within the 2000 delay stops this Continue.
            SY.RequestSync(this, new SacSyncEventArgs(SacPhase.Continue), 2000, SyncDelayKind.SacContinue);
        }

        /// <summary>
        /// A SearchingForCarrier event replaces the pending Continue with an Ignore request.
        /// </summary>
        private void SacIgnore(object sender, QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.SearchingForCarrierEventArgs e)
        {
            SacCleanup();
            SY.CancelSyncRequest(SyncDelayKind.SacContinue);
            SY.RequestSync(this, new SacSyncEventArgs(SacPhase.Ignore));
        }

        /// <summary>
        /// Ends the Sac sequence with the first reported operator; the other entries are not used.
        /// </summary>
        private void SacEnd(object sender, QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.OperatorInfoArrayEventArgs e)
        {
            MOperatorInfo[] rgOpInfo = e.OpInfo;
            if (rgOpInfo == null || rgOpInfo[0] == null)
            {
                // With no operator info the query is repeated, unless the event's tick count is
                // judged outdated, in which case the event is dropped.
                if (!IsOutdated(e.TickCount))
                {
                    ((MWanImplementation)MWan).QueryAvailableOperators();
                }
                return;
            }
            SacCleanup();
            // The first operator's id is stored in sacAvOprId before the End request is made, so
            // the End phase can read it.
            sacAvOprId = rgOpInfo[0].OperatorId;
            SY.RequestSync(this, new SacSyncEventArgs(SacPhase.End));
        }

        /// <summary>
        /// Both SacAbandon overloads only adapt different event signatures to the parameterless
        /// SacAbandon.
        /// </summary>
        private void SacAbandon(object sender, QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs e)
        {
            SacAbandon();
        }

        private void SacAbandon(object sender, TickCountEventArgs e)
        {
            SacAbandon();
        }
    }
}
