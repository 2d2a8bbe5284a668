/*
 * Validates callback data before it is passed on: each method either returns true to accept, or
 * logs an error through Logger and returns false. Lists are scanned in order and the scan stops at
 * the first bad element, so only that element is reported. Most scalar checks accept any value.
 * The real rules are null checks on lists and items, non-empty DeviceInstanceId, PduString and
 * Apn, an integer CarrierId, and ranges for PIN attempts, PUK attempts and signal strength. A
 * failing check writes through Logger, so Logger.SetLogger must have run first or that write
 * throws.
 */
using System;
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;
using CommonObjects.Level0;

namespace CommonObjects.Level1
{
	internal static class CallbackParameterChecker
	{
		internal static Boolean IsCorrectRequestResult(IJalnetiaRequestResult result)
		{
			if (result == null)
			{
				return WriteError("IsCorrectRequestResult", "result is null");
			}

			return true;
		}
		
		/// <summary>
		/// A null device passes, unlike a null request result or a null list. A device that is
		/// present must have a non-null description with a non-empty DeviceInstanceId.
		/// </summary>
		internal static Boolean IsCorrectDevice(IJalnetiaDevice device)
		{
			if (device == null)
			{
				return true;
			}

			const String FunctionName = "IsCorrectDevice";
			const String TestedObject = "device.Description";
			return IsCorrectDeviceDescription(FunctionName, TestedObject, device.Description);
		}
		
		internal static Boolean IsCorrectDeviceDescriptionList(IList<IJalnetiaDeviceDescription> deviceList)
		{
			const String FunctionName = "IsCorrectDeviceDescriptionList";

			if (deviceList == null)
			{
				return WriteError(FunctionName, "deviceList is null");
			}

			// Stops at the first failing element, so one call logs at most one error. For example,
			// nulls at indexes 1 and 3 report only "deviceList[1] is null".
			for (Int32 i = 0; i < deviceList.Count; i++)
			{
				String testedObject = String.Format("deviceList[{0}]", i);
				Boolean isCorrectDeviceDescription = IsCorrectDeviceDescription(FunctionName, testedObject, deviceList[i]);

				if (!isCorrectDeviceDescription)
				{
					return isCorrectDeviceDescription;
				}
			}

			return true;
		}
		
		internal static Boolean IsCorrectNetworkDescriptionList(IList<IJalnetiaNetworkDescription> networkList)
		{
			const String FunctionName = "IsCorrectNetworkDescriptionList";

			if (networkList == null)
			{
				return WriteError(FunctionName, "networkList is null");
			}

			for (Int32 i = 0; i < networkList.Count; i++)
			{
				if (networkList[i] == null)
				{
					return WriteError(FunctionName, String.Format("networkList[{0}] is null", i));
				}

				// TryParse with default settings needs a value that fits Int32. "12345" passes,
				// while null, "12a" and "3000000000" (which overflows) fail.
				String carrierId = networkList[i].CarrierId;
				Int32 carrierIdInt;
				Boolean isValidCarrierId = Int32.TryParse(carrierId, out carrierIdInt);

				if (!isValidCarrierId)
				{
					return WriteError(FunctionName, String.Format("networkList[{0}].CarrierId ({1}) is not integer", i, carrierId));
				}
			}

			return true;
		}
		
		/// <summary>
		/// Accepts every value, as do the other one-line checks in this class.
		/// </summary>
		internal static Boolean IsCorrectRatPreference(JalnetiaRadioAccessPreference ratPreference)
		{
			return true;
		}
		
		internal static Boolean AreCorrectTicks(Int64 ticks)
		{
			return true;
		}
		
		internal static Boolean IsCorrectState(JalnetiaConnectionState state)
		{
			return true;
		}
		
		internal static Boolean IsCorrectAtResponse(String response)
		{
			return true;
		}
		
		internal static Boolean IsCorrectUssdResponse(String response)
		{
			return true;
		}
		
		/// <summary>
		/// Accepts -1 as well as 0 to 3, so -1 through 3 pass and 4 or -2 fail.
		/// </summary>
		internal static Boolean AreCorrectPinAttempts(Int32 attempts)
		{
			if ((attempts < -1) || (attempts > 3))
			{
				return WriteError("AreCorrectPinAttempts", "attempts are not in range [-1;3]");
			}

			return true;
		}
		
		/// <summary>
		/// Same shape as the PIN check with a wider top: -1 through 10 pass, and 11 fails.
		/// </summary>
		internal static Boolean AreCorrectPukAttempts(Int32 attempts)
		{
			if ((attempts < -1) || (attempts > 10))
			{
				return WriteError("AreCorrectPukAttempts", "attempts are not in range [-1;10]");
			}

			return true;
		}
		
		internal static Boolean IsCorrectStatus(JalnetiaSimStatus status)
		{
			return true;
		}
		
		internal static Boolean IsCorrectIncomingSmsList(IList<IJalnetiaIncomingSms> smsList)
		{
			const String FunctionName = "IsCorrectIncomingSmsList";

			if (smsList == null)
			{
				return WriteError(FunctionName, "smsList is null");
			}

			for (Int32 i = 0; i < smsList.Count; i++)
			{
				if (smsList[i] == null)
				{
					return WriteError(FunctionName, String.Format("smsList[{0}] is null", i));
				}

				// IsNullOrEmpty lets a whitespace-only PDU string through; only null or "" is
				// rejected.
				if (String.IsNullOrEmpty(smsList[i].PduString))
				{
					return WriteError(FunctionName, String.Format("smsList[{0}].PduString is null or empty", i));
				}
			}

			return true;
		}
		
