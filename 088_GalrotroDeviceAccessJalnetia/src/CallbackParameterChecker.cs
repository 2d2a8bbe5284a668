/*
 * Validates values that the Jalnetia SDK passes into its callbacks, before the device-access
 * wrappers use them. A check returns true for acceptable data. On the first problem it builds a
 * message naming the checking function and the offending item, such as
 * "deviceList[2].DeviceInstanceId is null or empty", passes it through WriteError to
 * LogJalnetiaSdkError, and returns false. List checks stop at the first bad entry, so at most one
 * problem per list is logged. Single-item checks such as IsCorrectDevice and IsCorrectProfile
 * accept null as "no item", while the list checks reject a null list. All messages go to one
 * static logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Checks the data that the SDK hands up in its callbacks; each failure is logged as an SDK
    /// error and reported as false, never thrown.
    /// </summary>
    internal static class CallbackParameterChecker
    {
        /// <summary>
        /// One logger for the whole class, created when the class is first used and shared by every
        /// check and by callers that log SDK errors directly.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.JalnetiaClient, "JalnetiaSdkWrapper");

        /// <summary>
        /// Logs a fault of the SDK: a callback value that breaks the contract, or an error result.
        /// </summary>
        internal static void LogJalnetiaSdkError(string message)
        {
            // Every failure message ends up here with the same prefix, so SDK faults can be found
            // in the log by one search. AtCommandsOnJalnetia also calls this directly for error
            // results.
            logger.Log(TraceLevel.Error, "JALNETIA SDK error: {0}", message);
        }

        internal static bool IsCorrectRequestResult(IJalnetiaRequestResult result)
        {
            // Only null is rejected; the Error and State values of a result are left to the
            // caller.
            if (result == null)
            {
                return WriteError("IsCorrectRequestResult", "result is null");
            }

            return true;
        }

        /// <summary>
        /// A null device is accepted as no device; otherwise its description must have a non-empty
        /// DeviceInstanceId.
        /// </summary>
        internal static bool IsCorrectDevice(IJalnetiaDevice device)
        {
            if (device == null)
            {
                // A null device is accepted here, so callers must treat null as "no device"
                // themselves.
                return true;
            }

            // The label "device.Description" goes into any message, giving, for example,
            // "device.Description.DeviceInstanceId is null or empty".
            return IsCorrectDeviceDescription("IsCorrectDevice", "device.Description", device.Description);
        }

        internal static bool IsCorrectDeviceDescriptionList(IList<IJalnetiaDeviceDescription> deviceList)
        {
            const string FunctionName = "IsCorrectDeviceDescriptionList";

            if (deviceList == null)
            {
                return WriteError(FunctionName, "deviceList is null");
            }

            // Each entry gets its own label, such as deviceList[1], and the loop stops at the
            // first bad entry. An empty list passes.
            for (int i = 0; i < deviceList.Count; i++)
            {
                string testedObject = string.Format("deviceList[{0}]", i);
                if (!IsCorrectDeviceDescription(FunctionName, testedObject, deviceList[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Every CarrierId must parse as an integer, e.g. "26201".
        /// </summary>
        internal static bool IsCorrectNetworkDescriptionList(IList<IJalnetiaNetworkDescription> networkList)
        {
            const string FunctionName = "IsCorrectNetworkDescriptionList";

            if (networkList == null)
            {
                return WriteError(FunctionName, "networkList is null");
            }

            for (int i = 0; i < networkList.Count; i++)
            {
                // A null entry is checked before CarrierId is read, so the check itself cannot
                // throw.
                if (networkList[i] == null)
                {
                    return WriteError(FunctionName, string.Format("networkList[{0}] is null", i));
                }

                int carrierId;
                // int.TryParse uses the current culture's integer rules: a sign and surrounding
                // whitespace are allowed, so "-5" and " 7 " pass, while "262 01", an empty string
                // and null fail.
                if (!int.TryParse(networkList[i].CarrierId, out carrierId))
                {
                    return WriteError(FunctionName, string.Format("networkList[{0}].CarrierId ({1}) is not integer", i, networkList[i].CarrierId));
                }
            }

            return true;
        }

        internal static bool IsCorrectRatPreference(JalnetiaRadioAccessPreference ratPreference)
        {
            return true;
        }

        internal static bool AreCorrectTicks(long ticks)
        {
            return true;
        }

        internal static bool IsCorrectConnectionState(JalnetiaConnectionState state)
        {
            return true;
        }

        internal static bool IsCorrectState(JalnetiaGpsState state)
        {
            return true;
        }

        internal static bool IsCorrectResponse(string response)
        {
            if (response == null)
            {
                return WriteError("IsCorrectResponse", "response is null");
            }

            return true;
        }

        /// <summary>
        /// -1 (unknown) and 0 to 3 are accepted.
        /// </summary>
        internal static bool AreCorrectPinAttempts(int attempts)
        {
            // -1, 0 and 3 pass; 4 and -2 are outside the range and fail.
            if ((attempts < -1) || (attempts > 3))
            {
                return WriteError("AreCorrectPinAttempts", "attempts are not in range [-1;3]");
            }

            return true;
        }

        /// <summary>
        /// -1 (unknown) and 0 to 10 are accepted.
        /// </summary>
        internal static bool AreCorrectPukAttempts(int attempts)
        {
            // The same rule with a higher limit: 10 passes and 11 fails.
            if ((attempts < -1) || (attempts > 10))
            {
                return WriteError("AreCorrectPukAttempts", "attempts are not in range [-1;10]");
            }

            return true;
        }

        internal static bool IsCorrectStatus(JalnetiaSimStatus status)
        {
            return true;
        }

        internal static bool IsCorrectStatus(JalnetiaNetworkRegistrationStatus status)
        {
            return true;
        }

        internal static bool IsCorrectStatus(JalnetiaDeviceStatus status)
        {
            return true;
        }

        /// <summary>
        /// Every entry must be present and carry a PDU (or plain-text message).
        /// </summary>
        internal static bool IsCorrectIncomingSmsList(IList<IJalnetiaIncomingSms> smsList)
        {
            const string FunctionName = "IsCorrectIncomingSmsList";

            if (smsList == null)
            {
                return WriteError(FunctionName, "smsList is null");
            }

            for (int i = 0; i < smsList.Count; i++)
            {
                // An entry is checked for null before its PduString is read; an empty PduString
                // fails just as null does.
                if (smsList[i] == null)
                {
                    return WriteError(FunctionName, string.Format("smsList[{0}] is null", i));
                }

                if (string.IsNullOrEmpty(smsList[i].PduString))
                {
                    return WriteError(FunctionName, string.Format("smsList[{0}].PduString is null or empty", i));
                }
            }

            return true;
        }

        internal static bool IsCorrectAddress(string address)
        {
            return true;
        }

        internal static bool IsCorrectStatus(JalnetiaSmsStatus status)
        {
            return true;
        }

        internal static bool IsCorrectStorage(JalnetiaSmsStorage storage)
        {
            return true;
        }

        internal static bool IsCorrectPhonebookEntryList(IList<IJalnetiaPhonebookEntry> entryList)
        {
            const string FunctionName = "IsCorrectPhonebookEntryList";

            if (entryList == null)
            {
                return WriteError(FunctionName, "entryList is null");
            }

            for (int i = 0; i < entryList.Count; i++)
            {
                // Only null entries are rejected; the fields of an entry are not examined.
                if (entryList[i] == null)
                {
                    return WriteError(FunctionName, string.Format("entryList[{0}] is null", i));
                }
            }

            return true;
        }

        internal static bool AreCorrectUploadedBytes(ulong bytes)
        {
            return true;
        }

        internal static bool AreCorrectDownloadedBytes(ulong bytes)
        {
            return true;
        }

        internal static bool IsCorrectNetwork(IJalnetiaNetwork network)
        {
            return true;
        }

        internal static bool IsCorrectPhonebook(IJalnetiaPhonebook phonebook)
        {
            return true;
        }

        internal static bool IsCorrectSim(IJalnetiaSim sim)
        {
            return true;
        }

        internal static bool IsCorrectPosition(IJalnetiaPosition position)
        {
            return true;
        }

        internal static bool IsCorrectNetRegistrationData(IJalnetiaNetRegistrationData netRegistrationData)
        {
            return true;
        }

        internal static bool IsCorrectRat(JalnetiaRadioAccessTechnology rat)
        {
            return true;
        }

        /// <summary>
        /// Accepts 0 to 31, plus 99 (not known) on its own.
        /// </summary>
        internal static bool IsCorrectStrength(int strength)
        {
            // Tracing the condition: 31 passes; 32 fails because it is above 31 and is not 99; 99
            // passes; 100 and -1 fail.
            if ((strength < 0) || ((strength > 31) && (strength != 99)))
            {
                return WriteError("IsCorrectStrength", "strength is not in range [0;31] or 99");
            }

            return true;
        }

        internal static bool IsCorrectRoaming(bool roaming)
        {
            return true;
        }

        internal static bool IsCorrectProfileList(IList<IJalnetiaProfile> profileList)
        {
            const string FunctionName = "IsCorrectProfileList";

            if (profileList == null)
            {
                return WriteError(FunctionName, "profileList is null");
            }

            for (int i = 0; i < profileList.Count; i++)
            {
                // The label is built once per entry and used for both failures, giving
                // "profileList[0] is null" or "profileList[0].Apn is null or empty".
                string testedObject = string.Format("profileList[{0}]", i);
                if (profileList[i] == null)
                {
                    return WriteError(FunctionName, string.Format("{0} is null", testedObject));
                }

                if (!IsCorrectProfileApn(FunctionName, testedObject + ".Apn", profileList[i].Apn))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A null profile is accepted as no profile; otherwise its Apn must be non-empty.
        /// </summary>
        internal static bool IsCorrectProfile(string functionName, string testedObject, IJalnetiaProfile profile)
        {
            // Unlike a null entry inside a profile list, which is an error, a single null profile
            // passes; the caller's testedObject names the item in any message.
            if (profile == null)
            {
                return true;
            }

            return IsCorrectProfileApn(functionName, testedObject + ".Apn", profile.Apn);
        }

        private static bool IsCorrectDeviceDescription(string functionName, string testedObject, IJalnetiaDeviceDescription description)
        {
            // The null check comes first, so DeviceInstanceId is only read from a present
            // description.
            if (description == null)
            {
                return WriteError(functionName, string.Format("{0} is null", testedObject));
            }

            if (string.IsNullOrEmpty(description.DeviceInstanceId))
            {
                return WriteError(functionName, string.Format("{0}.DeviceInstanceId is null or empty", testedObject));
            }

            return true;
        }

        private static bool IsCorrectProfileApn(string functionName, string testedObject, string profileApn)
        {
            // Only null and "" fail; a whitespace-only APN such as " " passes.
            if (string.IsNullOrEmpty(profileApn))
            {
                return WriteError(functionName, string.Format("{0} is null or empty", testedObject));
            }

            return true;
        }

        /// <summary>
        /// Always returns false, so callers can write return WriteError(...) directly.
        /// </summary>
        private static bool WriteError(string functionName, string message)
        {
            // The function name is prefixed here and the SDK prefix in LogJalnetiaSdkError, for
            // example "JALNETIA SDK error: IsCorrectStrength: strength is not in range [0;31] or
            // 99".
            LogJalnetiaSdkError(string.Format("{0}: {1}", functionName, message));
            return false;
        }
    }
}
