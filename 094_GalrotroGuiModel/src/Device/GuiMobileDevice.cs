using System;
using System.Diagnostics;
using System.Text;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.Gui.Model.Device
{
	/// <summary>
	/// Wraps the IGuiMobileDevice from core, to expose only the properties needed.
	/// </summary>
	internal class GuiMobileDevice : IGuiMobileDevice
	{
		// Instance of logger used to log data
		private readonly Logger logger;
		/// <summary>
		/// Replaced by Update, so every forwarding property reflects the most recent core device.
		/// </summary>
		private IGuiMobileDevice device;

		/// <summary>
		/// Gets the device name.
		/// </summary>
		public string Name
		{
			get { return device.Name; }
		}
		
		/// <summary>
		/// Gets a value indicating whether this device is the current one or not.
		/// </summary>
		public bool IsCurrent
		{
			get { return device.IsCurrent; }
		}

		/// <summary>
		/// Gets a value indicating whether this device is currently in use or not.
		/// </summary>
		public bool IsActive
		{
			get { return device.IsActive; }
		}

		public PreferredWanConnection SupportedConnectionPreferences
		{
			get { return device.SupportedConnectionPreferences; }
		}

		public Guid Id
		{
			get { return device.Id; }
		}

		/// <summary>
		/// Unlike the other properties this is a local copy, taken at construction, which Update
		/// does not refresh; only SetPreferredConnection changes it afterwards.
		/// </summary>
		public PreferredWanConnection PreferredConnection { get; private set; }

		public bool DeviceIsGreyedOut
		{
			get { return device.DeviceIsGreyedOut; }
		}

		public GuiMobileDeviceType DeviceType
		{
			get { return device.DeviceType; }
		}

		public bool DeviceHasSettings
		{
			get { return device.DeviceHasSettings; }
		}

		public bool DeviceIsEnabled
		{
			get { return device.DeviceIsEnabled; }
		}

		public bool SoftwareEnablingOrDisablingDeviceIsAllowed
		{
			get { return device.SoftwareEnablingOrDisablingDeviceIsAllowed; }
		}

		internal void SetPreferredConnection(PreferredWanConnection value)
		{
			PreferredConnection = value;

			logger.Log(TraceLevel.Info, "Device {0}: PreferredConnection is changed in GUI to: {1}", Name, PreferredConnection);
		}

		internal void Update(IGuiMobileDevice mobileDevice)
		{
			// The tracer takes the name of the device being replaced, before the swap.
			using (new Tracer(Name))
			{
				device = mobileDevice;
			}
		}

		internal GuiMobileDevice(IGuiMobileDevice coreDevice)
		{
			// The null check comes first, because every forwarding property dereferences the
			// wrapped device.
			if (coreDevice == null)
			{
				throw new ArgumentNullException("coreDevice");
			}

			device = coreDevice;

			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);

			PreferredConnection = coreDevice.PreferredConnection;
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder("[Name=");
			// Produces output like
			// [Name=X;IsCurrent=True;DeviceIsGreyedOut=False;DeviceIsEnabled=True;SoftwareEnablingOrDisablingDeviceIsAllowed=True].
			builder.AppendFormat("{0};IsCurrent={1};DeviceIsGreyedOut={2};DeviceIsEnabled=", Name, IsCurrent.ToString(), DeviceIsGreyedOut.ToString());
			builder.AppendFormat("{0};SoftwareEnablingOrDisablingDeviceIsAllowed={1}]", DeviceIsEnabled.ToString(), SoftwareEnablingOrDisablingDeviceIsAllowed.ToString());
			return builder.ToString();
		}
	}
}
