/*
 * Keeps one lazily created store of modem, SIM and network details so they can still be read when
 * the device cannot be queried directly. Values arrive in bulk from a diagnostics snapshot, either
 * pulled by Refresh or pushed through MWan's DeviceInfoReady event, or one at a time from MWan
 * when a getter finds its field empty. A bulk update only overwrites fields for which the snapshot
 * holds a non-empty or non-zero value, so earlier values survive partial snapshots. Connection,
 * network and device events clear wider and wider groups of fields once RegisterEventListeners has
 * been called. After each bulk update CacheRefreshed is raised, and for pushed data also
 * DeviceInfoReady.
 */
using System;
using System.Diagnostics;
using Galrotro.LogEngine;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Base.Contracts;
using Galrotro.Common;

namespace Galrotro.DeviceAccess.Obridex
{
    /// <summary>
    /// Consolidation of information from different sources
    /// </summary>
    internal class DeviceInfoCache
    {
        // The device information will be cached since we wish to access it
        // also when the device with the IMEI 000000000000000 can't be accessed.
        // That is the case when it is selected but not connected.

        private static DeviceInfoCache deviceInfoCache = null;

        /// <summary>
        /// Set from the snapshot's Valid flag in RefreshDeviceData and cleared by Invalidate; while
        /// false, every getter for card data calls Refresh on each read.
        /// </summary>
        private bool valid;

        /* Data cached permanently while valid. */

        // card and module related

        private WWanInterface wWanInterfaceType;
        /// <summary>
        /// Zero means unknown: connect and disconnect events reset it, and the ServiceType getter
        /// then loads it again from MWan.
        /// </summary>
        private uint          serviceType;
        private string        manufacturer;
        private string        modemModel;
        private string        modemRevision;
        private string        imei;
        private string        iccId;
        /// <summary>
        /// Holds the normalized and corrected id when filled from a snapshot, but the raw MWan
        /// value when filled by the HomeOprId getter; zero means unknown.
        /// </summary>
        private uint          homeOprId;
        private string        subNumber;
        private string        imsi;
        private string        deviceDriver;
        private string        driverVersion;

        // network related
        private string        carrierName;
        /// <summary>
        /// Kept as the raw text from MWan; CarrierId normalizes it on every read instead of storing
        /// the number.
        /// </summary>
        private string        carrierId;

        /// <summary>
        /// Snapshots never fill this field; only the CommPort getter loads it, and Invalidate
        /// empties it.
        /// </summary>
        private string        commPort;


        /// <summary>
        /// These accessors read ObraTo on every call rather than keeping a reference of their own.
        /// </summary>
        private static ObraTo CS
        {
            get
            {
                return ObraTo.CS;
            }
        }

        private static DeviceManager DM
        {
            get
            {
                return ObraTo.DM;
            }
        }

        private static MWan MWan
        {
            get
            {
                return ObraTo.MWan;
            }
        }

        private static Logger LG
        {
            get
            {
                return ObraTo.logger;
            }
        }

        /// <summary>
        /// Invalidate sets every string field to the empty string, so getters can rely on
        /// IsNullOrEmpty to detect missing data.
        /// </summary>
        private DeviceInfoCache()
        {
            valid = false;

            Invalidate();
        }

        /// <summary>
        /// The null check and construction run under a lock on the type object, so concurrent first
        /// calls build only one instance.
        /// </summary>
        internal static DeviceInfoCache GetDeviceInfoCache()
        {
            lock (typeof(DeviceInfoCache))
            {
                if (deviceInfoCache == null)
                {
                    deviceInfoCache = new DeviceInfoCache();
                }
            }

            return deviceInfoCache;
        }

        /// <summary>
        /// An invalid snapshot leaves all fields and the valid flag untouched and raises no event,
        /// so the caller gets whatever was cached before. On success the event carries the current
        /// tick, not one taken from the data.
        /// </summary>
        private void Refresh()
        {
            {
                MWanDeviceData wdd = MWan.DiagnosticsData;

                if (!wdd.Valid)
                {
                    return;
                }

                RefreshDeviceData(wdd);

                OnCacheRefreshed(TickProvider.GetTickCount());
            }
        }

