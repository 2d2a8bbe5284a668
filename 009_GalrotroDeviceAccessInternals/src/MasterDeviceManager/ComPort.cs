/*
 * Wraps a device interface that is a serial port, adding the port name read from the device's
 * registry subkey.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using Galrotro.DeviceAccess.Contracts;


namespace Galrotro.DeviceAccess.Internals.MasterDeviceManager
{
	internal class ComPort : DeviceInterface, IL1ComPort
	{
		#region Public

		public String PortName { get; internal set; }

		#endregion

		#region Internals

		internal RegistryKey DeviceParametersKey { get; private set; }

		#endregion

		#region Factories

		/// <summary>
		/// Builds the base device interface first, then reads PortName from its Device Parameters
		/// subkey. A missing subkey throws on the null key and is caught, while a missing or
		/// non-string value logs a warning; both cases return null.
		/// </summary>
		internal static ComPort CreateComPort(String instanceId)
		{
			try
			{
				DeviceInterface deviceInterface = DeviceInterface.CreateDeviceInterface(instanceId);
				if (deviceInterface == null)
				{
					return null;
				}

				RegistryKey deviceParametersKey = deviceInterface.DeviceKey.OpenSubKey("Device Parameters");
				String portName = deviceParametersKey.GetValue("PortName") as String;
				if (portName == null)
				{
					LogMessage(TraceLevel.Warning, "device instance ID ({0}) points to no port name", instanceId);
					return null;
				}
				LogMessage(TraceLevel.Info, "COM=[PortName={0}]", portName);

				ComPort comPort = new ComPort(deviceInterface, portName, deviceParametersKey);
				return comPort;
			}
			catch (Exception ex)
			{
				LogException(ex);
				return null;
			}
		}

		#endregion

		#region Internals

		/// <summary>
		/// Copy constructor for derived types: reuses the base data, port name and parameter key of
		/// an existing port.
		/// </summary>
		protected ComPort(ComPort comPort)
			: this(comPort, comPort.PortName, comPort.DeviceParametersKey)
		{
		}

		private ComPort(DeviceInterface deviceInterface, String portName, RegistryKey deviceParametersKey)
			: base(deviceInterface)
		{
			this.PortName = portName;
			this.DeviceParametersKey = deviceParametersKey;
		}

		#endregion
	}
}
