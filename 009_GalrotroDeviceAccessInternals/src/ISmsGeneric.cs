/*
 * Declares the enumerations and interfaces for SMS handling. Incoming and outgoing messages share
 * a base with text, status and service-centre number. Incoming messages add raw PDU text, sender,
 * timestamp and a settable delivered flag. Outgoing messages add recipient, validity and
 * status-report settings and split into PDU parts, each with its own send status and request id
 * separate from the message-level ones.
 */
using System;

namespace Galrotro.DeviceAccess.Internals
{
    internal enum SmsGenericType : int
    {
        /// <summary>
        /// Values are explicit and not in declaration order: status report is 2 and submit is 1, so
        /// conversions from an int depend on the numbers, not on the order listed.
        /// </summary>
        SmsReceived = 0,
        SmsStatusReport = 2,
        SmsSubmit = 1,
        EmsReceived = 64,
        EmsSubmit = 65,
        Unknown = 66
    }

    internal enum SmsGenericStatus : int
    {
        New = 0,
        Old = 1,
        Draft = 2,
        Sent = 3
    }

    internal enum SmsGenericSendStatus : int
    {
        /// <summary>
        /// Members after Unknown take implicit values 1 to 4 in the order listed, so inserting a
        /// member here shifts every later value.
        /// </summary>
        Unknown = 0,
        Ok,
        InProgress,
        Error,
        ReadyToSend
    }

    internal enum SmsGenericIeType : int
    {
        /// <summary>
        /// The 8-bit and 16-bit concatenation entries differ only in their fixed codes, 0x00 and
        /// 0x08.
        /// </summary>
        ConcatenatedShortMessage08 = 0x00,
        ConcatenatedShortMessage16 = 0x08,
        NationalLanguageSingleShift = 0x24,
        NationalLanguageLockingShift = 0x25
    }

    internal enum SmsGenericLanguageId : int
    {
        Reserved = 0x00,
        Turkish = 0x01,
        Spanish = 0x02,
        Portuguese = 0x03,
        Bengali = 0x04,
        Gujarati = 0x05,
        Hindi = 0x06,
        Kannada = 0x07,
        Malayalam = 0x08,
        Oriya = 0x09,
        Punjabi = 0x0A,
        Tamil = 0x0B,
        Telugu = 0x0C,
        Urdu = 0x0D
    }

    internal enum SmsGenericAttribute : int
    {
        All = 0,
        Index = 1,
        New = 2,
        Old = 3,
        Sent = 4,
        Draft = 5
    }

    internal interface ISmsGeneric
    {
        string MessageText { get; }

        SmsGenericStatus Status { get; }

        string SmscNumber { get; }
    }

    internal interface ISmsGenericIn : ISmsGeneric
    {
		string PduData { get; }
		string SenderNumber { get; }
		DateTime TpServiceCentreTimeStamp { get; }
		Boolean Delivered { get; set; }
		Guid Guid { get; }
        uint DeviceIndex { get; }
    }

    internal interface ISmsGenericOut : ISmsGeneric
    {
        ISmsGenericPduData[] PduData { get; }

        string RecipientNumber { get; set; }

        int ValidityPeriod { get; set; }

        bool StatusReport { get; set; }

        int NumberOfMessages { get; }

        int ValidityPeriodDays { get; set; }

        int CharactersLeft { get; }

        SmsGenericLanguageId SmsLanguageId { get; }

        SmsGenericSendStatus SendStatus { get; }

        int RequestId { get; }
    }

    internal interface ISmsGenericPduData
    {
        string PduString { get; }

        int Length { get; }

        SmsGenericSendStatus SendStatus { get; }

        int RequestId { get; }
    }
}
