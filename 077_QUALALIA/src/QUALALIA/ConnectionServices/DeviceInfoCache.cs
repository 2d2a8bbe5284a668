/*
 * Caches modem and SIM details reported by the WWAN wrapper MWan and serves them through
 * properties that fill themselves lazily. Data arrives two ways: DeviceInfoReady events from MWan
 * are merged as they come, and getters that find their field empty, or the cache invalid, pull
 * from MWan themselves. Connect, disconnect, carrier, disable, close, card-removal and deselect
 * events clear nested tiers of fields so that stale values are read again. One shared instance
 * comes from GetDeviceInfoCache, and RegisterEventListeners must run before events reach it. Each
 * merge raises CacheRefreshed, event-driven merges also raise DeviceInfoReady, and operator ids
 * are normalized before they are handed out.
 */
using System;
using System.Runtime.CompilerServices;
using TraceLevel = System.Diagnostics.TraceLevel;
using LogEngine = Galrotro.LogEngine.Logger;
using Tracer = Galrotro.LogEngine.Tracer;

namespace QUALALIA.ConnectionServices
{
    internal class DeviceInfoCache
    {
        /// <summary>
        /// These are shortcuts to ObraTo's static members, read on every use rather than stored, so
        /// they follow whatever ObraTo holds at call time.
        /// </summary>
        static private ObraTo CS { get { return ObraTo.CS; } }
        static private DeviceManager DM { get { return ObraTo.DM; } }
        static private InterfaceWrapper.WwanWrapper.MWan MWan { get { return ObraTo.MWan; } }
        static private LogEngine LG { get { return ObraTo.logger; } }
        static private HandleUssdCommands UC { get { return ObraTo.UC; } }

        #region Implementation of singleton pattern:

        /// <summary>
        /// The shared instance is created lazily and set once by GetDeviceInfoCache.
        /// </summary>
        static private DeviceInfoCache deviceInfoCache;

        /// <summary>
        /// Runs Invalidate so every string field starts as an empty string rather than null and the
        /// cache starts out invalid.
        /// </summary>
        private DeviceInfoCache()
        {
            valid = false;
            Invalidate();
        }

        internal static DeviceInfoCache GetDeviceInfoCache()
        {
            // Locking on the type object serializes first-time creation, so concurrent first
            // callers all receive the same instance.
            lock (typeof(DeviceInfoCache))
            {
                if (deviceInfoCache == null)
                {
                    deviceInfoCache = new DeviceInfoCache() ;
                }
                return deviceInfoCache;
            }
        }

        #endregion Implementation of singleton pattern

        /// <summary>
        /// Maps an operator id through OpcoSettings.NormalizeOpcoId. Zero is returned as zero
        /// without calling it, and any exception it throws also yields zero.
        /// </summary>
        private static uint NormalizeOprId(uint oprId)
        {
            int normalizedOprId = (int)oprId;
            try
            {
                if (oprId != 0)
                {
                    string strippedOpCo;
                    Galrotro.DataAccessor.OpcoSettings.NormalizeOpcoId((int)oprId, out normalizedOprId, out strippedOpCo);
                }
            }
            catch (Exception)
            {
                normalizedOprId = 0;
            }
            return (uint)normalizedOprId;
        }

        // oprIdStr as read from WWAN API: may contain NULL characters with possible zero numerical value.
        private static uint NormalizeOprId(string oprIdStr)
        {
            uint oprId = 0 ;
            // Null or empty gives 0 with no log. A non-numeric string also ends as 0, because
            // TryParse zeroes its out value on failure, but a warning is logged first; for
            // example, 12a logs a warning and returns 0.
            if ((!string.IsNullOrEmpty(oprIdStr)) && (!uint.TryParse(oprIdStr, out oprId)))
            {
                LG.Log(TraceLevel.Warning, "NormalizeOprId(" + oprIdStr + ") not numerical");
            }
            return NormalizeOprId(oprId);
        }

        /// <summary>
        /// Merges one device-data record into the cache. Strings are copied only when non-empty and
        /// numbers only when non-zero, so a partial record leaves earlier values in place; the
        /// interface type and the valid flag are always overwritten.
        /// </summary>
        private void RefreshDeviceData(InterfaceWrapper.WwanWrapper.MWanDeviceData wdd)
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
                    // CR and LF become spaces so the revision stays on one line; a revision of 1.0
                    // followed by CR LF becomes 1.0 followed by two spaces.
                    modemRevision = wdd.ModemRevision.Replace('\r', ' ').Replace('\n', ' ');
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
                    // The id is normalized, passed with the IMSI to DM.CorrectLongerOpCos, and the
                    // returned string is parsed back to a number. The stored value can therefore
                    // differ from the one received, and that difference is logged below.
                    uint normalizedOprId = NormalizeOprId(wdd.HomeOprId);
                    // A null Imsi is passed on as an empty string, as the event may not carry it yet.
                    string correctedOpCo = DM.CorrectLongerOpCos(normalizedOprId.ToString(), wdd.Imsi ?? string.Empty);
                    homeOprId = (uint)int.Parse(correctedOpCo);
                    if (wdd.HomeOprId != homeOprId)
                    {
                        LG.Log(TraceLevel.Verbose, "homeOprId=" + wdd.HomeOprId.ToString() + ", corrected=" + homeOprId.ToString());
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
                valid = wdd.Valid;
            }
        }

