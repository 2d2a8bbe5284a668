/*
 * Declares field-only holders for the results of the McciMethod calls and for unsolicited
 * notifications, together with the enums they and the USSD codec use. Each response class records
 * its McciMethodResponse and a McciStatus. The query, set and unsolicited types also carry a Cid
 * and a VsData payload of the kind UssdCodecs builds and parses. No type here has behaviour of its
 * own.
 */
using System;
using System.Collections.Generic;

namespace MbnHelper
{
    #region Structures used internally

    internal class McciOpenCommandSessionsResponse
    {
        internal McciMethodResponse deviceServiceMethodIDResponse;
        internal Guid deviceServiceUUID;
        internal String deviceId;
        internal McciStatus status;
    }


    internal class McciCloseCommandSessionsResponse
    {
        internal McciMethodResponse deviceServiceMethodIDResponse;
        internal Guid deviceServiceUUID;
        internal String deviceId;
        internal McciStatus status;
    }


    /// <summary>
    /// status and mbimCidStatus are separate fields, so a caller needs to check each.
    /// informationBuffer holds the raw payload for cid, such as the USSD reply layout read by
    /// UssdCodecs.DecodeSetResponse.
    /// </summary>
    internal class McciQueryCommandResponse
    {
        internal McciMethodResponse deviceServiceMethodIDResponse;
        internal McciStatus status;
        internal Guid deviceServiceUUID;
        internal String deviceId;
        internal Cid cid;
        internal MbimStatusCodes mbimCidStatus;
        internal VsData informationBuffer;
    }


    internal class McciSetCommandResponse
    {
        internal McciMethodResponse deviceServiceMethodIDResponse;
        internal McciStatus status;
        internal Guid deviceServiceUUID;
        internal String deviceId;
        internal Cid cid;
        internal MbimStatusCodes mbimCidStatus;
        internal VsData informationBuffer;
    }


    internal class McciQuerySupportedServicesResponse
    {
        internal McciMethodResponse deviceServiceMethodIDResponse;
        internal String deviceId;
        internal McciStatus status;
        internal List<Guid> deviceServicesList;
    }


    /// <summary>
    /// Unsolicited events carry no method response or status, only the source service, device, cid
    /// and payload.
    /// </summary>
    internal class McciUnsolicitedEvents
    {
        internal Guid deviceServiceUUID;
        internal String deviceId;
        internal Cid cid;
        internal VsData informationBuffer;
    }


    internal class McciQuerySupportedCommandsResponse
    {
        internal McciMethodResponse deviceServiceMethodIDResponse;
        internal Guid deviceServiceUUID;
        internal String deviceId;
        internal McciStatus status;
        internal List<Cid> cidList;
    }

    
    #endregion

    #region Enums

    enum McciMethod : uint
    {
        QuerySupportedServices = 0,
        QuerySupportedCommands,
        OpenCommandSession,
        CloseCommandSession,
        QueryCommand,
        SetCommand
    }


    /// <summary>
    /// Each value equals its McciMethod counterpart (0 to 5 in the same order), so the two enums
    /// convert by casting.
    /// </summary>
    enum McciMethodResponse : uint
    {
        QuerySupportedServices = 0,
        QuerySupportedCommands,
        OpenCommandSession,
        CloseCommandSession,
        QueryCommand,
        SetCommand
    }


    /// <summary>
    /// Ussd is the only command ID defined here, so only the value 1 casts to a named Cid.
    /// </summary>
    enum Cid : uint
    {
        Ussd = 0x00000001
    }


    /// <summary>
    /// EncodeSet writes this value as the first 32-bit field of a request.
    /// </summary>
    internal enum UssdAction : uint
    {
        Initiate = 0,
        Continue = 1,
        Cancel = 2
    }


    internal enum UssdSessionState : uint
    {
        NewSession = 0,
        ExistingSession = 1
    }


    /// <summary>
    /// DecodeSetResponse treats 0 through 5 as known codes; any other value is logged as an error
    /// but still passed on.
    /// </summary>
    internal enum UssdResponse : uint
    {
        NoActionRequired = 0,
        ActionRequired,
        TerminatedByNW,
        OtherLocalClient,
        OperationNotSupported,
        NetworkTimeOut
    }

    /// <summary>
    /// Apart from OK (0), every status here has the high bit set.
    /// </summary>
    enum McciStatus : uint
    {
        MCCIMBIM_API_STATUS_OK = 0,
        MCCIMBIM_API_STATUS_ACCESSDENIED = 0x80070005,
        MCCIMBIM_API_STATUS_NOT_INITIALIZED = 0x80070006,
        MCCIMBIM_API_STATUS_INVAL_PARAMS = 0x80070007,
        MCCIMBIM_API_STATUS_UNSUPPORTED_FEATURE = 0x80070008,
        MCCIMBIM_API_STATUS_NOT_READY = 0x80070009,
        MCCIMBIM_API_STATUS_SESSION_ALREADY_OPEN = 0x8007000A,
        MCCIMBIM_API_STATUS_OTHER = 0x8007000B
    }
    #endregion

}
