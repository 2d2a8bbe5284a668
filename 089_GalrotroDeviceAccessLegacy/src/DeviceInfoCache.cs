/*
 * Caches device identity, carrier and connection details read from MWan in one lazily created
 * instance. Values arrive in two ways. The DeviceInfoReady handler and Refresh merge a whole
 * MWanDeviceData snapshot, keeping old values wherever the snapshot has empty strings or zeros.
 * Some getters instead fetch one value straight from MWan when their field is empty. Connection
 * events clear the service type, network events also clear the carrier, and disabling, removal,
 * deselection or closing clear everything. Handlers run only after RegisterEventListeners, which
 * the constructor does not call, and listeners learn of merges through CacheRefreshed and
 * DeviceInfoReady.
 */
namespace Galrotro.DeviceAccess.Legacy
{
    #region Using Directives

    using System;
    using System.Diagnostics;

    using Galrotro.Base.Contracts;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.DeviceAccess.LegacyWrapper;
    using Galrotro.LogEngine;

    #endregion

    ///<summary>
    /// Singleton for device data cache
    ///</summary>
    internal class DeviceInfoCache
        {
        #region Singleton

        /// <summary>
        /// Assigned only inside GetDeviceInfoCache, once, and never cleared, so every caller shares
        /// one instance.
        /// </summary>
        static DeviceInfoCache deviceInfoCache;

        internal static DeviceInfoCache GetDeviceInfoCache()
            {
            // Locking on the type object makes the null check and the creation atomic, so two
            // threads racing on the first call still get the same instance.
            lock (typeof(DeviceInfoCache))
                {
                if (deviceInfoCache == null)
                    {
                    deviceInfoCache = new DeviceInfoCache();
                    }

                return deviceInfoCache;
                }
            }

        private DeviceInfoCache()
            {
            valid = false;
            // Invalidate starts the string fields as empty strings rather than null, and leaves
            // valid false so the first read of a Refresh-backed property triggers a refresh.
            Invalidate();
            }

        #endregion

        #region Fields

        /// <summary>
        /// False until a snapshot is merged. While false, the Manufacturer, ModemModel,
        /// ModemRevision, Imei, IccId, DeviceDriver and DriverVersion getters call Refresh on every
        /// read.
        /// </summary>
        private bool valid;
        private WWanInterface wWanInterfaceType;
        private uint serviceType;
        private string manufacturer;
        private string modemModel;
        private string modemRevision;
        private string imei;
        private string iccId;
        private uint homeOprId;
        private string subNumber;
        private string imsi;
        private string deviceDriver;
        private string driverVersion;
        private string carrierName;
        private string carrierId;
        private string commPort;

        #endregion

        #region Event Registration

        /// <summary>
        /// Subscribes the cache to MWan and DM events, and the cache stays passive until this runs.
        /// Calling it twice subscribes each handler twice. DeregisterEventListeners must remove
        /// exactly the same set.
        /// </summary>
        internal void RegisterEventListeners()
            {
            using (new Tracer())
                {
                MWan.DeviceInfoReady += GotDeviceInfo;

                MWan.Disconnecting += Disconnect;
                MWan.Disconnected += Disconnect;
                MWan.DisconnectFailed += Disconnect;

                MWan.Connected += Connected;
                MWan.SearchingForCarrier += SearchingForCarrier;
                MWan.NetworkAvailable += NetworkAvailable;

                MWan.Disabled += Disabled;     // Device deactivated externally
                MWan.CardNotDetected += CardNotDetected; // Device removed externally
                DM.DeviceDeselected += DeviceDeselected; // Driver deactivated by us

                // Closing is handled like disabling: the whole cache is invalidated.
                MWan.Closed += Disabled;       // SingleThreadActor disposed

                }
            }