        /// <summary>
        /// Pulls the diagnostics record from MWan. An invalid record returns early, leaving the
        /// fields and the valid flag untouched and raising no event; otherwise the record is merged
        /// and CacheRefreshed fires with the current tick count.
        /// </summary>
        private void Refresh()
        {
            InterfaceWrapper.WwanWrapper.MWanDeviceData wdd = MWan.DiagnosticsData;
            if (!wdd.Valid)
            {
                return;
            }
            RefreshDeviceData(wdd);
            OnCacheRefreshed(Galrotro.Data.Utilities.TickCount);
        }

        /// <summary>
        /// There are three nested reset tiers: this one clears only serviceType, the network tier
        /// adds the carrier name and id, and Invalidate clears everything else and marks the cache
        /// invalid.
        /// </summary>
        private void InvalidateConnectionSpecific()
        {
            serviceType = 0;
        }

        private void InvalidateNetworkSpecific()
        {
            InvalidateConnectionSpecific();
            carrierName = string.Empty;
            carrierId = string.Empty;
        }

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

        /// <summary>
        /// Reads through the SubNumber getter, which may fetch the number from MWan. If UC accepts
        /// the result as a phone number, the SIM data is updated through DM; otherwise the
        /// profile's own-number USSD code is sent, and nothing is sent when no code is configured.
        /// </summary>
        internal void SendUssdForOwnNumber()
        {
            // When device first insert, %OWNNUM% was not populating after connection.
            // SIM number is not available at device initializing time.So, send ussd command
            // after connection is made so that we get proper SIM number.
            using (new Tracer())
            {
                string ownNumber = SubNumber;
                if (UC.CheckStringIsPhoneNumber(ownNumber, ownNumber.Length))
                {
                    DM.UpdatePhoneNumInSIMData();
                }
                else
                {
                    string profileOwnNumberUssd = Galrotro.DataAccessor.OpcoSettings.Profile.OwnNumber.USSD;
                    if (!string.IsNullOrEmpty(profileOwnNumberUssd))
                    {
                        UC.SendUssdCommand(Galrotro.Data.USSD.OWNNUM, profileOwnNumberUssd);
                    }
                }
            }
        }

        #region Implementation of MWan event handlers

        /// <summary>
        /// This is the push path for device data. Events that DM reports as outdated for their
        /// tick, and records that are not valid, are dropped. Otherwise the cache is merged and
        /// CacheRefreshed then DeviceInfoReady fire, both with the event's own tick rather than the
        /// current one.
        /// </summary>
        private void GotDeviceInfo(object sender, InterfaceWrapper.WwanWrapper.DeviceInfoReadyEventArgs e)
        {
            // Throw-away event notification if already outdated by new event sequence
            if (DM.IsOutdated(e.TickCount))
            {
                return;
            }
            InterfaceWrapper.WwanWrapper.MWanDeviceData deviceData = e.DeviceData;
            if (!deviceData.Valid)
            {
                return;
            }
            RefreshDeviceData(deviceData);
            OnCacheRefreshed(e.TickCount);
            OnDeviceInfoReady(e.TickCount);
        }

        /// <summary>
        /// The Disconnecting, Disconnected and DisconnectFailed events share this handler. Only the
        /// service type is cleared, so it is fetched from MWan again on the next read.
        /// </summary>
        private void Disconnect(object sender, InterfaceWrapper.WwanWrapper.WanEventArgs e)
        {
            InvalidateConnectionSpecific();
        }

        private void Connected(object sender, InterfaceWrapper.WwanWrapper.WanEventArgs e)
        {
            InvalidateConnectionSpecific();
        }

        private void SearchingForCarrier(object sender, InterfaceWrapper.WwanWrapper.SearchingForCarrierEventArgs e)
        {
            InvalidateNetworkSpecific();
        }

        private void NetworkAvailable(object sender, InterfaceWrapper.WwanWrapper.NetworkAvailableEventArgs e)
        {
            InvalidateNetworkSpecific();
        }

