/*
 * Wraps one MBN_PROVIDER record. SetMbnProvider copies the provider's ID, name, state and data
 * class, converting the two enums through MbnApiConverter, and decides validity from the provider
 * ID alone. The owner sets DeviceId separately, and the internal setters can later overwrite
 * IsValid and Error.
 */
using System;
using MbnApi;
using System.Diagnostics;
using System.Text;

namespace MbnHelper
{

    internal class MbbProvider
    {

        #region Public Methods 

        internal void SetMbnProvider(MBN_PROVIDER mbnProvider)
        {
            this.m_ProviderID = mbnProvider.providerID;
            this.m_ProviderName = mbnProvider.providerName;
            // State and data class go through an int cast to become the MBN enum types the
            // converter takes.
            this.m_State = MbnApiConverter.ProviderStateFromApi((MBN_PROVIDER_STATE)(int)mbnProvider.providerState);
            this.m_DataClass = MbnApiConverter.DataClassFromApi((MBN_DATA_CLASS)(int)mbnProvider.dataClass);

            // The ID counts as valid only when it parses as an unsigned 32-bit number other than
            // zero. For example, "310260" is valid, while "", "-1", "12a" and "000", which parses
            // to 0, all set IsValid to false and Error to E_MBN_FAILURE.
            if (
            !UInt32.TryParse(this.m_ProviderID, out uint mtnc)
            || mtnc == uint.MinValue)
            {
                this.m_IsValid = false;
                this.m_Error = MbnError.E_MBN_FAILURE;
            }
            else
            {
                this.m_IsValid = true;
                this.m_Error = MbnError.E_MBN_OK;
            }
            // The logged text includes DeviceId, which is empty here unless its setter was called
            // earlier.
            MbnHelperLogger.Log(TraceLevel.Info, "INC:SetMbnProvider:{0}", this.ToString());

        }		

        #region Public properties

        public string ProviderId { get { return this.m_ProviderID; } }

        public MbnApiProviderState State { get { return this.m_State; } }

        public string ProviderName { get { return this.m_ProviderName; } }

        public MbnApiDataClass DataClass { get { return this.m_DataClass; } }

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

        #endregion Public properties

        public override string ToString()
        {
            StringBuilder sBuilder = new StringBuilder();
            sBuilder.Append("MbbProvider => ");
            sBuilder.Append($"ProviderID: {this.m_ProviderID}");
            sBuilder.Append($"; State: {this.m_State}");
            sBuilder.Append($"; ProviderName: {this.m_ProviderName}");
            sBuilder.Append($"; DataClass: {this.m_DataClass}");
            sBuilder.Append($"; DeviceID: {this.m_DeviceID}");
            sBuilder.Append($"; IsValid: {this.m_IsValid}");
            sBuilder.Append($"; Error: {this.m_Error}");
            return sBuilder.ToString();
        }

        #endregion Public methods

        #region Private properties

        private MbnApiProviderState m_State;

        private MbnApiDataClass m_DataClass;

        #endregion Private properties

        #region Members

        /// <summary>
        /// False until SetMbnProvider runs, so a new provider reads as invalid, with Error holding
        /// MbnError's default value.
        /// </summary>
        private bool m_IsValid;
        private MbnError m_Error;
        private string m_ProviderID = string.Empty;
        private string m_ProviderName = string.Empty;
        private string m_DeviceID = string.Empty;
        #endregion Members
    }

}
