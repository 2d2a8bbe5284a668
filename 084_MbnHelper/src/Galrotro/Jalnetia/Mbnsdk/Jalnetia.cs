/*
 * These classes implement the Galrotro.Jalnetia contracts on top of an MbnHelper.MbbDevice and the
 * AtCmdWrapper and AtCmdThread types. JalnetiaNetwork reads registration, signal and data-class
 * state from the device each time a property is read, so nothing here is cached. It also owns a
 * JalnetiaConnection that it disposes. JalnetiaPhonebook checks its arguments, passes each request
 * on to AtCmdWrapper, and routes its completion events to AtCmdThread events through custom
 * add/remove accessors. The remaining classes hold data with internal setters, and their ToString
 * methods build single-line text for logging.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    #region JalnetiaNetRegistrationData
    /// <summary>
    /// Holds registration data for the interface. The setters are internal, so only code in this
    /// assembly fills the values in.
    /// </summary>
    class JalnetiaNetRegistrationData : IJalnetiaNetRegistrationData
    {
        // internal variables
        internal string hexLac;
        internal string hexCellId;

        // methods
        internal JalnetiaNetRegistrationData()
        {
            // Every string starts as String.Empty, so interface readers see an empty value rather
            // than null until an update assigns a real one.
            CellId = String.Empty;
            Lac = String.Empty;
            RncId = String.Empty;
            UtranId = String.Empty;
            hexLac = String.Empty;
            hexCellId = String.Empty;
        }

        #region IJalnetiaNetRegistrationData Members

        public string CellId { get; internal set; }
        public string Lac { get; internal set; }
        public string RncId { get; internal set; }
        public string UtranId { get; internal set; }

        #endregion
    } // end class JalnetiaNetRegistrationData

    #endregion

    #region JalnetiaNetwork
    /// <summary>
    /// Adapts one MbbDevice to the network interfaces. Properties guard against a null device and
    /// fall back to defaults. Only the events declared with a backing field here are raised by this
    /// class, through the Fire methods.
    /// </summary>
    class JalnetiaNetwork : IJalnetiaNetwork, IJalnetiaNetworkBase, IDisposable
    {
        #region fields

        /// <summary>
        /// Readonly, so every property and the connection always work against the device given at
        /// construction.
        /// </summary>
        private readonly MbnHelper.MbbDevice m_mbbDevice;
        /// <summary>
        /// Makes Dispose run its body once; repeated calls do nothing.
        /// </summary>
        private bool m_disposed;

        #endregion

        #region internal

        /// <summary>
        /// Set in the constructor and exposed to callers through the Connection property.
        /// </summary>
        internal JalnetiaConnection InternalConnection { get; set; }

        #endregion

        #region internal

        internal JalnetiaNetwork(MbnHelper.MbbDevice mbbDevice)
        {
            m_mbbDevice = mbbDevice;
            // The connection shares the same device instance and lives as long as this network;
            // Dispose releases it.
            InternalConnection = new JalnetiaConnection(m_mbbDevice);
        }

        /// <summary>
        /// Logs the value, then passes the OnSignalStrength delegate and the value to
        /// DelegateHandler.AsyncInvoke instead of invoking the event directly here.
        /// </summary>
        internal void FireOnSignalStrength(int signalStrength)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnSignalStrength:{0}", signalStrength.ToString());
            DelegateHandler.AsyncInvoke<int>(OnSignalStrength, signalStrength);
        }

        internal void FireOnRadioAccessTechnologyChanged()
        {
            // RadioAccessTechnology is worked out again from device state at this moment, so the
            // logged and delivered values reflect the device when this fires, not an earlier
            // reading.
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:FireOnRadioAccessTechnologyChanged:{0}", RadioAccessTechnology.ToString());
            DelegateHandler.AsyncInvoke<JalnetiaRadioAccessTechnology>(OnRadioAccessTechnologyChanged, RadioAccessTechnology);
        }

        /// <summary>
        /// Returns true only when Registration is non-null, ProviderId is non-empty,
        /// SubscriberInformation exists with a non-empty SubscriberId, and a connection exists or
        /// UpdateConnection succeeds. The connection check and retry run before the id checks, so
        /// UpdateConnection may be called even when the result ends up false.
        /// </summary>
        internal bool IsValid()
        {
            if (m_mbbDevice.Registration != null)
            {
                JalnetiaLogger.Log(TraceLevel.Info, "ProviderId={0}",
                    String.IsNullOrEmpty(m_mbbDevice.Registration.ProviderId) ? "NULL" : m_mbbDevice.Registration.ProviderId);
                bool connOk = (m_mbbDevice.Connection != null);
                if (!connOk)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Connection object null, retrying...");
                    // The retry's boolean result replaces connOk, so a successful update counts
                    // the same as an existing connection.
                    connOk = m_mbbDevice.UpdateConnection();
                }

                else
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "MbbConnection={0}",
                        m_mbbDevice.Connection.ToString());
                }

                // null or empty providerId will imply that unlock PIN is needed
                if (!String.IsNullOrEmpty(m_mbbDevice.Registration.ProviderId) &&
                    m_mbbDevice.SubscriberInformation != null &&
                    !String.IsNullOrEmpty(m_mbbDevice.SubscriberInformation.SubscriberId))
                {
                    // The connection result matters only once both ids are present; a missing id
                    // returns false whatever connOk is.
                    if (connOk)
                        return true;
                }
                // Everything from here is diagnostic logging of which id was missing; control
                // always falls through to return false.
                bool providerIdMissing = String.IsNullOrEmpty(m_mbbDevice.Registration.ProviderId);
                JalnetiaLogger.Log(TraceLevel.Info, "providerID={0}", providerIdMissing ? "NULL" : "NOT NULL");
                JalnetiaLogger.Log(TraceLevel.Info, "subscriber info=" +
                    (m_mbbDevice.SubscriberInformation == null ? "NULL" : "NOT NULL"));
                bool subscriberIdMissing = m_mbbDevice.SubscriberInformation == null ||
                    String.IsNullOrEmpty(m_mbbDevice.SubscriberInformation.SubscriberId);
                JalnetiaLogger.Log(TraceLevel.Info, "subscriber id={0}", subscriberIdMissing ? "NULL" : "NOT NULL");
            }

            // Also reached when Registration is null, in which case nothing is logged.
            return false;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Disposes only the owned connection. Event subscriptions and the device are left
        /// untouched.
        /// </summary>
        public void Dispose()
        {
            if (!m_disposed)
            {
                InternalConnection.Dispose();
                m_disposed = true;
            }
        }

        #endregion

        #region IJalnetiaNetwork Members

        public int SignalStrength
        {
            get
            {
                // Reads the value from the device's Signal object each time; 99 is returned only
                // when no device was supplied.
                return (m_mbbDevice != null) ? m_mbbDevice.Signal.GetSignalStrength() : 99; // defined by spec
            }
        }

        public IJalnetiaNetRegistrationData NetRegistrationData
        {
            // This value does not come from m_mbbDevice; it is whatever AtCmdWrapper currently
            // holds.
            get { return AtCmdWrapper.NetworkRegistrationData; }
        }

        public bool Roaming
        {
            get
            {
                // True only with a device, a valid registration, and a RegisterState of exactly
                // Roaming; any other state reads as not roaming.
                return (m_mbbDevice != null && m_mbbDevice.Registration.IsValid && m_mbbDevice.Registration.RegisterState == MbnHelper.MbnApiRegisterState.Roaming);
            }
        }

        public IJalnetiaConnection Connection
        {
            get
            {
                return InternalConnection;
            }
        }

        #endregion

        #region IJalnetiaNetworkBase Members

        /// <summary>
        /// Raised only through FireOnSignalStrength.
        /// </summary>
        public event Action<int> OnSignalStrength;

        /// <summary>
        /// This object keeps no handler list for this event. Handlers are stored on
        /// AtCmdThread.OnNetRegistrationDataChanged and run whenever that event is raised.
        /// </summary>
        public event Action<IJalnetiaNetRegistrationData> OnNetRegistrationDataChanged
        {
            add { AtCmdThread.OnNetRegistrationDataChanged += value; }
            remove { AtCmdThread.OnNetRegistrationDataChanged -= value; }
        }

        public event Action<JalnetiaRadioAccessTechnology> OnRadioAccessTechnologyChanged;

        public event Action<bool> OnRoamingChanged;

        /// <summary>
        /// Returns String.Empty rather than null when there is no device or the registration is not
        /// valid.
        /// </summary>
        public string Name
        {
            get
            {
                if (m_mbbDevice != null && m_mbbDevice.Registration.IsValid)
                {
                    return m_mbbDevice.Registration.ProviderName;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// First maps CurrentDataClass one-to-one (Lte becomes LteCat1, Umts becomes G3). Any other
        /// value leaves None and drops to the AvailableDataClasses bit mask, where the best bit
        /// wins in the order HspaPlus, HSPA, G3, Edge, Gprs. For example, a mask with the Hsdpa,
        /// Hsupa and Umts bits gives Hspa, a mask with only the Edge and Gprs bits gives Edge, and
        /// an empty mask stays None.
        /// </summary>
        public JalnetiaRadioAccessTechnology RadioAccessTechnology
        {
            get
            {
                JalnetiaRadioAccessTechnology ret = JalnetiaRadioAccessTechnology.None;

                if (m_mbbDevice != null && m_mbbDevice.Registration.IsValid)
                {
                    // prepare for the worst, initial assumption
                    switch (m_mbbDevice.Registration.CurrentDataClass)
                    {
                        case MbnHelper.MbnApiDataClass.Edge:
                            ret = JalnetiaRadioAccessTechnology.Edge;
                            break;

                        case MbnHelper.MbnApiDataClass.Gprs:
                            ret = JalnetiaRadioAccessTechnology.Gprs;
                            break;

                        case MbnHelper.MbnApiDataClass.Hsdpa:
                            ret = JalnetiaRadioAccessTechnology.Hsdpa;
                            break;

                        case MbnHelper.MbnApiDataClass.HspaPlus:
                            ret = JalnetiaRadioAccessTechnology.HspaPlus;
                            break;

                        case MbnHelper.MbnApiDataClass.Hsupa:
                            ret = JalnetiaRadioAccessTechnology.Hsupa;
                            break;

                        case MbnHelper.MbnApiDataClass.Lte:
                            ret = JalnetiaRadioAccessTechnology.LteCat1;
                            break;

                        case MbnHelper.MbnApiDataClass.Umts:
                            ret = JalnetiaRadioAccessTechnology.G3;
                            break;
                    }
                    if (ret == JalnetiaRadioAccessTechnology.None)
                    {
                        // current data class reported by Phone slot, not to be trusted so
                        // not fully qualified in LG (e.g. EDGE is ambiguous as E/2.5G and is only reported as EDGE)
                        // at this stage, data class will be most likely unknown and try available data class
                        MbnHelper.MbnApiDataClass dClass = m_mbbDevice.Registration.AvailableDataClasses;
                        // resolve in reverse order of the JalnetiaRadioAccessTechnology enum
                        // HSPA+
                        if ((dClass & MbnHelper.MbnApiDataClass.HspaPlus) != 0)
                        {
                            ret = JalnetiaRadioAccessTechnology.HspaPlus;
                        }
                        else
                        {
                            // HSPA
                            bool dhs = ((dClass & MbnHelper.MbnApiDataClass.Hsdpa) != 0);
                            bool uhs = ((dClass & MbnHelper.MbnApiDataClass.Hsupa) != 0);
                            // Only this fallback can yield the combined Hspa value, and only when
                            // both the downlink and uplink bits are set; the direct switch never
                            // returns it.
                            if (dhs || uhs)
                            {
                                if (dhs && uhs)
                                {
                                    ret = JalnetiaRadioAccessTechnology.Hspa;
                                }
                                else if (dhs)
                                {
                                    ret = JalnetiaRadioAccessTechnology.Hsdpa;
                                }
                                else
                                {
                                    ret = JalnetiaRadioAccessTechnology.Hsupa;
                                }
                            }
                        }

                        // Still None here only if no HSPA or HSPA+ bit was set, so the lower
                        // technologies are tried from newest to oldest.
                        if (ret == JalnetiaRadioAccessTechnology.None)
                        {
                            // resolve UMTS
                            if ((dClass & MbnHelper.MbnApiDataClass.Umts) != 0)
                            {
                                ret = JalnetiaRadioAccessTechnology.G3;
                            }
                            else if ((dClass & MbnHelper.MbnApiDataClass.Edge) != 0)
                            {
                                ret = JalnetiaRadioAccessTechnology.Edge;
                            }
                            else if ((dClass & MbnHelper.MbnApiDataClass.Gprs) != 0)
                            {
                                ret = JalnetiaRadioAccessTechnology.Gprs;
                            }
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Reports the registration's ProviderId under the same device and validity guard as Name,
        /// and String.Empty otherwise.
        /// </summary>
        public string CarrierId
        {
            get
            {
                return (m_mbbDevice != null && m_mbbDevice.Registration.IsValid) ? m_mbbDevice.Registration.ProviderId : String.Empty;
            }
        }

        #endregion
    } // end class JalnetiaNetwork
    #endregion

    #region JalnetiaNetworkDescription
    /// <summary>
    /// Describes a network through plain properties with internal setters. UnlockNetwork never
    /// attempts an unlock and always reports OperationNotSupportedByDevice.
    /// </summary>
    class JalnetiaNetworkDescription : IJalnetiaNetworkDescription, IJalnetiaNetworkBase
    {
        public void UnlockNetwork(string code, object state)
        {
            // The caller's state object travels inside the result, so the OnUnlockNetwork handler
            // can match the reply to its request.
            JalnetiaRequestResult reqRes = new JalnetiaRequestResult(state, JalnetiaError.OperationNotSupportedByDevice);
            DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnUnlockNetwork, reqRes);
        }

        #region IJalnetiaNetworkDescription Members

        public JalnetiaNetworkStatus Status { get; internal set; }

        public event Action<IJalnetiaRequestResult> OnUnlockNetwork;

        #endregion

        #region IJalnetiaNetworkBase Members

        public string Name { get; internal set; }

        public JalnetiaRadioAccessTechnology RadioAccessTechnology { get; internal set; }

        public string CarrierId { get; internal set; }

        #endregion
    }
    #endregion

    #region JalnetiaPhonebook
    /// <summary>
    /// Checks the arguments of phonebook requests and hands them to AtCmdWrapper. These methods
    /// return nothing, and the completion events forward their subscriptions to AtCmdThread.
    /// </summary>
    class JalnetiaPhonebook : IJalnetiaPhonebook
    {

        #region IJalnetiaPhonebook Members

        /// <summary>
        /// An empty range passes 0 and 0 through unchanged. "N" reads the single index N, and "N-M"
        /// reads N through M. For example, "3-7" gives tmp {"3","7"} and reads 3 to 7. "7-3" fails
        /// because the end is below the start, "5-" fails because a lone number has a separator
        /// after its first character, and "0" fails because indices start at 1.
        /// </summary>
        public void ReadEntries(JalnetiaPhonebookStorage storage, string range, object state)
        {
            if (range == null)
                throw new ArgumentNullException("range");

            if (state == null)
                throw new ArgumentNullException("state");

            int startIndex = 0;
            int endIndex = 0;
            if (!String.IsNullOrEmpty(range))
            {
                int firstSepIdx = range.IndexOf('-');
                int lastSepIdx = range.LastIndexOf('-');

                // Splitting on both '-' and ' ' with RemoveEmptyEntries lets "3 - 7" produce the
                // same two tokens as "3-7".
                string[] tmp = range.Split(new char[] { '-',' ' }, StringSplitOptions.RemoveEmptyEntries);

                // The separator-position test runs first, so a second '-' is rejected before any
                // parsing. TryParse also rejects values outside the Int32 range.
                if (firstSepIdx != lastSepIdx || tmp.Length == 0 || tmp.Length > 2 ||
                    !Int32.TryParse(tmp[0], out startIndex) ||
                    (startIndex<=0) ||
                    (tmp.Length == 1 && firstSepIdx > 0) ||
                    (tmp.Length == 2 && (!Int32.TryParse(tmp[1], out endIndex) || endIndex < startIndex)))
                {
                    throw new ArgumentException("range");
                }

                // In the two-number form endIndex is already at least startIndex, which is at
                // least 1, so zero here means the single-number form; that form becomes a
                // one-entry range.
                if (endIndex == 0)
                    endIndex = startIndex;
            }
            
            AtCmdWrapper.ReadPhonebook(storage, startIndex, endIndex, state);
        }

        public event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnReadEntries
        {
            add { AtCmdThread.OnReadEntries += value; }
            remove { AtCmdThread.OnReadEntries -= value; }
        }

        /// <summary>
        /// The entries list is passed on as given without being copied; an empty list passes the
        /// checks.
        /// </summary>
        public void WriteEntries(JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, object state)
        {
            if (entries == null)
                throw new ArgumentNullException("entries");

            if (state == null)
                throw new ArgumentNullException("state");

            AtCmdWrapper.WritePhonebook(storage, entries, state);
        }

        public event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnWriteEntries
        {
            add { AtCmdThread.OnWriteEntries += value; }
            remove { AtCmdThread.OnWriteEntries -= value; }
        }

        public void DeleteEntries(JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, object state)
        {
            if (entries == null)
                throw new ArgumentNullException("entries");

            if (state == null)
                throw new ArgumentNullException("state");

            // DeletePhonebook needs a List, so a caller's List instance is passed through as-is.
            // Any other IList is copied into a new List first.
            AtCmdWrapper.DeletePhonebook(storage, entries as List<IJalnetiaPhonebookEntry> ?? new List<IJalnetiaPhonebookEntry>(entries), state);
        }

        public event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnDeleteEntries
        {
            add { AtCmdThread.OnDeleteEntries += value; }
            remove { AtCmdThread.OnDeleteEntries -= value; }
        }

        /// <summary>
        /// Returned from AtCmdWrapper on every read, not stored by this phonebook object.
        /// </summary>
        public IJalnetiaPhonebookData PhonebookData
        {
            get { return AtCmdWrapper.PhonebookData; }
        }

        #endregion
    } // end class JalnetiaPhonebook
    #endregion

    #region JalnetiaPhonebookData
    /// <summary>
    /// Starts with an empty details list and the zero value of JalnetiaPhonebookStorage, until
    /// internal code fills in the device's answer.
    /// </summary>
    class JalnetiaPhonebookData : IJalnetiaPhonebookData
    {
        internal JalnetiaPhonebookData()
        {
            StorageDetails = new List<IJalnetiaPhonebookStorageDetails>();
            SupportedStorage = 0;
        }

        #region IJalnetiaPhonebookData Members

        public bool PhonebookSupportsUnicode { get; internal set; }

        public JalnetiaPhonebookStorage SupportedStorage { get; internal set; }

        public IList<IJalnetiaPhonebookStorageDetails> StorageDetails { get; internal set; }

        /// <summary>
        /// Writes the two top-level fields and then one ";StorageDetails:" section per details
        /// entry, so an empty list yields only the first two fields. Each section's fields are
        /// separated by ';', just like the top-level fields.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("PbSupportsUnicode="); sb.Append(PhonebookSupportsUnicode.ToString());
            sb.Append(";SupportedStorage="); sb.Append(SupportedStorage.ToString());

            foreach (var d in StorageDetails)
            {
                sb.Append(";StorageDetails:");
                sb.Append("StorageType="); sb.Append(d.StorageType.ToString());
                sb.Append(";FreeEntriesCapacity="); sb.Append(d.FreeEntriesCapacity.ToString());
                sb.Append(";MaxEntryNameLength="); sb.Append(d.MaxEntryNameLength.ToString());
                sb.Append(";MaxEntryNumberLength="); sb.Append(d.MaxEntryNumberLength.ToString());
                sb.Append(";NumberEntriesUsed="); sb.Append(d.NumberEntriesUsed.ToString());
            }

            return sb.ToString();
        }

        #endregion
    } // end class JalnetiaPhonebookData
    #endregion

    #region JalnetiaPhonebookEntry
    /// <summary>
    /// Unlike the other classes, its setters are public, so callers can build entries to pass to
    /// WriteEntries and DeleteEntries.
    /// </summary>
    class JalnetiaPhonebookEntry : IJalnetiaPhonebookEntry
    {

        #region IJalnetiaPhonebookEntry Members

        public string Name { get; set; }

        public string Phone { get; set; }

        public int Index { get; set; }

        #endregion   
    } // end class JalnetiaPhonebookEntry
    #endregion

    #region JalnetiaPhonebookStorageDetails
    /// <summary>
    /// Describes one storage's capacity and usage. The setters are internal, so only this assembly
    /// fills in the values.
    /// </summary>
    class JalnetiaPhonebookStorageDetails : IJalnetiaPhonebookStorageDetails
    {

        #region IJalnetiaPhonebookStorageDetails Members

        public int FreeEntriesCapacity { get; internal set; }

        public int MaxEntryNameLength { get; internal set; }

        public int MaxEntryNumberLength { get; internal set; }

        public int NumberEntriesUsed { get; internal set; }

        public JalnetiaPhonebookStorage StorageType { get; internal set; }

        #endregion

        /// <summary>
        /// Fields are separated by ':' rather than ';', unlike JalnetiaPhonebookData.ToString.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("FreeEntriesCapacity="); sb.Append(FreeEntriesCapacity.ToString());
            sb.Append(":MaxEntryNameLength="); sb.Append(MaxEntryNameLength.ToString());
            sb.Append(":MaxEntryNumLength="); sb.Append(MaxEntryNumberLength.ToString());
            sb.Append(":NumberEntriesUsed="); sb.Append(NumberEntriesUsed.ToString());
            // Append(object) calls the enum's ToString, giving the member name.
            sb.Append(":StorageType="); sb.Append(StorageType);
            return sb.ToString();
        }
    }// end class JalnetiaPhonebookStorageDetails
    #endregion

    #region JalnetiaPosition
    /// <summary>
    /// Fix is internal and not part of IJalnetiaPosition, so only code in this assembly sees or
    /// sets the GPS state. A new position starts Off with all values at zero.
    /// </summary>
    class JalnetiaPosition : IJalnetiaPosition
    {

        #region IJalnetiaPosition Members

        public double Altitude { get; internal set; }

        public double Latitude { get; internal set; }

        public double Longitude { get; internal set; }

        public int NumberOfSatellites { get; internal set; }

        internal JalnetiaGpsState Fix { get; set; }

        #endregion

        #region internal properties

        internal JalnetiaPosition()
        {
            Fix = JalnetiaGpsState.Off;
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Copies all five values, including the internal Fix. src must not be null, because its
        /// members are read without a check.
        /// </summary>
        internal void Copy(JalnetiaPosition src)
        {
            Altitude = src.Altitude;
            Fix = src.Fix;
            Latitude = src.Latitude;
            Longitude = src.Longitude;
            NumberOfSatellites = src.NumberOfSatellites;
        }

        /// <summary>
        /// Resets to the same state as a newly built instance: fix Off, coordinates and satellite
        /// count zero.
        /// </summary>
        internal void Clear()
        {
            Fix = JalnetiaGpsState.Off;
            Altitude = Latitude = Longitude = 0;
            NumberOfSatellites = 0;
        }

        internal void Clear(JalnetiaGpsState fix)
        {
            // The reset must come first because it forces Fix to Off; the given fix state then
            // overwrites that.
            Clear();
            Fix = fix;
        }

        /// <summary>
        /// G5 keeps at most five significant digits, so a latitude of 47.123456 prints as 47.123.
        /// The satellite count is printed whole.
        /// </summary>
        public override string ToString()
        {
            return "lat=" + Latitude.ToString("G5") + ", lon=" + Longitude.ToString("G5") + ", alt=" + Altitude.ToString("G5") + ", fix=" +
                Fix + ", sat=" + NumberOfSatellites;
        }
        #endregion
    } // end class JalnetiaPosition
    #endregion

    #region JalnetiaRequestResult
    class JalnetiaRequestResult : IJalnetiaRequestResult
    {
        // object user parameter from action method

        #region IJalnetiaRequestResult Members

        public object State { get; internal set; }
        /// <summary>
        /// Error and ErrorDescription default to None and Unknown unless a constructor or internal
        /// code sets them.
        /// </summary>
        public JalnetiaError Error { get; internal set; }
        public JalnetiaErrorDescription ErrorDescription { get; internal set; }

        #endregion

        #region internal

        /// <summary>
        /// Leaves State null and reports no error.
        /// </summary>
        internal JalnetiaRequestResult()
        {
            Error = JalnetiaError.None;
            ErrorDescription = JalnetiaErrorDescription.Unknown;
        }

        /// <summary>
        /// Used by UnlockNetwork to return an error together with the caller's state object.
        /// </summary>
        internal JalnetiaRequestResult(object userRef, JalnetiaError error)
        {
            State = userRef;
            Error = error;
            ErrorDescription = JalnetiaErrorDescription.Unknown;
        }

        #endregion
        /// <summary>
        /// Logs only whether State is null, never its content, followed by the error and
        /// description names.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(200);
            sb.Append("State:");
            sb.Append(State == null ? "Null" : "Not Null");
            sb.Append(";Error:").Append(Error.ToString());
            sb.Append(";ErrorDescription:").Append(ErrorDescription.ToString());
            return sb.ToString();
        }
    } // end class JalnetiaRequestResult
    #endregion
}
