/*
 * Renders SDK device objects and their sub-objects as strings of the form "[Key=value;Key=value]".
 * The internal ToString overloads and StateToString are the entry points.
 * ToString(IJalnetiaDevice) picks the GSM or plain device converter, and each converter reads its
 * object's properties and embeds the output of other converters, so a whole device yields nested
 * brackets. Every converter maps a null input to "[NULL]". Most catch exceptions and return the
 * exception text in place of their output, so a failure deep in the tree replaces only that
 * branch. Some values are withheld: the profile password is never read, and state or pass-through
 * objects appear only as null or not null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level1
{
    /// <summary>
    /// This static class provides methods that can convert SDK objects to other representations.
    /// </summary>
    internal static class SdkConvert
    {
        /// <summary>
        /// Marker returned for any null object at every nesting level. It differs from the bare
        /// "NULL" text that ToString(IJalnetiaRequestResult) writes for its state.
        /// </summary>
        private const string NullString = "[NULL]";
        /// <summary>
        /// Written in place of the profile password, so the real password never reaches the output
        /// of ToString(IJalnetiaProfile).
        /// </summary>
        private const string DefaultPasswordValue = @"xxxxxx";

        #region Access to CommonObjectsWinModel assembly and SDK.

        #region Internal methods that convert states to strings.

        /// <summary>
        /// Converts a state to string.
        /// </summary>
        /// <param name="state">The object to convert.</param>
        /// <returns>The converted value.</returns>
        internal static string StateToString(object state)
        {
            // The state's contents are never read; the result is only "[NULL]" or "[NOT NULL]".
            return ObjectToString(state);
        }

        #endregion

        #region Internal methods that convert SDK objects to strings.

        /// <summary>
        /// Converts a <see cref="IJalnetiaDevice"/> to string.
        /// </summary>
        /// <param name="device">The <see cref="IJalnetiaDevice"/> to convert.</param>
        /// <returns>The converted value.</returns>
        internal static string ToString(IJalnetiaDevice device)
        {
            // The null check is made here because GsmDeviceToString and DeviceToString do not
            // check for null themselves.
            if (device == null)
            {
                return NullString;
            }

            // A GSM device is also an IJalnetiaDevice, so the "as" cast tells the two apart; a
            // plain device yields null here and takes the shorter path.
            var gsmDevice = device as IJalnetiaGsmDevice;
            if (gsmDevice == null)
            {
                // Plain device: only the common device fields are written.
                return DeviceToString(device);
            }

            // GSM device: the common device string is nested under "Device=" and the GSM-only
            // fields follow it.
            return GsmDeviceToString(gsmDevice);
        }

        /// <summary>
        /// Converts a <see cref="IList{T}"/> to string.
        /// </summary>
        /// <param name="objectList">The <see cref="IList{T}"/> to convert.</param>
        /// <returns>The converted value.</returns>
        internal static string ToString<T>(IList<T> objectList)
        {
            // Only a null list gets "[NULL]". An empty list still produces "[Count=0]" because no
            // loop body runs.
            if (objectList == null)
            {
                return NullString;
            }

            // One catch covers the whole list. If any element's converter or the enumeration
            // throws, the partly built string is dropped and the exception text is returned
            // instead.
            try
            {
                // Example with two device descriptions:
                // "[Count=2;Device_0=[DeviceInstanceId=...];Device_1=[...]]". The index i counts
                // from 0 within whichever branch runs.
                var count = objectList.Count;
                var stringBuilder = new StringBuilder("[Count=");
                stringBuilder.Append(count);
                var i = 0;

                // The branch is chosen by the exact static type argument, not by the runtime type
                // of the elements. A list typed as a derived interface, a concrete class or object
                // falls through to the unknown-type text even if its elements would match.
                if (typeof(T) == typeof(IJalnetiaDeviceDescription))
                {
                    IJalnetiaDeviceDescription jalnetiaDeviceDescription;
                    foreach (var tobject in objectList)
                    {
                        // The cast cannot fail for a non-null element, since T equals the
                        // interface in this branch. A null element is passed on and becomes
                        // "[NULL]" inside the list.
                        jalnetiaDeviceDescription = (IJalnetiaDeviceDescription) (object) tobject;
                        var jalnetiaDeviceDescriptionString = DeviceDescriptionToString(jalnetiaDeviceDescription);
                        // Each branch uses its own key prefix (Device_, Driver_, Function_, Sms_,
                        // Network_, Entry_, Details_, Profile_), so the item kind can be read from
                        // the output.
                        stringBuilder.AppendFormat(";Device_{0}={1}", i++, jalnetiaDeviceDescriptionString);
                    }
                }
                else if (typeof(T) == typeof (IJalnetiaDriverInfo))
                {
                    IJalnetiaDriverInfo jalnetiaDriverInfo;
                    foreach (var tobject in objectList)
                    {
                        jalnetiaDriverInfo = (IJalnetiaDriverInfo) (object) tobject;
                        var jalnetiaDriverInfoString = DriverInfoToString(jalnetiaDriverInfo);
                        stringBuilder.AppendFormat(";Driver_{0}={1}", i++, jalnetiaDriverInfoString);
                    }
                }
                else if (typeof(T) == typeof(IJalnetiaFunctionDescription))
                {
                    IJalnetiaFunctionDescription jalnetiaFunctionDescription;
                    foreach (var tobject in objectList)
                    {
                        jalnetiaFunctionDescription = (IJalnetiaFunctionDescription) (object) tobject;
                        var jalnetiaFunctionDescriptionString = FunctionDescriptionToString(jalnetiaFunctionDescription);
                        stringBuilder.AppendFormat(";Function_{0}={1}", i++, jalnetiaFunctionDescriptionString);
                    }
                }
                else if (typeof(T) == typeof(IJalnetiaIncomingSms))
                {
                    IJalnetiaIncomingSms jalnetiaIncomingSms;
                    foreach (var tobject in objectList)
                    {
                        jalnetiaIncomingSms = (IJalnetiaIncomingSms) (object) tobject;
                        var jalnetiaIncomingSmsString = IncomingSmsToString(jalnetiaIncomingSms);
                        stringBuilder.AppendFormat(";Sms_{0}={1}", i++, jalnetiaIncomingSmsString);
                    }
                }
                else if (typeof (T) == typeof (IJalnetiaNetworkDescription))
                {
                    IJalnetiaNetworkDescription jalnetiaNetworkDescriptionString;
                    foreach (var tobject in objectList)
                    {
                        jalnetiaNetworkDescriptionString = (IJalnetiaNetworkDescription) (object) tobject;
                        var networkDescriptionString = NetworkDescriptionToString(jalnetiaNetworkDescriptionString);
                        stringBuilder.AppendFormat(";Network_{0}={1}", i++, networkDescriptionString);
                    }
                }
                else if (typeof (T) == typeof (IJalnetiaPhonebookEntry))
                {
                    IJalnetiaPhonebookEntry jalnetiaPhonebookEntry;
                    foreach (var tobject in objectList)
                    {
                        jalnetiaPhonebookEntry = (IJalnetiaPhonebookEntry) (object) tobject;
                        var phonebookEntryString = PhonebookEntryToString(jalnetiaPhonebookEntry);
                        stringBuilder.AppendFormat(";Entry_{0}={1}", i++, phonebookEntryString);
                    }
                }
                else if (typeof (T) == typeof (IJalnetiaPhonebookStorageDetails))
                {
                    IJalnetiaPhonebookStorageDetails phonebookStorageDetails;
                    foreach (var tobject in objectList)
                    {
                        phonebookStorageDetails = (IJalnetiaPhonebookStorageDetails) (object) tobject;
                        var phonebookStorageDetailsString = PhonebookStorageDetailsToString(phonebookStorageDetails);
                        stringBuilder.AppendFormat(";Details_{0}={1}", i++, phonebookStorageDetailsString);
                    }
                }
                else if (typeof (T) == typeof (IJalnetiaProfile))
                {
                    IJalnetiaProfile jalnetiaProfile;
                    foreach (var tobject in objectList)
                    {
                        jalnetiaProfile = (IJalnetiaProfile) (object) tobject;
                        // This resolves to ToString(IJalnetiaProfile), so each profile in the list
                        // has its password replaced by the placeholder as well.
                        var profileString = ToString(jalnetiaProfile);
                        stringBuilder.AppendFormat(";Profile_{0}={1}", i++, profileString);
                    }
                }
                else
                {
                    // Only the count is kept for unsupported element types. For example, three
                    // items of another type give "[Count=3;UNKNOWN OBJECT TYPE]".
                    stringBuilder.Append(";UNKNOWN OBJECT TYPE");
                }

                // The closing bracket pairs with the opening "[Count=" and is written on every
                // path that does not throw.
                stringBuilder.Append("]");

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                // A thrown exception is turned into text rather than rethrown, so callers always
                // get a string back. The same pattern is used by most converters below.
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaNetRegistrationData"/> to string.
        /// </summary>
        /// <param name="netRegistrationData">The <see cref="IJalnetiaNetRegistrationData"/> to convert.</param>
        /// <returns>The converted value.</returns>
        internal static string ToString(IJalnetiaNetRegistrationData netRegistrationData)
        {
            if (netRegistrationData == null)
            {
                return NullString;
            }

            try
            {
                // All four properties are read before any text is built. If one getter throws, the
                // catch returns only the exception text and no partial record.
                var cellId = netRegistrationData.CellId;
                var lac = netRegistrationData.Lac;
                var rncId = netRegistrationData.RncId;
                var utranId = netRegistrationData.UtranId;

                var stringBuilder = new StringBuilder("[CellId=");
                // Like every AppendFormat and string.Format call here, null arguments become empty
                // text, so a null Lac shows as "Lac=;" and not as "[NULL]". Numeric values are
                // formatted with the current culture.
                stringBuilder.AppendFormat("{0};Lac={1};RncId={2};UtranId={3}]",
                    cellId,
                    lac,
                    rncId,
                    utranId);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaNetwork"/> to string.
        /// </summary>
        /// <param name="network">The <see cref="IJalnetiaNetwork"/> to convert.</param>
        /// <returns>The converted value.</returns>
        internal static string ToString(IJalnetiaNetwork network)
        {
            if (network == null)
            {
                return NullString;
            }

            try
            {
                // The network is passed to the base converter as IJalnetiaNetworkBase, so
                // CarrierId, Name and RadioAccessTechnology appear nested under NetworkBase= and
                // not at this level.
                var networkBase = NetworkBaseToString(network);
                // The nested converters catch their own failures. A throwing getter inside the
                // connection or registration data puts exception text into that field while the
                // rest of the network string is still built.
                var connection = ConnectionToString(network.Connection);
                // Overload resolution on the property's static type picks
                // ToString(IJalnetiaNetRegistrationData) here.
                var netRegistrationData = ToString(network.NetRegistrationData);
                var roaming = network.Roaming;
                var signalStrength = network.SignalStrength;

                var stringBuilder = new StringBuilder("[NetworkBase=");
                stringBuilder.AppendFormat(
                    "{0};Connection={1};NetRegistrationData={2};Roaming={3};SignalStrength={4}]",
                    networkBase,
                    connection,
                    netRegistrationData,
                    roaming,
                    signalStrength);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaOutgoingSms"/> to string.
        /// </summary>
        /// <param name="outgoingSms">The <see cref="IJalnetiaOutgoingSms"/> to convert.</param>
        /// <returns>The converted value.</returns>
        internal static string ToString(IJalnetiaOutgoingSms outgoingSms)
        {
            if (outgoingSms == null)
            {
                return NullString;
            }

            try
            {
                var length = outgoingSms.Length;
                var pduString = outgoingSms.PduString;

                var stringBuilder = new StringBuilder("[Length=");
                // The PDU string is written as returned, with no length check against Length.
                stringBuilder.AppendFormat("{0};PduString={1}]", length, pduString);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaPhonebook"/> to string.
        /// </summary>
        /// <param name="phonebook">The <see cref="IJalnetiaPhonebook"/> to convert.</param>
        /// <returns>The converted value.</returns>
        internal static string ToString(IJalnetiaPhonebook phonebook)
        {
            if (phonebook == null)
            {
                return NullString;
            }

            try
            {
                // The phonebook's own output holds only this one nested field, for example
                // "[PhonebookData=[PhonebookSupportsUnicode=...;...]]".
                var phonebookData = PhonebookDataToString(phonebook.PhonebookData);
                return string.Format(@"[PhonebookData={0}]", phonebookData);
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaPosition"/> to string.
        /// </summary>
        /// <param name="position">The <see cref="IJalnetiaPosition"/> to convert.</param>
        /// <returns>The converted value.</returns>
        internal static string ToString(IJalnetiaPosition position)
        {
            if (position == null)
            {
                return NullString;
            }

            try
            {
                // Position values go into the text with the current culture, so a latitude may
                // print with a comma as the decimal separator in some locales. The ";" delimiter
                // is unaffected.
                var altitude = position.Altitude;
                var latitude = position.Latitude;
                var longitude = position.Longitude;
                var numberOfSatellites = position.NumberOfSatellites;
 
                var stringBuilder = new StringBuilder("[Altitude=");
                // Altitude, latitude and longitude are written as their own string forms; no
                // rounding or unit conversion is applied.
                stringBuilder.AppendFormat("{0};Latitude={1};Longitude={2};NumberOfSatellites={3}]",
                    altitude,
                    latitude,
                    longitude,
                    numberOfSatellites);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaProfile"/> to string.
        /// </summary>
        /// <param name="profile">The <see cref="IJalnetiaProfile"/> to convert.</param>
        /// <returns>The converted value.</returns>
        internal static string ToString(IJalnetiaProfile profile)
        {
            if (profile == null)
            {
                return NullString;
            }

            try
            {
                // Every profile field except the password is read from the profile and written as
                // is.
                var apn = profile.Apn;
                var dns1 = profile.Dns1;
                var dns2 = profile.Dns2;
                var ipAddress = profile.IpAddress;
                // The profile's password property is never accessed; the fixed placeholder is
                // always written instead, in debug and release builds alike.
                var password = DefaultPasswordValue;
                var security = profile.Security;
                var user = profile.User;
                var wins = profile.Wins;

                var stringBuilder = new StringBuilder("[Apn=");
                stringBuilder.AppendFormat("{0};Dns1={1};Dns2={2};IpAddress=", apn, dns1, dns2);
                // The second AppendFormat continues the record begun on the line above, whose
                // trailing "IpAddress=" receives the first argument here.
                stringBuilder.AppendFormat("{0};Password={1};Security={2};User={3};Wins={4}]",
                    ipAddress,
                    password,
                    security,
                    user,
                    wins);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaRequestResult"/> to string.
        /// </summary>
        /// <param name="requestResult">The <see cref="IJalnetiaRequestResult"/> to convert.</param>
        /// <returns>The converted value.</returns>
        internal static string ToString(IJalnetiaRequestResult requestResult)
        {
            if (requestResult == null)
            {
                return NullString;
            }

            // Do not present any sensitive result data
            var error = requestResult.Error;
            // This method has no try/catch, unlike its siblings. An exception from Error,
            // ErrorDescription or State reaches the caller instead of becoming text.
            var errorDescription = requestResult.ErrorDescription;
            // Only whether State is set is reported, written as the bare words "NULL" or "NOT
            // NULL" without brackets.
            var state = "NULL";
            if (requestResult.State != null)
            {
                state = "NOT NULL";
            }

            // Example: an error value E with a null description and non-null state gives
            // "[Error=E;ErrorDescription=;State=NOT NULL]".
            var stringBuilder = new StringBuilder("[Error=");
            stringBuilder.AppendFormat("{0};ErrorDescription={1};State={2}]", error, errorDescription, state);
 
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaSim"/> to string.
        /// </summary>
        /// <param name="sim">The <see cref="IJalnetiaSim"/> to convert.</param>
        /// <returns>The converted value.</returns>
        internal static string ToString(IJalnetiaSim sim)
        {
            if (sim == null)
            {
                return NullString;
            }

            try
            {
                // All eight SIM properties, including identifiers such as IccId, Imsi and Msisdn,
                // are written without masking.
                var homeOpId = sim.HomeOpId;
                var iccId = sim.IccId;
                var imsi = sim.Imsi;
                var msisdn = sim.Msisdn;
                var pinAttemptsRemaining = sim.PinAttemptsRemaining;
                var pukAttemptsRemaining = sim.PukAttemptsRemaining;
                var requiresPin = sim.RequiresPin;
                var status = sim.Status;

                var stringBuilder = new StringBuilder("[HomeOpId=");
                stringBuilder.AppendFormat("{0};IccId={1};Imsi={2};Msisdn={3};PinAttemptsRemaining=",
                    homeOpId,
                    iccId,
                    imsi,
                    msisdn);
                // This call continues the text ending in "PinAttemptsRemaining=" from the call
                // above. The two calls must stay in this order or the keys and values misalign.
                stringBuilder.AppendFormat("{0};PukAttemptsRemaining={1};RequiresPin={2};Status={3}]",
                    pinAttemptsRemaining,
                    pukAttemptsRemaining,
                    requiresPin,
                    status);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        #endregion

        #endregion

        #region Private methods.

        /// <summary>
        /// Sets the password by reference in debug mode.
        /// </summary>
        /// <param name="realValue">The real value of the password.</param>
        /// <param name="retrievedValue">The retrieved value of the password that will be modified in debug mode.</param>
        [Conditional(@"DEBUG")]
        private static void SetPasswordInDebug(string realValue, ref string retrievedValue)
        {
            retrievedValue = realValue;
        }

        /// <summary>
        /// Converts an object to string.
        /// </summary>
        /// <param name="value">The object to convert.</param>
        /// <returns>The converted value.</returns>
        private static string ObjectToString(object value)
        {
            // The shared presence-only converter. It never inspects the object, so no property
            // getter runs and nothing can throw.
            if (value == null)
            {
                return NullString;
            }

            // Bracketed to match "[NULL]", so presence-only fields look like other nested records.
            return "[NOT NULL]";
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaAtCommands"/> to string.
        /// </summary>
        /// <param name="atCommands">The <see cref="IJalnetiaAtCommands"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string AtCommandsToString(IJalnetiaAtCommands atCommands)
        {
            // The AT pass-through object is reported only as present or absent; none of its
            // members are touched.
            return ObjectToString(atCommands);
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaConnection"/> to string.
        /// </summary>
        /// <param name="connection">The <see cref="IJalnetiaConnection"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string ConnectionToString(IJalnetiaConnection connection)
        {
            if (connection == null)
            {
                return NullString;
            }

            try
            {
                // State is written with its own string form, unlike
                // ToString(IJalnetiaRequestResult), which hides its State.
                var dataDownload = connection.DataDownload;
                var dataUpload = connection.DataUpload;
                var state = connection.State;

                var stringBuilder = new StringBuilder("[DataDownload=");
                stringBuilder.AppendFormat("{0};DataUpload={1};State={2}]", dataDownload, dataUpload, state);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaDevice"/> to string.
        /// </summary>
        /// <param name="device">The <see cref="IJalnetiaDevice"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string DeviceToString(IJalnetiaDevice device)
        {
            // There is no null check here. The only shown caller, ToString(IJalnetiaDevice), rejects
            // null before dispatching.
            try
            {
                // Each device property is read inside this method's try. A getter that throws on
                // the device itself discards the whole device string, while failures inside the
                // nested converters stay confined to their own field.
                var atPassThrough = AtCommandsToString(device.AtPassThrough);
                var connectionProfiles = ProfilesToString(device.ConnectionProfiles);
                var connectivityType = device.ConnectivityType;
                var description = DeviceDescriptionToString(device.Description);
                var driverInfoList = ToString(device.DriverInfoList);
                // The overload is chosen by the static type of ElevatedRightsRequired among this
                // class's ToString methods.
                var elevatedRightsRequired = ToString(device.ElevatedRightsRequired);
                var firmwareVersion = device.FirmwareVersion;
                var location = LocationToString(device.Location);
                var network = ToString(device.Network);
                var networkRegistrationStatus = device.NetworkRegistrationStatus;
                var smsHandler = SmsHandlerToString(device.SmsHandler);
                var status = device.Status;
                var ussdPassThrough = UssdCommandsToString(device.UssdPassThrough);

                // The record is built over four AppendFormat calls. Each call ends with the next
                // key and its "=" so that the following call's first argument fills it; reordering
                // the calls would shift keys and values.
                var stringBuilder = new StringBuilder("[AtPassThrough=");
                stringBuilder.AppendFormat("{0};ConnectionProfiles={1};ConnectivityType=", atPassThrough, connectionProfiles);
                stringBuilder.AppendFormat("{0};Description={1};DriverInfoList={2};ElevatedRightsRequired=",
                    connectivityType,
                    description,
                    driverInfoList);
                stringBuilder.AppendFormat("{0};FirmwareVersion={1};Location={2};Network={3};NetworkRegistrationStatus=",
                    elevatedRightsRequired,
                    firmwareVersion,
                    location,
                    network);
                stringBuilder.AppendFormat("{0};SmsHandler={1};Status={2};UssdPassThrough={3}]",
                    networkRegistrationStatus,
                    smsHandler,
                    status,
                    ussdPassThrough);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                // The exception text for a device includes its stack trace, so a failing device
                // can produce much longer output than a healthy one.
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaDeviceDescription"/> to string.
        /// </summary>
        /// <param name="deviceDescription">The <see cref="IJalnetiaDeviceDescription"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string DeviceDescriptionToString(IJalnetiaDeviceDescription deviceDescription)
        {
            if (deviceDescription == null)
            {
                return NullString;
            }

            try
            {
                // The IMEI and other identifying fields are written as returned by the SDK.
                var deviceInstanceId = deviceDescription.DeviceInstanceId;
                var friendlyName = deviceDescription.FriendlyName;
                var imei = deviceDescription.Imei;
                var manufacturer = deviceDescription.Manufacturer;
                var model = deviceDescription.Model;

                var stringBuilder = new StringBuilder("[DeviceInstanceId=");
                stringBuilder.AppendFormat("{0};FriendlyName={1};Imei={2};Manufacturer={3};Model={4}]",
                    deviceInstanceId,
                    friendlyName,
                    imei,
                    manufacturer,
                    model);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaDriverInfo"/> to string.
        /// </summary>
        /// <param name="driverInfo">The <see cref="IJalnetiaDriverInfo"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string DriverInfoToString(IJalnetiaDriverInfo driverInfo)
        {
            if (driverInfo == null)
            {
                return NullString;
            }

            try
            {
                // The local is named deviceClass to stand for the Class property.
                var deviceClass = driverInfo.Class;
                var friendlyName = driverInfo.FriendlyName;
                var version = driverInfo.Version;

                var stringBuilder = new StringBuilder("[Class=");
                stringBuilder.AppendFormat("{0};FriendlyName={1};Version={2}]", deviceClass, friendlyName, version);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaFunctionDescription"/> to string.
        /// </summary> 
        /// <param name="functionDescription">The <see cref="IJalnetiaFunctionDescription"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string FunctionDescriptionToString(IJalnetiaFunctionDescription functionDescription)
        {
            if (functionDescription == null)
            {
                return NullString;
            }

            try
            {
                // Only the interface type and method name are written.
                var interfaceType = functionDescription.InterfaceType;
                var methodName = functionDescription.MethodName;

                var stringBuilder = new StringBuilder("[InterfaceType=");
                stringBuilder.AppendFormat("{0};MethodName={1}]", interfaceType, methodName);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaGsmDevice"/> to string.
        /// </summary>
        /// <param name="gsmDevice">The <see cref="IJalnetiaGsmDevice"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string GsmDeviceToString(IJalnetiaGsmDevice gsmDevice)
        {
            // This method has no null check. It is only reached from ToString(IJalnetiaDevice)
            // after the null check and a successful "as" cast.
            try
            {
                // The same object is passed as a plain device, so every common field is written
                // first and nested under Device=. A failure there yields exception text in that
                // field, because DeviceToString catches it.
                var device = DeviceToString(gsmDevice);
                var operatorSelectionMode = gsmDevice.OperatorSelectionMode;
                // Phonebook and Sim go through their public overloads, which supply their own null
                // handling and catch blocks.
                var phonebook = ToString(gsmDevice.Phonebook);
                var selectedRadioAccessPreference = gsmDevice.SelectedRadioAccessPreference;
                var sim = ToString(gsmDevice.Sim);
                var supportedRadioAccessPreferences = gsmDevice.SupportedRadioAccessPreferences;

                // Example shape:
                // "[Device=[AtPassThrough=...];OperatorSelectionMode=...;Phonebook=[...];SelectedRadioAccessPreference=...;Sim=[...];SupportedRadioAccessPreferences=...]".
                // SupportedRadioAccessPreferences is written with its own string form.
                var stringBuilder = new StringBuilder("[Device=");
                stringBuilder.AppendFormat("{0};OperatorSelectionMode={1};Phonebook={2};SelectedRadioAccessPreference=",
                    device,
                    operatorSelectionMode,
                    phonebook);
                stringBuilder.AppendFormat("{0};Sim={1};SupportedRadioAccessPreferences={2}]",
                    selectedRadioAccessPreference,
                    sim,
                    supportedRadioAccessPreferences);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaIncomingSms"/> to string.
        /// </summary>
        /// <param name="incomingSms">The <see cref="IJalnetiaIncomingSms"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string IncomingSmsToString(IJalnetiaIncomingSms incomingSms)
        {
            if (incomingSms == null)
            {
                return NullString;
            }

            try
            {
                // The index and raw PDU are written as is; the PDU is not decoded into message
                // text here.
                var attribute = incomingSms.Attribute;
                var index = incomingSms.Index;
                var pduString = incomingSms.PduString;

                var stringBuilder = new StringBuilder("[Attribute=");
                stringBuilder.AppendFormat("{0};Index={1};PduString={2}]", attribute, index, pduString);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaLocation"/> to string.
        /// </summary>
        /// <param name="location">The <see cref="IJalnetiaLocation"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string LocationToString(IJalnetiaLocation location)
        {
            if (location == null)
            {
                return NullString;
            }

            try
            {
                // The position goes through ToString(IJalnetiaPosition), so a null position reads
                // "Position=[NULL]".
                var position = ToString(location.Position);
                var state = location.State;
                var updateDifference = location.UpdateDifference;

                var stringBuilder = new StringBuilder("[Position=");
                stringBuilder.AppendFormat("{0};State={1};UpdateDifference={2}]", position, state, updateDifference);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaNetworkBase"/> to string.
        /// </summary>
        /// <param name="networkBase">The <see cref="IJalnetiaNetworkBase"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string NetworkBaseToString(IJalnetiaNetworkBase networkBase)
        {
            if (networkBase == null)
            {
                return NullString;
            }

            try
            {
                // Shared by ToString(IJalnetiaNetwork) and NetworkDescriptionToString, which both
                // pass their object here as its base interface.
                var carrierId = networkBase.CarrierId;
                var name = networkBase.Name;
                var radioAccessTechnology = networkBase.RadioAccessTechnology;

                var stringBuilder = new StringBuilder("[CarrierId=");
                stringBuilder.AppendFormat("{0};Name={1};RadioAccessTechnology={2}]", carrierId, name, radioAccessTechnology);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaNetworkDescription"/> to string.
        /// </summary>
        /// <param name="networkDescription">The <see cref="IJalnetiaNetworkDescription"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string NetworkDescriptionToString(IJalnetiaNetworkDescription networkDescription)
        {
            if (networkDescription == null)
            {
                return NullString;
            }

            try
            {
                // The description is converted as a network base first. Status is the only field
                // added at this level, giving "[NetworkBase=[CarrierId=...;...];Status=...]".
                var networkBase = NetworkBaseToString(networkDescription);
                var status = networkDescription.Status;

                var stringBuilder = new StringBuilder("[NetworkBase=");
                stringBuilder.AppendFormat("{0};Status={1}]", networkBase, status);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaPhonebookData"/> to string.
        /// </summary>
        /// <param name="phonebookData">The <see cref="IJalnetiaPhonebookData"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string PhonebookDataToString(IJalnetiaPhonebookData phonebookData)
        {
            if (phonebookData == null)
            {
                return NullString;
            }

            try
            {
                // SupportedStorage is written with its own string form, not through a converter in
                // this class.
                var phonebookSupportsUnicode = phonebookData.PhonebookSupportsUnicode;
                // StorageDetails is handed to the ToString overload that matches its static type.
                var storageDetails = ToString(phonebookData.StorageDetails);
                var supportedStorage = phonebookData.SupportedStorage;

                var stringBuilder = new StringBuilder("[PhonebookSupportsUnicode=");
                stringBuilder.AppendFormat("{0};StorageDetails={1};SupportedStorage={2}]",
                    phonebookSupportsUnicode,
                    storageDetails,
                    supportedStorage);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaPhonebookEntry"/> to string.
        /// </summary>
        /// <param name="phonebookEntry">The <see cref="IJalnetiaPhonebookEntry"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string PhonebookEntryToString(IJalnetiaPhonebookEntry phonebookEntry)
        {
            if (phonebookEntry == null)
            {
                return NullString;
            }

            try
            {
                // Contact names and phone numbers are written unmasked.
                var index = phonebookEntry.Index;
                var name = phonebookEntry.Name;
                var phone = phonebookEntry.Phone;

                var stringBuilder = new StringBuilder("[Index=");
                stringBuilder.AppendFormat("{0};Name={1};Phone={2}]", index, name, phone);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaPhonebookStorageDetails"/> to string.
        /// </summary>
        /// <param name="phonebookStorageDetails">The <see cref="IJalnetiaPhonebookStorageDetails"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string PhonebookStorageDetailsToString(IJalnetiaPhonebookStorageDetails phonebookStorageDetails)
        {
            if (phonebookStorageDetails == null)
            {
                return NullString;
            }

            try
            {
                // This converter is also reached per element through the Details_ branch of the
                // generic list converter.
                var freeEntriesCapacity = phonebookStorageDetails.FreeEntriesCapacity;
                var maxEntryNameLength = phonebookStorageDetails.MaxEntryNameLength;
                var maxEntryNumberLength = phonebookStorageDetails.MaxEntryNumberLength;
                var numberEntriesUsed = phonebookStorageDetails.NumberEntriesUsed;
                var storageType = phonebookStorageDetails.StorageType;

                var stringBuilder = new StringBuilder("[FreeEntriesCapacity=");
                stringBuilder.AppendFormat("{0};MaxEntryNameLength={1};MaxEntryNumberLength={2};NumberEntriesUsed=",
                    freeEntriesCapacity,
                    maxEntryNameLength,
                    maxEntryNumberLength);
                stringBuilder.AppendFormat("{0};StorageType={1}]", numberEntriesUsed, storageType);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaProfiles"/> to string.
        /// </summary>
        /// <param name="profiles">The <see cref="IJalnetiaProfiles"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string ProfilesToString(IJalnetiaProfiles profiles)
        {
            if (profiles == null)
            {
                return NullString;
            }

            try
            {
                // Available and Current are handed to the ToString overloads matching their static
                // types. Any profile that reaches ToString(IJalnetiaProfile) is written with the
                // password placeholder.
                var available = ToString(profiles.Available);
                var current = ToString(profiles.Current);

                var stringBuilder = new StringBuilder("[Available=");
                stringBuilder.AppendFormat("{0};Current={1}]", available, current);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaSmsHandler"/> to string.
        /// </summary>
        /// <param name="smsHandler">The <see cref="IJalnetiaSmsHandler"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string SmsHandlerToString(IJalnetiaSmsHandler smsHandler)
        {
            if (smsHandler == null)
            {
                return NullString;
            }

            try
            {
                // All six SMS handler properties are read before the text is built, so one
                // throwing getter drops the whole record for the exception text.
                var maxMessageNumber = smsHandler.MaxMessageNumber;
                var messageCount = smsHandler.MessageCount;
                var serviceCenterAddress = smsHandler.ServiceCenterAddress;
                var status = smsHandler.Status;
                var storage = smsHandler.Storage;
                var supportedStorage = smsHandler.SupportedStorage;

                var stringBuilder = new StringBuilder("[MaxMessageNumber=");
                stringBuilder.AppendFormat("{0};MessageCount={1};ServiceCenterAddress={2};Status=", maxMessageNumber, messageCount, serviceCenterAddress);
                stringBuilder.AppendFormat("{0};Storage={1};SupportedStorage={2}]", status, storage, supportedStorage);

                return stringBuilder.ToString();
            }
            catch (Exception exception)
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Converts an <see cref="IJalnetiaUssdCommands"/> to string.
        /// </summary>
        /// <param name="ussdCommands">The <see cref="IJalnetiaUssdCommands"/> to convert.</param>
        /// <returns>The converted value.</returns>
        private static string UssdCommandsToString(IJalnetiaUssdCommands ussdCommands)
        {
            // Like the AT pass-through, the USSD object is reported only as present or absent.
            return ObjectToString(ussdCommands);
        }

        #endregion
    }
}
