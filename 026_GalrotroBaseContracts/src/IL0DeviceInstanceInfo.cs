using System;

namespace Galrotro.Base.Contracts
{
	/// <summary>
	/// Information belonging to any device instance of a GSM device
	/// </summary>
	public interface IL0DeviceInstanceInfo
	{
		/// <summary>
		/// The type string including leading '\Device'
		/// </summary>
		string Id { get; }

		/// <summary>
		/// Type class (like Net, Modem, USB, Ports etc.)
		/// </summary>
		string Class { get; }

		/// <summary>
		/// Service description
		/// </summary>
		string Service { get; }

		/// <summary>
		/// Manufacturer or provider description
		/// </summary>
		string Manufacturer { get; }

		/// <summary>
		/// The family to which the Reference describes
		/// </summary>
		string Family { get; }

		/// <summary>
		/// The type of the instance (fully qualified, if necessary)
		/// </summary>
		string Type { get; }

		/// <summary>
		///The actual reference from the manufacturer
		/// </summary>
		string Reference { get; }

		/// <summary>
		/// Specials
		/// </summary>
		string Special { get; }
	}
}