        internal void DeregisterEventListeners()
            {
            using (new Tracer())
                {
                MWan.DeviceInfoReady -= GotDeviceInfo;

                MWan.Disconnecting -= Disconnect;
                MWan.Disconnected -= Disconnect;
                MWan.DisconnectFailed -= Disconnect;

                MWan.Connected -= Connected;
                MWan.SearchingForCarrier -= SearchingForCarrier;
                MWan.NetworkAvailable -= NetworkAvailable;

                MWan.Disabled -= Disabled;     // Device deactivated externally
                MWan.CardNotDetected -= CardNotDetected; // Device removed externally
                DM.DeviceDeselected -= DeviceDeselected; // Driver deactivated by us

                MWan.Closed -= Disabled;       // ObraTo disposed
                }
            }

        #endregion

        #region Event Consumption

        /// <summary>
        /// These shortcuts read ObraTo's static members on every access, so nothing is captured
        /// when the cache is created.
        /// </summary>
        static ObraTo CS
            {
            get { return ObraTo.CS; }
            }

        static DeviceManager DM
            {
            get { return ObraTo.DM; }
            }

        static MWan MWan
            {
            get { return ObraTo.MWan; }
            }

        static Logger LG
            {
            get { return ObraTo.logger; }
            }

        /// <summary>
        /// Merges a snapshot into the cache. The interface type and the valid flag are always
        /// overwritten. Every other field is replaced only when the snapshot holds a non-empty
        /// string or a non-zero number, so a partial snapshot cannot erase values learned earlier.
        /// Carrier id and comm port are never set here.
        /// </summary>
        private void RefreshDeviceData(MWanDeviceData wdd)
            {
            using (new Tracer())
                {
                wWanInterfaceType = wdd.WWanInterfaceType;

                if (wdd.ServiceType != 0)
                    {
                    serviceType = wdd.ServiceType;
                    }

                if (!string.IsNullOrEmpty(wdd.Manufacturer))
                    {
                    manufacturer = wdd.Manufacturer;
                    }

                if (!string.IsNullOrEmpty(wdd.ModemModel))
                    {
                    modemModel = wdd.ModemModel;
                    }

                if (!string.IsNullOrEmpty(wdd.ModemRevision))
                    {
                    modemRevision = wdd.ModemRevision;

                    // - some people belive cariage return (\r)  will do a new line
                    // - instead it goes to the beginning in their end user documents
                    // - so ensure that there will be no \r or \n in the string returned
                    modemRevision = modemRevision.Replace('\r', ' ');
                    // Example: a revision "1.2\r\nB" becomes "1.2  B", with one space for each
                    // removed character.
                    modemRevision = modemRevision.Replace('\n', ' ');
                    }

                if (!string.IsNullOrEmpty(wdd.Carrier))
                    {
                    carrierName = wdd.Carrier;
                    }

                if (!string.IsNullOrEmpty(wdd.Imei))
                    {
                    imei = wdd.Imei;
                    }

                if (!string.IsNullOrEmpty(wdd.IccId))
                    {
                    iccId = wdd.IccId;
                    }

                if (wdd.HomeOprId != 0)
                    {
                    // The home operator id goes through two steps. First comes OpcoSettings
                    // normalization, which gives zero when it fails. Then comes
                    // CorrectLongerOpCos, which also receives the IMSI, or an empty string when
                    // the snapshot has none.
                    uint homeOprId1 = NormalizeOprId(wdd.HomeOprId);

                    string id = ObraTo.OpcoIdCorrector.CorrectLongerOpCos(
                        homeOprId1.ToString(), wdd.Imsi ?? string.Empty);

                    // The corrector's result is parsed with int.Parse, so it has to be decimal
                    // digits within int range. If it is not, the exception propagates before the
                    // remaining fields and the valid flag are merged.
                    homeOprId = (uint)int.Parse(id);

                    // Logs only when the stored id differs from the raw one; for example, a raw
                    // 12345 that comes back as 12345 logs nothing.
                    if (wdd.HomeOprId != homeOprId)
                        {
                        LG.Log(TraceLevel.Verbose, "homeOprId=" + wdd.HomeOprId + ", corrected=" + homeOprId);
                        }
                    }

                if (!string.IsNullOrEmpty(wdd.SubNumber))
                    {
                    subNumber = wdd.SubNumber;
                    }

                if (!string.IsNullOrEmpty(wdd.Imsi))
                    {
                    imsi = wdd.Imsi;
                    }

                if (!string.IsNullOrEmpty(wdd.DeviceDriver))
                    {
                    deviceDriver = wdd.DeviceDriver;
                    }

                if (!string.IsNullOrEmpty(wdd.DriverVersion))
                    {
                    driverVersion = wdd.DriverVersion;
                    }

                // Both shown callers pass only snapshots whose Valid is true, so from them this
                // always sets the flag true.
                valid = wdd.Valid;
                }
            }

