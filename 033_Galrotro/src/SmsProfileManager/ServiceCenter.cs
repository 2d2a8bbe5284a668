using System;

using Galrotro.Base.Contracts;
using Galrotro.Common;

namespace Galrotro.SmsProfileManager
{
    /// <summary>
    /// Summary description for ServiceCenter.
    /// </summary>
    [Serializable()]
    public class ServiceCenter
    {
        /// <summary>
        /// IsCustom is true, if this represents a user-created SMSC rather than a network 
        /// sourced one.
        /// </summary>
        private bool isCustom = false;

        /// <summary>
        /// Phone number of service center
        /// </summary>
        private string phone = string.Empty;

        /// <summary>
        /// where to forward sms if async replies are wanted
        /// </summary>
        private string homeOpId = string.Empty;
        private string rehomedSMSC = string.Empty;
        
        /// <summary>
        /// Returns the Sms service center property values as string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // HomeOpId is read through its property, which returns the field unchanged, so the
            // output matches the other fields.
            return "SMSC=" + this.phone + ";Custom=" + this.isCustom.ToString() + 
                ";HomeOpId=" + this.HomeOpId + ";RehomedSMSC=" + this.rehomedSMSC;
        }

        public string RehomedSMSC
        {
            get
            {
                return this.rehomedSMSC;
            }
            set 
            {
                this.rehomedSMSC = value;
            }
        }

        public string HomeOpId
        {
            get
            {
                return this.homeOpId;
            }
            set
            {
                this.homeOpId = value;
            }
        }

        public ServiceCenter()
        {
            // Repeats the field initialisers so every string starts empty rather than null; the
            // serializer writes empty strings as empty elements.
            this.homeOpId = string.Empty;
            this.phone = string.Empty;
            this.rehomedSMSC = string.Empty;
        }

        /// <summary>
        /// Returns true if SMSC is custom.
        /// </summary>
        public bool IsCustom
        {
            get { return this.isCustom; }
            set { this.isCustom = value; }
        }

        /// <summary>
        /// Returns service center phone number.
        /// </summary>
        public string Phone
        {
            get { return phone; }
            set 
            {
                // Compared before formatting, so a raw number that FormatHandler.Check turns into
                // the stored one still raises SmsProfile.Modified.
                if (this.phone != value)
                    SmsProfile.Modified = true;
                this.phone = FormatHandler.Check(value,
                    Galrotro.Base.Contracts.FormatType.PhoneNumber, true);
            }
        }
    }
}
