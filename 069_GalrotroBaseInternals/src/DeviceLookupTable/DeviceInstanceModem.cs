using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.DeviceLookupTable
{
	/// <summary>
	/// Implementation of IL0DeviceInstanceModem.
	/// </summary>
	internal class DeviceInstanceModem : DeviceInstanceInfo, IL0DeviceInstanceModem
	{
		/// <summary>
		/// Gets a value indicating what ancestry this instance derives from.
		/// </summary>
		public L0DeviceInstanceAncestryType Ancestry { get; private set; }

		/// <summary>
		/// Copy keeps the base fields and Ancestry, so callers can modify it without changing the
		/// stored element.
		/// </summary>
		internal override DeviceInstanceInfo Clone()
		{
			return new DeviceInstanceModem(this);
		}

		internal DeviceInstanceModem(string @class, string service, string manufacturer, string family, string type, L0DeviceInstanceAncestryType ancestry) : base(@class, service, manufacturer, family, type)
		{
			this.Ancestry = ancestry;
		}

		/// <summary>
		/// Protected so that only Clone and derived types create copies.
		/// </summary>
		protected DeviceInstanceModem(DeviceInstanceModem original) : base(original)
		{
			this.Ancestry = original.Ancestry;
		}
	}
}
