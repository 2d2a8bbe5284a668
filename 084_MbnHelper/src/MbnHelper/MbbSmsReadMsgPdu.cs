namespace MbnHelper
{
    using System;
    using MbnApi;

    /// <summary>
    /// One stored message as read from the device, both raw and as PDU text; a copy of an
    /// IMbnSmsReadMsgPdu.
    /// </summary>
    internal class MbbSmsReadMsgPdu
    {
        internal MbbSmsReadMsgPdu(IMbnSmsReadMsgPdu readMsgPdu)
        {
            this.Index = readMsgPdu.index;
            this.Status = (MbbSmsStatus)readMsgPdu.status;
            this.PduData = readMsgPdu.PduData;
            this.Message = readMsgPdu.Message;
        }

        public UInt32 Index { get; private set; }

        public MbbSmsStatus Status { get; private set; }

        public String PduData { get; private set; }

        public Array Message { get; private set; }

        public override string ToString()
        {
            return "MbbSmsReadMsgPdu => Index: " + this.Index + "; Status: " + this.Status + "; PduData: " + this.PduData;
        }
    }
}
