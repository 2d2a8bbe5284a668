using System;
using System.ComponentModel;

namespace Galrotro.Data
{
    /// <summary>
    /// One SMS; Id is what DeleteSms and SmsIsRead use to find it.
    /// </summary>
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class SMS 
    {
        #region Data
        private Guid id;
        /// <summary>
        /// Globally unique ID used to locate this sms
        /// </summary>
        public Guid Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        private string to;
        /// <summary>
        /// MSISDN Recipient's number
        /// </summary>
        public string To
        {
            get { return this.to; }
            set { this.to = value; }
        }

        private string msg;
        /// <summary>
        /// Message content
        /// </summary>
        public string Msg
        {
            get { return this.msg; }
            set { this.msg = value; }
        }

        private SMSStatus status;
        /// <summary>
        /// Send now/ save/ etc as defined by <see cref="Service.SMSStatus"/>
        /// </summary>
        public SMSStatus Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        private DateTime localTime;
        public DateTime LocalTime
        {
            get { return localTime; }
            set { localTime = value; }
        }
        #endregion

        /// <summary>
        /// LocalTime is left as DateTime.MinValue.
        /// </summary>
        public SMS()
        {
            this.id = Guid.Empty;
            this.to = String.Empty;
            this.msg = String.Empty;
            this.status = SMSStatus.Unknown;
        }

        /// <summary>
        /// Overloaded constructor
        /// </summary>
        /// <param name="to"></param>
        /// <param name="msg"></param>
        public SMS(Guid id, string to, string msg, DateTime time, SMSStatus status)
        {
            // No argument is checked; null to or msg is stored as given.
            this.id = id;
            this.to = to;
            this.msg = msg;
            this.localTime = time;
            this.status = status;
        }
    }
}