        /// <summary>
        /// Returns 0 for 0 without consulting OpcoSettings, and returns 0 when OpcoSettings throws.
        /// Otherwise it returns the id produced by OpcoSettings.NormalizeOpcoId and discards the
        /// name output.
        /// </summary>
        private static uint NormalizeOprId(uint oprId)
            {
            string name;
            int newOprId = (int) oprId;

            try
                {
                if (oprId != 0)
                    {
                    OpcoSettings.NormalizeOpcoId((int) oprId, out newOprId, out name);
                    }
                }
            catch (Exception)
                {
                newOprId = 0;
                }

            return (uint)newOprId;
            }

        /// <summary>
        /// Null or empty text yields 0 with no log. Non-numeric text such as "abc" leaves
        /// TryParse's 0 and logs a warning. Both cases end as NormalizeOprId(0), which returns 0.
        /// </summary>
        private static uint NormalizeOprId(string oprIdStr)
            {
            uint oprId = 0;

            if (!string.IsNullOrEmpty(oprIdStr) && 
                !uint.TryParse(oprIdStr, out oprId))
                {
                LG.Log(TraceLevel.Warning, "NormalizeOprId(" + oprIdStr + ") not numerical");
                }

            return NormalizeOprId(oprId);
            }

        #endregion

        #region Retrieval

        /// <summary>
        /// Pulls a full diagnostics snapshot from MWan for the lazy getters. An invalid snapshot
        /// leaves the cache and the valid flag untouched and raises nothing, so the calling getter
        /// returns its old value and the next read tries again. Only CacheRefreshed is raised,
        /// stamped with the current tick.
        /// </summary>
        private void Refresh(string why)
            {
            LG.Log(TraceLevel.Verbose, "Refresh({0})", why);

            MWanDeviceData wdd = MWan.DiagnosticsData;
            if (!wdd.Valid)
                return;

            RefreshDeviceData(wdd);
            
            long tick = TickProvider.GetTickCount();
            OnCacheRefreshed(tick);
            }

        /// <summary>
        /// Setting the service type to 0 makes the next ServiceType read fetch it again from MWan.
        /// </summary>
        private void InvalidateConnectionSpecific()
            {
            serviceType = 0;
            }

        /// <summary>
        /// Also clears the connection data. The cleared carrier name and id are fetched again by
        /// their getters on the next read.
        /// </summary>
        private void InvalidateNetworkSpecific()
            {
            InvalidateConnectionSpecific();

            carrierName = string.Empty;
            carrierId = string.Empty;
            }

        /// <summary>
        /// Resets every cached field except the interface type. Because valid becomes false, each
        /// Refresh-backed getter refreshes on its next read. The trace records the caller.
        /// </summary>
        private void Invalidate()
            {
            using (new Tracer("Caller=" + Galrotro.Common.StackHandler.GetCaller()))
                {
                InvalidateNetworkSpecific();

                manufacturer = string.Empty;
                modemModel = string.Empty;
                modemRevision = string.Empty;
                imei = string.Empty;
                iccId = string.Empty;
                homeOprId = 0;
                subNumber = string.Empty;
                valid = false;
                imsi = string.Empty;
                deviceDriver = string.Empty;
                driverVersion = string.Empty;
                commPort = string.Empty;
                }
            }

