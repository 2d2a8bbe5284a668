using System.Diagnostics.CodeAnalysis;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Sets the IL2AddNewDeviceto communicate with the WebAddNewDeviceViewModel
    /// </summary>
    /// <purpose>
    /// Sets the IL2AddNewDeviceto communicate with the WebAddNewDeviceViewModel
    /// </purpose>
    /// <remarks>
    /// This class provides the functionalities of the WebAddNewDeviceViewModel.
    /// </remarks>
    /// Audit Number: Exe_3, Sec_8.2
    internal class AddNewDevice : IL2AddNewDevice, ICoreAddNewDevice
    {
        #region Public Methods
        /// <summary>
        /// Starts adding a new device.
        /// </summary>
        public void StartAddingNewDevice()
        {
        }

        /// <summary>
        /// Cancels adding a new device.
        /// </summary>
        public void CancelAddingNewDevice()
        {
        }

        /// <summary>
        /// Confirms the addition of a new device.
        /// </summary>
        /// <param name="dev">The new device.</param>
        public void ConfirmNewDevice(IGuiDevice dev)
        {
        }
        #endregion        
    }
}
