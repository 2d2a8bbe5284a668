/*
 * Caches the hardware and software radio states of one mobile broadband interface and forwards
 * software radio changes to MbbFunctionLib by interface ID. SetRadio must succeed before
 * SetSoftwareRadioState does anything, because the device ID it needs is filled only there.
 */
using System;
using MbnApi;
using System.Diagnostics;

namespace MbnHelper
{
    internal class MbbRadio
    {
        private MbnApiRadio m_HardwareRadioState;
        private MbnApiRadio m_SoftwareRadioState;
        private MbbFunctionLib m_mbbFunctionLib;

        internal MbbRadio(MbbFunctionLib FunctionLib)
        {
            m_mbbFunctionLib = FunctionLib;
        }

        /// <summary>
        /// The radio object is also cast to IMbnInterface to read its interface ID. Any exception
        /// is discarded: fields set before the throw keep their new values, and IsValid stays as it
        /// was, which is false on a new object.
        /// </summary>
        public void SetRadio(IMbnRadio Radio)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC: IMbnRadio:HwRadioState={0};SwRadioState={1};InterfaceId={2}", Radio.HardwareRadioState.ToString(), Radio.SoftwareRadioState.ToString(), ((IMbnInterface)Radio).InterfaceID);

                this.m_HardwareRadioState = MbnApiConverter.RadioFromApi(Radio.HardwareRadioState);
                this.m_SoftwareRadioState = MbnApiConverter.RadioFromApi(Radio.SoftwareRadioState);
                this.m_DeviceID = ((IMbnInterface)Radio).InterfaceID;
                
                this.IsValid = true;
                this.Error = MbnError.E_MBN_OK;
            }
            catch (Exception ex)
            {
                ex.GetBaseException();
            }
        }
        public MbnApiRadio HardwareRadioState { get { return this.m_HardwareRadioState; } }
        public MbnApiRadio SoftwareRadioState { get { return this.m_SoftwareRadioState; } }

        /// <summary>
        /// Returns 0 without calling the library when the library reference is null or no device ID
        /// is known yet. Otherwise it returns the library's result unchanged. The cached
        /// SoftwareRadioState is not updated here.
        /// </summary>
        public ulong SetSoftwareRadioState(MbnApiRadio NewState)
        {
            if (this.m_mbbFunctionLib != null && this.m_DeviceID.Length > 0)
            {
                return this.m_mbbFunctionLib.SetSoftwareRadioState(this.m_DeviceID, NewState);
            }

            return 0;
        }

        public string DeviceId
        {
            get
            {
                return this.m_DeviceID;
            }

            internal set
            {
                this.m_DeviceID = value;
            }
        }
        public bool IsValid
        {
            get
            {
                return this.m_IsValid;
            }

            internal set
            {
                this.m_IsValid = value;
            }
        }
        public MbnError Error
        {
            get
            {
                return this.m_Error;
            }

            internal set
            {
                this.m_Error = value;
            }
        }

        /// <summary>
        /// Starts empty, which is what blocks SetSoftwareRadioState until SetRadio or the DeviceId
        /// setter supplies an ID.
        /// </summary>
        private string m_DeviceID = string.Empty;
        private bool m_IsValid;
        private MbnError m_Error;
    }
}