        // Device Events

        private void GotDeviceInfo(object sender, DeviceInfoReadyEventArgs e)
            {
            // Drops events whose tick DM.IsOutdated reports, and drops invalid snapshots. In both
            // cases nothing is merged or raised.
            if (DM.IsOutdated(e.TickCount))
                return;

            if (!e.DeviceData.Valid)
                return;

            RefreshDeviceData(e.DeviceData);

            // CacheRefreshed is raised before DeviceInfoReady, and both carry the event's own tick
            // rather than the current one.
            OnCacheRefreshed(e.TickCount);

            OnDeviceInfoReady(e.TickCount);
            }

        /// <summary>
        /// Disconnecting, disconnection, failed disconnection and connection all clear only the
        /// service type; device and carrier data stay.
        /// </summary>
        private void Disconnect(object sender, WanEventArgs e)
            {
            InvalidateConnectionSpecific();
            }

        private void Connected(object sender, WanEventArgs e)
            {
            InvalidateConnectionSpecific();
            }

        private void SearchingForCarrier(object sender, SearchingForCarrierEventArgs e)
            {
            InvalidateNetworkSpecific();
            }

        private void NetworkAvailable(object sender, NetworkAvailableEventArgs e)
            {
            InvalidateNetworkSpecific();
            }

        /// <summary>
        /// Disabling, closing, card removal and driver deselection all discard the whole cache.
        /// </summary>
        private void Disabled(object sender, WanEventArgs e)
            {
            Invalidate();
            }

        private void CardNotDetected(object sender, WanEventArgs e)
            {
            Invalidate();
            }

        private void DeviceDeselected(object sender, TickCountEventArgs e)
            {
            Invalidate();
            }

        #endregion

        #region Control

        /// <summary>
        /// Raised after each merged snapshot, whether from Refresh or from a device info event.
        /// Handlers run synchronously on the thread that caused the merge, which for a getter is
        /// the reading thread.
        /// </summary>
        internal event EventHandler<TickCountEventArgs> CacheRefreshed;

        /// <summary>
        /// Raised only for device info events, never for a getter-driven Refresh.
        /// </summary>
        internal event EventHandler<TickCountEventArgs> DeviceInfoReady;

        private void OnCacheRefreshed(long tick)
            {
            if (CacheRefreshed != null)
                {
                CacheRefreshed(this, new TickCountEventArgs(tick));
                }
            }


        private void OnDeviceInfoReady(long tick)
            {
            if (DeviceInfoReady != null)
                {
                DeviceInfoReady(this, new TickCountEventArgs(tick));
                }
            }


        #endregion

        #region Properties

        internal WWanInterface WWanInterfaceType
            {            
            get { return wWanInterfaceType;}
            }

        /// <summary>
        /// Fetched from MWan whenever the cached value is 0, and kept until a connection event, a
        /// network event or full invalidation clears it. A 0 returned by MWan is not kept as a
        /// value, so each read asks again.
        /// </summary>
        internal uint ServiceType
            {
            get
                {
                if (serviceType == 0)
                    {
                    serviceType = MWan.ServiceType;
                    }

                return serviceType;
                }
            }

        internal string Manufacturer
            {
            // Chances are that these will hardly ever change
            get 
                {
                // A read calls Refresh when the cache is marked invalid or this field is empty. If
                // that snapshot is invalid, the field keeps its previous value, which may be
                // empty.
                if (!valid || string.IsNullOrEmpty(manufacturer))
                    {
                    Refresh("Manufacturer");
                    }

                return manufacturer;
                }
            }

        internal string ModemModel
            {
            // Chances are that these will hardly ever change
            get 
                {
                if (!valid || string.IsNullOrEmpty(modemModel))
                    {
                    Refresh("ModemModel");
                    }

                return modemModel;
                }
            }

        internal string ModemRevision
            {
            // Chances are that these will hardly ever change
            get 
                {
                if (!valid || string.IsNullOrEmpty(modemRevision))
                    {
                    Refresh("ModemRevision");
                    }

                return modemRevision;
                }
            }

