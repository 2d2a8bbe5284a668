/*
 * Defines the SMS data the wrapper passes around: text messages with multipart metadata, raw PDU
 * records, request-outcome data and an assembler for multipart texts. MultipartSms is seeded with
 * one WinRtSmsText part and collects further bodies by part number through AddPart. It can then
 * produce a single one-part WinRtSmsText whose body joins the parts in ascending part-number
 * order. The other fields of that result come from the seeding part. AsWinRtSmsText, and AddPart
 * on a mismatched reference id, log through WinRtLogger, which throws if no logger has been set.
 */
using System;
using Windows.ApplicationModel.Core;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MbnsdkWinRtWrapper
{
/// <summary>
/// Immutable pair of a request id and an integer status reporting how a request ended.
/// </summary>
public class WinRtEventExArgs
{
    private uint m_requestID;
    private int m_status;

    public WinRtEventExArgs(uint requestID, int status)
    {
        m_requestID = requestID;
        m_status = status;
    }

    public uint RequestId
    {
        get
        {
            return m_requestID;
        }
    }

    public int Status
    {
        get
        {
            return m_status;
        }
    }
}

public class MultipartSms
{
    private Boolean isComplete = false;
    /// <summary>
    /// Bodies keyed by part number; SortPartsByKey replaces this instance after each AddPart so
    /// that insertion order follows ascending key order.
    /// </summary>
    private Dictionary<uint, String> Parts = new Dictionary<uint, string>();

    /// <summary>
    /// The seeding part is kept as ParameterStore, and its PartCount and PartReferenceId govern
    /// matching and completion for every later part.
    /// </summary>
    public MultipartSms(WinRtSmsText msg)
    {
        ParameterStore = msg;
        Parts.Add(msg.PartNumber, msg.Body);

    }

    public uint PartCount
    {
        get
        {
            return ParameterStore.PartCount;
        }
    }

    public uint PartReferenceId
    {
        get
        {
            return ParameterStore.PartReferenceId;
        }
    }

    public WinRtSmsText ParameterStore { get; private set; }

    public Boolean IsComplete
    {
        get
        {
            return isComplete;
        }
    }

    /// <summary>
    /// A reference id that differs from the seed's is only logged, and the part is still stored. A
    /// part number already present, including the seed's own, makes Dictionary.Add throw
    /// ArgumentException.
    /// </summary>
    public void AddPart(UInt32 refId, String body, UInt32 partNo)
    {
        if (refId != PartReferenceId)
        {
            WinRtLogger.Log(TraceLevel.Error, "Ref ID doesn't match {0}, {1}", refId.ToString(),PartReferenceId.ToString());
        }
        Parts.Add(partNo, body);
        SortPartsByKey();
        // Completion is judged by count alone: with PartCount 3, seed part 1 plus parts 3 and 2
        // reach Count 3 and set isComplete, which is never reset.
        if (Parts.Count == PartCount)
        {
            isComplete = true;
        }

    }

    /// <summary>
    /// Rebuilds the dictionary with keys inserted in ascending order, so parts added as 2 then 1
    /// are reinserted as 1 then 2; AsWinRtSmsText joins Parts.Values in that order.
    /// </summary>
    private void SortPartsByKey()
    {
        Dictionary<uint, string> sortedDict = new Dictionary<uint, string>();
        List<uint> keys = Parts.Keys.ToList();
        keys.Sort();
        foreach (uint key in keys)
        {
            sortedDict.Add(key, Parts[key]);
        }
        Parts = sortedDict;

    }

    /// <summary>
    /// Nothing checks IsComplete here, so whatever parts are present are joined.
    /// </summary>
    public WinRtSmsText AsWinRtSmsText()
    {

        List<String> PartValues;
        String newBody;
        WinRtSmsText multipartSms;
        PartValues = Parts.Values.ToList();

        // Bodies are concatenated with no separator, so "Hel" and "lo" give "Hello".
        newBody = String.Join(String.Empty, PartValues.ToArray());

        // The result is marked as a standalone message with part count 1, part number 1 and
        // reference id 0. IsNew and DeviceIndex are not copied and keep their defaults, and
        // MsgStatus is OLD.
        multipartSms = new WinRtSmsText(
            newBody,
            ParameterStore.Encoding,
            ParameterStore.From,
            ParameterStore.Id,
            ParameterStore.MessageClass,
            1, // Part Count
            1, // Part Number
            0, // Part Ref
            ParameterStore.Timestamp,
            ParameterStore.To
            );
        WinRtLogger.Log( TraceLevel.Info, "AsWinRtSmsText:{0}", multipartSms.ToString() );

        return multipartSms;
    }

    public override String ToString()
    {
        System.Text.StringBuilder msg = new System.Text.StringBuilder();
        msg.Append("MultipartSMS:RefId=");
        msg.Append(PartReferenceId.ToString());
        msg.Append(";PartCount=");
        msg.Append(PartCount.ToString());
        msg.Append(";isComplete=");
        msg.Append(isComplete.ToString());
        // If appending the parts fails, the exception is logged and the text built so far is
        // returned.
        try
        {
            foreach (KeyValuePair<UInt32, string> part in Parts)
            {
                msg.Append(";Part");
                msg.Append(part.ToString());
            }
        }
        catch (Exception ex)
        {
            WinRtLogger.Log(TraceLevel.Error, ex.ToString());
        }
        return msg.ToString();
    }
}

/// <summary>
/// Raw PDU string with its class, id and status; only MsgStatus can change after construction.
/// </summary>
public class WinRtSmsPdu
{
    public WinRtSmsPdu(String pduString, WinRtSmsClass msgClass, UInt32 id, WinRtSmsStatus status)
    {
        PduString = pduString;
        MsgClass = msgClass;
        Id = id;
        MsgStatus = status;
    }

    public String PduString { get; private set; }
    public WinRtSmsClass MsgClass { get; private set; }
    public UInt32 Id { get; private set; }
    public WinRtSmsStatus MsgStatus { get; set; }

    public override string ToString()
    {
        var msg = new System.Text.StringBuilder();
        msg.Append("PDU=");
        msg.Append(this.PduString);
        msg.Append(";MsgClass=");
        msg.Append(this.MsgClass.ToString());
        msg.Append(";Id=");
        msg.Append(this.Id.ToString());
        msg.Append(";MsgStatus=");
        msg.Append(this.MsgStatus.ToString());
        return msg.ToString();
    }
}

/// <summary>
/// Content fields are set only by the constructor. DeviceIndex (settable within this assembly),
/// IsNew and MsgStatus can change afterwards.
/// </summary>
public class WinRtSmsText
{
    private UInt32 m_DeviceIndex;
    public UInt32 DeviceIndex { 
        get{
            return m_DeviceIndex;
        }
        internal set{
            m_DeviceIndex = value;
        }
    }
    private Boolean isNew = false;
    public Boolean IsNew
    {
        get
        {
            return isNew;
        }
        set
        {
            isNew = value;
        }
    }
    public String Body { get; private set; }
    public WinRtSmsEncoding Encoding { get; private set; }
    public String From { get; private set; }
    public UInt32 Id { get; private set; }
    public WinRtSmsClass MessageClass { get; private set; }
    public UInt32 PartCount { get; private set; }
    public UInt32 PartNumber { get; private set; }
    public UInt32 PartReferenceId { get; private set; }
    private DateTimeOffset timestamp;
    public DateTimeOffset Timestamp {
        get
        {
            return this.timestamp;
        }
        private set
        {
            this.timestamp = value;
        }
    }
    public String To { get; private set; }

    private WinRtSmsStatus msgStatus;
    public WinRtSmsStatus MsgStatus
    {
        get
        {
            return this.msgStatus;
        }
        set
        {
            this.msgStatus = value;
        }
    }

    public WinRtSmsText(String body, WinRtSmsEncoding encoding, String from, UInt32 id,
        WinRtSmsClass messageClass, UInt32 partCount, UInt32 partNumber, UInt32 partRefId,
        DateTimeOffset timeStamp,
        String to)
    {
        this.Body = body;
        this.Encoding = encoding;
        this.From = from;
        this.Id = id;
        this.MessageClass = messageClass;
        this.PartCount = partCount;
        this.PartNumber = partNumber;
        this.PartReferenceId = partRefId;
        this.Timestamp = timeStamp;
        this.To = to;
        // Every new message starts as OLD; callers change MsgStatus afterwards.
        this.MsgStatus = WinRtSmsStatus.OLD;
    }

    public override string ToString()
    {
        var msg = new System.Text.StringBuilder();
        msg.Append("WinRtSmsText:Body=" + this.Body);
        msg.Append(";Encoding=" + this.Encoding.ToString());
        msg.Append(";From=" + this.From);
        msg.Append(";Id=" + this.Id.ToString());
        msg.Append(";MsgClass=" + this.MessageClass.ToString());
        msg.Append(";PartCount=" + this.PartCount.ToString());
        msg.Append(";PartNum=" + this.PartNumber.ToString());
        msg.Append(";PartRefId=" + this.PartReferenceId.ToString());
        msg.Append(";Timestamp=" + this.Timestamp.ToString());
        msg.Append(";To=" + this.To);
        msg.Append(";Status=" + this.MsgStatus);
        return msg.ToString();
    }
}
}
