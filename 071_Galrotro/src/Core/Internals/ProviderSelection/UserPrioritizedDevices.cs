/*
 * Keeps the prioritized list of WAN devices from the stored profile settings, decides for each
 * device whether it is a showoff, and reports showoff presence, additions and removals to the
 * IMbVisibility object as VisibilityInfo flags. GetAndPrepareWanDevices has to run first: it
 * classifies the stored devices, sorts them by Index and publishes them as WanDevices only when
 * composite devices exist. UpdateWans and UpdateWansShowoffs then walk that list. CreateWan builds
 * a new WanDevice from a plugged device and classifies it with the same rule. ShowoffAdded and
 * ShowoffRemoved are not set within this class; UpdateWansShowoffs only reads them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Settings = Galrotro.SettingsManager.Settings;
using TFU = Galrotro.Data.TFU; // (T)rue-(F)alse-(U)nknown


namespace Galrotro.Core.Internals.ProviderSelection
{
    /// <summary>
    /// Does all logic needed for prioritized selection of WAN devices
    /// </summary>
    internal class UserPrioritizedDevices
    {
        private readonly Logger logger;

        private readonly IMbVisibility mbVisibility;

        /// <summary>
        /// Null until GetAndPrepareWanDevices runs with hasCompositeDevices true. After that it
        /// holds the list object returned by the settings, which was sorted in place.
        /// </summary>
        private List<WanDevice> wanDevices;
        internal List<WanDevice> WanDevices
        {
            get { return wanDevices; }
        }

        internal bool ShowoffAdded { get; set; }
        internal bool ShowoffRemoved { get; set; }


        /// <summary>
        /// Creates instance of the class.
        /// </summary>
        public UserPrioritizedDevices(IMbVisibility mbVisibility)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic, "MDS");
            this.mbVisibility = mbVisibility;
            wanDevices = null;
        }

        /// <summary>Gets and prepares WanDevices.</summary>
        /// <param name="hasCompositeDevices">
        /// 'True' takes the WAN devices from the settings store as WanDevices,
        /// 'false' sets them to "not plugged".
        /// </param>
        /// <remarks>
        /// Updates the showoff state of the stored WAN devices and sorts them by index.
        /// </remarks>
        internal void GetAndPrepareWanDevices(bool hasCompositeDevices)
        {
            // Reset first so that, when there are no composite devices, WanDevices stays null and
            // later readers see no list.
            wanDevices = null;
            // Classification happens before sorting. UpdateIsShowoff leaves devices that are
            // already True or False alone, so only devices still Unknown are decided here.
            MisaliaSettings.Profile.Wans.WanDeviceList.ForEach(
                delegate(WanDevice wan)
                {
                    UpdateIsShowoff(wan);
                }
                );
            List<WanDevice> prioritizedWans = MisaliaSettings.Profile.Wans.WanDeviceList;
            // Sorts ascending by Index, e.g. indices 3, 1, 2 become 1, 2, 3; this is the order
            // every later loop over WanDevices follows.
            prioritizedWans.Sort(
                delegate(WanDevice d1, WanDevice d2)
                {
                    return d1.Index.CompareTo(d2.Index);
                }
                );
            MisaliaSettings.Profile.Wans.SetIsNew(false);

            if (hasCompositeDevices)
            {
                wanDevices = prioritizedWans;
            }
            else
            {
                // With no composite devices every stored device is marked not plugged, and the
                // flags returned for each one are OR-ed together. If any device was a present
                // showoff, vi becomes Remove and is added to Showoffs; otherwise Showoffs is left
                // as it was.
                var vi = VisibilityInfo.None;
                prioritizedWans.ForEach(wan => vi |= SetWanDeviceToNotPlugged(wan));
                if (vi != VisibilityInfo.None)
                {
                    mbVisibility.Showoffs |= vi;
                }
            }
        }

        /// <summary>Updates existing list of WAN devices.</summary>
        /// <param name="currentCandidate">WAN device, for which update should be performed.</param>
        /// <remarks>After WanDevices were requested from misalia settings, they should be updated
        /// with the same data - the actually present WAN devices. This method is doing updates 
        /// by method by method chain. Note, that this method will break once the <see cref="WanDevices"/> 
        /// is null.</remarks>
        internal void UpdateWans(WanDevice currentCandidate)
        {
            // With a null candidate, every device is logged and marked not plugged, and the
            // returned flags are discarded. With a candidate, devices are only logged, and the
            // showoff flags are rebuilt once after the loop.
            foreach (WanDevice wanDevice in WanDevices)
            {
                logger.Log(TraceLevel.Info, "Name=" + wanDevice.Name +
                                            ";ActivityMode=" + wanDevice.ActivityStatus);
                if (currentCandidate == null)
                {
                    SetWanDeviceToNotPlugged(wanDevice);
                }
            }
            if (currentCandidate != null)
                UpdateWansShowoffs();
        }

        /// <summary>Creates WanDevice object.</summary>
        /// <param name="pluggedDevice">Object, that represents plugged in device.</param>
        /// <returns>Created WanDevice object.</returns>
        internal WanDevice CreateWan(PluggedDevice pluggedDevice)
        {
            using (new Tracer())
            {
                // Identity and driver fields are copied from the plugged device. The status starts
                // as NotSettledUp with IsFresh set, and both connection preferences start as
                // Unknown.
                var wan = new WanDevice();

                wan.HardwareID = pluggedDevice.ParentInstanceId;
                wan.NetworkAdapterInstanceId = pluggedDevice.AdapterInstanceId;
                wan.LibraryName = pluggedDevice.LibraryName;
                wan.Model = pluggedDevice.Model;
                wan.Name = pluggedDevice.Name;
                wan.Manufacturer = pluggedDevice.Manufacturer;
                wan.ComPort = pluggedDevice.ComPort;
                wan.NetworkAdapterId = pluggedDevice.NetAdapterId;
                wan.ImsiSwitch = pluggedDevice.ImsiSwitch;
                wan.ActivityStatus = ActivityMode.NotSettledUp;
                wan.IsFresh = true;

                PreferredWanConnection suppConnPreferences = PreferredWanConnection.Unknown;
                PreferredWanConnection preferredConnection = PreferredWanConnection.Unknown;
                wan.SuppConnPrefs = suppConnPreferences;
                wan.PreferredConnection = preferredConnection;
                wan.DriverVersion = pluggedDevice.DriverVersion;

                // Type starts as Plugged and becomes Embedded in two cases. One is when the
                // plugged device says it is embedded. The other, for non-embedded devices, is when
                // the identification entry found by Model (or Name if Model is null or empty) is
                // marked Embedded. Only that lookup sets EnableOnStart and DisableOnExit.
                wan.Type = DeviceType.Plugged;
                if (pluggedDevice.DeviceExtraInformationWebUi != null)
                    wan.DeviceExtraInformationWebUi = new WebUiSettings(
                        pluggedDevice.DeviceExtraInformationWebUi.Home,
                        pluggedDevice.DeviceExtraInformationWebUi.Sms,
                        pluggedDevice.DeviceExtraInformationWebUi.Account,
                        pluggedDevice.DeviceExtraInformationWebUi.Settings,
                        pluggedDevice.DeviceExtraInformationWebUi.Help
                        );
                if (pluggedDevice.Embedded)
                {
                    wan.Type = DeviceType.Embedded;
                }
                else
                {
                    string devName = string.IsNullOrEmpty(pluggedDevice.Model)
                                         ? pluggedDevice.Name
                                         : pluggedDevice.Model;
                    var devIdent = Settings.GetSettings.GetIdentificationEntry(devName);
                    if (devIdent != null)
                    {
                        wan.EnableOnStart = devIdent.EnableOnStart;
                        wan.DisableOnExit = devIdent.DisableOnExit;
                        if (devIdent.Embedded)
                        {
                            wan.Type = DeviceType.Embedded;
                        }
                    }
                }
                // The PowerOn feature overrides any EnableOnStart value taken from the
                // identification entry.
                if (OpcoSettings.Profile.Features.PowerOn)
                {
                    wan.EnableOnStart = true;
                }
                // A new Guid is made on each call, so creating twice from the same plugged device
                // gives two different Ids.
                wan.Id = Guid.NewGuid();
                // Classification runs last so it sees the final Type; a device that became
                // Embedded is classified as not a showoff.
                UpdateIsShowoff(wan);
                return wan;
            }
        }

        /// <summary>
        /// Sets WanDevice ActivityStatus and IsCurrent to "not plugged".
        /// </summary>
        /// <param name="wanDevice"></param>
        /// <returns></returns>
        private VisibilityInfo SetWanDeviceToNotPlugged(WanDevice wanDevice)
        {
            // Only a device that is a showoff and present yields Remove. IsPresent is read before
            // ActivityStatus changes.
            var vi = VisibilityInfo.None;
            if (wanDevice.IsShowoff == TFU.True && wanDevice.IsPresent)
            {
                vi = VisibilityInfo.Remove;
            }
            wanDevice.ActivityStatus = ActivityMode.NotPlugged;
            if (wanDevice.IsCurrent)
                wanDevice.IsCurrent = false;
            return vi;
        }


        /// <summary>
        /// Decides IsShowoff once per device, in this order. A True or False value is kept. The
        /// IsQualaliaProfessional product gives True, and Embedded gives False. Otherwise the
        /// vendor text (Manufacturer, or Name when Manufacturer is null or empty) is lowercased and
        /// matched by substring to "Galvorio" or "ZTE". A match is a showoff only if the product
        /// Vendor contains it; no match always counts as a showoff. Example: manufacturer "ZTE
        /// Corp" with product vendor "Galvorio" gives False, and "Acme" gives True.
        /// </summary>
        private void UpdateIsShowoff(WanDevice dev)
        {
            using (new Tracer("WANDev=" + dev.Name)) // add trace attributes
            {
                try
                {
                    if (dev.IsShowoff != TFU.Unknown)
                        return; // Already extracted...

                    if (EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
                    {
                        dev.IsShowoff = TFU.True;
                        return;
                    }

                    // everything embedded is not a showoff
                    if (dev.Type == DeviceType.Embedded)
                    {
                        dev.IsShowoff = TFU.False;
                        return;
                    }

                    string devVendor;
                    if (!string.IsNullOrEmpty(dev.Manufacturer))
                        devVendor = dev.Manufacturer.ToLower();
                    else
                        devVendor = dev.Name.ToLower();

                    if (devVendor.Contains("galvorio"))
                        devVendor = "Galvorio";
                    else if (devVendor.Contains("zte"))
                        devVendor = "ZTE";
                    else
                        devVendor = null;

                    if (string.IsNullOrEmpty(devVendor) ||
                        EnvironmentData.GetInstance().Product.Vendor.Contains(devVendor))
                    {
                        dev.IsShowoff = TFU.True;
                    }
                    else
                    {
                        dev.IsShowoff = TFU.False;
                    }
                }
                catch (Exception e)
                {
                    // An exception, such as a null Name with an empty Manufacturer, is logged and
                    // leaves IsShowoff unchanged. The finally block logs the resulting value
                    // either way.
                    logger.Log(TraceLevel.Error, e, "UpdateIsShowoff");
                }
                finally
                {
                    logger.Log(TraceLevel.Info, "dev.IsShowoff={0}", dev.IsShowoff);
                }
            }
        }

        /// <summary>
        /// Assigns number of showoff devices.
        /// </summary>
        internal void UpdateWansShowoffs()
        {
            // Without a visibility target, nothing is reset or reported.
            if (mbVisibility == null)
            {
                logger.Log(TraceLevel.Info, "mbVisibility is null, can't detect Showoffs");
                return;
            }

            // The flags are reset and rebuilt from scratch. Present is set if at least one device
            // is a present showoff, and the loop stops at the first one found.
            mbVisibility.ResetShowoffs();

            using (new Tracer())
            {
                bool showoffPresent = false;

                foreach (WanDevice loopwan in wanDevices)
                {
                    if (loopwan.IsShowoff == TFU.True && loopwan.IsPresent)
                    {
                        mbVisibility.Showoffs |= VisibilityInfo.Present;
                        logger.Log(TraceLevel.Info, "Showoff {0} is Present", loopwan.Name);
                        showoffPresent = true;
                        break;
                    }
                }
                if (!showoffPresent)
                {
                    // Present is cleared explicitly here instead of relying on whatever
                    // ResetShowoffs left.
                    mbVisibility.Showoffs &= ~VisibilityInfo.Present;
                    logger.Log(TraceLevel.Info, "No Showoffs Present");
                }
                // Add and Remove are only ever set here, never cleared, so they last until the
                // next reset.
                if (ShowoffAdded)
                {
                    mbVisibility.Showoffs |= VisibilityInfo.Add;
                }
                if (ShowoffRemoved)
                {
                    mbVisibility.Showoffs |= VisibilityInfo.Remove;
                }
                //nützlich fürs debugging
                var showoffsPresent = VisibilityInfo.Present & mbVisibility.Showoffs;
                var showoffAdded = VisibilityInfo.Add & mbVisibility.Showoffs;
                var showoffRemoved = VisibilityInfo.Remove & mbVisibility.Showoffs;
                logger.Log(TraceLevel.Info, "ShowoffsPresent={0};ShowoffAdded={1};ShowoffRemoved={2}",
                           showoffsPresent.ToString(), showoffAdded.ToString(), showoffRemoved.ToString());

                // Called after all flags are in place, so it sees the full combination of Present,
                // Add and Remove.
                mbVisibility.ProcessCurrentShowoffs();
            }
        }
    }
}
