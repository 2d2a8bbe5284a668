using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Jalnetia;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// Received SMS-DELIVER PDUs, decoded as the SMS handler does for an SDK that hands up PDUs.
    /// </summary>
    public class SmsPduTests
    {
        [Theory]
        // 7-bit default alphabet, no message class
        [InlineData("07911326040000F0040B911346610089F60000208062917314080CC8F71D14969741F977FD07", "+31641600986", "How are you?", L1SmsMessageClass.None)]
        // UCS2
        [InlineData("07911326040000F0040B911346610089F60008208062917314080A00480065006C006C006F", "+31641600986", "Hello", L1SmsMessageClass.None)]
        // 7-bit flash message (class 0)
        [InlineData("07911326040000F0040B911346610089F60010208062917314080CC8F71D14969741F977FD07", "+31641600986", "How are you?", L1SmsMessageClass.Class0)]
        public void ReceivedPduGivesSenderTextAndClass(string pdu, string sender, string text, L1SmsMessageClass messageClass)
        {
            var sms = new SmsGenericPduIn { PduData = pdu };

            Assert.Equal(sender, sms.SenderNumber);
            Assert.Equal(text, sms.MessageText);
            Assert.Equal(messageClass, sms.MsgClass);
        }
    }
}
