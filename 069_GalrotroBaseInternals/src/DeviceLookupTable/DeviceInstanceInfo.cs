using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.DeviceLookupTable
{
	/// <summary>
	/// Class used to describe a device instance (that's not in the device key).
	/// </summary>
	internal abstract class DeviceInstanceInfo : IL0DeviceInstanceInfo
	{
		/// <summary>
		/// Each subclass returns its own concrete type, so copies keep the subclass fields such as
		/// Ancestry or AdapterType.
		/// </summary>
		internal abstract DeviceInstanceInfo Clone();
		
		/// <summary>
		/// Gets a key that represents a specific element in the device lookup table.
		/// </summary>
		public string Id { get; internal set; }

		/// <summary>
		/// Gets the device class that this instance derives from.
		/// </summary>
		public string Class { get; private set; }

		/// <summary>
		/// Gets the device service that this instance derives from.
		/// </summary>
		public string Service { get; internal set; }

		/// <summary>
		/// Gets the device manufacturer that this instance derives from.
		/// </summary>
		public string Manufacturer { get; private set; }

		/// <summary>
		/// Gets the device family that this instance derives from.
		/// </summary>
		public string Family { get; internal set; }

		/// <summary>
		/// Gets the device type that this instance derives from.
		/// </summary>
		public string Type { get; internal set; }

		/// <summary>
		/// Gets the instance reference, that should be placed in a
		/// IL0DeviceExtraInformation object, or null if not yet found.
		/// </summary>
		public string Reference { get; internal set; }

		/// <summary>
		/// Gets a unique address to the place in the lookup table
		/// where the exception rule is located, or null if there isn't any,
		/// and this instance derives directly from the device rule table.
		/// </summary>
		public string Special { get; internal set; }

		/// <summary>
		/// Used for templates: Id, Reference and Special stay null until the database assigns them
		/// when an element is added.
		/// </summary>
		protected DeviceInstanceInfo(string @class, string service, string manufacturer, string family, string type) : this(null, @class, service, manufacturer, family, type, null, null)
	{
	}

		/// <summary>
		/// Copies every base field, including Class and Manufacturer, which have private setters
		/// and can only be set through this constructor chain.
		/// </summary>
		protected DeviceInstanceInfo(DeviceInstanceInfo original) : this(original.Id, original.Class, original.Service, original.Manufacturer, original.Family, original.Type, original.Reference, original.Special)
		{
		}

		/// <summary>
		/// Single place where all base fields are assigned, so the template and copy constructors
		/// cannot drift apart.
		/// </summary>
		private DeviceInstanceInfo(string id, string @class, string service, string manufacturer, string family, string type, string reference, string special)
		{
			this.Id = id;
			this.Class = @class;
			this.Service = service;
			this.Manufacturer = manufacturer;
			this.Family = family;
			this.Type = type;
			this.Reference = reference;
			this.Special = special;
		}
	}
}
