/*
 * Represents a composite device with manufacturer and reference strings and a list of child device
 * interfaces, which callers read through GetChildren.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.DeviceAccess.Contracts;


namespace Galrotro.DeviceAccess.Internals.MasterDeviceManager
{
	internal class CompositeDevice : DeviceInterface, IL1CompositeDevice
	{
		#region Public

		public String Manufacturer { get; private set; }

		public String Reference { get; private set; }

		public Boolean IsMbnDevice { get; internal set; }

		#endregion

		#region Members

		#region Riversides

		/// <summary>
		/// Starts empty in the constructor; this class only reads it, through GetChildren.
		/// </summary>
		internal List<IL1DeviceInterface> Children { get; private set; }

		#endregion

		#endregion

		#region ICompositeDevice

		/// <summary>
		/// Replaces the caller's list contents with the current children, so a reused list never
		/// keeps entries from an earlier call; a null list throws ArgumentNullException.
		/// </summary>
		public void GetChildren(IList<IL1DeviceInterface> deviceInterfaces)
		{
			if (deviceInterfaces == null)
			{
				throw new ArgumentNullException("deviceInterfaces");
			}
			deviceInterfaces.Clear();
			foreach (IL1DeviceInterface deviceInterface in this.Children)
			{
				deviceInterfaces.Add(deviceInterface);
			}
		}

		#endregion

		#region Factories

		/// <summary>
		/// Returns null when the underlying device interface cannot be built from the registry or
		/// any step throws; manufacturer and reference are stored as given.
		/// </summary>
		internal static CompositeDevice CreateCompositeDevice(String instanceId, String manufacturer, String reference)
		{
			try
			{
				DeviceInterface deviceInterface = DeviceInterface.CreateDeviceInterface(instanceId);
				if (deviceInterface == null)
				{
					return null;
				}
				LogMessage(TraceLevel.Info, "COMPOSITE=[Manufacturer={0};Reference={1}]", manufacturer, reference);
				CompositeDevice compositeDevice = new CompositeDevice(deviceInterface, manufacturer, reference);
				return compositeDevice;
			}
			catch (Exception ex)
			{
				LogException(ex);
				return null;
			}
		}

		protected CompositeDevice(CompositeDevice compositeDevice)
			: this(compositeDevice, compositeDevice.Manufacturer, compositeDevice.Reference)
		{
		}

		private CompositeDevice(DeviceInterface deviceInterface, String manufacturer, String reference)
			: base(deviceInterface)
		{
			this.Manufacturer = manufacturer;
			this.Reference = reference;
			// IsMbnDevice starts false; its internal setter lets other code in the assembly change
			// it.
			this.IsMbnDevice = false;
			this.Children = new List<IL1DeviceInterface>();
		}

		#endregion
	}
}
