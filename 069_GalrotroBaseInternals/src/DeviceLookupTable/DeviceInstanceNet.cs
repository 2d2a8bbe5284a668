using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.DeviceLookupTable
{
	/// <summary>
	/// Implementation of IL0DeviceInstanceNet.
	/// </summary>
	internal class DeviceInstanceNet : DeviceInstanceInfo, IL0DeviceInstanceNet
	{
		/// <summary>
		/// Gets a value indicating what ancestry this instance derives from.
		/// </summary>
		public L0DeviceInstanceAncestryType Ancestry { get; private set; }

		/// <summary>
		/// Not a constructor argument; it starts as Unknown and is set afterwards through the internal
		/// setter.
		/// </summary>
		public L0NetworkAdapterType AdapterType { get; internal set; }

		/// <summary>
		/// Copy keeps the base fields, Ancestry and AdapterType, so callers can modify it without
		/// changing the stored element.
		/// </summary>
		internal override DeviceInstanceInfo Clone()
		{
			return new DeviceInstanceNet(this);
		}

		internal DeviceInstanceNet(string @class, string service, string manufacturer, string family, string type, L0DeviceInstanceAncestryType ancestry) : base(@class, service, manufacturer, family, type)
		{
			this.Ancestry = ancestry;
			this.AdapterType = L0NetworkAdapterType.Unknown;
		}

		/// <summary>
		/// AdapterType must be copied here, otherwise clones would fall back to Unknown.
		/// </summary>
		protected DeviceInstanceNet(DeviceInstanceNet original) : base(original)
		{
			this.Ancestry = original.Ancestry;
			this.AdapterType = original.AdapterType;
		}
	}
}
