namespace Galrotro.Base.Contracts
{
	/// <summary>
	/// Information belonging to any device instance of a GSM device
	/// </summary>
	public interface IL0DeviceInstancePort : IL0DeviceInstanceInfo
	{
		/// <summary>
		/// Extra type of the instance concerning its direct ancestry relation to other instances as necessary for further detection
		/// </summary>
		L0DeviceInstanceAncestryType Ancestry { get; }
	}
}
