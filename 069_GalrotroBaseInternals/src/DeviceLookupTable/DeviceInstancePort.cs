using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.DeviceLookupTable
{
	/// <summary>
	/// Implementation of IL0DeviceInstancePort.
	/// </summary>
	internal class DeviceInstancePort : DeviceInstanceInfo, IL0DeviceInstancePort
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
			return new DeviceInstancePort(this);
		}

		internal DeviceInstancePort(string @class, string service, string manufacturer, string family, string type, L0DeviceInstanceAncestryType ancestry) : base(@class, service, manufacturer, family, type)
		{
			this.Ancestry = ancestry;
		}

		/// <summary>
		/// Protected so that only Clone and derived types create copies.
		/// </summary>
		protected DeviceInstancePort(DeviceInstancePort original) : base(original)
		{
			this.Ancestry = original.Ancestry;
		}
	}
}