        /// <summary>
        /// The interface type is copied unconditionally; every other field is replaced only by a
        /// non-empty string or non-zero number, so a snapshot with an empty IMEI keeps the previous
        /// IMEI. The snapshot's Carrier fills carrierName, while carrierId is left alone.
        /// </summary>
        private void RefreshDeviceData(MWanDeviceData wdd)
        {
            using (new Tracer())
            {
                wWanInterfaceType = wdd.WWanInterfaceType;
                if (wdd.ServiceType != 0) serviceType = wdd.ServiceType;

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
                    // Line breaks become spaces so the revision stays on one line, for example
                    // "A\r\nB" becomes "A  B" with two spaces.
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
                    // The raw id is first normalized (zero if normalization throws), then handed
                    // to the corrector as decimal text and parsed back, so homeOprId ends up
                    // holding the corrected value.
                    uint corrctedOprId = NormalizeOprId(wdd.HomeOprId);
                    // The IMSI is passed so the corrector can pick a longer operator code;
                    // a missing IMSI is passed as an empty string.
                    string sCorrectedHomeOprId = ObraTo.OpcoIdCorrector.CorrectLongerOpCos(corrctedOprId.ToString(), wdd.Imsi ?? string.Empty);
                    homeOprId = (uint)int.Parse(sCorrectedHomeOprId);
                    // Compares against the raw snapshot value, so a log line appears whenever
                    // normalization or correction changed the number.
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

                // Both callers return early on invalid data, so in practice this sets valid to
                // true.
                valid = wdd.Valid;
            }
        }


        /// <summary>
        /// Zero passes straight through without calling OpcoSettings, any exception from the
        /// normalizer turns the result into zero, and the customer id it also returns is discarded.
        /// </summary>
        private static uint NormalizeOprId(uint oprId)
        {
            int oprIdNorm = (int)oprId;

            try
            {
                if (oprId != 0)
                {
                    string customerId;
                    Galrotro.DataAccessor.OpcoSettings.NormalizeOpcoId((int)oprId, out oprIdNorm, out customerId);
                }
            }
            catch (Exception)
            {
                oprIdNorm = 0;
            }

            return (uint)oprIdNorm;
        }
        
        /// <summary>
        /// Null or empty text yields zero silently; text that TryParse rejects, such as "abc", logs
        /// a warning and also yields zero because TryParse leaves zero in its output on failure.
        /// Numeric text like "123" is parsed and then normalized.
        /// </summary>
        private static uint NormalizeOprId(string oprIdStr)
        {
            uint oprId = 0;

            if (!string.IsNullOrEmpty(oprIdStr) && !uint.TryParse(oprIdStr, out oprId))
            {
                LG.Log(TraceLevel.Warning, "NormalizeOprId(" + oprIdStr + ") not numerical");
            }

            return NormalizeOprId(oprId);
        }

        /// <summary>
        /// Three widening levels of clearing: this one only forgets the service type,
        /// InvalidateNetworkSpecific adds carrier data, and Invalidate adds all card data and the
        /// valid flag. Each wider level calls the narrower one first.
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
            // The caller's name goes into the trace so a log shows which event emptied the cache.
            using (new Tracer("Caller=" + StackHandler.GetCaller()))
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
        /// Reading SubNumber may fetch the number from MWan. A value made only of '+' and digits,
        /// such as "+123", leads straight to updating the SIM data; anything else, including an
        /// empty string, triggers the own-number request, but only when the profile defines a
        /// channel type other than None.
        /// </summary>
        internal void SendUssdForOwnNumber()
        {
            using (new Tracer())
            {
                bool isDigit = true;
                string sTmpString = "";
                sTmpString = this.SubNumber;
                isDigit = CheckStringIsPhoneNumber(sTmpString, sTmpString.Length);
                if (!isDigit)
                {
                        // if USSD condition is not defined then don't send the request. 
                    if (OpcoSettings.Profile.OwnNumber.Type != ChannelType.None)
                    {
                        OpcoSettings.Profile.OwnNumber.Send();
                    }
                }
                else
                {
                    // if the own number is number then no need to send USSD.
                    // as own number is of number type only need to call UpdatePhoneNumInSIMData()
                    DM.UpdatePhoneNumInSIMData();
                }
            }
        }

