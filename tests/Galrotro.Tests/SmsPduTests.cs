using System;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Jalnetia;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// SMS PDUs as the SMS handler reads and writes them for an SDK that takes PDUs: received
    /// SMS-DELIVER PDUs decoded, texts encoded as SMS-SUBMIT PDUs (service centre, recipient, 24-hour
    /// validity).
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class SmsPduTests
    {
        public SmsPduTests()
        {
            // The encoding reads the installed operator data (EnvironmentData.Opco).
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
        }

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

        [Fact]
        public void TwoPartsOfAReceivedMessageAreReadAsOneMessage()
        {
            // UCS2 SMS-DELIVER parts with a concatenation header: reference CC, two parts.
            const string head = "07911326040000F0440B911346610089F6000820806291731408";
            var handler = new SmsGenericHandler();
            handler.AddPdu(true, "modem", head + "12050003CC020100480065006C006C006F0020", SmsGenericStatus.New, 1);
            handler.AddPdu(true, "modem", head + "10050003CC02020077006F0072006C0064", SmsGenericStatus.New, 2);

            IL1ReceivedSmsInfo sms = Assert.Single(handler.GetSmsMsgs("modem", SmsGenericAttribute.New, 0));
            Assert.Equal("Hello world", sms.MessageText);
            Assert.Equal("+31641600986", sms.SenderNumber);
        }

        [Theory]
        // 7-bit default alphabet
        [InlineData("hellohello", "07914407900000F011000B914407900021F30000A70AE8329BFD4697D9EC37", 23)]
        // a character outside the default alphabet: UCS2
        [InlineData("Zażółć gęślą jaźń", "07914407900000F011000B914407900021F30008A722005A0061017C00F301420107002000670119015B006C01050020006A0061017A0144", 48)]
        // UCS2 code units from 0x8000: an emoji
        [InlineData("Hi \U0001F600", "07914407900000F011000B914407900021F30008A70A004800690020D83DDE00", 24)]
        public void SentTextGivesOneSubmitPdu(string text, string pdu, int length)
        {
            var sms = new SmsGenericPduOut("+44700900000", "+44700900123", text, L1SmsMessageClass.None);

            ISmsGenericPduData part = Assert.Single(sms.PduData);
            Assert.Equal(pdu, part.PduString);
            Assert.Equal(length, part.Length);
        }
    }
}
