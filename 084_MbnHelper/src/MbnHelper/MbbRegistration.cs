/*
 * Holds a copy of one device's network registration and starts register-mode changes on that
 * device. SetMbnRegistration reads each field from an IMbnRegistration object, converts it into
 * the helper's own enums, and marks the snapshot valid with no error. ClearMbnRegistration drops
 * only the network-specific fields. SetRegisterMode looks the device up again through the
 * manager's function library, makes the call on that interface, and returns the asynchronous
 * request id.
 */
using System;
using MbnApi;
using System.Diagnostics;
using System.Text;

namespace MbnHelper
{
    /// <summary>
    /// Snapshot of the network registration of a device, taken from IMbnRegistration; the register
    /// mode is set through the device's MBN interface.
    /// </summary>
    internal class MbbRegistration
    {
        /// <summary>
        /// Used only to reach the function library, which finds a device's MBN interface by its id.
        /// </summary>
        private MbbManager m_mbbManager;

        internal MbbRegistration(MbbManager manager)
        {
            m_mbbManager = manager;
        }

        /// <summary>
        /// The same COM object is read as IMbnRegistration and, through a cast, as IMbnInterface to
        /// get the device id. If that cast throws, the fields above are already overwritten but
        /// IsValid and Error are left as they were.
        /// </summary>
        internal void SetMbnRegistration(IMbnRegistration registration)
        {
            this.m_RegisterState = MbnApiConverter.RegisterStateFromApi(registration.GetRegisterState());
            // The register mode is a plain numeric cast, unlike the state and data classes, which
            // go through MbnApiConverter.
            this.m_RegisterMode = (MbbRegisterMode)registration.GetRegisterMode();
            this.m_ProviderID = registration.GetProviderID();
            this.m_ProviderName = registration.GetProviderName();
            this.m_AvailableDataClasses = MbnApiConverter.DataClassFromApi((MBN_DATA_CLASS)registration.GetAvailableDataClasses());
            this.m_CurrentDataClass = MbnApiConverter.DataClassFromApi((MBN_DATA_CLASS)registration.GetCurrentDataClass());
            this.m_DeviceID = ((IMbnInterface)registration).InterfaceID;

            this.IsValid = true;
            this.Error = MbnError.E_MBN_OK;
            MbnHelperLogger.Log(TraceLevel.Info, "INC:SetMbnRegistration:{0}", this.ToString());
        }

        /// <summary>
        /// Forgets the registered network: provider and current data class are emptied, the
        /// register state and mode stay.
        /// </summary>
        internal void ClearMbnRegistration()
        {
            this.m_ProviderID = string.Empty;
            this.m_ProviderName = string.Empty;
            this.m_CurrentDataClass = MbnApiDataClass.Unknown;
        }

        /// <summary>
        /// Starts the register-mode change on the device. Returns the request id of the
        /// asynchronous call, or 0 when it could not be started.
        /// </summary>
        public ulong SetRegisterMode(MbbRegisterMode registerMode, string providerId, MbnApiDataClass dataClass, string deviceId)
        {
            // Returns 0 both when no interface matches the device id and when the API call throws,
            // so a 0 result does not say which of the two happened.
            IMbnInterface mbnInterface = this.m_mbbManager.FunctionLib.GetMbnInterface(deviceId);
            if (mbnInterface == null)
            {
                return 0;
            }

            try
            {
                uint requestId;
                MbnHelperLogger.Log(TraceLevel.Info, "CALL:SetRegisterMode:mode={0};providerId={1};dataClass={2}", registerMode.ToString(), providerId, dataClass.ToString());
                ((IMbnRegistration)mbnInterface).SetRegisterMode((MBN_REGISTER_MODE)registerMode, providerId, (uint)MbnApiConverter.DataClassToApi(dataClass), out requestId);
                // A started request only yields its id; the snapshot's fields change only when a
                // later registration object is passed to SetMbnRegistration.
                return requestId;
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                return 0;
            }
        }

        public string ProviderId { get { return this.m_ProviderID; } }

        public string ProviderName { get { return this.m_ProviderName; } }

        public MbnApiRegisterState RegisterState { get { return this.m_RegisterState; } }

        public MbbRegisterMode RegisterMode { get { return this.m_RegisterMode; } }

        public MbnApiDataClass AvailableDataClasses { get { return this.m_AvailableDataClasses; } }

        public MbnApiDataClass CurrentDataClass { get { return this.m_CurrentDataClass; } }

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
        /// Builds one line holding every field, which SetMbnRegistration writes to the log after
        /// each refresh.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sBuilder = new StringBuilder();
            sBuilder.Append("MbbRegistration => ");
            sBuilder.Append($"ProviderID: {this.m_ProviderID}");
            sBuilder.Append($"; ProviderName: {this.m_ProviderName}");
            sBuilder.Append($"; RegisterState: {this.m_RegisterState}");
            sBuilder.Append($"; RegisterMode: {this.m_RegisterMode}");
            sBuilder.Append($"; AvailableDataClasses: {this.m_AvailableDataClasses}");
            sBuilder.Append($"; CurrentDataClass: {this.m_CurrentDataClass}");
            sBuilder.Append($"; DeviceID: {this.m_DeviceID}");
            sBuilder.Append($"; IsValid: {this.m_IsValid}");
            sBuilder.Append($"; Error: {this.m_Error}");
            return sBuilder.ToString();
        }

        /// <summary>
        /// Together these defaults describe an empty snapshot: Unknown state and data classes, mode
        /// None, empty strings, IsValid false and the default error value.
        /// </summary>
        private MbnApiRegisterState m_RegisterState = MbnApiRegisterState.Unknown;
        private MbbRegisterMode m_RegisterMode = MbbRegisterMode.None;
        private MbnApiDataClass m_AvailableDataClasses = MbnApiDataClass.Unknown;
        private MbnApiDataClass m_CurrentDataClass = MbnApiDataClass.Unknown;
        private string m_ProviderID = string.Empty;
        private string m_ProviderName = string.Empty;
        private string m_DeviceID = string.Empty;
        private bool m_IsValid;
        private MbnError m_Error;
    }
}