        /// <summary>
        /// Also attached to MWan.Closed, so closing the interface wipes the whole cache the same
        /// way disabling does.
        /// </summary>
        private void Disabled(object sender, InterfaceWrapper.WwanWrapper.WanEventArgs e)
        {
            Invalidate();
        }

        private void CardNotDetected(object sender, InterfaceWrapper.WwanWrapper.WanEventArgs e)
        {
            Invalidate();
        }

        private void DeviceDeselected(object sender, CsEventArgs e)
        {
            Invalidate();
        }

        #endregion Implementation of MWan event handlers

        /// <summary>
        /// Must run on the shared instance for the push path and the invalidations to work. Calling
        /// it twice without DeregisterEventListeners in between attaches each handler twice, so
        /// each would run twice per event.
        /// </summary>
        internal void RegisterEventListeners()
        {
            using (new Tracer())
            {
                MWan.DeviceInfoReady += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.DeviceInfoReadyEventArgs>(GotDeviceInfo);
                MWan.Disconnecting += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(Disconnect);
                MWan.Disconnected += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.FakeableWanEventArgs>(Disconnect);
                MWan.DisconnectFailed += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.DisconnectFailedEventArgs>(Disconnect);
                MWan.Connected += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.ConnectedEventArgs>(Connected);
                MWan.SearchingForCarrier += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.SearchingForCarrierEventArgs>(SearchingForCarrier);
                MWan.NetworkAvailable += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.NetworkAvailableEventArgs>(NetworkAvailable);
                MWan.Disabled += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(Disabled);
                MWan.CardNotDetected += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(CardNotDetected);
                DM.DeviceDeselected += new EventHandler<CsEventArgs>(DeviceDeselected);
                MWan.Closed += new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(Disabled);
            }
        }

        /// <summary>
        /// Removes the same set of handlers. A newly created delegate removes the earlier one
        /// because delegates compare equal when they wrap the same method on the same target.
        /// </summary>
        internal void DeregisterEventListeners()
        {
            using (new Tracer())
            {
                MWan.DeviceInfoReady -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.DeviceInfoReadyEventArgs>(GotDeviceInfo);
                MWan.Disconnecting -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(Disconnect);
                MWan.Disconnected -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.FakeableWanEventArgs>(Disconnect);
                MWan.DisconnectFailed -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.DisconnectFailedEventArgs>(Disconnect);
                MWan.Connected -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.ConnectedEventArgs>(Connected);
                MWan.SearchingForCarrier -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.SearchingForCarrierEventArgs>(SearchingForCarrier);
                MWan.NetworkAvailable -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.NetworkAvailableEventArgs>(NetworkAvailable);
                MWan.Disabled -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(Disabled);
                MWan.CardNotDetected -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(CardNotDetected);
                DM.DeviceDeselected -= new EventHandler<CsEventArgs>(DeviceDeselected);
                MWan.Closed -= new EventHandler<QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WanEventArgs>(Disabled);
            }
        }

        #region Implementation of DeviceData

        internal InterfaceWrapper.WwanWrapper.WWanInterface WWanInterfaceType
        {
            get
            {
                return wWanInterfaceType;
            }
        }

