using System;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// The messages of an SMS read or class 0 notification: their format, the IMbnSmsReadMsgPdu
    /// objects and whether more of the same read follow.
    /// </summary>
    internal class MbbSmsEventExArgs : IMbbSmsEventExArgs
    {
        public MbbSmsEventExArgs(MBN_SMS_FORMAT smsFormat, Array readMsgs, bool moreMsgs)
        {
            this.SmsFormat = smsFormat;
            this.ReadMsgs = readMsgs;
            this.MoreMsgs = moreMsgs;
        }

        public MBN_SMS_FORMAT SmsFormat { get; private set; }
        public Array ReadMsgs { get; private set; }
        public bool MoreMsgs { get; private set; }
    }
}