        /// <summary>
        /// Null or empty input gives false; otherwise each of the first iLen characters must appear
        /// in the allowed set. '+' is accepted at any position, so "12+3" counts as a phone number.
        /// </summary>
        private bool CheckStringIsPhoneNumber(string sStr, int iLen)
        {
            string sDigits = "+0123456789";
            bool isDigit = true;
            if (String.IsNullOrEmpty(sStr))
            {
                isDigit = false;
            }
            else
            {
                for (int i = 0; i < iLen; i++)
                {
                    if (!sDigits.Contains(sStr.Substring(i, 1)))
                    {
                        isDigit = false;
                        break;
                    }
                }
            }
            return isDigit;
        }

        // event handling

        private void GotDeviceInfo(object sender, DeviceInfoReadyEventArgs e)
        {
            // Events whose tick DM reports as outdated are dropped before anything in the cache
            // changes.
            if (DM.IsOutdated(e.TickCount)) return;

            if (!e.DeviceData.Valid)
            {
                return;
            }

            RefreshDeviceData(e.DeviceData);

            // Fields are updated before either event fires, and CacheRefreshed always precedes
            // DeviceInfoReady, so listeners of both see the new values.
            OnCacheRefreshed(e.TickCount);
            OnDeviceInfoReady(e.TickCount);
        }

        /// <summary>
        /// Shared by the Disconnecting, Disconnected and DisconnectFailed subscriptions; none of
        /// them touch carrier or card data.
        /// </summary>
        private void Disconnect(object sender, WanEventArgs e)
        {
            {
                InvalidateConnectionSpecific();
            }
        }

        private void Connected(object sender, WanEventArgs e)
        {
            {
                InvalidateConnectionSpecific();
            }
        }

        /// <summary>
        /// Clearing carrier data here makes the next CarrierName or CarrierId read fetch fresh
        /// values from MWan.
        /// </summary>
        private void SearchingForCarrier(object sender, SearchingForCarrierEventArgs e)
        {
            {
                InvalidateNetworkSpecific();
            }
        }

        private void NetworkAvailable(object sender, NetworkAvailableEventArgs e)
        {
            {
                InvalidateNetworkSpecific();
            }
        }

        /// <summary>
        /// Also subscribed to MWan.Closed, so closing empties the whole cache just as disabling
        /// does.
        /// </summary>
        private void Disabled(object sender, WanEventArgs e)
        {
            {
                Invalidate();
            }
        }

        private void CardNotDetected(object sender, WanEventArgs e)
        {
            {
                Invalidate();
            }
        }

