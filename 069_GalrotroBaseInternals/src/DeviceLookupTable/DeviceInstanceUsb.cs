using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.DeviceLookupTable
{
	/// <summary>
	/// Implementation of IL0DeviceInstanceUsb.
	/// </summary>
	internal class DeviceInstanceUsb : DeviceInstanceInfo, IL0DeviceInstanceUsb
	{
		/// <summary>
		/// Retrieves a value indicating whether the specific USB device instance
		/// is capable of loading its own sub-drivers when was plugged in. Basically
		/// if this is true, it is as if the 'MultiFunctionDriver' registry value was
		/// written in Windows. This is used to know whether this USB device is capable
		/// of using a device attribute to get into modem mode (or about to enter modem
		/// mode) after switching it on.
		/// </summary>
		public bool IsComposite { get; private set; }

		/// <summary>
		/// Gets a value that retrieves whether there's a hardware address
		/// that advertises the device as composite, when in reality it's not
		/// (and this is a problem to some applications).
		/// </summary>
		public bool IsFakeComposite { get; private set; }

		/// <summary>
		/// Retrieves a value indicating what does the specific USB device instance
		/// indicates the OS.
		/// </summary>
		public L0DeviceInstanceConversionType Conversion { get; private set; }

		/// <summary>
		/// Copy keeps the base fields plus IsComposite, IsFakeComposite and Conversion, so callers
		/// can modify it without changing the stored element.
		/// </summary>
		internal override DeviceInstanceInfo Clone()
		{
			return new DeviceInstanceUsb(this);
		}

		/// <summary>
		/// The three USB flags have private setters and are fixed here; only the base fields with
		/// internal setters can change later.
		/// </summary>
		internal DeviceInstanceUsb(string @class, string service, string manufacturer, string family, string type, bool isComposite, bool isFakeComposite, L0DeviceInstanceConversionType conversion) : base(@class, service, manufacturer, family, type)
		{
			this.IsComposite = isComposite;
			this.IsFakeComposite = isFakeComposite;
			this.Conversion = conversion;
		}

		/// <summary>
		/// Every USB-specific field must be listed here, since private setters leave no other way
		/// to carry them into a copy.
		/// </summary>
		protected DeviceInstanceUsb(DeviceInstanceUsb original) : base(original)
		{
			this.IsComposite = original.IsComposite;
			this.IsFakeComposite = original.IsFakeComposite;
			this.Conversion = original.Conversion;
		}
	}
}
