/*
 * Keeps process-wide mobile device and SDK state in internal static fields. Each field has a
 * setter that does nothing when the value is unchanged; otherwise it logs the old and new value at
 * Info level and then assigns. Several setters return true only on an actual change, so callers
 * can react to transitions. Two flags are derived rather than set: UpdateDeviceIsActive reads
 * deviceStatus, so it belongs after SetDeviceStatus. UpdateEnablingOrDisablingDeviceIsAllowed
 * reads deviceIsActive, so it gives a consistent result only after UpdateDeviceIsActive has run
 * for the latest status.
 */
using System;
using System.Diagnostics;

using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Contracts.Add;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
	static class SdkAndDeviceCoreVariables
	{
		/// <summary>
		/// The logger is created once when the type initializes, tagged "MOBILE", and every setter
		/// writes to it through LogChange.
		/// </summary>
		static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MobileCore, "MOBILE");

		/// <summary>
		/// Composite format whose placeholders take the field name, the old value and the new
		/// value. For example, a status change logs "SdkAndDeviceCoreVariables.deviceStatus is
		/// changed: Unknown -&gt; Ready".
		/// </summary>
		private const string SomethingIsChanged = "SdkAndDeviceCoreVariables.{0} is changed: {1} -> {2}";

		#region Methods

		/// <summary>
		/// Every caller invokes this only after finding a difference, so each logged line marks a
		/// real transition and repeated identical sets produce no output.
		/// </summary>
		private static void LogChange(TraceLevel logLevel, string changeName, string oldValue, string newValue)
		{
			logger.Log(logLevel, SomethingIsChanged, changeName, oldValue, newValue);
		}

		static internal void SetUniqueId(Guid newValue)
		{
			// Guid equality compares the value, so setting the same id again is a silent no-op.
			if (uniqueId == newValue)
			{
				return;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "uniqueId", uniqueId.ToString(), newValue.ToString());

				uniqueId = newValue;
			}
		}

		/// <summary>
		/// Returns true only when the flag actually flipped, and false when newValue equals the
		/// stored value.
		/// </summary>
		static internal bool SetDeviceExists(bool newValue)
		{
			if (deviceExists == newValue)
			{
				return false;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "deviceExists", deviceExists.ToString(), newValue.ToString());

				deviceExists = newValue;

				return true;
			}
		}

		static internal void SetDeviceModel(string newValue)
		{
			// String == compares contents, so equal text from another instance counts as no
			// change. A null value differs from the initial empty string, so it is logged and
			// stored.
			if (deviceModel == newValue)
			{
				return;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "deviceModel", deviceModel, newValue);

				deviceModel = newValue;
			}
		}

		static internal void SetElevatedRightsForConnecting(bool newValue)
		{
			if (elevatedRightsForConnecting == newValue)
			{
				return;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "elevatedRightsForConnecting", elevatedRightsForConnecting.ToString(), newValue.ToString());

				elevatedRightsForConnecting = newValue;
			}
		}

		static internal void SetElevatedRightsForEnteringPuk(bool newValue)
		{
			if (elevatedRightsForEnteringPuk == newValue)
			{
				return;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "elevatedRightsForEnteringPuk", elevatedRightsForEnteringPuk.ToString(), newValue.ToString());

				elevatedRightsForEnteringPuk = newValue;
			}
		}

		static internal void SetDeviceInstanceId(string newValue)
		{
			if (deviceInstanceId == newValue)
			{
				return;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "deviceInstanceId", deviceInstanceId, newValue);

				deviceInstanceId = newValue;
			}
		}

		static internal void SetDeviceImei(string newValue)
		{
			if (deviceImei == newValue)
			{
				return;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "deviceImei", deviceImei, newValue);

				deviceImei = newValue;
			}
		}

		static internal void SetDeviceManufacturer(string newValue)
		{
			if (deviceManufacturer == newValue)
			{
				return;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "deviceManufacturer", deviceManufacturer, newValue);

				deviceManufacturer = newValue;
			}
		}

		static internal void SetDeviceFirmwareVersion(string newValue)
		{
			if (deviceFirmwareVersion == newValue)
			{
				return;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "deviceFirmwareVersion", deviceFirmwareVersion, newValue);

				deviceFirmwareVersion = newValue;
			}
		}

		static internal void SetDeviceDriverVersion(string newValue)
		{
			if (deviceDriverVersion == newValue)
			{
				return;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "deviceDriverVersion", deviceDriverVersion, newValue);

				deviceDriverVersion = newValue;
			}
		}

		/// <summary>
		/// Returns true only on a real status transition, which tells the caller whether the
		/// derived flags need recomputing.
		/// </summary>
		static internal bool SetDeviceStatus(L1DeviceStatus newValue)
		{
			if (deviceStatus == newValue)
			{
				return false;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "deviceStatus", deviceStatus.ToString(), newValue.ToString());

				deviceStatus = newValue;

				return true;
			}
		}

		/// <summary>
		/// Derives activity from deviceStatus: Ready or ReadyForCharging yields true, and any other
		/// status, including the initial Unknown, yields false. Returns true only if the derived
		/// flag changed. For example, moving from Ready to ReadyForCharging keeps it true, logs
		/// nothing and returns false.
		/// </summary>
		static internal bool UpdateDeviceIsActive()
		{
			bool newValue;

			if
				(
					deviceStatus == L1DeviceStatus.Ready
					||
					deviceStatus == L1DeviceStatus.ReadyForCharging
				)
			{
				newValue = true;
			}
			else
			{
				newValue = false;
			}

			if (deviceIsActive == newValue)
			{
				return false;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "deviceIsActive", deviceIsActive.ToString(), newValue.ToString());

				deviceIsActive = newValue;

				return true;
			}
		}

		/// <summary>
		/// Allows enabling or disabling when the device is active or merely Connected. For example,
		/// status Connected with deviceIsActive false yields true. Unlike UpdateDeviceIsActive, it
		/// does not report whether the flag changed.
		/// </summary>
		static internal void UpdateEnablingOrDisablingDeviceIsAllowed()
		{
			bool newValue;

			if
				(
					deviceIsActive == true
					||
					deviceStatus == L1DeviceStatus.Connected
				)
			{
				newValue = true;
			}
			else
			{
				newValue = false;
			}

			if (enablingOrDisablingDeviceIsAllowed == newValue)
			{
				return;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "enablingOrDisablingDeviceIsAllowed", enablingOrDisablingDeviceIsAllowed.ToString(), newValue.ToString());

				enablingOrDisablingDeviceIsAllowed = newValue;
			}
		}

		/// <summary>
		/// The true or false result lets the caller tell whether the enabling phase has just
		/// started or just ended, versus a repeated call.
		/// </summary>
		static internal bool SetDeviceIsBeingEnabled(bool newValue)
		{
			if (deviceIsBeingEnabled == newValue)
			{
				return false;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "deviceIsBeingEnabled", deviceIsBeingEnabled.ToString(), newValue.ToString());

				deviceIsBeingEnabled = newValue;

				return true;
			}
		}

		static internal bool SetDeviceIsBeingDisabled(bool newValue)
		{
			if (deviceIsBeingDisabled == newValue)
			{
				return false;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "deviceIsBeingDisabled", deviceIsBeingDisabled.ToString(), newValue.ToString());

				deviceIsBeingDisabled = newValue;

				return true;
			}
		}

		static internal void SetNotifyAboutEnablingOrDisablingFinished(bool newValue)
		{
			if (notifyAboutEnablingOrDisablingFinished == newValue)
			{
				return;
			}
			else
			{
				TraceLevel logLevel = TraceLevel.Info;

				LogChange(logLevel, "notifyAboutEnablingOrDisablingFinished", notifyAboutEnablingOrDisablingFinished.ToString(), newValue.ToString());

				notifyAboutEnablingOrDisablingFinished = newValue;
			}
		}
		#endregion

		#region "Variables"
		/// <summary>
		/// These fields are internal, so other code can assign them directly; doing so skips the
		/// change check and the logging that the setters provide.
		/// </summary>
		internal static Guid uniqueId = Guid.Empty;
		internal static bool deviceExists = false;
		internal static string deviceModel = string.Empty;
		internal static bool elevatedRightsForConnecting = false;
		internal static bool elevatedRightsForEnteringPuk = false;
		internal static string deviceInstanceId = string.Empty;
		internal static string deviceImei = string.Empty;
		internal static string deviceManufacturer = string.Empty;
		internal static string deviceFirmwareVersion = string.Empty;
		internal static string deviceDriverVersion = string.Empty;
		/// <summary>
		/// Starts at Unknown, which agrees with deviceIsActive starting false, since
		/// UpdateDeviceIsActive would also give false for Unknown.
		/// </summary>
		internal static L1DeviceStatus deviceStatus = L1DeviceStatus.Unknown;
		internal static bool deviceIsActive = false;
		/// <summary>
		/// Its initial false matches what UpdateEnablingOrDisablingDeviceIsAllowed computes for an
		/// inactive device with Unknown status.
		/// </summary>
		internal static bool enablingOrDisablingDeviceIsAllowed = false;
		internal static bool deviceIsBeingEnabled = false;
		internal static bool deviceIsBeingDisabled = false;
		internal static bool notifyAboutEnablingOrDisablingFinished = false;
		#endregion
	}
}