        private void DeviceDeselected(object sender, TickCountEventArgs e)
        {
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Each call adds one more subscription per event, so calling it twice makes every handler
        /// run twice per event.
        /// </summary>
        internal void RegisterEventListeners()
        {
            using (new Tracer())
            {
                MWan.DeviceInfoReady += new EventHandler<DeviceInfoReadyEventArgs>(GotDeviceInfo);
                MWan.Disconnecting += new EventHandler<WanEventArgs>(Disconnect);
                MWan.Disconnected += new System.EventHandler<FakeableWanEventArgs>(Disconnect);
                MWan.DisconnectFailed += new EventHandler<DisconnectFailedEventArgs>(Disconnect);
                MWan.Connected += new EventHandler<ConnectedEventArgs>(Connected);
                MWan.SearchingForCarrier += new EventHandler<SearchingForCarrierEventArgs>(SearchingForCarrier);
                MWan.NetworkAvailable += new EventHandler<NetworkAvailableEventArgs>(NetworkAvailable);
                MWan.Disabled += new EventHandler<WanEventArgs>(Disabled);
                MWan.CardNotDetected += new EventHandler<WanEventArgs>(CardNotDetected);
                DM.DeviceDeselected += new EventHandler<TickCountEventArgs>(DeviceDeselected);
                MWan.Closed += new EventHandler<WanEventArgs>(Disabled);
            }
        }

        /// <summary>
        /// A new delegate with the same target and method compares equal, so each line removes one
        /// matching subscription made by RegisterEventListeners.
        /// </summary>
        internal void DeregisterEventListeners()
        {
            using (new Tracer())
            {
                MWan.DeviceInfoReady -= new EventHandler<DeviceInfoReadyEventArgs>(GotDeviceInfo);
                MWan.Disconnecting -= new EventHandler<WanEventArgs>(Disconnect);
                MWan.Disconnected -= new System.EventHandler<FakeableWanEventArgs>(Disconnect);
                MWan.DisconnectFailed -= new EventHandler<DisconnectFailedEventArgs>(Disconnect);
                MWan.Connected -= new EventHandler<ConnectedEventArgs>(Connected);
                MWan.SearchingForCarrier -= new EventHandler<SearchingForCarrierEventArgs>(SearchingForCarrier);
                MWan.NetworkAvailable -= new EventHandler<NetworkAvailableEventArgs>(NetworkAvailable);
                MWan.Disabled -= new EventHandler<WanEventArgs>(Disabled);
                MWan.CardNotDetected -= new EventHandler<WanEventArgs>(CardNotDetected);
                DM.DeviceDeselected -= new EventHandler<TickCountEventArgs>(DeviceDeselected);
                MWan.Closed -= new EventHandler<WanEventArgs>(Disabled);
            }
        }

        // from Wan

        internal WWanInterface WWanInterfaceType
        {
            get
            {
                return wWanInterfaceType;
            }
        }

        /// <summary>
        /// If MWan also reports zero, nothing is cached and the next read asks MWan again.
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

        /// <summary>
        /// When Refresh finds no valid snapshot, this returns the last cached value or the empty
        /// string set by Invalidate, never null.
        /// </summary>
        internal string Manufacturer
        {
            get
            {
                if (!valid || string.IsNullOrEmpty(manufacturer))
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
                if (!valid || string.IsNullOrEmpty(modemModel))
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
                if (!valid || string.IsNullOrEmpty(modemRevision))
                {
                    Refresh();
                }

                return modemRevision;
            }
        }

        /// <summary>
        /// Unlike the card getters this ignores the valid flag and asks MWan only when the field is
        /// empty.
        /// </summary>
        internal string CarrierName
        {
            get
            {
                if (string.IsNullOrEmpty(carrierName))
                {
                    carrierName = MWan.CarrierName;
                }

                return carrierName;
            }
        }

        /// <summary>
        /// The log fires whenever the raw text and the normalized number's text differ; leading
        /// zeros alone are enough, as "0123" can never equal the text of a parsed number.
        /// </summary>
        internal uint CarrierId
        {
            get
            {
                if (string.IsNullOrEmpty(carrierId))
                {
                    carrierId = MWan.CarrierId;
                }

                uint oprId = NormalizeOprId(carrierId);

                if (carrierId != oprId.ToString())
                {
                    LG.Log(TraceLevel.Verbose, "get CarrierId=" + carrierId + ", normalized=" + oprId);
                }

                return oprId;
            }
        }

        internal string Imei
        {
            get
            {
                if (!valid || string.IsNullOrEmpty(imei))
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
                if (!valid || string.IsNullOrEmpty(iccId))
                {
                    Refresh();
                }

                return iccId;
            }
        }

        /// <summary>
        /// The stored value is normalized again on every read, and a value fetched from MWan is
        /// stored before normalization.
        /// </summary>
        internal uint HomeOprId
        {
            get
            {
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

        /// <summary>
        /// Storing an empty value through the setter makes the next read fall back to
        /// MWan.PhoneNum.
        /// </summary>
        internal string SubNumber
        {
            get
            {
                {
                    if (string.IsNullOrEmpty(subNumber))
                    {
                        subNumber = MWan.PhoneNum;
                    }
                }

                return subNumber;
            }

            set
            {
                subNumber = value;
            }
        }

        /// <summary>
        /// Filled lazily from MWan and, when a snapshot carries an IMSI, overwritten by
        /// RefreshDeviceData.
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
                if (!valid || string.IsNullOrEmpty(deviceDriver))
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
                if (!valid || string.IsNullOrEmpty(driverVersion))
                {
                    Refresh();
                }

                return driverVersion;
            }
        }

        /// <summary>
        /// The port name comes from MWan's selected device and stays cached until Invalidate
        /// empties it.
        /// </summary>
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

        // events

        internal event EventHandler<TickCountEventArgs> CacheRefreshed;

        internal event EventHandler<TickCountEventArgs> DeviceInfoReady;

        /// <summary>
        /// The null check skips raising the event when no listener is subscribed.
        /// </summary>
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
    }
}