		internal static Boolean IsCorrectAddress(String address)
		{
			return true;
		}
		
		internal static Boolean IsCorrectStatus(JalnetiaSmsStatus status)
		{
			return true;
		}
		
		internal static Boolean IsCorrectStorage(JalnetiaSmsStorage storage)
		{
			return true;
		}
		
		/// <summary>
		/// Only null entries are rejected; entries with empty names or numbers pass.
		/// </summary>
		internal static Boolean IsCorrectPhonebookEntryList(IList<IJalnetiaPhonebookEntry> entryList)
		{
			const String FunctionName = "IsCorrectPhonebookEntryList";

			if (entryList == null)
			{
				return WriteError(FunctionName, "entryList is null");
			}

			for (Int32 i = 0; i < entryList.Count; i++)
			{
				if (entryList[i] == null)
				{
					return WriteError(FunctionName, String.Format("entryList[{0}] is null", i));
				}
			}

			return true;
		}
		
		internal static Boolean AreCorrectUploadedBytes(UInt64 bytes)
		{
			return true;
		}
		
		internal static Boolean AreCorrectDownloadedBytes(UInt64 bytes)
		{
			return true;
		}
		
		internal static Boolean IsCorrectNetwork(IJalnetiaNetwork network)
		{
			return true;
		}
		
		internal static Boolean IsCorrectStatus(JalnetiaNetworkRegistrationStatus status)
		{
			return true;
		}
		
		internal static Boolean IsCorrectStatus(JalnetiaDeviceStatus status)
		{
			return true;
		}
		
		internal static Boolean IsCorrectPhonebook(IJalnetiaPhonebook phonebook)
		{
			return true;
		}
		
		internal static Boolean IsCorrectSim(IJalnetiaSim sim)
		{
			return true;
		}
		
		internal static Boolean IsCorrectPosition(IJalnetiaPosition position)
		{
			return true;
		}
		
		internal static Boolean IsCorrectState(JalnetiaGpsState state)
		{
			return true;
		}
		
		internal static Boolean IsCorrectNetRegistrationData(IJalnetiaNetRegistrationData netRegistrationData)
		{
			return true;
		}
		
		internal static Boolean IsCorrectRat(JalnetiaRadioAccessTechnology rat)
		{
			return true;
		}

		internal static Boolean IsCorrectStrength(Int32 strength)
		{
			// Accepts 0 to 31 and exactly 99. For example, 31 and 99 pass, while 32, 98 and -1
			// fail.
			if ((strength < 0) || ((strength > 31) && (strength != 99)))
			{
				return WriteError("IsCorrectStrength", "strength is not in range [0;31] or 99");
			}

			return true;
		}
		
		internal static Boolean IsCorrectRoaming(Boolean roaming)
		{
			return true;
		}
		
		/// <summary>
		/// Each profile must be non-null with a non-empty Apn. The error names the element, e.g.
		/// "profileList[2].Apn is null or empty".
		/// </summary>
		internal static Boolean IsCorrectProfileList(IList<IJalnetiaProfile> profileList)
		{
			const String FunctionName = "IsCorrectProfileList";

			if (profileList == null)
			{
				return WriteError(FunctionName, "profileList is null");
			}

			for (Int32 i = 0; i < profileList.Count; i++)
			{
				String profileString = String.Format("profileList[{0}]", i);

				if (profileList[i] == null)
				{
					return WriteError(FunctionName, String.Format("{0} is null", profileString));
				}

				Boolean isCorrectProfileApn = IsCorrectProfileApn(FunctionName, String.Format("{0}.Apn", profileString), profileList[i].Apn);

				if (!isCorrectProfileApn)
				{
					return isCorrectProfileApn;
				}
			}

			return true;
		}
		
		/// <summary>
		/// A null profile passes, as a null device does; a profile that is present must carry a
		/// non-empty Apn.
		/// </summary>
		internal static Boolean IsCorrectProfile(IJalnetiaProfile profile)
		{
			if (profile == null)
			{
				return true;
			}

			const String FunctionName = "IsCorrectProfile";
			const String TestedObject = "profile.Apn";
			return IsCorrectProfileApn(FunctionName, TestedObject, profile.Apn);
		}
		
		/// <summary>
		/// Shared by the single-device and list checks. testedObject only shapes the logged text,
		/// such as "deviceList[0].DeviceInstanceId is null or empty".
		/// </summary>
		private static Boolean IsCorrectDeviceDescription(String functionName, String testedObject, IJalnetiaDeviceDescription description)
		{
			String detailedMessage;

			if (description == null)
			{
				detailedMessage = String.Format("{0} is null", testedObject);
				return WriteError(functionName, detailedMessage);
			}

			if (String.IsNullOrEmpty(description.DeviceInstanceId))
			{
				detailedMessage = String.Format("{0}.DeviceInstanceId is null or empty", testedObject);
				return WriteError(functionName, detailedMessage);
			}

			return true;
		}

		private static Boolean IsCorrectProfileApn(String functionName, String testedObject, String profileApn)
		{
			if (String.IsNullOrEmpty(profileApn))
			{
				String message = String.Format("{0} is null or empty", testedObject);
				return WriteError(functionName, message);
			}

			return true;
		}

		/// <summary>
		/// Always returns false, so a caller can log and reject in one return statement. The
		/// function name prefixes the message, e.g. "IsCorrectStrength: strength is not in range
		/// [0;31] or 99".
		/// </summary>
		private static Boolean WriteError(String functionName, String message)
		{
			Logger.LogError(String.Format("{0}: {1}", functionName, message));
			return false;
		}
	}
}
