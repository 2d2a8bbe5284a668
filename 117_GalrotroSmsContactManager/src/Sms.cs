using System;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.SmsContactManager
{
    /// <summary>
    ///  DTO (Data transfer), data holder
    ///  With default setting ( new Sms() )
    /// 	- isRead = true
    /// </summary>
    public sealed class Sms
    {
        /// <summary> Default constructor </summary>
        public Sms()
        {
            // Fields are set to empty strings so ToString and FormatSms never concatenate nulls
            // from a default instance.
            fromTo = string.Empty;
            message = string.Empty;
            folder = string.Empty;
            state = SmsState.None;
            info = string.Empty;
            replyTo = string.Empty;
            // Every constructor marks the sms as read; callers must clear IsRead for unread
            // messages.
            IsRead = true;
        }

        /// <summary> Constructor </summary>
        /// <param name="id">Unique identifier</param>
        /// <param name="fromTo">Sender</param>
        /// <param name="message">Contents</param>
        public Sms(Guid id, string fromTo, string message, DateTime timeCreated)
        {
            // This constructor leaves folder null, unlike the default constructor, which sets it
            // to an empty string.
            this.id = id;
            // The constructors assign the field directly, so a null or empty sender is not
            // replaced by UnknownContact here.
            this.fromTo = fromTo;
            this.message = message;
            this.timeCreated = timeCreated;
            this.state = SmsState.None;
            this.info = string.Empty;
            this.replyTo = string.Empty;
            IsRead = true;
        }

        /// <summary> Constructor </summary>
        /// <param name="id">Unique identifier</param>
        /// <param name="fromTo">Sender</param>
        /// <param name="message">Contents</param>
        /// <param name="folder">Where is stored this sms</param>
        public Sms(Guid id, string fromTo, string message, DateTime timeCreated, string folder)
        {
            this.id = id;
            this.fromTo = fromTo;
            this.message = message;
            this.timeCreated = timeCreated;
            this.folder = folder;
            this.state = SmsState.None;
            this.info = string.Empty;
            this.replyTo = string.Empty;
            IsRead = true;
        }

        /// <summary> Get or set the sms id </summary>
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary> Get or set the sender/destinator </summary>
        public string FromTo
        {
            get { return fromTo; }
            set
            {
                // Null or empty senders are replaced by UnknownContact through the setter, so
                // FromTo read after a set is never empty.
                if (string.IsNullOrEmpty(value))
                {
                    // Not a business rule. But a definition for the unknow fromTo contact
                    value = Sms.UnknownContact;
                }
                fromTo = value;
            }
        }

        /// <summary> Get or set the message contents </summary>
        public string Message
        {
            // The getter returns the DequoteApo form while the field keeps the stored text;
            // ToString and FormatSms use the raw field.
            get { return Tools.DequoteApo(message); }
            set { message = value; }
        }

        ///<summary> Date of incoming or outgoing sms  </summary>
        public DateTime TimeCreated
        {
            get { return timeCreated; }
            set { timeCreated = value; }
        }

        ///<summary> Date of sms moving  </summary>
        public DateTime TimeModified
        {
            get { return timeModified; }
            set { timeModified = value; }
        }

        /// <summary> A boolean which indicating if the sms is read or not </summary>
        public bool IsRead
        {
            get { return isRead; }
            set { isRead = value; }
        }

        /// <summary> Get or set folder (Inbox, Outbox...) </summary>
        public string Folder
        {
            get { return folder; }
            set { folder = value; }
        }

        /// <summary> Get or set state of this sms </summary>
        public SmsState State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// Extra information for an sms.
        /// SMPP :  Combined with ReplyTo allows to perform an anonymous reply.
        ///         mOTA status (errorcode) ("TP-Status 0x00/0x06" or "TP-Status 0xC2"...)
        /// </summary>
        public string Info
        {
            get { return info; }
            set { info = value; }
        }

        /// <summary>
        /// Extra information for an sms.
        /// SMPP :  Combined with Info allows to perform an anonymous reply.
        /// </summary>
        public string ReplyTo
        {
            get
            {
                // A null replyTo is read as an empty string, so callers never get null.
                if (string.IsNullOrEmpty(replyTo)) return string.Empty;
                else return replyTo;
            }
            set { replyTo = value; }
        }

        /// <summary>  Return a string representation of this structure </summary>
        public override string ToString()
        {
            string s;
            // The leading marker is "*" for a read sms and "-" for an unread one.
            if (isRead) s = "*";
            else s = "-";

            // TimeModified is printed even when it was never set and still holds
            // DateTime.MinValue.
            s += " [" + folder + "] " + id + " " + state.ToString() + " " + timeCreated.ToString() + " " + timeModified.ToString() + Environment.NewLine + "   " + fromTo + ":" + message;
            if (!string.IsNullOrEmpty(info))
            {
                s += "; " + info;
            }
            if (!string.IsNullOrEmpty(replyTo))
            {
                s += "; " + replyTo;
            }
            return s;
        }

        /// <summary>  Format sms </summary>
        public string FormatSms()
        {
            // Dates use the current culture's short date and time formats, so the text differs by
            // locale.
            return fromTo + " (" + timeCreated.ToShortDateString() + " " + timeCreated.ToShortTimeString() + ") " + message;
        }

        /// <summary>  Format sms </summary>
        public string FormatSms(bool withTime)
        {
            if (withTime)
            {
                return fromTo + " (" + timeCreated.ToShortDateString() + " " + timeCreated.ToShortTimeString() + ") " + message;
            }
            else
            {
                // Without time, sender and message are separated by a single space only.
                return fromTo + " " + message;
            }
        }

        /// <summary> Default value for any unknown fromTo contact </summary>
        public const string UnknownContact = "*unknown-contact*";

        #region private declaration

        private string fromTo;
        private string message;
        private DateTime timeCreated;
        private DateTime timeModified;
        private string folder;
        private bool isRead;
        private Guid id;
        private SmsState state;
        private string info;
        private string replyTo;
        #endregion private declaration
    }
}
