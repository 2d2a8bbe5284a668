/*
 * Contract to start, cancel, or confirm adding a new device.
 */
namespace Galrotro.Core.Contracts
{
	public interface IL2AddNewDevice
	{
		void StartAddingNewDevice();
		void CancelAddingNewDevice();
		void ConfirmNewDevice(IGuiDevice dev);
	}
}
