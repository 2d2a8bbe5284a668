/*
 * Describes one device from the Windows registry through its instance subkey under
 * CurrentControlSet\Enum and its driver subkey under Control\Class, whose parent keys are opened
 * once in the static constructor. CreateDeviceInterface reads the description, service, driver
 * date, version and INF path, and returns null instead of throwing when any of them is missing.
 * CreateVirtualDeviceInterface builds an instance with the id VIRTUAL, null keys and empty
 * strings. ComPort and CompositeDevice wrap an existing instance through the protected copy
 * constructor.
 */
using System;
using System.Diagnostics;
using System.Security.Permissions;
using Microsoft.Win32;
using Galrotro.DeviceAccess.Contracts;



namespace Galrotro.DeviceAccess.Internals.MasterDeviceManager
{
	internal class DeviceInterface : IL1DeviceInterface
	{
		#region Constants

		/// <summary>
		/// The DriverDateData value must be exactly this many bytes, the size of one Int64.
		/// </summary>
		private const Int32 DriverDateDataLength = 8;
		/// <summary>
		/// Added after converting the ticks, so a tick count of zero lands in year 1601 instead of
		/// year 1.
		/// </summary>
		private const Int32 DriverDateInitialYears = 1600;

		#endregion

		#region Public

		public String InstanceId { get; private set; }

		public String Description { get; private set; }

		public String Service { get; private set; }

		public String DriverDate { get; private set; }

		public String DriverVersion { get; private set; }

		public String InfPath { get; private set; }

		#endregion

		#region Internals

		protected static RegistryKey CurrentControlSetKey { get; private set; }

		protected static RegistryKey EnumKey { get; set; }

		protected static RegistryKey ControlClassKey { get; set; }

		internal RegistryKey DeviceKey { get; private set; }

		internal RegistryKey DriverKey { get; private set; }

		#endregion

		#region Factories

		/// <summary>
		/// A null id throws before the try block and so reaches the caller; every other failure,
		/// such as a missing subkey making OpenSubKey return null, is logged and returns null.
		/// </summary>
		internal static DeviceInterface CreateDeviceInterface(String instanceId)
		{
			if (instanceId == null)
			{
				throw new ArgumentNullException("instanceId");
			}
			try
			{
				// The Driver value of the instance key names the driver's subkey under
				// Control\Class.
				RegistryKey deviceKey = DeviceInterface.EnumKey.OpenSubKey(instanceId);
				String driverValue = deviceKey.GetValue("Driver") as String;
				RegistryKey driverKey = DeviceInterface.ControlClassKey.OpenSubKey(driverValue);

				String description = driverKey.GetValue("DriverDesc") as String;
				String service = deviceKey.GetValue("Service") as String;
				Byte[] date = driverKey.GetValue("DriverDateData") as Byte[];
				String driverVersion = driverKey.GetValue("DriverVersion") as String;
				String infPath = driverKey.GetValue("InfPath") as String;

				// All five values must be present, and the date must be exactly 8 bytes, or the
				// device is rejected with a warning.
				if (description == null || service == null || date == null || date.Length != DeviceInterface.DriverDateDataLength ||
					driverVersion == null || infPath == null)
				{
					LogMessage(TraceLevel.Warning, "device instance ID ({0}) is wrong", instanceId);
					return null;
				}
				Int64 time = 0L;
				// Builds a little-endian Int64 from the bytes: date[7] is taken first and ends up
				// most significant. For example, date[0]=1, date[1]=2 and the rest 0 give 2 at
				// i=1, then 2*256+1=513 at i=0.
				for (Int32 i = DriverDateDataLength - 1; i >= 0; i--)
				{
					time *= 256L;
					time += date[i];
				}
				// The count is read as 100-nanosecond ticks; a count beyond DateTime's range
				// throws, is caught below and yields null.
				DateTime dateTime = new DateTime(time);
				dateTime = dateTime.AddYears(DriverDateInitialYears);
				// Formatted month-day-year without zero padding.
				String driverDate = String.Format("{0}-{1}-{2}", dateTime.Month.ToString(), dateTime.Day.ToString(), dateTime.Year.ToString());

				LogMessage(TraceLevel.Info, "INSTANCE=[Id={0};Name={1};Service={2};DriverDate={3};DriverVersion={4};Inf={5}]", 
					instanceId, description, service, driverDate, driverVersion, infPath);
				
				return new DeviceInterface(deviceKey, driverKey, instanceId, description, service, driverDate, driverVersion, infPath);
			}
			catch (Exception ex)
			{
				LogException(ex);
				return null;
			}
		}

		/// <summary>
		/// Opens no registry keys, so DeviceKey and DriverKey are null on the result.
		/// </summary>
		internal static DeviceInterface CreateVirtualDeviceInterface()
		{
			try
			{
				RegistryKey deviceKey = null;
				String description = String.Empty;
				RegistryKey driverKey = null;
				String service = String.Empty;
				String driverDate = String.Empty;
				String driverVersion = String.Empty;
				String infPath = String.Empty;
				
				LogMessage(TraceLevel.Info, "INSTANCE=[Id={0};Name={1};Service={2};DriverDate={3};DriverVersion={4};Inf={5}]", 
					"VIRTUAL", description, service, driverDate, driverVersion, infPath);
				return new DeviceInterface(deviceKey, driverKey, "VIRTUAL", description, service, driverDate, driverVersion, infPath);
			}
			catch (Exception ex)
			{
				LogException(ex);
				return null;
			}
		}
		#endregion

		#region Helpers

		protected static void LogMessage(TraceLevel level, String lyric)
		{
			MasterDeviceManager.LogMessage(level, lyric);
		}

		protected static void LogMessage(TraceLevel level, String lyric, params Object[] args)
		{
			MasterDeviceManager.LogMessage(level, lyric, args);
		}

		protected static void LogException(Exception ex)
		{
			MasterDeviceManager.LogException(ex);
		}

		#endregion

		/// <summary>
		/// Copies every property from an existing instance, including its RegistryKey references;
		/// no key is reopened.
		/// </summary>
		protected DeviceInterface(DeviceInterface deviceInterface)
			: this(deviceInterface.DeviceKey, deviceInterface.DriverKey, deviceInterface.InstanceId, deviceInterface.Description,
				deviceInterface.Service, deviceInterface.DriverDate, deviceInterface.DriverVersion, deviceInterface.InfPath)
		{
		}

		private DeviceInterface(RegistryKey deviceKey, RegistryKey driverKey, String instanceId, String description, String service, String driverDate, String driverVersion, String infPath)
		{
			this.DeviceKey = deviceKey;
			this.DriverKey = driverKey;
			this.InstanceId = instanceId;
			this.Description = description;
			this.Service = service;
			this.DriverDate = driverDate;
			this.DriverVersion = driverVersion;
			this.InfPath = infPath;
		}

        /// <summary>
        /// Static constructor of the DeviceInterface class.
        /// Initializes the "CurrentControlSetKey", "EnumKey" and "ControlClassKey" members.
        /// </summary>
        static DeviceInterface()
        {
            // If opening fails, the keys stay null, and every later CreateDeviceInterface call
            // then fails inside its try and returns null.
            try
            {
                DeviceInterface.CurrentControlSetKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet");
                DeviceInterface.EnumKey = DeviceInterface.CurrentControlSetKey.OpenSubKey("Enum");
                DeviceInterface.ControlClassKey = DeviceInterface.CurrentControlSetKey.OpenSubKey(@"Control\Class");
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }
	}
}
