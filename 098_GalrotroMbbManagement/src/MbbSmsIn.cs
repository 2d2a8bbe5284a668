using System;
using Galrotro.MbbManagement.Sms;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// A message read from the device store, decoded from its PDU at construction.
    /// </summary>
    internal class MbbSmsIn : IMbbSmsIn
    {
        public MbbSmsIn(IMbbSmsReadMsgPdu readMsg)
        {
            this.Guid = Guid.NewGuid();
            this.DeviceIndex = readMsg.Index;
            this.Status = readMsg.Status;
            this.PduData = readMsg.PduData;

            MbbPduDecoder.MbbSmsBaseInfo info = MbbPduDecoder.Decode(this.PduData);
            this.SenderNumber = info.SourceNumber;
            this.MessageText = info.Text;
            this.TPServiceCentreTimeStamp = info.ReceivedDate;
        }

        public Guid Guid { get; private set; }

        /// <summary> Index of the message in the device store. </summary>
        public uint DeviceIndex { get; private set; }
        public MbbSmsStatus Status { get; private set; }
        public string PduData { get; private set; }
        public string SenderNumber { get; private set; }
        public string MessageText { get; private set; }
        public DateTime TPServiceCentreTimeStamp { get; private set; }
    }
}
