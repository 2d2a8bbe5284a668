/*
 * States of the mobile connection. The members take implicit values 0 to 17, then Unknown is fixed
 * at 20, so no member has the value 18 or 19.
 */
namespace Galrotro.Core.Interfaces
{
	enum MobileConState
	{
		Initialization,
		SearchForDevice,
		MobileDeviceDetected,
		NoDevice,
		NoSim,
		PinRequired,
		InvalidSim,
		SearchingForNetwork,
		SearchingForSpecNetwork,
		NoNetwork,
		Connected,
		NotConnected,
		Connecting,
		Disconnecting,
		DeviceDisabled,
		HardwareDisabled,
		DevicePoweringOff,
		DevicePoweringOn,
		Unknown = 20,		// special state

		// Names the core uses
		NetworkIsReady = 21,
		Error = 22,
		/// <summary>
		/// Aliases share values; for example, NoConnection equals NotConnected (11), so ToString
		/// may return either name.
		/// </summary>
		NotDefined = Unknown,
		NoConnection = NotConnected,
		NoHardware = NoDevice,
		SimLocked = PinRequired,
		SearchingForPreferedNetwork = SearchingForSpecNetwork,
		SearchingForPossibleNetworks = SearchingForNetwork,
		NetworkIsNotReady = NoNetwork,
		SoftwareDisabled = DeviceDisabled,
		DeviceIsReady = MobileDeviceDetected,
	}
}