        internal string CarrierName
            {
            // Carrier needs to be refreshed with certain network events
            get
                {
                // Independent of the valid flag: the name is taken directly from MWan when empty,
                // and kept until a network event or full invalidation clears it.
                if (string.IsNullOrEmpty(carrierName))
                    {
                    carrierName = MWan.CarrierName;
                    }

                return carrierName;
                }
            }

        internal uint CarrierId
            {
            get
                {
                // The raw carrier id text is cached exactly as MWan returns it, and normalization
                // runs on every read rather than once.
                if (string.IsNullOrEmpty(carrierId))
                    {
                    carrierId = MWan.CarrierId;
                    }

                // Example: a raw "12345" that normalizes to 12345 returns 12345 with no log. Empty
                // or non-numeric raw text gives "0", which differs from the raw text, so it is
                // logged and 0 is returned.
                string oprIdStr = NormalizeOprId(carrierId).ToString();

                if (carrierId != oprIdStr)
                    {
                    LG.Log(TraceLevel.Verbose, "get CarrierId=" + carrierId + ", normalized=" + oprIdStr);
                    }

                // The text is a uint's own decimal form, so parsing it back cannot fail.
                return uint.Parse(oprIdStr);
                }
            }

        internal string Imei
            {
            // The remainder will remain constant at device level
            get 
                {
                if (!valid || string.IsNullOrEmpty(imei))
                    {
                    Refresh("Imei");
                    }

                return imei;
                }
            }

        internal string IccId
            {
            // The remainder will remain constant at device level
            get 
                {
                if (!valid || string.IsNullOrEmpty(iccId))
                    {
                    Refresh("IccId");
                    }

                return iccId;
                }
            }

        internal uint HomeOprId
            {
            // The remainder will remain constant at device level
            get 
                {
                // The field may already hold a corrected id from a merge, and MWan is asked only
                // when it is 0. Each read normalizes the cached value again without storing the
                // result.
                if (homeOprId == 0)
                    {
                    homeOprId = MWan.HomeOprId;
                    }

                uint oprId = NormalizeOprId(homeOprId);

                if (homeOprId != oprId)
                    {
                    LG.Log(TraceLevel.Verbose, "homeOprId=" + homeOprId + ", normalized= " + oprId);
                    }

                return oprId;
                }
            }

        internal string SubNumber
            {
            // The remainder will remain constant at device level
            get 
                {
                // Fetched from MWan.PhoneNum whenever empty. Assigning null or empty through the
                // setter therefore makes the next read fetch it again.
                if (string.IsNullOrEmpty(subNumber))
                    {
                    subNumber = MWan.PhoneNum;
                    }

                return subNumber;
                }
            set
                {
                subNumber = value;
                }
            }

        internal string Imsi
            {
            // The remainder will remain constant at device level
            get 
                {
                // Taken from MWan.IMSI whenever empty, regardless of the valid flag.
                if (string.IsNullOrEmpty(imsi))
                    {
                    imsi = MWan.IMSI;
                    }

                return imsi;
                }
            }

        internal string DeviceDriver
            {
            // Chances are that these will hardly ever change
            get 
                {
                if (!valid || string.IsNullOrEmpty(deviceDriver))
                    {
                    Refresh("DeviceDriver");
                    }

                return deviceDriver;
                }
            }

        internal string DriverVersion
            {
            // Chances are that these will hardly ever change
            get 
                {
                if (!valid || string.IsNullOrEmpty(driverVersion))
                    {
                    Refresh("DriverVersion");
                    }

                return driverVersion;
                }
            }

        internal string CommPort
            {
            get
                {
                // Filled only here, from MWan.SelectedDevice, and cleared by full invalidation.
                if (string.IsNullOrEmpty(commPort))
                    {
                    commPort = MWan.SelectedDevice;
                    }

                return commPort;
                }
            }

        #endregion
        }
}
