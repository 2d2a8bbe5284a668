namespace MbnHelper
{
    using System;
    using MbnApi;

    /// <summary>
    /// The messages of an SMS read or class-0 event. ReadMsgs holds one MbbSmsReadMsgPdu for each
    /// PDU message the device delivered.
    /// </summary>
    internal class MbbSmsEventExArgs
    {
        public MbbSmsEventExArgs(MbbSmsFormat smsFormat, Array readMsgs, Boolean moreMsgs)
        {
            this.SmsFormat = smsFormat;
            this.MoreMsgs = moreMsgs;
            if (readMsgs != null)
            {
                MbbSmsReadMsgPdu[] msgs = new MbbSmsReadMsgPdu[readMsgs.Length];
                for (int i = 0; i < readMsgs.Length; i++)
                {
                    msgs[i] = new MbbSmsReadMsgPdu((IMbnSmsReadMsgPdu)readMsgs.GetValue(i));
                }

                this.ReadMsgs = msgs;
            }
        }

        public MbbSmsFormat SmsFormat { get; private set; }

        public Array ReadMsgs { get; private set; }

        public Boolean MoreMsgs { get; private set; }

        /// <summary>
        /// True when at least one of the messages is unread.
        /// </summary>
        public Boolean IsNewSmsOnList()
        {
            if (this.ReadMsgs != null)
            {
                foreach (MbbSmsReadMsgPdu msg in this.ReadMsgs)
                {
                    if (msg.Status == MbbSmsStatus.NEW)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
