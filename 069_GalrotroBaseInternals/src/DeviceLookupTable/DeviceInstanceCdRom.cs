using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.DeviceLookupTable
{
	/// <summary>
	/// Implementation of IL0DeviceInstanceCdRom.
	/// </summary>
	internal class DeviceInstanceCdRom : DeviceInstanceInfo, IL0DeviceInstanceCdRom
	{
		/// <summary>
		/// Gets a value indicating what ancestry this instance derives from.
		/// </summary>
		public L0DeviceInstanceAncestryType Ancestry { get; private set; }

		/// <summary>
		/// Copy keeps both the base fields and Ancestry, so the returned element can be modified
		/// without affecting the stored template.
		/// </summary>
		internal override DeviceInstanceInfo Clone()
		{
			return new DeviceInstanceCdRom(this);
		}

		internal DeviceInstanceCdRom(string @class, string service, string manufacturer, string family, string type, L0DeviceInstanceAncestryType ancestry) : base(@class, service, manufacturer, family, type)
		{
			this.Ancestry = ancestry;
		}

		/// <summary>
		/// Protected so that only Clone and derived types create copies.
		/// </summary>
		protected DeviceInstanceCdRom(DeviceInstanceCdRom original) : base(original)
		{
			this.Ancestry = original.Ancestry;
		}
	}
}
