/*
 * Plain settable carrier for one SMS read in PDU form: its index, raw message, PDU text and
 * status.
 */
using System;
using MbnApi;

namespace Galrotro.MbbManagement
{
    internal class MbbSmsReadMsgPdu : IMbbSmsReadMsgPdu
    {
        public uint Index { get; set; }
        public Array Message { get; set; }
        public string PduData { get; set; }
        public MbbSmsStatus Status { get; set; }
    }
}
