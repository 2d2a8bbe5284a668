namespace Galrotro.DeviceAccess.Jalnetia
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Net;
    using System.Text;
    using Galrotro.Data;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.Jalnetia.Contracts;

    /// <summary>
    /// Converts SDK types to Device Access types and vice-versa.
    /// </summary>
    internal static class SdkConvert
    {
        #region Private constants

        /// <summary>
        /// The value that indicates a null string.
        /// </summary>
        private const string NullString = "[NULL]";

        /// <summary>
        /// The default value to use in place of the actual password.
        /// </summary>
        private const string DefaultPasswordValue = "xxxxxx";

        #endregion

        #region Public methods

        /// <summary>
        /// Get the string representation of a call state.
        /// </summary>
        /// <param name="state">
        /// The call state object.
        /// </param>
        /// <returns>
        /// A string representation of the call state.
        /// </returns>
        internal static string StateToString(CallState state)
        {
            string result = NullString;
            if (state != null)
            {
                result = state.ToString();
            }

            return result;
        }

        /// <summary>
        /// Get the string representation of a device.
        /// </summary>
        /// <param name="device">
        /// The SDK device object.
        /// </param>
        /// <returns>
        /// A string representation of the device.
        /// </returns>
        internal static string ToString(IJalnetiaDevice device)
        {
            string result = NullString;

            // if device is null, just return "null", only if not null do we want anything else.
            if (device != null)
            {
                // A GSM device is formatted with its extra fields and embeds the base device text.
                // Testing for the derived interface first keeps those extra fields from being
                // lost.
                IJalnetiaGsmDevice gsmDevice = device as IJalnetiaGsmDevice;
                if (gsmDevice == null)
                {
                    result = DeviceToString(device);
                }
                else
                {
                    result = GsmDeviceToString(gsmDevice);
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the given list of objects to a string.
        /// </summary>
        /// <typeparam name="T">
        /// The type of objects that are in the list.
        /// </typeparam>
        /// <param name="objectList">
        /// The list of objects to convert.
        /// </param>
        /// <returns>
        /// A string representation of the list of objects specified.
        /// </returns>
        internal static string ToString<T>(IList<T> objectList)
        {
            string result;
            if (objectList == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    // Get the count, and if 0 we just return the count.
                    int count = objectList.Count;
                    // The 64 is only the initial capacity, and the builder grows as needed. An
                    // empty list of a known type yields "[Count=0]".
                    StringBuilder objectListString = new StringBuilder("[Count=", 64);
                    objectListString.Append(count);

                    // Find if this was a list of a special type
                    int itemNumber = 0;
                    // Dispatch is on the static type argument, not on each item's runtime type. A
                    // list declared with a derived or different element type falls through to the
                    // unknown branch even if its items implement one of these interfaces.
                    Type itemType = typeof(T);
                    if (itemType == typeof(IJalnetiaDeviceDescription))
                    {
                        // Add property functions
                        foreach (T objectItem in objectList)
                        {
                            // The double cast through object is needed because the compiler cannot
                            // convert an open T straight to an interface type. The earlier
                            // typeof(T) check guarantees the cast succeeds for non-null items.
                            IJalnetiaDeviceDescription deviceDescription = (IJalnetiaDeviceDescription)(object)objectItem;
                            string valueString = DeviceDescriptionToString(deviceDescription);
                            // The index increases once per item across the whole list, so entries
                            // read Device_0, Device_1 and so on in enumeration order.
                            objectListString.AppendFormat(";Device_{0}={1}", itemNumber++, valueString);
                        }
                    }
                    else if (itemType == typeof(IJalnetiaDriverInfo))
                    {
                        // Add property functions
                        foreach (T objectItem in objectList)
                        {
                            IJalnetiaDriverInfo driverInfo = (IJalnetiaDriverInfo)(object)objectItem;
                            string valueString = DriverInfoToString(driverInfo);
                            objectListString.AppendFormat(";Driver_{0}={1}", itemNumber++, valueString);
                        }
                    }
                    else if (itemType == typeof(IJalnetiaFunctionDescription))
                    {
                        // Add function descriptions
                        foreach (T objectItem in objectList)
                        {
                            IJalnetiaFunctionDescription functionDescription = (IJalnetiaFunctionDescription)(object)objectItem;
                            string valueString = FunctionDescriptionToString(functionDescription);
                            objectListString.AppendFormat(";Function_{0}={1}", itemNumber++, valueString);
                        }
                    }
                    else if (itemType == typeof(IJalnetiaIncomingSms))
                    {
                        // Add SMS objects
                        foreach (T objectItem in objectList)
                        {
                            IJalnetiaIncomingSms incomingSms = (IJalnetiaIncomingSms)(object)objectItem;
                            string valueString = IncomingSmsToString(incomingSms);
                            objectListString.AppendFormat(";Sms_{0}={1}", itemNumber++, valueString);
                        }
                    }
                    else if (itemType == typeof(IJalnetiaNetworkDescription))
                    {
                        // Add network descriptions
                        foreach (T objectItem in objectList)
                        {
                            IJalnetiaNetworkDescription networkDescription = (IJalnetiaNetworkDescription)(object)objectItem;
                            string valueString = NetworkDescriptionToString(networkDescription);
                            objectListString.AppendFormat(";Network_{0}={1}", itemNumber++, valueString);
                        }
                    }
                    else if (itemType == typeof(IJalnetiaPhonebookEntry))
                    {
                        // Add phonebook entries
                        foreach (T objectItem in objectList)
                        {
                            IJalnetiaPhonebookEntry phonebookEntry = (IJalnetiaPhonebookEntry)(object)objectItem;
                            string valueString = PhonebookEntryToString(phonebookEntry);
                            objectListString.AppendFormat(";Entry_{0}={1}", itemNumber++, valueString);
                        }
                    }
                    else if (itemType == typeof(IJalnetiaPhonebookStorageDetails))
                    {
                        // Add phonebook storage details
                        foreach (T objectItem in objectList)
                        {
                            IJalnetiaPhonebookStorageDetails phoneBookStorageDetails = (IJalnetiaPhonebookStorageDetails)(object)objectItem;
                            string valueString = PhonebookStorageDetailsToString(phoneBookStorageDetails);
                            objectListString.AppendFormat(";Details_{0}={1}", itemNumber++, valueString);
                        }
                    }
                    else if (itemType == typeof(IJalnetiaProfile))
                    {
                        // Add profile details
                        foreach (T objectItem in objectList)
                        {
                            IJalnetiaProfile profile = (IJalnetiaProfile)(object)objectItem;
                            // The class name is qualified so this call resolves to the
                            // IJalnetiaProfile overload rather than recursing into the generic list
                            // overload.
                            string valueString = SdkConvert.ToString(profile);
                            objectListString.AppendFormat(";Profile_{0}={1}", itemNumber++, valueString);
                        }
                    }
                    else
                    {
                        // Unknown list of objects!
                        objectListString.Append(";UNKNOWN OBJECT TYPE");
                    }

                    // Finish and set result.
                    objectListString.Append("]");
                    result = objectListString.ToString();
                }
                catch (Exception e)
                {
                    // Any exception thrown while enumerating or formatting becomes the returned
                    // text, so logging code never sees the throw. The result is then the exception
                    // text rather than a partial list.
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaNetRegistrationData object.
        /// </summary>
        /// <param name="netRegistrationData">
        /// An IJalnetiaNetRegistrationData object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        internal static string ToString(IJalnetiaNetRegistrationData netRegistrationData)
        {
            string result;
            if (netRegistrationData == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    string cellId = netRegistrationData.CellId;
                    string lac = netRegistrationData.Lac;
                    string rncId = netRegistrationData.RncId;
                    string utranId = netRegistrationData.UtranId;
                    // Null properties are formatted as empty text by string.Format, so only a null
                    // object itself appears as "[NULL]".
                    result = string.Format("[CellId={0};Lac={1};RncId={2};UtranId={3}]", cellId, lac, rncId, utranId);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaNetwork object.
        /// </summary>
        /// <param name="network">
        /// An IJalnetiaNetwork object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        internal static string ToString(IJalnetiaNetwork network)
        {
            string result;
            if (network == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    string baseInfo = NetworkBaseToString(network);
                    // Each nested part handles its own null and exceptions, so one bad sub-object
                    // does not hide the others.
                    string connection = ConnectionToString(network.Connection);
                    // This is the IJalnetiaNetRegistrationData overload.
                    string netRegistrationData = ToString(network.NetRegistrationData);
                    bool roaming = network.Roaming;
                    int signalStrength = network.SignalStrength;
                    result = string.Format(
                        "[NetworkBase={0};Connection={1};NetRegistrationData={2};Roaming={3};SignalStrength={4}]",
                        baseInfo,
                        connection,
                        netRegistrationData,
                        roaming,
                        signalStrength);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaOutgoingSms object.
        /// </summary>
        /// <param name="outgoingSms">
        /// An IJalnetiaOutgoingSms object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        internal static string ToString(IJalnetiaOutgoingSms outgoingSms)
        {
            string result;
            if (outgoingSms == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    int length = outgoingSms.Length;
                    string pduString = outgoingSms.PduString;
                    // The PDU is logged exactly as it stands.
                    result = string.Format("[Length={0};PduString={1}]", length, pduString);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaPhonebook object.
        /// </summary>
        /// <param name="phonebook">
        /// An IJalnetiaPhonebook object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        internal static string ToString(IJalnetiaPhonebook phonebook)
        {
            string result;
            if (phonebook == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    string phonebookData = PhonebookDataToString(phonebook.PhonebookData);
                    result = string.Format("[PhonebookData={0}]", phonebookData);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaPosition object.
        /// </summary>
        /// <param name="position">
        /// An IJalnetiaPosition object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        internal static string ToString(IJalnetiaPosition position)
        {
            string result;
            if (position == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    double altitude = position.Altitude;
                    double latitude = position.Latitude;
                    double longitude = position.Longitude;
                    int numberOfSatellites = position.NumberOfSatellites;
                    result = string.Format(
                        "[Altitude={0};Latitude={1};Longitude={2};NumberOfSatellites={3}]",
                        altitude,
                        latitude,
                        longitude,
                        numberOfSatellites);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaProfile object.
        /// </summary>
        /// <param name="profile">
        /// An IJalnetiaProfile object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        internal static string ToString(IJalnetiaProfile profile)
        {
            string result;
            if (profile == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    string apn = profile.Apn;
                    IPAddress dns1 = profile.Dns1;
                    IPAddress dns2 = profile.Dns2;
                    IPAddress ipAddress = profile.IpAddress;
                    // Starts as the fixed placeholder so that non-DEBUG builds never put the real
                    // password into the text. The next call replaces it only when DEBUG is
                    // defined.
                    string password = DefaultPasswordValue;
                    // The call and its argument evaluation are removed entirely outside DEBUG
                    // builds, so profile.Password is not even read there.
                    SetPasswordInDebug(profile.Password, ref password);
                    JalnetiaSecurity security = profile.Security;
                    string user = profile.User;
                    IPAddress wins = profile.Wins;
                    StringBuilder resultTemp = new StringBuilder("[Apn=");
                    resultTemp.AppendFormat("{0};Dns1={1};Dns2={2};IpAddress=", apn, dns1, dns2);
                    resultTemp.AppendFormat("{0};Password={1};Security={2};User={3};Wins={4}]", ipAddress, password, security, user, wins);
                    result = resultTemp.ToString();
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaRequestResult object.
        /// </summary>
        /// <param name="requestResult">
        /// An IJalnetiaRequestResult object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        internal static string ToString(IJalnetiaRequestResult requestResult)
        {
            string result;
            if (requestResult == null)
            {
                result = NullString;
            }
            else
            {
                // Unlike the other overloads, this one has no try/catch, so an exception from
                // these property reads reaches the caller.
                JalnetiaError error = requestResult.Error;
                JalnetiaErrorDescription errorDescription = requestResult.ErrorDescription;
                // Uses "NULL" without brackets, unlike the "[NULL]" constant used elsewhere.
                // Anything that parses these logs sees both forms.
                string state = "NULL";
                // Only a CallState is formatted. Any other non-null state object is reported as
                // "NOT NULL".
                if (requestResult.State != null)
                {
                    CallState callState = requestResult.State as CallState;
                    if (callState != null)
                    {
                        state = StateToString(callState);
                    }
                    else
                    {
                        state = "NOT NULL";
                    }
                }

                result = string.Format("[Error={0};ErrorDescription={1};State={2}]", error, errorDescription, state);
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaSim object.
        /// </summary>
        /// <param name="sim">
        /// An IJalnetiaSim object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        internal static string ToString(IJalnetiaSim sim)
        {
            string result;
            if (sim == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    string homeOpId = sim.HomeOpId;
                    string iccId = sim.IccId;
                    string imsi = sim.Imsi;
                    string msisdn = sim.Msisdn;
                    int pinAttemptsRemaining = sim.PinAttemptsRemaining;
                    int pukAttemptsRemaining = sim.PukAttemptsRemaining;
                    bool requiresPin = sim.RequiresPin;
                    JalnetiaSimStatus status = sim.Status;
                    StringBuilder resultTemp = new StringBuilder("[HomeOpId=");
                    // The SIM identifiers are written as they are, and only profile passwords are
                    // masked.
                    resultTemp.AppendFormat("{0};IccId={1};Imsi={2};Msisdn={3};PinAttemptsRemaining=", homeOpId, iccId, imsi, msisdn);
                    resultTemp.AppendFormat("{0};PukAttemptsRemaining={1};RequiresPin={2};Status={3}]", pinAttemptsRemaining, pukAttemptsRemaining, requiresPin, status);
                    result = resultTemp.ToString();
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the given SDK connection state to Device Access Layer 1 state.
        /// </summary>
        /// <param name="state">
        /// The SDK object.
        /// </param>
        /// <returns>
        /// The Device Access Layer 1 object.
        /// </returns>
        internal static L1ConnectionState ToState(JalnetiaConnectionState state)
        {
            L1ConnectionState result = L1ConnectionState.Unknown;
            // Any state not listed here, including values added later, stays Unknown.
            switch (state)
            {
                case JalnetiaConnectionState.Connecting:
                    result = L1ConnectionState.Connecting;
                    break;

                case JalnetiaConnectionState.Disconnected:
                    result = L1ConnectionState.Disconnected;
                    break;

                case JalnetiaConnectionState.Connected:
                    result = L1ConnectionState.Connected;
                    break;

                case JalnetiaConnectionState.Disconnecting:
                    result = L1ConnectionState.Disconnecting;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Converts the SDK Radio Access Technology to a connection type used by the API.
        /// </summary>
        /// <param name="technology">
        /// The SDK Radio Access Technology.
        /// </param>
        /// <param name="ratGeneration">
        /// The generation number of the radio access technology.
        /// </param>
        /// <returns>
        /// The converted value of type ConnectionType.
        /// </returns>
        internal static ConnectionType ToType(JalnetiaRadioAccessTechnology technology, out int ratGeneration)
        {
            ConnectionType result;
            // ratGeneration is always assigned on every path, as an out parameter requires. Values
            // not listed here (None, or several bits) give Unknown with generation 0.
            switch (technology)
            {
                case JalnetiaRadioAccessTechnology.Edge:
                    result = ConnectionType.EDGE;
                    ratGeneration = 2;
                    break;
                case JalnetiaRadioAccessTechnology.Hsdpa:
                    result = ConnectionType.HSDPA;
                    ratGeneration = 3;
                    break;
                case JalnetiaRadioAccessTechnology.Gsm:
                    result = ConnectionType.GSM;
                    ratGeneration = 2;
                    break;
                case JalnetiaRadioAccessTechnology.Gprs:
                    result = ConnectionType.GPRS;
                    ratGeneration = 2;
                    break;
                case JalnetiaRadioAccessTechnology.G3:
                    result = ConnectionType.UMTS;
                    ratGeneration = 3;
                    break;
                case JalnetiaRadioAccessTechnology.Hsupa:
                    result = ConnectionType.HSUPA;
                    ratGeneration = 3;
                    break;
                case JalnetiaRadioAccessTechnology.Hspa:
                    result = ConnectionType.HSPA;
                    ratGeneration = 3;
                    break;
                // HSPA+ variants are counted with LTE as generation 4.
                case JalnetiaRadioAccessTechnology.HspaPlus:
                    result = ConnectionType.HSPAPLUS;
                    ratGeneration = 4;
                    break;
                case JalnetiaRadioAccessTechnology.HspaPlusDc:
                    result = ConnectionType.DC_HSPA_PLUS;
                    ratGeneration = 4;
                    break;
                case JalnetiaRadioAccessTechnology.HspaPlusMimo:
                    result = ConnectionType.DC_HSPA_PLUS_MIMO;
                    ratGeneration = 4;
                    break;
                // The LTE categories all collapse into one type with generation 4.
                case JalnetiaRadioAccessTechnology.LteCat1:
                case JalnetiaRadioAccessTechnology.LteCat2:
                case JalnetiaRadioAccessTechnology.LteCat3:
                case JalnetiaRadioAccessTechnology.LteCat4:
                case JalnetiaRadioAccessTechnology.LteCat5:
                    result = ConnectionType.LTE;
                    ratGeneration = 4;
                    break;
                default:
                    result = ConnectionType.Unknown;
                    ratGeneration = 0;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Converts a JalnetiaSimStatus to a L1SimStatus.
        /// </summary>
        /// <param name="status">
        /// The SDK status object.
        /// </param>
        /// <returns>
        /// The Device Access Layer 1 status object.
        /// </returns>
        internal static L1SimStatus ToStatus(JalnetiaSimStatus status)
        {
            L1SimStatus result;
            // Values not listed here map to Unknown rather than throwing.
            switch (status)
            {
                case JalnetiaSimStatus.SimBlocked:
                    result = L1SimStatus.SimBlocked;
                    break;
                case JalnetiaSimStatus.PinRequired:
                    result = L1SimStatus.PinRequired;
                    break;
                case JalnetiaSimStatus.PukRequired:
                    result = L1SimStatus.PukRequired;
                    break;
                case JalnetiaSimStatus.Accessible:
                    result = L1SimStatus.Accessible;
                    break;
                default:
                    result = L1SimStatus.Unknown;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Converts the Application API profile to an SDK API profile.
        /// </summary>
        /// <param name="preference">
        /// The Application API profile.
        /// </param>
        /// <returns>
        /// The SDK API profile.
        /// </returns>
        internal static JalnetiaProfile ToProfile(ConnectionPreference preference)
        {
            if (preference == null)
            {
                // Null is rejected because every field below is read from the preference.
                throw new ArgumentNullException("preference");
            }

            string apn = preference.ApnName;
            string user = preference.User;
            string password = preference.Pass;
            // When interactive authentication is requested, the interactive credentials replace
            // the stored user and password completely, even if the interactive ones are null or
            // empty.
            if (preference.RequestAuthentDetails)
            {
                user = preference.InteractiveUser;
                password = preference.InteractivePass;
            }

            // The private flag-by-flag mapping is used, so any Security bits outside the five
            // handled flags are dropped.
            JalnetiaSecurity security = ToSecurity(preference.Security);
            IPAddress dns1 = null;
            // Empty or null text leaves the address null. Text that does not parse also leaves it
            // null, because TryParse sets the out value to null on failure and no error is raised.
            if (!string.IsNullOrEmpty(preference.PrimaryDNS))
            {
                IPAddress.TryParse(preference.PrimaryDNS, out dns1);
            }

            IPAddress dns2 = null;
            if (!string.IsNullOrEmpty(preference.SecondaryDNS))
            {
                IPAddress.TryParse(preference.SecondaryDNS, out dns2);
            }

            IPAddress wins1 = null;
            if (!string.IsNullOrEmpty(preference.PrimaryWINS))
            {
                IPAddress.TryParse(preference.PrimaryWINS, out wins1);
            }

            IPAddress ipAddress = null;
            if (!string.IsNullOrEmpty(preference.IpAddress))
            {
                IPAddress.TryParse(preference.IpAddress, out ipAddress);
            }

            // Unset or unparseable addresses are passed as null. Only one WINS address is carried,
            // and no secondary WINS is read from the preference.
            return new JalnetiaProfile(apn, user, password, security, dns1, dns2, wins1, ipAddress);
        }

        /// <summary>
        /// Converts an SDK status to an L1 status.
        /// </summary>
        /// <param name="status">
        /// The SDK status.
        /// </param>
        /// <returns>
        /// The corresponding L1 status.
        /// </returns>
        internal static L1DeviceStatus ToStatus(JalnetiaDeviceStatus status)
        {
            L1DeviceStatus result;

            // Values not listed here map to Unknown rather than throwing.
            switch (status)
            {
                case JalnetiaDeviceStatus.NotReady:
                    result = L1DeviceStatus.NotReady;
                    break;

                case JalnetiaDeviceStatus.HwDisabled:
                    result = L1DeviceStatus.HwDisabled;
                    break;

                case JalnetiaDeviceStatus.SwDisabled:
                    result = L1DeviceStatus.SwDisabled;
                    break;

                case JalnetiaDeviceStatus.Active:
                    result = L1DeviceStatus.Active;
                    break;

                case JalnetiaDeviceStatus.Restricted:
                    result = L1DeviceStatus.Restricted;
                    break;

                default:
                    result = L1DeviceStatus.Unknown;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Converts the SDK radio access preferences to the Device Access connection types.
        /// </summary>
        /// <param name="preference">
        /// The SDK radio access preferences.
        /// </param>
        /// <returns>
        /// The Device Access connection types.
        /// </returns>
        internal static PreferredWanConnection ToConnection(JalnetiaRadioAccessPreference preference)
        {
            PreferredWanConnection result = PreferredWanConnection.NotSupported;

            // Each supported SDK bit is ORed in separately, so a preference with several bits maps
            // to several flags. For example, GprsOnly plus G3Only gives GPRSonly | G3only. A
            // preference with no handled bits gives NotSupported.
            if (0 != (JalnetiaRadioAccessPreference.GprsOnly & preference))
            {
                result |= PreferredWanConnection.GPRSonly;
            }

            if (0 != (JalnetiaRadioAccessPreference.GprsPreferred & preference))
            {
                result |= PreferredWanConnection.GPRSpreferred;
            }

            if (0 != (JalnetiaRadioAccessPreference.G3Only & preference))
            {
                result |= PreferredWanConnection.G3only;
            }

            if (0 != (JalnetiaRadioAccessPreference.G3Preferred & preference))
            {
                result |= PreferredWanConnection.G3preferred;
            }

            if (0 != (JalnetiaRadioAccessPreference.G4G3Only & preference))
            {
                result |= PreferredWanConnection.G4G3only;
            }

            if (0 != (JalnetiaRadioAccessPreference.G4Only & preference))
            {
                result |= PreferredWanConnection.G4only;
            }

            if (0 != (JalnetiaRadioAccessPreference.G4Preferred & preference))
            {
                result |= PreferredWanConnection.G4preferred;
            }

            if (0 != (JalnetiaRadioAccessPreference.Automatic & preference))
            {
                // The Automatic bit maps to Default, which matches the reverse mapping in
                // ToPreference.
                result |= PreferredWanConnection.Default;
            }

            return result;
        }

        /// <summary>
        /// Converts the specified SDK Mode to a JalnetiaOperatorSelectionMode.
        /// </summary>
        /// <param name="automaticSelection">
        /// The selection mode.
        /// </param>
        /// <returns>
        /// The converted value.
        /// </returns>
        internal static JalnetiaOperatorSelectionMode ToMode(bool automaticSelection)
        {
            // Manual is the default, so only true selects Automatic.
            JalnetiaOperatorSelectionMode result = JalnetiaOperatorSelectionMode.Manual;
            if (automaticSelection)
            {
                result = JalnetiaOperatorSelectionMode.Automatic;
            }

            return result;
        }

        /// <summary>
        /// Converts the Device Access connection type to the SDK one.
        /// </summary>
        /// <param name="connection">
        /// The Device Access connection type.
        /// </param>
        /// <returns>
        /// The SDK connection type.
        /// </returns>
        internal static JalnetiaRadioAccessPreference ToPreference(PreferredWanConnection connection)
        {
            JalnetiaRadioAccessPreference result;
            // This switch matches single values only, so a combination of several
            // PreferredWanConnection flags falls to default and becomes unknown. It is not split
            // into bits the way ToConnection does.
            switch (connection)
            {
                case PreferredWanConnection.GPRSonly:
                    result = JalnetiaRadioAccessPreference.GprsOnly;
                    break;
                case PreferredWanConnection.GPRSpreferred:
                    result = JalnetiaRadioAccessPreference.GprsPreferred;
                    break;
                case PreferredWanConnection.G3only:
                    result = JalnetiaRadioAccessPreference.G3Only;
                    break;
                case PreferredWanConnection.G3preferred:
                    result = JalnetiaRadioAccessPreference.G3Preferred;
                    break;
                case PreferredWanConnection.G4G3only:
                    result = JalnetiaRadioAccessPreference.G4G3Only;
                    break;
                case PreferredWanConnection.G4only:
                    result = JalnetiaRadioAccessPreference.G4Only;
                    break;
                case PreferredWanConnection.G4preferred:
                    result = JalnetiaRadioAccessPreference.G4Preferred;
                    break;
                case PreferredWanConnection.Default:
                case PreferredWanConnection.NotSupported:
                    // No preference maps to Automatic, which is the reverse of ToConnection, where
                    // no recognised bits give NotSupported.
                    result = JalnetiaRadioAccessPreference.Automatic;
                    break;
                default:
                    result = JalnetiaRadioAccessPreference.Unknown;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Converts a JalnetiaNetworkStatus to a L1NetworkStatus.
        /// </summary>
        /// <param name="status">
        /// The SDK status object.
        /// </param>
        /// <returns>
        /// The Device Access Layer 1 status object.
        /// </returns>
        internal static L1NetworkStatus ToStatus(JalnetiaNetworkStatus status)
        {
            L1NetworkStatus result;
            // Values not listed here map to Unknown rather than throwing.
            switch (status)
            {
                case JalnetiaNetworkStatus.Available:
                    result = L1NetworkStatus.Available;
                    break;
                case JalnetiaNetworkStatus.Current:
                    result = L1NetworkStatus.Current;
                    break;
                case JalnetiaNetworkStatus.NotAllowed:
                    result = L1NetworkStatus.NotAllowed;
                    break;
                case JalnetiaNetworkStatus.Locked:
                    result = L1NetworkStatus.Locked;
                    break;
                default:
                    result = L1NetworkStatus.Unknown;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Converts the SDK representation of a profile to a Device Access one.
        /// </summary>
        /// <param name="jalnetiaProfile">
        /// The SDK object.
        /// </param>
        /// <returns>
        /// The Device Access object.
        /// </returns>
        internal static MobileProfile ToProfile(IJalnetiaProfile jalnetiaProfile)
        {
            if (jalnetiaProfile == null)
            {
                // Unlike the ToString overloads, which format null as "[NULL]", the converters
                // reject null with an exception.
                throw new ArgumentNullException("jalnetiaProfile");
            }

            return new MobileProfile()
            {
                Apn = jalnetiaProfile.Apn,
                Dns1 = jalnetiaProfile.Dns1,
                Dns2 = jalnetiaProfile.Dns2,
                IpAddress = jalnetiaProfile.IpAddress,
                Password = jalnetiaProfile.Password,
                Security = ToSecurity(jalnetiaProfile.Security),
                User = jalnetiaProfile.User,
                Wins = jalnetiaProfile.Wins
            };
        }

        /// <summary>
        /// Converts the SDK Security and sets the requires PIN flag.
        /// </summary>
        /// <param name="requiresPin">
        /// True if PIN is required; false otherwise.
        /// </param>
        /// <returns>
        /// The SimSecurity value resulting from the conversion.
        /// </returns>
        internal static SimSecurity ToSecurity(bool requiresPin)
        {
            SimSecurity result;
            // True maps to Secure (a PIN is asked for), false to Unsecure.
            if (requiresPin)
            {
                result = SimSecurity.Secure;
            }
            else
            {
                result = SimSecurity.Unsecure;
            }

            return result;
        }

        /// <summary>
        /// Converts the specified SDK Mode to a L1OperatorSelectionMode.
        /// </summary>
        /// <param name="mode">
        /// The selection mode.
        /// </param>
        /// <returns>
        /// The converted value.
        /// </returns>
        internal static L1OperatorSelectionMode ToMode(JalnetiaOperatorSelectionMode mode)
        {
            L1OperatorSelectionMode result;
            // Values not listed here map to Unknown rather than throwing.
            switch (mode)
            {
                case JalnetiaOperatorSelectionMode.Automatic:
                    result = L1OperatorSelectionMode.Automatic;
                    break;
                case JalnetiaOperatorSelectionMode.Manual:
                    result = L1OperatorSelectionMode.Manual;
                    break;
                default:
                    result = L1OperatorSelectionMode.Unknown;
                    break;
            }

            return result;
        }

        #endregion Public methods

        #region Private Methods

        /// <summary>
        /// Converts from the Device Access security to the SDK security.
        /// </summary>
        /// <param name="security">
        /// The Device Access security object.
        /// </param>
        /// <returns>
        /// The SDK security object.
        /// </returns>
        private static JalnetiaSecurity ToSecurity(Security security)
        {
            JalnetiaSecurity result = JalnetiaSecurity.None;
            // Each handled flag is copied on its own, so combinations are kept. For example, PAP
            // plus CHAP becomes JalnetiaSecurity.Pap | JalnetiaSecurity.Chap. Bits that are not handled
            // contribute nothing.
            if (0 != (Security.PAP & security))
            {
                result |= JalnetiaSecurity.Pap;
            }

            if (0 != (Security.CHAP & security))
            {
                result |= JalnetiaSecurity.Chap;
            }

            if (0 != (Security.MSCHAP & security))
            {
                result |= JalnetiaSecurity.Mschap;
            }

            if (0 != (Security.SPAP & security))
            {
                result |= JalnetiaSecurity.Spap;
            }

            if (0 != (Security.MSCHAPv2 & security))
            {
                result |= JalnetiaSecurity.Mschapv2;
            }

            return result;
        }

        /// <summary>
        /// Converts from the SDK to the Device Access Layer 1 JalnetiaSecurity.
        /// </summary>
        /// <param name="jalnetiaSecurity">
        /// The value to convert.
        /// </param>
        /// <returns>
        /// The converted value.
        /// </returns>
        private static L1ProfileSecurity ToSecurity(JalnetiaSecurity jalnetiaSecurity)
        {
            L1ProfileSecurity result = 0;
            // An exact match on None returns no flag at once. Any other value is translated flag by
            // flag, so unhandled bits yield no flag as well.
            if (jalnetiaSecurity == JalnetiaSecurity.None)
            {
                return result;
            }

            if (0 != (JalnetiaSecurity.Pap & jalnetiaSecurity))
            {
                result |= L1ProfileSecurity.Pap;
            }

            if (0 != (JalnetiaSecurity.Chap & jalnetiaSecurity))
            {
                result |= L1ProfileSecurity.Chap;
            }

            if (0 != (JalnetiaSecurity.Mschap & jalnetiaSecurity))
            {
                result |= L1ProfileSecurity.Mschap;
            }

            if (0 != (JalnetiaSecurity.Spap & jalnetiaSecurity))
            {
                result |= L1ProfileSecurity.Spap;
            }

            if (0 != (JalnetiaSecurity.Mschapv2 & jalnetiaSecurity))
            {
                result |= L1ProfileSecurity.Mschapv2;
            }

            return result;
        }

        /// <summary>
        /// Sets the value of the password. If it is not DEBUG one, then set it to keep information safe.
        /// </summary>
        /// <param name="realValue">
        /// The value to assign to retrieved value if DEBUG.
        /// </param>
        /// <param name="retrievedValue">
        /// The variable that will hold the final password.
        /// </param>
        [Conditional("DEBUG")]
        private static void SetPasswordInDebug(string realValue, ref string retrievedValue)
        {
            // Because this method carries [Conditional("DEBUG")], the compiler drops every call to
            // it in builds where DEBUG is not defined, so the caller's password variable keeps its
            // placeholder. Only DEBUG builds overwrite it with the real value.
            retrievedValue = realValue;
        }

        /// <summary>
        /// Gets the string representation of an item.
        /// </summary>
        /// <param name="value">
        /// The value to convert to a string.
        /// </param>
        /// <returns>
        /// A string containing the representation. 
        /// </returns>
        private static string ObjectToString(object value)
        {
            // Only presence is reported: null gives "[NULL]" and anything else gives "[NOT NULL]".
            // The value's own ToString is never called.
            string result = NullString;
            if (value != null)
            {
                result = "[NOT NULL]";
            }

            return result;
        }

        /// <summary>
        /// Converts an IJalnetiaAtCommands object into a string representation.
        /// </summary>
        /// <param name="atCommands">
        /// The object containing the data.
        /// </param>
        /// <returns>
        /// The string representation of the data.
        /// </returns>
        private static string AtCommandsToString(IJalnetiaAtCommands atCommands)
        {
            return ObjectToString(atCommands);
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaConnection object.
        /// </summary>
        /// <param name="connection">
        /// An IJalnetiaConnection object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string ConnectionToString(IJalnetiaConnection connection)
        {
            string result;
            if (connection == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    ulong dataDownload = connection.DataDownload;
                    ulong dataUpload = connection.DataUpload;
                    JalnetiaConnectionState state = connection.State;
                    result = string.Format("[DataDownload={0};DataUpload={1};State={2}]", dataDownload, dataUpload, state);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaDevice object.
        /// </summary>
        /// <param name="device">
        /// An IJalnetiaDevice object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string DeviceToString(IJalnetiaDevice device)
        {
            // There is no null check here. The only caller checks for null first, and any null
            // property read inside the try becomes the exception text.
            try
            {
                // The AT and USSD pass-through objects are only reported as present or absent,
                // never as their contents.
                string atPassThrough = AtCommandsToString(device.AtPassThrough);
                string connectionProfiles = ProfilesToString(device.ConnectionProfiles);
                JalnetiaDeviceConnectivity connectivityType = device.ConnectivityType;
                string description = DeviceDescriptionToString(device.Description);
                // The type argument is given explicitly so the generic overload picks the
                // driver-info branch by T. This holds even if the property's static type would
                // infer something else.
                string driverInfoList = SdkConvert.ToString<IJalnetiaDriverInfo>(device.DriverInfoList);
                // The type argument is explicit so that the function-description branch formats
                // these items.
                string elevatedRightsRequired = SdkConvert.ToString<IJalnetiaFunctionDescription>(device.ElevatedRightsRequired);
                string firmwareVersion = device.FirmwareVersion;
                // This is the IJalnetiaNetwork overload and it handles null itself.
                string network = SdkConvert.ToString(device.Network);
                JalnetiaNetworkRegistrationStatus networkRegistrationStatus = device.NetworkRegistrationStatus;
                string smsHandler = SmsHandlerToString(device.SmsHandler);
                JalnetiaDeviceStatus status = device.Status;
                string ussdPassThrough = UssdCommandsToString(device.UssdPassThrough);
                StringBuilder resultTemp = new StringBuilder("[AtPassThrough=");
                resultTemp.AppendFormat("{0};ConnectionProfiles={1};ConnectivityType=", atPassThrough, connectionProfiles);
                resultTemp.AppendFormat("{0};Description={1};DriverInfoList={2};ElevatedRightsRequired=", connectivityType, description, driverInfoList);
                resultTemp.AppendFormat("{0};FirmwareVersion={1};Network={2};NetworkRegistrationStatus=", elevatedRightsRequired, firmwareVersion, network);
                resultTemp.AppendFormat("{0};SmsHandler={1};Status={2};UssdPassThrough={3}]", networkRegistrationStatus, smsHandler, status, ussdPassThrough);
                return resultTemp.ToString();
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        /// <summary>
        /// Gets a string representation of the IJalnetiaDeviceDescription object.
        /// </summary>
        /// <param name="deviceDescription">
        /// An IJalnetiaDeviceDescription object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string DeviceDescriptionToString(IJalnetiaDeviceDescription deviceDescription)
        {
            string result;
            if (deviceDescription == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    string deviceInstanceId = deviceDescription.DeviceInstanceId;
                    string friendlyName = deviceDescription.FriendlyName;
                    string imei = deviceDescription.Imei;
                    string manufacturer = deviceDescription.Manufacturer;
                    string model = deviceDescription.Model;
                    result = string.Format("[DeviceInstanceId={0};FriendlyName={1};Imei={2};Manufacturer={3};Model={4}]", deviceInstanceId, friendlyName, imei, manufacturer, model);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets a string representation of the IJalnetiaDriverInfo object.
        /// </summary>
        /// <param name="driverInfo">
        /// An IJalnetiaDriverInfo object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string DriverInfoToString(IJalnetiaDriverInfo driverInfo)
        {
            string result;
            if (driverInfo == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    string driverClass = driverInfo.Class;
                    string friendlyName = driverInfo.FriendlyName;
                    string version = driverInfo.Version;
                    result = string.Format("[Class={0};FriendlyName={1};Version={2}]", driverClass, friendlyName, version);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets a string representation of the IJalnetiaFunctionDescription object.
        /// </summary>
        /// <param name="functionDescription">
        /// An IJalnetiaFunctionDescription object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string FunctionDescriptionToString(IJalnetiaFunctionDescription functionDescription)
        {
            string result;
            if (functionDescription == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    Type interfaceType = functionDescription.InterfaceType;
                    string methodName = functionDescription.MethodName;
                    // When concatenating, a null Type or name adds nothing, so it shows as an
                    // empty field.
                    result = "[InterfaceType=" + interfaceType + ";MethodName=" + methodName + "]";
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaGsmDevice object.
        /// </summary>
        /// <param name="gsmDevice">
        /// An IJalnetiaGsmDevice object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string GsmDeviceToString(IJalnetiaGsmDevice gsmDevice)
        {
            try
            {
                // Reuses the base device formatting, so the GSM text nests the full device text
                // under Device=.
                string device = DeviceToString(gsmDevice);
                // This part is outside the base formatter's own try/catch, so a failing property
                // read here returns the exception text for the whole GSM device.
                JalnetiaOperatorSelectionMode operatorSelectionMode = gsmDevice.OperatorSelectionMode;
                // These are the IJalnetiaPhonebook and IJalnetiaSim overloads, and each one handles null
                // itself.
                string phoneBook = ToString(gsmDevice.Phonebook);
                JalnetiaRadioAccessPreference selectedRadioAccessPreference = gsmDevice.SelectedRadioAccessPreference;
                string sim = ToString(gsmDevice.Sim);
                JalnetiaRadioAccessPreference supportedRadioAccessPreferences = gsmDevice.SupportedRadioAccessPreferences;
                StringBuilder resultTemp = new StringBuilder("[Device=");
                resultTemp.AppendFormat("{0};OperatorSelectionMode={1};Phonebook={2};SelectedRadioAccessPreference=", device, operatorSelectionMode, phoneBook);
                resultTemp.AppendFormat("{0};Sim={1};SupportedRadioAccessPreferences={2}]", selectedRadioAccessPreference, sim, supportedRadioAccessPreferences);
                return resultTemp.ToString();
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaIncomingSms object.
        /// </summary>
        /// <param name="incomingSms">
        /// An IJalnetiaIncomingSms object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string IncomingSmsToString(IJalnetiaIncomingSms incomingSms)
        {
            string result;
            if (incomingSms == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    JalnetiaSmsAttribute attribute = incomingSms.Attribute;
                    int index = incomingSms.Index;
                    string pduString = incomingSms.PduString;
                    result = string.Format("[Attribute={0};Index={1};PduString={2}]", attribute, index, pduString);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets a string representation of the IJalnetiaNetworkBase object.
        /// </summary>
        /// <param name="networkBase">
        /// An IJalnetiaNetworkBase object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string NetworkBaseToString(IJalnetiaNetworkBase networkBase)
        {
            string result;
            if (networkBase == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    string carrierId = networkBase.CarrierId;
                    string name = networkBase.Name;
                    JalnetiaRadioAccessTechnology radioAccessTechnology = networkBase.RadioAccessTechnology;
                    result = string.Format("[CarrierId={0};Name={1};RadioAccessTechnology={2}]", carrierId, name, radioAccessTechnology);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaNetworkDescription object.
        /// </summary>
        /// <param name="networkDescription">
        /// An IJalnetiaNetworkDescription object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string NetworkDescriptionToString(IJalnetiaNetworkDescription networkDescription)
        {
            string result;
            if (networkDescription == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    // A network description is passed in as its base interface so that the shared
                    // carrier, name and technology fields are formatted in one place.
                    string baseString = NetworkBaseToString(networkDescription);
                    JalnetiaNetworkStatus status = networkDescription.Status;
                    result = string.Format("[NetworkBase={0};Status={1}]", baseString, status);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaPhonebookData object.
        /// </summary>
        /// <param name="phonebookData">
        /// An IJalnetiaPhonebookData object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string PhonebookDataToString(IJalnetiaPhonebookData phonebookData)
        {
            string result;
            if (phonebookData == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    bool supportsUnicode = phonebookData.PhonebookSupportsUnicode;
                    // The type argument is explicit so that the storage-details branch of the list
                    // formatter is used.
                    string storageDetails = SdkConvert.ToString<IJalnetiaPhonebookStorageDetails>(phonebookData.StorageDetails);
                    JalnetiaPhonebookStorage supportedStorage = phonebookData.SupportedStorage;
                    result = string.Format("[PhonebookSupportsUnicode={0};StorageDetails={1};SupportedStorage={2}]", supportsUnicode, storageDetails, supportedStorage);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaPhonebookEntry object.
        /// </summary>
        /// <param name="phonebookEntry">
        /// An IJalnetiaPhonebookEntry object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string PhonebookEntryToString(IJalnetiaPhonebookEntry phonebookEntry)
        {
            string result;
            if (phonebookEntry == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    int index = phonebookEntry.Index;
                    string name = phonebookEntry.Name;
                    string phone = phonebookEntry.Phone;
                    // Names and numbers are written to the log text unmasked, unlike profile
                    // passwords.
                    result = string.Format("[Index={0};Name={1};Phone={2}]", index, name, phone);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaPhonebookStorageDetails object.
        /// </summary>
        /// <param name="phonebookStorageDetails">
        /// An IJalnetiaPhonebookStorageDetails object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string PhonebookStorageDetailsToString(IJalnetiaPhonebookStorageDetails phonebookStorageDetails)
        {
            string result;
            if (phonebookStorageDetails == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    int freeEntriesCapacity = phonebookStorageDetails.FreeEntriesCapacity;
                    int maxEntryNameLength = phonebookStorageDetails.MaxEntryNameLength;
                    int maxEntryNumberLength = phonebookStorageDetails.MaxEntryNumberLength;
                    int numberEntriesUsed = phonebookStorageDetails.NumberEntriesUsed;
                    JalnetiaPhonebookStorage storageType = phonebookStorageDetails.StorageType;
                    StringBuilder resultTemp = new StringBuilder("[FreeEntriesCapacity=");
                    resultTemp.AppendFormat("{0};MaxEntryNameLength={1};MaxEntryNumberLength={2};NumberEntriesUsed=", freeEntriesCapacity, maxEntryNameLength, maxEntryNumberLength);
                    resultTemp.AppendFormat("{0};StorageType={1}]", numberEntriesUsed, storageType);
                    result = resultTemp.ToString();
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaProfiles object.
        /// </summary>
        /// <param name="profiles">
        /// An IJalnetiaProfiles object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string ProfilesToString(IJalnetiaProfiles profiles)
        {
            string result;
            if (profiles == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    // The type argument is explicit so that each available profile goes through
                    // the password-masking profile formatter.
                    string availableProfiles = SdkConvert.ToString<IJalnetiaProfile>(profiles.Available);
                    // This is the single IJalnetiaProfile overload, so the current profile's password
                    // is masked in the same way.
                    string currentProfile = ToString(profiles.Current);
                    result = string.Format("[Available={0};Current={1}]", availableProfiles, currentProfile);
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the string representation of the IJalnetiaSmsHandler object.
        /// </summary>
        /// <param name="smsHandler">
        /// An IJalnetiaSmsHandler object.
        /// </param>
        /// <returns>
        /// A string representation of the data.
        /// </returns>
        private static string SmsHandlerToString(IJalnetiaSmsHandler smsHandler)
        {
            string result;
            if (smsHandler == null)
            {
                result = NullString;
            }
            else
            {
                try
                {
                    int maxMessageNumber = smsHandler.MaxMessageNumber;
                    int messageCount = smsHandler.MessageCount;
                    string serviceCenterAddress = smsHandler.ServiceCenterAddress;
                    JalnetiaSmsStatus status = smsHandler.Status;
                    JalnetiaSmsStorage storage = smsHandler.Storage;
                    JalnetiaSmsStorage supportedStorage = smsHandler.SupportedStorage;

                    StringBuilder resultTemp = new StringBuilder("[MaxMessageNumber=");
                    resultTemp.AppendFormat("{0};MessageCount={1};ServiceCenterAddress={2};Status=", maxMessageNumber, messageCount, serviceCenterAddress);
                    resultTemp.AppendFormat("{0};Storage={1};SupportedStorage={2}]", status, storage, supportedStorage);
                    result = resultTemp.ToString();
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Converts an IJalnetiaUssdCommands object into a string representation.
        /// </summary>
        /// <param name="ussdCommands">
        /// The object containing the data.
        /// </param>
        /// <returns>
        /// The string representation of the data.
        /// </returns>
        private static string UssdCommandsToString(IJalnetiaUssdCommands ussdCommands)
        {
            return ObjectToString(ussdCommands);
        }
        #endregion Private Methods
    }
}
