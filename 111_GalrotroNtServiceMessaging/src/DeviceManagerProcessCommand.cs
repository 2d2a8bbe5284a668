/*
 * Represents a command to the device manager and converts it to and from the text "code" or
 * "code,parameter". Commands that need a parameter must have exactly one, and the others none;
 * both export and import check this. The parameter goes through the base class's EscapeString with
 * the comma before it is written, and through UnescapeString after it is read. Import accepts at
 * most one comma, so a parameter round-trips only if its escaped form holds no bare comma.
 */
using System;

namespace Galrotro.NtServiceMessaging
{
    /// <summary>
    /// Command for immediate operation of device manager
    /// </summary>
    public class DeviceManagerProcessCommand : BaseProcessMessage
    {
        /// <summary>
        /// The parameter is not checked here; a mismatch with the command type shows only when
        /// ExportValue returns false.
        /// </summary>
        public DeviceManagerProcessCommand(CommandType commandType, string parameter)
        {
            this.Type = commandType;
            this.parameter = parameter;
        }

        /// <summary>
        /// Device manager command type
        /// </summary>
        public CommandType Type { get; private set; }

        /// <summary>
        /// Set only by the constructor and by ImportValue, which clears it first.
        /// </summary>
        private string parameter;
        /// <summary>
        /// Parameter
        /// </summary>
        public string Parameter
        {
            get { return parameter; }
        }

        /// <summary>
        /// Types of device manager commands
        /// </summary>
        public enum CommandType
        {
            /// <summary>
            /// Some error
            /// </summary>
            Unknown,

            /// <summary>
            /// Start generation of alert notifications about devices
            /// </summary>
            SendNotifications,

            /// <summary>
            /// Stop generation of alert notifications about devices
            /// </summary>
            DoNotSendNotifications,

            /// <summary>
            /// Convert phone to modem
            /// </summary>
            /// <remarks>Com port is mandatory</remarks>
            ConvertToModem,

            /// <summary>
            /// Unblock PIN
            /// </summary>
            /// <remarks>Cach information is mandatory</remarks>
            UnblockPin,

            /// <summary>
            /// Setup new IP address for network interface 
            /// </summary>
            SetIpSettings
        }

        /// <summary>
        /// "YN" and "NN" equal the conflict command's codes, so the text alone does not tell which
        /// command class it was written by.
        /// </summary>
        private const char comma = ',';
        private const string sendNotifications = "YN";
        private const string doNotSendNotifications = "NN";
        private const string convertToModem = "CM";
        private const string unblockPin = "UP";
        private const string setIpSettings = "IP";

        /// <summary>
        /// Export value of this object
        /// </summary>
        /// <param name="exported">exported value</param>
        /// <returns>successfulness of the operation</returns>
        protected override bool ExportValue(out string exported)
        {
            // Only null counts as no parameter; an empty string counts as set.
            var parameterIsSet = true;
            if (parameter == null) parameterIsSet = false;

            var parameterIsMandatory = false;
            switch (Type)
            {
                case CommandType.SendNotifications:
                    exported = sendNotifications;
                    break;
                case CommandType.DoNotSendNotifications:
                    exported = doNotSendNotifications;
                    break;
                case CommandType.ConvertToModem:
                    parameterIsMandatory = true;
                    exported = convertToModem;
                    break;
                case CommandType.UnblockPin:
                    parameterIsMandatory = true;
                    exported = unblockPin;
                    break;
                case CommandType.SetIpSettings:
                    parameterIsMandatory = true;
                    exported = setIpSettings;
                    break;
                default:
                    exported = null;
                    return false;
            }

            // Fails when a parameter is given to SendNotifications or DoNotSendNotifications, or
            // missing for ConvertToModem, UnblockPin or SetIpSettings.
            if (parameterIsSet != parameterIsMandatory)
            {
                exported = null;
                return false;
            }

            if (parameterIsSet)
            {
                var parameterToExport = EscapeString(parameter, comma);
                exported = String.Format("{0}{1}{2}", exported, comma, parameterToExport);
            }

            return true;
        }

        /// <summary>
        /// Import string to this object
        /// </summary>
        /// <param name="imported">imported string</param>
        /// <returns>successfulness of the operation</returns>
        protected override bool ImportValue(string imported)
        {
            // Cleared first, so a failed import leaves no parameter from an earlier value.
            this.parameter = null;

            var splittedString = imported.Split(comma);
            var count = splittedString.Length;
            // More than one comma is rejected, so "CM,a,b" fails.
            if (count < 1 || count > 2)
            {
                Type = CommandType.Unknown;
                return false;
            }

            var parameterIsSet = false;
            if (count == 2) parameterIsSet = true;

            var parameterIsMandatory = false;
            switch (splittedString[0])
            {
                case sendNotifications:
                    Type = CommandType.SendNotifications;
                    break;
                case doNotSendNotifications:
                    Type = CommandType.DoNotSendNotifications;
                    break;
                case convertToModem:
                    parameterIsMandatory = true;
                    Type = CommandType.ConvertToModem;
                    break;
                case unblockPin:
                    parameterIsMandatory = true;
                    Type = CommandType.UnblockPin;
                    break;
                case setIpSettings:
                    parameterIsMandatory = true;
                    Type = CommandType.SetIpSettings;
                    break;
                default:
                    Type = CommandType.Unknown;
                    return false;
            }

            // Same presence rule as export: "UP" alone or "YN,1" sets Type to Unknown.
            if (parameterIsSet != parameterIsMandatory)
            {
                Type = CommandType.Unknown;
                return false;
            }

            if (parameterIsSet)
            {
                var parameterToImport = splittedString[1];
                // UnescapeString writes straight into the field, so on failure the field is reset
                // to null and no partly decoded value remains.
                if (!UnescapeString(parameterToImport, out parameter))
                {
                    Type = CommandType.Unknown;
                    parameter = null;
                    return false;
                }
            }

            return true;
        }
    }
}
