/*
 * Holds one provider entry read from the mobile broadband API and decides whether it can be used
 * by parsing its id as a number. SetMbnProvider copies the struct's fields, turning null strings
 * into empty ones and casting the state and data class to the local enums, then sets IsValid and
 * Error together.
 */
using System.Text;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// A provider as the device reported it. It is valid when its id is a non-zero number.
    /// </summary>
    internal class MbbProvider : IMbbProvider
    {
        /// <summary>
        /// A new instance has empty strings and no error, but IsValid is false, so it counts as
        /// invalid until SetMbnProvider runs.
        /// </summary>
        public MbbProvider()
        {
            this.ProviderId = string.Empty;
            this.ProviderName = string.Empty;
            this.Error = MbnError.E_MBN_OK;
        }

        internal void SetMbnProvider(MBN_PROVIDER mbnProvider)
        {
            this.ProviderId = mbnProvider.providerID ?? string.Empty;
            this.ProviderName = mbnProvider.providerName ?? string.Empty;
            this.State = (MbbProviderState)mbnProvider.providerState;
            this.DataClass = (MbbDataClass)mbnProvider.dataClass;

            uint mccMnc;
            // The id must parse as an unsigned integer other than zero: "26201" is valid, while
            // "", "0", "-5" or "262 01" mark the provider invalid with E_MBN_FAILURE.
            if (!uint.TryParse(this.ProviderId, out mccMnc) || mccMnc == 0)
            {
                this.IsValid = false;
                this.Error = MbnError.E_MBN_FAILURE;
            }
            else
            {
                this.IsValid = true;
                this.Error = MbnError.E_MBN_OK;
            }
        }

        public string ProviderId { get; private set; }
        public string ProviderName { get; private set; }
        public MbbProviderState State { get; private set; }
        public MbbDataClass DataClass { get; private set; }
        public bool IsValid { get; internal set; }
        public MbnError Error { get; internal set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("MbbProvider => ");
            sb.Append("ProviderId:"); sb.Append(this.ProviderId);
            sb.Append("; ProviderName:"); sb.Append(this.ProviderName);
            sb.Append("; State:"); sb.Append(this.State);
            sb.Append("; DataClass:"); sb.Append(this.DataClass);
            sb.Append("; IsValid:"); sb.Append(this.IsValid);
            sb.Append("; Error:"); sb.Append(this.Error);
            return sb.ToString();
        }
    }
}
