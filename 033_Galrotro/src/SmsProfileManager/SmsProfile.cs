using System;
using System.Text;

using Galrotro.Base.Contracts;

namespace Galrotro.SmsProfileManager
{
    /// <summary>
    /// Summary description for SmsProfile.
    /// </summary>
    [Serializable()]
    public sealed class SmsProfile
    {
        // This is class that can be stored 
        private static bool modified = false;		// This defines was any of sms settings changed?

        private DateTime lastAccessDate = DateTime.Now;			// This field stores date and time when user accessed to any of sms settings
        private DateTime lastCompactDate = DateTime.Now;			// This field stores date and time when user compacted (synchronized) sms tables

        /// <summary>
        /// Stores inbox settings.
        /// </summary>
        private Inbox inbox;	

        /// <summary>
        /// Stores Synchronisation settings.
        /// </summary>
        private Synchronsisation synchronsisation;		

        /// <summary>
        /// Stores Messages settings.
        /// </summary>
        private Messages messages;		

        /// <summary>
        /// Stores Service Centre settings.
        /// </summary>
        private ServiceCenter serviceCenter;

        /// <summary>
        /// Stores Timer settings.
        /// </summary>
        private Timers timerSettings;

        /// <summary>
        /// Builds every section so a new profile never holds a null one. ToString dereferences each
        /// section and throws NullReferenceException if a setter later stores null.
        /// </summary>
        public SmsProfile()
        {
            // Local time, repeating the field initialisers; both dates start equal.
            this.lastAccessDate = DateTime.Now;
            this.lastCompactDate = DateTime.Now;
            this.inbox = new Inbox();
            this.synchronsisation = new Synchronsisation();
            this.messages = new Messages();
            this.serviceCenter = new ServiceCenter();
            this.timerSettings = new Timers();
            this.WindowsLocs = new WindowsSettings();
        }

        /// <summary>
        /// Gets/sets if the profile has been modified
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public static bool Modified
        {
            // One static flag is shared by every profile and by every Inbox, Messages and
            // ServiceCenter instance in the process. Setters here only ever set it to true, so
            // clearing it is left to callers. XmlIgnore keeps it out of the XML.
            get { return modified; }
            set { modified = value; }
        }
	
        /// <summary>
        /// Gets/set last access date
        /// </summary>
        public DateTime LastAccessDate
        {
            get { return this.lastAccessDate; }
            set { this.lastAccessDate = value; }
        }

        /// <summary>
        /// Gets/set last compact date.
        /// </summary>
        public DateTime LastCompactDate
        {
            get { return lastCompactDate; }
            set { lastCompactDate = value; }
        }
	
        /// <summary>
        /// Gets/set inbox properties
        /// </summary>
        public Inbox SmsInbox
        {
            get { return this.inbox; }
            set { this.inbox = value; }
        }

        /// <summary>
        /// gets/set synchronisation properties
        /// </summary>
        public Synchronsisation SmsSynchronsisation
        {
            get { return this.synchronsisation; }
            set { this.synchronsisation = value; }
        }

        /// <summary>
        /// gets/sets messages
        /// </summary>
        public Messages SmsMessages
        {
            get { return this.messages; }
            set { this.messages = value; }
        }

        /// <summary>
        /// gets/sets service syntre
        /// </summary>
        public ServiceCenter SmsServiceCenter
        {
            get { return this.serviceCenter; }
            set { this.serviceCenter = value; }
        }

        /// <summary>
        /// gets/sets timer settings
        /// </summary>
        public Timers TimerSettings
        {
            get { return this.timerSettings; }
            set { timerSettings = value; }
        }

        /// <summary>
        /// Gets/sets windows location/sizes
        /// </summary>
        public WindowsSettings WindowsLocs { get; set; }

        /// <summary>
        /// Overrides base ToString and returns string that 
        /// holds every de-modified properties and their values
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // 400 is only the starting capacity; the builder grows when the text is longer.
            StringBuilder str = new StringBuilder(400);

            // Prints the shared static flag, so the value reflects changes made through any
            // profile, not only this one.
            str.Append("SMS Profile: Modified=").AppendLine(modified.ToString());
            str.AppendLine(this.inbox.ToString());
            str.AppendLine(this.synchronsisation.ToString());
            str.AppendLine(this.messages.ToString());
            str.AppendLine(this.serviceCenter.ToString());
            str.AppendLine(this.timerSettings.ToString());
            // The label and the values are joined with no separator between them.
            str.Append("WindowsSettings").AppendLine(this.WindowsLocs.ToString());

            return str.ToString();
        }

        /// <summary>
        /// Returns all properties of this class but remove from string last access date
        /// because it changes every time user access to profile object.
        /// </summary>
        /// <returns></returns>
        public string SmsToString()
        {
            // Only the user-chosen inbox and message options are printed. Dates, timers, service
            // centre and window settings are left out, so the string stays the same across
            // accesses.
            return "User settings: leaveCopy=" + this.inbox.LeaveCopyOnSIM.ToString() +
                ", autoFwd=" + this.inbox.AutoForward.ToString() +
                ", autoFwdNum=" + this.inbox.AutoForwardPhone + ", msgC=" + 
                this.messages.MessageClass.ToString() + ", replyTo=" + this.messages.ReplyTo.ToString() +
                ", replyToNum=" + this.messages.ReplyToNumber + ", repUseSame=" + 
                this.messages.UseSameSMSC.ToString();
        }
    }
}
