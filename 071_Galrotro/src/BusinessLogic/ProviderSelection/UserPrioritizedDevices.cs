/*
 * Maintains the WAN device list from the settings profile and the showoff visibility flags built
 * from it. GetAndPrepareWanDevices prunes, classifies and sorts the profile list, and keeps it in
 * wanDevices only when composite devices exist; otherwise it marks every entry unplugged.
 * UpdateWans and UpdateWansShowoffs then work on that kept list. CreateWan turns a PluggedDevice
 * into a new WanDevice, and UpdateIsShowoff decides once per device whether it counts as a
 * showoff.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.SettingsManager;

namespace Galrotro.BusinessLogic.ProviderSelection
{
    class UserPrioritizedDevices
    {
        #region Fields

        private readonly Logger logger;
        private readonly IMbVisibility mbVisibility;
        /// <summary>
        /// Null until GetAndPrepareWanDevices runs with composite devices present, and reset to
        /// null at the start of every such call. UpdateWans and UpdateWansShowoffs iterate it, so
        /// they depend on an earlier call having kept a list.
        /// </summary>
        private List<WanDevice> wanDevices;

        #endregion

        #region Properties

        internal List<WanDevice> WanDevices
        {
            get
            {
                return wanDevices;
            }
        }

        /// <summary>
        /// Set by callers. When it is true, UpdateWansShowoffs ORs ShowoffAdded into the visibility
        /// flags; nothing here clears it.
        /// </summary>
        internal bool ShowoffAdded { get; set; }

        /// <summary>
        /// Set by callers. When it is true, UpdateWansShowoffs ORs ShowoffRemoved into the
        /// visibility flags; nothing here clears it.
        /// </summary>
        internal bool ShowoffRemoved { get; set; }

        #endregion // Properties

        #region Constructor

        public UserPrioritizedDevices(IMbVisibility mbVisibility)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Default, "MDS");

            this.mbVisibility = mbVisibility;

            wanDevices = null;
        }

        #endregion

        #region Public methods

        internal void GetAndPrepareWanDevices(bool hasCompositeDevices)
        {
            wanDevices = null;

            // Drops entries without a model, but keeps Bluetooth devices even when their model is
            // empty.
            MisaliaSettings.Profile.Wans.Remove(
                dev => (string.IsNullOrEmpty(dev.Model)) && (dev.Type != DeviceType.BluetoothDevice));

            // Assigns IsShowoff to entries that do not have it yet, before sorting.
            MisaliaSettings.Profile.Wans.WanDeviceList.ForEach(UpdateIsShowoff);

            var myTemp = MisaliaSettings.Profile.Wans.WanDeviceList;
            // Sort works in place on the list object returned by WanDeviceList, ordering it by
            // ascending Index.
            myTemp.Sort((d1, d2) => d1.Index.CompareTo(d2.Index));

            MisaliaSettings.Profile.Wans.SetIsNew(false);
            if (hasCompositeDevices)
            {
                wanDevices = myTemp;
            }
            else
            {
                VisibilityInfo visInfo = VisibilityInfo.None;
                // Marks every entry unplugged and ORs together the flags each call returns.
                // Example: one present showoff among three entries gives ShowoffRemoved, which is
                // added to Showoffs. With no such entry, Showoffs is untouched.
                myTemp.ForEach(wan => visInfo |= SetWanDeviceToNotPlugged(wan));
                if (visInfo != VisibilityInfo.None)
                {
                    this.mbVisibility.Showoffs |= visInfo;
                }
            }
        }
        
        /// <summary>
        /// With no candidate, every kept entry is marked unplugged, and the ShowoffRemoved flag
        /// that SetWanDeviceToNotPlugged returns is discarded here. With a candidate, the entries
        /// are left as they are and the showoff flags are recomputed. Both paths need WanDevices to
        /// be non-null.
        /// </summary>
        internal void UpdateWans(WanDevice currentCandidate)
        {
            foreach (WanDevice wan in WanDevices)
            {
                logger.Log(TraceLevel.Info, "Name=" + wan.Name + ";ActivityMode=" + wan.ActivityStatus);
                if (currentCandidate == null)
                {
                    // Plugged device not detected, set all devices of type: Unplugged
                    SetWanDeviceToNotPlugged(wan);
                }
            }
            if (currentCandidate != null)
            {
                UpdateWansShowoffs();
            }
        }


        /// <summary>
        /// Builds a fresh, unlocked high-speed WAN entry with no connection preferences from a
        /// plugged device. The entry is not added to any list here.
        /// </summary>
        internal WanDevice CreateWan(PluggedDevice pluggedDevice)
        {
            using (Tracer traceMethodEnterExit = new Tracer())
            {
                WanDevice newDevice = new WanDevice();

                newDevice.HardwareID = pluggedDevice.Id;
                newDevice.LibraryName = pluggedDevice.LibraryName;
                newDevice.Model = pluggedDevice.Model;
                newDevice.Name = pluggedDevice.Name;
                newDevice.Manufacturer = pluggedDevice.Manufacturer;
                newDevice.ComPort = pluggedDevice.ComPort;
                newDevice.NetworkAdapterId = pluggedDevice.NetAdapterId;
                newDevice.ActivityStatus = ActivityMode.Unlocked;
                newDevice.IsFresh = true;
                PreferredWanConnection supp = PreferredWanConnection.None;
                PreferredWanConnection pref = PreferredWanConnection.None;
                newDevice.SuppConnPrefs = supp;
                newDevice.PreferredConnection = pref;
                newDevice.DriverVersion = pluggedDevice.DriverVersion;
                newDevice.Type = DeviceType.HsDevice;

                if (pluggedDevice.DeviceExtraInformationWebUi != null)
                {
                    newDevice.DeviceExtraInformationWebUi = new WebUiSettings(pluggedDevice.DeviceExtraInformationWebUi.Home, 
                        pluggedDevice.DeviceExtraInformationWebUi.Sms, 
                        pluggedDevice.DeviceExtraInformationWebUi.Account,
                        pluggedDevice.DeviceExtraInformationWebUi.Settings, 
                        pluggedDevice.DeviceExtraInformationWebUi.Help);
                }

                // Identification settings are looked up by model, or by name when the model is
                // empty. A match supplies the enable and disable flags and may change the type to
                // Bluetooth.
                string checkEntry = (!string.IsNullOrEmpty(pluggedDevice.Model)) ? pluggedDevice.Model : pluggedDevice.Name;
                DeviceIdentification identification = Settings.GetSettings.GetIdentificationEntry(checkEntry);
                if (identification != null)
                {
                    newDevice.EnableOnStart = identification.EnableOnStart;
                    newDevice.DisableOnExit = identification.DisableOnExit;
                    if (identification.ConnectivityType == ConnectivityType.Bluetooth)
                    {
                        newDevice.Type = DeviceType.BluetoothDevice;
                    }
                }
                // Applied after the identification lookup, so this feature forces EnableOnStart to
                // true even when the identification entry set it false.
                if (OpcoSettings.Profile.Features.PowerOn)
                {
                    newDevice.EnableOnStart = true;
                }

                try
                {
                    // The hardware ID becomes the Id when it is in GUID format. Otherwise the
                    // FormatException is logged and a random GUID is used, so the same device gets
                    // a different Id each time.
                    newDevice.Id = new Guid(pluggedDevice.Id);
                }
                catch (FormatException fe)
                {
                    logger.Log(TraceLevel.Verbose, fe, "CreateWan");
                    newDevice.Id = Guid.NewGuid();
                }

                // Runs after Type is final, so a device identified as Bluetooth is handled by the
                // Bluetooth rule in UpdateIsShowoff.
                UpdateIsShowoff(newDevice);

                return newDevice;
            }
        }

        #endregion // Public methods

        #region Private methods

        /// <summary>
        /// Returns ShowoffRemoved only for a showoff device that is present, reading IsPresent
        /// before the status changes. Every call marks the entry Unplugged and clears IsCurrent.
        /// </summary>
        private VisibilityInfo SetWanDeviceToNotPlugged(WanDevice wanDevice)
        {
            var visibilityInfo = VisibilityInfo.None;
            if (wanDevice.IsShowoff == TFU.True)
            {
                if (wanDevice.IsPresent)
                {
                    visibilityInfo |= VisibilityInfo.ShowoffRemoved;
                }
            }
            wanDevice.ActivityStatus = ActivityMode.Unplugged;
            if (wanDevice.IsCurrent)
            {
                wanDevice.IsCurrent = false;
            }
            return visibilityInfo;
        }

        /// <summary>
        /// Decides once per device, keeping any value other than Undefined. The rules apply in
        /// order: the professional product variant makes every device a showoff, and a Bluetooth
        /// device never is one. Otherwise the vendor found in the manufacturer, or in the name when
        /// the manufacturer is empty, decides.
        /// </summary>
        private void UpdateIsShowoff(WanDevice dev)
        {
            using (Tracer traceMethodEnterExit = new Tracer("WANDev=" + dev.Name.ToString()))
            {
            try
            {
                if (dev.IsShowoff != TFU.Undefined)
                {
                    return;
                }
                if (EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
                {
                    dev.IsShowoff = TFU.True;
                    return;
                }
                if (dev.Type == DeviceType.BluetoothDevice)
                {
                    dev.IsShowoff = TFU.False;
                    return;
                }

                string vendor;
                if (!string.IsNullOrEmpty(dev.Manufacturer))
                {
                    vendor = dev.Manufacturer.ToLower();
                }
                else
                {
                    vendor = dev.Name.ToLower();
                }
                // Case-insensitive substring match against a fixed vendor list, where the first
                // match wins and is mapped to its canonical spelling. Text matching none of the
                // names yields null.
                if (vendor.Contains("welterex"))
                {
                    vendor = "Welterex";
                }
                else if (vendor.Contains("option"))
                {
                    vendor = "Option";
                }
                else if (vendor.Contains("galvorio"))
                {
                    vendor = "Galvorio";
                }
                else if (vendor.Contains("samsung"))
                {
                    vendor = "Samsung";
                }
                else if (vendor.Contains("sierra"))
                {
                    vendor = "Sierra";
                }
                else if (vendor.Contains("zte"))
                {
                    vendor = "ZTE";
                }
                else if (vendor.Contains("seiko"))
                {
                    vendor = "Seiko";
                }
                else
                {
                    vendor = null;
                }

                // An unrecognized vendor counts as a showoff. A recognized one counts only when
                // the product's vendor text contains its canonical spelling, compared
                // case-sensitively.
                if (string.IsNullOrEmpty(vendor) || EnvironmentData.GetInstance().Product.Vendor.Contains(vendor))
                {
                    dev.IsShowoff = TFU.True;
                }
                else
                {
                    dev.IsShowoff = TFU.False;
                }
            }
            catch (Exception ex)
            {
                // After an exception, IsShowoff keeps whatever value it had. The finally block
                // logs the result either way.
                logger.Log(TraceLevel.Error, ex, "UpdateIsShowoff");
            }
            finally
            {
                logger.Log(TraceLevel.Info, "dev.IsShowoff=" + dev.IsShowoff);                
            }

            }
        }

        /// <summary>
        /// Rebuilds the visibility flags from scratch in this order: ResetShowoffs, then
        /// ShowoffsPresent if at least one showoff entry is present, then ShowoffAdded and
        /// ShowoffRemoved from the two properties, then ProcessCurrentShowoffs. Example: one
        /// present showoff with ShowoffRemoved set yields ShowoffsPresent | ShowoffRemoved. Returns
        /// without changes when mbVisibility is null.
        /// </summary>
        internal void UpdateWansShowoffs()
        {
            if (this.mbVisibility == null)
            {
                logger.Log(TraceLevel.Info, "mbVisibility is null, can't detect Showoffs");
                return;
            }
            this.mbVisibility.ResetShowoffs();
            using (Tracer traceMethodStartEnd = new Tracer())
            {
                bool isPresent = false;
                // Stops at the first present showoff, since one is enough to set the flag.
                foreach (var wan in wanDevices)
                {
                    if (wan.IsShowoff == TFU.True && wan.IsPresent)
                    {
                        this.mbVisibility.Showoffs |= VisibilityInfo.ShowoffsPresent;
                        logger.Log(TraceLevel.Info, "Showoff {0} is Present", wan.Name);
                        isPresent = true;
                        break;
                    }
                }
                if (!isPresent)
                {
                    this.mbVisibility.Showoffs &= ~VisibilityInfo.ShowoffsPresent;
                    logger.Log(TraceLevel.Info, "No Showoffs Present");
                }
                if (this.ShowoffAdded)
                {
                    this.mbVisibility.Showoffs |= VisibilityInfo.ShowoffAdded;
                }

                if (this.ShowoffRemoved)
                {
                    this.mbVisibility.Showoffs |= VisibilityInfo.ShowoffRemoved;
                }
                var present = VisibilityInfo.ShowoffsPresent & this.mbVisibility.Showoffs;
                var added = VisibilityInfo.ShowoffAdded & this.mbVisibility.Showoffs;
                var removed = VisibilityInfo.ShowoffRemoved & this.mbVisibility.Showoffs;
                logger.Log(TraceLevel.Info, "ShowoffsPresent={0};ShowoffAdded={1};ShowoffRemoved={2}", present, added, removed);
                this.mbVisibility.ProcessCurrentShowoffs();
            }
        }
        #endregion // Private methods
    }
}
