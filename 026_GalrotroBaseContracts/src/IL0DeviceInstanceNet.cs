namespace Galrotro.Base.Contracts
{
	/// <summary>
	/// Information belonging to any device instance of a GSM device
	/// </summary>
	public interface IL0DeviceInstanceNet : IL0DeviceInstanceInfo
	{
		/// <summary>
		/// Extra type of the instance concerning its direct ancestry relation to other instances as necessary for further detection
		/// </summary>
		L0DeviceInstanceAncestryType Ancestry { get; }

		/// <summary>
		/// Network adapter type as defined by the reg_sz value within
		/// {4d36e972-e325-11ce-bfc1-08002bE10318}
		/// </summary>
		L0NetworkAdapterType AdapterType { get; }
	}
}