        /// <summary>
        /// Zero means not known, so every read while it is zero asks MWan again. A non-zero value
        /// stays until a connection-level reset clears it.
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
            get
            {
                // Descriptive getters like this one call Refresh while the cache is invalid or the
                // field is empty, so each such read can query MWan. If the diagnostics record is
                // invalid, the field keeps its empty value and is returned as is.
                if ((!valid) || (string.IsNullOrEmpty(manufacturer)))
                {
                    Refresh();
                }
                return manufacturer;
            }
        }

        internal string ModemModel
        {
            get
            {
                if ((!valid) || (string.IsNullOrEmpty(modemModel)))
                {
                    Refresh();
                }
                return modemModel;
            }
        }

        internal string ModemRevision
        {
            get
            {
                if ((!valid) || (string.IsNullOrEmpty(modemRevision)))
                {
                    Refresh();
                }
                return modemRevision;
            }
        }

        internal string CarrierName
        {
            get
            {
                if (string.IsNullOrEmpty(carrierName))  // fetch from WWAN SDK if empty, whether valid or not
                {
                    carrierName = MWan.CarrierName;
                }
                return carrierName;
            }
        }

        /// <summary>
        /// The raw string is kept and normalized on every read. For 023415 the parse gives 23415,
        /// and even if normalization leaves that unchanged, the leading zero makes the strings
        /// differ, so a verbose line is logged.
        /// </summary>
        internal uint CarrierId
        {
            get
            {
                if (string.IsNullOrEmpty(carrierId))  // fetch from WWAN SDK if empty, whether valid or not
                {
                    carrierId = MWan.CarrierId;
                }
                uint normalizedOprId = NormalizeOprId(carrierId);
                if (carrierId != normalizedOprId.ToString())
                {
                    LG.Log(TraceLevel.Verbose, "get CarrierId=" + carrierId.ToString() + ", normalized=" + normalizedOprId.ToString());
                }
                return normalizedOprId;
            }
        }

        internal string Imei
        {
            get
            {
                if ((!valid) || (string.IsNullOrEmpty(imei)))
                {
                    Refresh();
                }
                return imei;
            }
        }

        internal string IccId
        {
            get
            {
                if ((!valid) || (string.IsNullOrEmpty(iccId)))
                {
                    Refresh();
                }
                return iccId;
            }
        }

        /// <summary>
        /// Fetched from MWan only while the field is zero. A value fetched here is stored
        /// unnormalized and normalized on each read, whereas values merged from device events are
        /// stored already corrected.
        /// </summary>
        internal uint HomeOprId
        {
            get
            {
                if (homeOprId == 0)
                {
                    homeOprId = MWan.HomeOprId;
                }
                uint normalizedOprId = NormalizeOprId(homeOprId);
                if (homeOprId != normalizedOprId)
                {
                    LG.Log(TraceLevel.Verbose, "homeOprId=" + homeOprId.ToString() + ", normalized= " + normalizedOprId.ToString());
                }
                return normalizedOprId;
            }
        }

        /// <summary>
        /// The setter stores a number directly. Setting it to null or empty makes the next read
        /// fetch MWan.PhoneNum again.
        /// </summary>
        internal string SubNumber
        {
            get
            {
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

        /// <summary>
        /// Like SubNumber, CommPort and the carrier values, this is filled from its own MWan
        /// property when empty and ignores the valid flag.
        /// </summary>
        internal string Imsi
        {
            get
            {
                if (string.IsNullOrEmpty(imsi))
                {
                    imsi = MWan.IMSI;
                }
                return imsi;
            }
        }

        internal string DeviceDriver
        {
            get
            {
                if ((!valid) || (string.IsNullOrEmpty(deviceDriver)))
                {
                    Refresh();
                }
                return deviceDriver;
            }
        }

        internal string DriverVersion
        {
            get
            {
                if ((!valid) || (string.IsNullOrEmpty(driverVersion)))
                {
                    Refresh();
                }
                return driverVersion;
            }
        }
        internal string CommPort
        {
            get
            {
                if (string.IsNullOrEmpty(commPort))
                {
                    commPort = MWan.SelectedDevice;
                }
                return commPort;
            }
        }

        QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.WWanInterface wWanInterfaceType;
        uint serviceType;  // InterfaceWrapper.WwanWrapper.WWanServiceType
        string manufacturer ;
        string modemModel ;
        string modemRevision ;
        string imei ;
        string iccId ;
        uint homeOprId ;  // numerical 32 bit, not string; max 14 character string
        string subNumber ;
        string imsi ;
        string deviceDriver ;
        string driverVersion ;
        string carrierName ;  // usually user-friendly name, but may be MCCMNC
        string carrierId;
        string commPort;

        /// <summary>
        /// Invalidate sets this to false, and RefreshDeviceData sets it from the merged record's
        /// own flag. While it is false, the descriptive getters keep asking MWan.
        /// </summary>
        private bool valid;

        #endregion Implementation of DeviceData

        #region Event CacheRefreshed - notifies CS of new data received from the device

        /// <summary>
        /// The custom accessors are marked Synchronized and lock on this instance, so handlers
        /// added and removed from different threads do not lose each other's changes.
        /// </summary>
        internal event EventHandler<CsEventArgs> CacheRefreshed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add      { this.cacheRefreshedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove   { this.cacheRefreshedHandler -= value; }
        }

        internal event EventHandler<CsEventArgs> DeviceInfoReady
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add      { this.deviceInfoReadyHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove   { this.deviceInfoReadyHandler -= value; }
        }

        #endregion Event CacheRefreshed - notifies CS of new data received from the device

        #region Implementation of Event CacheRefreshed

        private EventHandler<CsEventArgs> cacheRefreshedHandler;
        private EventHandler<CsEventArgs> deviceInfoReadyHandler;

        /// <summary>
        /// Handlers run synchronously on whichever thread called GotDeviceInfo or Refresh, so a
        /// property getter can end up running subscribers.
        /// </summary>
        private void OnCacheRefreshed(long tick)
        {
            if (cacheRefreshedHandler != null) cacheRefreshedHandler(this, new CsEventArgs(tick));
        }

        private void OnDeviceInfoReady(long tick)
        {
            if (deviceInfoReadyHandler != null) deviceInfoReadyHandler(this, new CsEventArgs(tick));
        }

        #endregion Implementation of Event CacheRefreshed
    }
}
