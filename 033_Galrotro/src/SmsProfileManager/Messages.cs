using System;
using Galrotro.Base.Contracts;
using Galrotro.Common;

namespace Galrotro.SmsProfileManager
{
    /// <summary>
    /// Summary description for Messages.
    /// </summary>
    [Serializable()]
    public class Messages
    {
        /// <summary>
        /// 168 hours is 7 days (7 × 24); the constructor assigns the same value again.
        /// </summary>
        private int messageValidity = 168;		// This field stores amount of hours that v-phone is allowed to send SMS message to service center before being deleted.
        private L0MessageClass messageClass;						// This field stores type of message.
        private string signature = string.Empty;					// This field stores extension text that is used when SMS is sent
        private bool replyTo = false;								// This field defines should temporary phone number (described below) be used when SMS is sent
        private string replyToNumber = string.Empty;				// This field stores temporary number which user of this product prefers
        private bool useSameSMSC = false;							// This field defines should selected SMS service center be also temporarily « bind » to temporary phone number
        private bool requestStatusReply = false;					// This defines do we want status reports

        public Messages()
        {
            messageValidity = 168;
        }

        public bool RequestStatusReply
        {
            get
            {
                return this.requestStatusReply;
            }
            set
            {
                // Raises the shared SmsProfile.Modified flag only on an actual change; nothing in
                // this class resets it.
                if (this.requestStatusReply != value)
                    SmsProfile.Modified = true;
                this.requestStatusReply = value;
            }
        }

        public bool UseSameSMSC
        {
            get { return useSameSMSC; }
            set 
            {
                if (useSameSMSC != value)
                    SmsProfile.Modified = true;
                useSameSMSC = value; 
            }
        }

        public int MessageValidity
        {
            get { return messageValidity; }
            set 
            {
                // No range check: zero or negative hours are stored and raise the flag like any
                // other change.
                if (messageValidity != value)
                    SmsProfile.Modified = true;
                messageValidity = value; 
            }
        }

        public L0MessageClass MessageClass
        {
            get { return messageClass; }
            set
            {
                if (messageClass != value)
                    SmsProfile.Modified = true;
                messageClass = value; 
            }
        }

        public string Signature
        {
            get { return signature; }
            set { signature = value; }
        }

        public bool ReplyTo
        {
            get { return replyTo; }
            set { replyTo = value; }
        }

        public string ReplyToNumber
        {
            set 
            {
                // Stores the output of FormatHandler.Check, so the getter can return a different
                // string from the one that was set.
                replyToNumber = FormatHandler.Check(value, Galrotro.Base.Contracts.FormatType.PhoneNumber, true); 
            }

            get
            {
                return this.replyToNumber;
            }
        }

        /// <summary>
        /// Returns the Sms message property values as string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Keys are abbreviated and separated by ';'. Every field is printed, including
            // Signature and ReplyToNumber.
            return "MsgVal=" + messageValidity.ToString() + ";Class=" + this.messageClass.ToString() + ";Sign=" + 
                signature + ";RepTo=" + this.replyTo.ToString() + ";RepNb=" + this.replyToNumber +
                ";SameSMSC=" + this.useSameSMSC.ToString() + ";StatRep=" + this.requestStatusReply.ToString();
        }
    }
}
