/*
 * Holds one generic SMS PDU string with its length, send status and request id; only this assembly
 * sets them.
 */
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Internals
{
    internal class SmsGenericPduData : ISmsGenericPduData
    {
        public string PduString { get; internal set; }
        public int Length { get; internal set; }
        public SmsGenericSendStatus SendStatus { get; internal set; }
        public int RequestId { get; internal set; }
    }
}
