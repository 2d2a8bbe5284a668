/*
 * Reads a device's driver details from the registry under HKLM\SYSTEM\CurrentControlSet. The
 * static constructor opens the Enum and Control\Class keys once for the process.
 * CreateDeviceInterface follows an instance's Driver value from its Enum entry to its class key
 * and copies five strings into an object whose properties are set only at construction. Failures
 * are logged rather than thrown, so callers must expect a null result. Derived types can duplicate
 * an instance through the protected copy constructor.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using Galrotro.DeviceAccess.Contracts;


namespace Galrotro.DeviceAccess.Internals
{
	internal class DeviceInterface : IDeviceInterface
	{
		public string InstanceId { get; private set; }
		public string Description { get; private set; }
		public string Service { get; private set; }
		public string DriverDate { get; private set; }
		public string DriverVersion { get; private set; }
		public string InfPath { get; private set; }

		protected static RegistryKey CurrentControlSetKey { get; private set; }
		protected static RegistryKey EnumKey { get; set; }
		protected static RegistryKey ControlClassKey { get; set; }
		internal RegistryKey DriverKey { get; private set; }

		/// <summary>
		/// Exceptions here are only logged, so if opening fails EnumKey or ControlClassKey stays
		/// null and every later CreateDeviceInterface call fails inside its try and returns null.
		/// </summary>
		static DeviceInterface()
		{
			try {
				CurrentControlSetKey =
				  Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet");
				EnumKey =
				  CurrentControlSetKey.OpenSubKey("Enum");
				ControlClassKey =
				  CurrentControlSetKey.OpenSubKey(@"Control\Class");
			}
			catch (Exception e) {
				LogException(e);
			}
		}
		/// <summary>
		/// Only a null argument escapes as an exception; any other failure returns null. For
		/// example, an unknown instance ID makes OpenSubKey return null, the next GetValue throws,
		/// and the catch logs it and returns null.
		/// </summary>
		internal static DeviceInterface CreateDeviceInterface(string instanceId)
		{
			if (instanceId == null)
				throw new ArgumentNullException("instanceId");

			try {
				// enumerate
				RegistryKey deviceEnumKey = EnumKey.OpenSubKey(instanceId);
				// The Driver value names the subkey under Control\Class that holds this device's
				// driver details.
				string driverKeyName = deviceEnumKey.GetValue("Driver") as string;

				// class
				RegistryKey driverKey = ControlClassKey.OpenSubKey(driverKeyName);
				string driverDesc = driverKey.GetValue("DriverDesc") as string;
				// Service is the one value read from the Enum entry rather than the class key.
				string service = deviceEnumKey.GetValue("Service") as string;
				string driverDate = driverKey.GetValue("DriverDate") as string;
				string driverVersion = driverKey.GetValue("DriverVersion") as string;
				string infPath = driverKey.GetValue("InfPath") as string;

				// All five values are required; one missing value rejects the whole instance ID.
				if (driverDesc == null || service == null || driverDate == null || driverVersion == null || infPath == null) {
					LogMessage(TraceLevel.Warning, "DI: instance ID ({0}) is wrong", instanceId);
					return null;
				}

				LogMessage(TraceLevel.Info, "DI: created (id={0};name={1};service={2})", instanceId, driverDesc, service);
				return new DeviceInterface(driverKey, instanceId, driverDesc, service, driverDate, driverVersion, infPath);
			}
			catch (Exception e) {
				LogException(e);
				return null;
			}
		}
		/// <summary>
		/// The new instance keeps the same DriverKey object as the source, so both refer to one
		/// open registry key.
		/// </summary>
		protected DeviceInterface(DeviceInterface deviceInterface) : this(deviceInterface.DriverKey, deviceInterface.InstanceId, deviceInterface.Description, deviceInterface.Service, deviceInterface.DriverDate, deviceInterface.DriverVersion, deviceInterface.InfPath)
		{ }
		private DeviceInterface(RegistryKey driverKey, string instanceId, string description, string service, string driverDate, string driverVersion, string infPath)
		{
			DriverKey = driverKey;

			InstanceId = instanceId;
			Description = description;
			Service = service;
			DriverDate = driverDate;
			DriverVersion = driverVersion;
			InfPath = infPath;
		}

		protected static void LogMessage(TraceLevel level, string message)
		{
			DeviceAccessLogger.LogMessage(level, message);
		}
		protected static void LogMessage(TraceLevel level, string format, params object[] args)
		{
			DeviceAccessLogger.LogMessage(level, format, args);
		}
		protected static void LogException(Exception ex)
		{
			DeviceAccessLogger.LogException(ex);
		}
	}
}
