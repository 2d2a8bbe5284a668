using System;

using Galrotro.Common;

// Ignore Spelling: Sim

namespace Galrotro.SmsProfileManager
{
    /// <summary>
    /// Summary description for Inbox.
    /// </summary>
    [Serializable]
    public class Inbox
    {
        private bool leaveCopyOnSIM = false;
        private string autoForwardPhone = string.Empty;
        private bool autoForward = false;

        /// <summary>
        /// Returns the Sms in box property values as string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
           // Fields are joined by ';' with no trailing separator; SmsProfile.ToString prints this
           // as one line.
           return "InBox: CopyOnSIM=" + leaveCopyOnSIM.ToString() +
            ";AutoFwd=" + autoForward.ToString() + ";Phone=" + autoForwardPhone;
        }

        public Inbox()
        {

        }

        /// <summary>
        /// Get/Set auto forwarding phone number
        /// </summary>
        public string AutoForwardPhone
        {
            get { return autoForwardPhone; }
            set 
            {
                // The raw value is compared before FormatHandler.Check reformats it, so a number
                // that formats to the stored one still raises the shared Modified flag.
                if (autoForwardPhone != value)
                    SmsProfile.Modified = true;
                autoForwardPhone = FormatHandler.Check(value,  
                    Galrotro.Base.Contracts.FormatType.PhoneNumber, true); 
            }
        }

        /// <summary>
        /// Get/set leave copy on sime switch
        /// </summary>
        public bool LeaveCopyOnSIM
        {
            get { return leaveCopyOnSIM; }
            set 
            {
                // Only a real change raises the shared flag; writing the same value never clears
                // it.
                if (leaveCopyOnSIM != value)
                    SmsProfile.Modified = true;
                leaveCopyOnSIM = value; 
            }
        }

        /// <summary>
        /// Gets/sets whether we allow auto forwarding
        /// </summary>
        public bool AutoForward
        {
            get { return autoForward; }
            set
            {
                if (autoForward != value)
                    SmsProfile.Modified = true;
                autoForward = value;
            }
        }
    }
}
