namespace Galrotro.Base.Contracts
{
	/// <summary>
	/// Information belonging to any device instance of a GSM device
	/// </summary>
	public interface IL0DeviceInstanceUsb : IL0DeviceInstanceInfo
	{
		/// <summary>
		/// Composite device
		/// </summary>
		bool IsComposite { get; }

		/// <summary>
		/// Simple device presented as composite device (composite at all or surplus function)
		/// </summary>
		bool IsFakeComposite { get; }

		/// <summary>
		/// The conversion type of this instance
		/// </summary>
		L0DeviceInstanceConversionType Conversion { get; }
	}
}
