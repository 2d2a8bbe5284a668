/*
 * Holds whether the device is enabled after start and disabled before exit; both start false and
 * only internal code sets them.
 */
namespace Galrotro.Core.Internals.MobileCore
{
	using Galrotro.Core.Contracts;

	internal class MobileDevicePowerOptions : IL2MobileDevicePowerOptions
	{
		public bool DeviceIsEnabledAfterStart
		{
			get;
			internal set;
		}

		public bool DeviceIsDisabledBeforeExit
		{
			get;
			internal set;
		}

		internal MobileDevicePowerOptions()
		{
			DeviceIsEnabledAfterStart = false;
			DeviceIsDisabledBeforeExit = false;
		}
	}
}
