/*
 * Caches the hardware and software radio states of one device interface and forwards software
 * switch requests, keyed by that interface's id, to the function library.
 */
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Radio switches of a device as last read; the software switch is set through the function
    /// library.
    /// </summary>
    internal class MbbRadio : IMbbRadio
    {
        private readonly MbbFunctionLib m_mbbFunctionLib;

        internal MbbRadio(MbbFunctionLib functionLib)
        {
            this.m_mbbFunctionLib = functionLib;
            this.DeviceId = string.Empty;
            this.Error = MbnError.E_MBN_OK;
        }

        /// <summary>
        /// The cast to IMbnInterface supplies the device id, and SetSoftwareRadioState sends
        /// nothing until this method has run.
        /// </summary>
        internal void SetRadio(IMbnRadio radio)
        {
            this.HardwareRadioState = (MbbRadioState)radio.HardwareRadioState;
            this.SoftwareRadioState = (MbbRadioState)radio.SoftwareRadioState;
            this.DeviceId = ((IMbnInterface)radio).InterfaceID;
            this.IsValid = true;
            this.Error = MbnError.E_MBN_OK;
        }

        public MbbRadioState HardwareRadioState { get; private set; }
        public MbbRadioState SoftwareRadioState { get; private set; }
        public string DeviceId { get; private set; }
        public bool IsValid { get; internal set; }
        public MbnError Error { get; internal set; }

        public ulong SetSoftwareRadioState(MbbRadioState radioState)
        {
            // If there is no function library, or SetRadio has not yet supplied a device id, no
            // request is sent and 0 is returned.
            if (this.m_mbbFunctionLib != null && this.DeviceId.Length > 0)
            {
                return this.m_mbbFunctionLib.SetSoftwareRadioState(this.DeviceId, radioState);
            }

            return 0;
        }
    }
}
