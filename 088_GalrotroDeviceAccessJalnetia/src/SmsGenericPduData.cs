/*
 * Carries one outgoing encoded message: its string, text length, send status and request id, all
 * settable only internally.
 */
namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class SmsGenericPduData : ISmsGenericPduData
    {
        public string PduString { get; internal set; }

        public int Length { get; internal set; }

        public SmsGenericSendStatus SendStatus { get; internal set; }

        public int RequestId { get; internal set; }
    }
}
