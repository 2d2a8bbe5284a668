/*
 * Declares the contract for one outgoing PDU (its hex string and its octet length without the
 * service-centre address), together with the enumerations for message kind, status, message
 * attributes, send progress, national language and header element types.
 */
using System;


namespace Galrotro.DeviceAccess.Jalnetia
{
    //********************************************************************
    internal interface ISmsGenericPduData
    {
        /// <summary>
        /// The PDU with massage content.
        /// </summary>
        string PduString
        {
            get;
        }

        /// <summary>
        /// The length (in bytes) of the PDU without SCA.
        /// </summary>
        int Length
        {
            get;
        }
    }


    //********************************************************************
    internal enum SmsGenericType
    {
        SmsReceived = 0x00,
        SmsSubmit = 0x01,
        SmsStatusReport = 0x02,
        EmsReceived = 0x40,
        EmsSubmit = 0x41,
        /// <summary>
        /// Has no explicit value, so it takes the next number after EmsSubmit, 0x42.
        /// </summary>
        Unknown
    }


    //********************************************************************
    internal enum SmsGenericStatus
    {
        New,
        Old,
        Draft,
        Sent,
        /// <summary>
        /// An SDK attribute that names no status.
        /// </summary>
        SmsGenericStatusInvalidValue
    }


    //********************************************************************
    internal enum SmsGenericAttribute
    {
        All,
        Index,
        New,
        Old,
        Sent,
        Draft
    }


    //********************************************************************
    internal enum SmsGenericSendStatus
    {
        /// <summary>
        /// Unknown is 0, the default; SmsGenericPduOut marks each PDU it builds as ReadyToSend.
        /// </summary>
        Unknown,
        Ok,
        InProgress,
        Error,
        ReadyToSend
    }


    //********************************************************************
    internal enum SmsGenericLanguageId
    {
        /// <summary>
        /// Reserved (0) is the default, and SmsGenericPduOut treats it as "no language shift", so
        /// no national language header element is added for it.
        /// </summary>
        Reserved = 0,
        Turkish = 1,
        Spanish = 2,
        Portuguese = 3,
        Bengali = 4,
        Gujarati = 5,
        Hindi = 6,
        Kannada = 7,
        Malayalam = 8,
        Oriya = 9,
        Punjabi = 10,
        Tamil = 11,
        Telugu = 12,
        Urdu = 13
    }


    //********************************************************************
    internal enum SmsGenericIeType
    {
        /// <summary>
        /// Information element identifier codes; in a hex header, 36 is written "24" and 37 is
        /// written "25".
        /// </summary>
        ConcatenatedShortMessage08 = 0,
        ConcatenatedShortMessage16 = 8,
        NationalLanguageSingleShift = 36,
        NationalLanguageLockingShift = 37
    }
}
