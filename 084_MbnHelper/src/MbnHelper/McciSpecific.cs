/*
 * Runs USSD exchanges through the Windows Mobile Broadband vendor-specific operation interface, as
 * a single shared instance. The constructor subscribes an event handler to the interface manager's
 * vendor-specific events connection point. InitVsUssd then runs three blocking steps in a fixed
 * order: query services, query commands, open session. Each step resets the shared static
 * McciRespondEvent, sends a byte buffer with SetVendorSpecific and waits up to 30 seconds;
 * HandleSetVendorSpecificComplete decodes the reply into a static slot and sets the event, and the
 * step validates the slot and clears it. UssdSend and UssdCancel return a request id at once, and
 * replies and unsolicited notifications reach subscribers through ReadUssd.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;

using MbnApi;

namespace MbnHelper
{
/// <summary>
/// The private constructor and GetMcciSpecific keep one instance per process. The static response
/// slots and McciRespondEvent are shared by every call path, so only one blocking step can be
/// waiting at a time.
/// </summary>
public class McciSpecific : IDisposable
{

    /// <summary>
    /// Device service UUID written into every session request and checked against every response
    /// and notification; anything carrying another UUID is rejected.
    /// </summary>
    static readonly Guid ussdGuid = new Guid("{E550A0C8-5E82-479E-82F7-10ABF4C3351F}");
    /// <summary>
    /// Wait limit in milliseconds for each blocking step, passed to WaitOne: 30000 ms is 30
    /// seconds.
    /// </summary>
    const int mcciTimeout = 30000;

    /// <summary>
    /// Guards the lazy creation in GetMcciSpecific so concurrent first callers cannot build two
    /// instances.
    /// </summary>
    private static readonly Object singletonLock = new Object();
    private static McciSpecific mcciSpecific = null;

    /// <summary>
    /// Auto-reset, so one Set releases a single WaitOne and the event rearms itself. Each blocking
    /// helper resets it before sending, and HandleSetVendorSpecificComplete sets it once a
    /// session-level reply has been stored, or when a completion arrives without data.
    /// </summary>
    static AutoResetEvent McciRespondEvent = new AutoResetEvent(false);
    /// <summary>
    /// Each slot below is written by HandleSetVendorSpecificComplete and read by the helper of the
    /// same method. The helper's finally block sets it back to null, so a later call never sees an
    /// older reply.
    /// </summary>
    static McciQuerySupportedServicesResponse querySupportedServicesResponse = null;
    static McciQuerySupportedCommandsResponse querySupportedCommandsResponse = null;
    static McciOpenCommandSessionsResponse openCommandSessionsResponse = null;
    static McciCloseCommandSessionsResponse closeCommandSessionsResponse = null;

    /// <summary>
    /// Stays null until all three InitVsUssd steps succeed. UssdSend and UssdCancel refuse to run
    /// while it is null, and the response and notification handlers drop any message whose device
    /// id differs from it.
    /// </summary>
    private string deviceId;

    private bool needDoubleSend = false;

    private VendorSpecificDevServicesEventHandler eventHandler;

    private MbnApi.IMbnInterfaceManager infMgr;
    /// <summary>
    /// Connection point returned by FindConnectionPoint. It stays null if the constructor fails
    /// before that call, which Dispose checks for.
    /// </summary>
    private MbnApi.IConnectionPoint devServCP;
    /// <summary>
    /// Cookie returned by Advise; Unadvise needs it to remove the subscription.
    /// </summary>
    private uint devServCookie;

    /// <summary>
    /// Creates the instance under the lock the first time, then returns the same object. The
    /// constructor logs its own failures and does not throw, so callers get an instance even when
    /// the event subscription could not be made.
    /// </summary>
    public static McciSpecific GetMcciSpecific()
    {
        lock (singletonLock)
        {
            if (mcciSpecific == null)
            {
                mcciSpecific = new McciSpecific();
            }
            return mcciSpecific;
        }
    }

    /// <summary>
    /// Creates the interface manager, then subscribes the handler returned by
    /// VendorSpecificDevServicesEventHandler.GetObject to the vendor-specific events. Any exception
    /// in these steps is logged and swallowed.
    /// </summary>
    private McciSpecific()
    {
        infMgr = new MbnInterfaceManagerClass();

        try
        {
            // Get the Connection Point for IID_IMbnVendorSpecificEvents
            Guid iidVendorSpecificEvents = typeof(IMbnVendorSpecificEvents).GUID;
            // The 'as' cast yields null if the manager is not a connection point container. The
            // next call then throws NullReferenceException, which the catch below logs.
            IConnectionPointContainer cpc = infMgr as IConnectionPointContainer;
            cpc.FindConnectionPoint(ref iidVendorSpecificEvents, out devServCP);
            // Advise to the Vendor Specific Connection Point
            this.eventHandler = VendorSpecificDevServicesEventHandler.GetObject();
            devServCP.Advise(this.eventHandler, out devServCookie);
        }
        catch (Exception ex)
        {
            ex.GetBaseException();
            MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
        }
    }

    /// <summary>
    /// Standard dispose pattern. The cleanup runs in Dispose(bool), and finalization is suppressed
    /// afterwards.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Behaves the same for both values of disposing. It removes the event subscription when a
    /// connection point exists, and any exception from Unadvise is logged, not thrown.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        try
        {
            if (devServCP != null)
            {
                devServCP.Unadvise(devServCookie);
            }
        }
        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
        }
    }

    public delegate void ReadUssdHandler(string ussd, uint reqId);
    /// <summary>
    /// Raised with the decoded USSD text and a request id. The id matches the value returned by
    /// UssdSend or UssdCancel for command replies, and is 0 for unsolicited notifications.
    /// </summary>
    public event ReadUssdHandler ReadUssd;

    /// <summary>
    /// Returns true only when the service list contains ussdGuid, the command list contains
    /// Cid.Ussd and a session is open (or was already open). Each step depends on the one before
    /// it. Any exception, including ArgumentNullException for a null or empty id, is caught, logged
    /// and turned into false.
    /// </summary>
    public bool InitVsUssd(string argDeviceId)
    {
        try
        {
            MbnHelperLogger.Log(TraceLevel.Info, "InitVsUssd {0}", argDeviceId);

            if (String.IsNullOrEmpty(argDeviceId))
            {
                throw new ArgumentNullException("argDeviceId");
            }

            // Re-initialising while a device is selected closes the old session first. This clears
            // deviceId, so a failure further down leaves no device selected.
            if (!String.IsNullOrEmpty(this.deviceId))
            {
                MbnHelperLogger.Log(TraceLevel.Warning, "InitVsUssd: interfaceId still set {0}", this.deviceId);
                DeselectDevice();
            }

            // Step one: the device must list ussdGuid among its services.
            if (!MyQuerySupportedServices(argDeviceId))
            {
                MbnHelperLogger.Log(TraceLevel.Warning, "InitVsUssd: USSD is not supported");
                return false;
            }

            // Step two: that service must list Cid.Ussd among its commands.
            if (!MyQuerySupportedCommands(argDeviceId))
            {
                MbnHelperLogger.Log(TraceLevel.Warning, "InitVsUssd: query commands failes");
                return false;
            }

            // Step three: open the command session. SESSION_ALREADY_OPEN counts as success here.
            if (!MyOpenCommandSession(argDeviceId))
            {
                MbnHelperLogger.Log(TraceLevel.Warning, "InitVsUssd: open session failes");
                return false;
            }

            // Set only after all three steps succeed, so deviceId is never non-null for a device
            // whose session did not open.
            this.deviceId = argDeviceId;

            this.needDoubleSend = true;

            return true;
        }
        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "InitVsUssd: {0}", ex);
            this.deviceId = null;
            return false;
        }
    }

    /// <summary>
    /// Always returns true; a failed close is only logged. Does nothing when no device is selected.
    /// </summary>
    public bool DeselectDevice()
    {
        MbnHelperLogger.Log(TraceLevel.Info, "DeselectDevice");

        if (deviceId != null)
        {
            try
            {
                if (!MyCloseCommandSession())
                {
                    MbnHelperLogger.Log(TraceLevel.Warning, "DeselectDevice: close session failes");
                }
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "DeselectDevice: {0}", ex);
            }
            // Cleared even when closing failed, so the next InitVsUssd starts from an empty
            // selection.
            deviceId = null;
        }
        return true;
    }

    /// <summary>
    /// Sends str as an Initiate action, or as a Continue action when cont is true. Returns the
    /// request id without waiting for the reply; the reply later arrives through ReadUssd with that
    /// same id. A return value of 0 means sending failed.
    /// </summary>
    public uint UssdSend(string str, bool cont)
    {
        MbnHelperLogger.Log(TraceLevel.Info, "UssdSend ({0}, {1})", str, cont);

        // This check sits outside the try block, so InvalidOperationException reaches the caller
        // and is not turned into 0.
        if (deviceId == null)
        {
            throw new InvalidOperationException("InterfaceId is empty");
        }

        uint reqId = 0;

        try
        {
            UssdAction ussdAction = cont ? UssdAction.Continue : UssdAction.Initiate;
            VsData data = UssdCodecs.EncodeSet(ussdAction, str);
            // MySetCommand returns 0 when it catches an exception, which this method passes on as
            // its failure value.
            reqId = MySetCommand(ussdGuid, data);
            if (reqId == 0)
                MbnHelperLogger.Log(TraceLevel.Warning, "UssdSend: send set command failed");
            return reqId;
        }
        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "UssdSend: {0}", ex);
            return reqId;
        }
    }

    /// <summary>
    /// Same flow as UssdSend, but sends the Cancel action with an empty string. Returns 0 on
    /// failure and throws when no device is selected.
    /// </summary>
    public uint UssdCancel()
    {
        MbnHelperLogger.Log(TraceLevel.Info, "UssdCancel");

        if (deviceId == null)
        {
            throw new InvalidOperationException("InterfaceId is empty");
        }

        uint reqId = 0;

        try
        {
            VsData data = UssdCodecs.EncodeSet(UssdAction.Cancel, string.Empty);
            reqId = MySetCommand(ussdGuid, data);
            if (reqId == 0)
                MbnHelperLogger.Log(TraceLevel.Warning, "UssdCancel: send set command failed");
            return reqId;
        }
        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "UssdCancel: {0}", ex);
            return reqId;
        }
    }

    private void FireRetrievedUssd(string atRespondMessage, uint reqId)
    {
        // Copies the delegate to a local first, so a subscriber removed on another thread between
        // the null check and the invocation cannot cause a null call.
        ReadUssdHandler usr = ReadUssd;
        if (usr == null)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "ReadUssd was null");
            return;
        }

        // Calls each subscriber separately, so an exception from one is logged and the remaining
        // subscribers still run. DynamicInvoke wraps subscriber exceptions in
        // TargetInvocationException.
        Delegate[] invocationList = usr.GetInvocationList();

        foreach (Delegate d in invocationList)
        {
            try
            {
                d.DynamicInvoke(new object[] { atRespondMessage, reqId });
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "FireRetrievedUssd {0}", ex);
            }
        }
    }

    #region Helper functions

    /// <summary>
    /// Request: a 4-byte method id. Checks run in this order: timeout, missing reply, status,
    /// method id, device id, and presence of ussdGuid in the service list. The first failed check
    /// returns false.
    /// </summary>
    bool MyQuerySupportedServices(string argDeviceId)
    {
        try
        {
            IMbnInterface intf = MbnInterface(argDeviceId);

            // If the interface does not support vendor-specific operations, the 'as' cast gives
            // null and SetVendorSpecific throws NullReferenceException. The catch below turns that
            // into false.
            IMbnVendorSpecificOperation vendorOperation = intf as IMbnVendorSpecificOperation;

            // Capacity matches the fields added below: one 4-byte method id.
            VsData data = new VsData(4);

            // deviceServiceMethodIDRequest
            data.Add((uint)McciMethod.QuerySupportedServices);

            MbnHelperLogger.Log(TraceLevel.Verbose, "QuerySupportedServices send data:{0}", HexDump(data.Data));

            // Reset before sending, so a Set left over from an earlier late completion cannot
            // satisfy this wait.
            McciRespondEvent.Reset();

            uint requestId;
            vendorOperation.SetVendorSpecific(data.Data, out requestId);

            MbnHelperLogger.Log(TraceLevel.Info, "MyQuerySupportedServices: RequestId={0}", requestId);

            // WaitOne returns false when the 30-second limit passes without a Set.
            if (!McciRespondEvent.WaitOne(mcciTimeout))
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedServices: timeout");
                return false;
            };

            // Null here means the completion carried no data, or the event was set by a reply of
            // another method type that filled a different slot.
            if (querySupportedServicesResponse == null)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedServices: no respons data available");
                return false;
            };

            if (querySupportedServicesResponse.status != McciStatus.MCCIMBIM_API_STATUS_OK)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedServices: status = {0}", querySupportedServicesResponse.status);
                return false;
            };

            if (querySupportedServicesResponse.deviceServiceMethodIDResponse != McciMethodResponse.QuerySupportedServices)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedServices: Wrong response {0}", querySupportedServicesResponse.deviceServiceMethodIDResponse);
                return false;
            }

            if (querySupportedServicesResponse.deviceId != argDeviceId)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedServices: deviceId wrong {0} != {1}", querySupportedServicesResponse.deviceId, argDeviceId);
                return false;
            }

            bool foundUssd = false;
            foreach (Guid guid in querySupportedServicesResponse.deviceServicesList)
            {
                if (guid == ussdGuid)
                {
                    foundUssd = true;
                    break;
                }
            }

            if (!foundUssd)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedServices: USSD Guid missing");
                return false;
            }

            return true;
        }

        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedServices: " + ex.ToString());
            return false;
        }
        finally
        {
            // Runs on every return path, including timeout, so a reply that arrives late can only
            // fill the slot for the next call.
            querySupportedServicesResponse = null;
        }
    }

    /// <summary>
    /// Request: 4-byte method id plus the 16-byte service UUID, so 20 bytes. Succeeds only if the
    /// reply is for ussdGuid and this device, and lists Cid.Ussd.
    /// </summary>
    bool MyQuerySupportedCommands(string argDeviceId)
    {
        try
        {
            IMbnInterface intf = MbnInterface(argDeviceId);

            IMbnVendorSpecificOperation vendorOperation = intf as IMbnVendorSpecificOperation;

            VsData data = new VsData(20);

            // deviceServiceMethodIDRequest
            data.Add((uint)McciMethod.QuerySupportedCommands);

            // deviceServiceUUID
            data.Add(ussdGuid);

            MbnHelperLogger.Log(TraceLevel.Verbose, "QuerySupportedCommands send data:{0}", HexDump(data.Data));

            McciRespondEvent.Reset();

            uint requestId;
            vendorOperation.SetVendorSpecific(data.Data, out requestId);

            MbnHelperLogger.Log(TraceLevel.Info, "MyQuerySupportedCommands: RequestId={0}", requestId);

            if (!McciRespondEvent.WaitOne(mcciTimeout))
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedCommands: timeout");
                return false;
            };

            if (querySupportedCommandsResponse == null)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedCommands: no respons data available");
                return false;
            };

            if (querySupportedCommandsResponse.status != McciStatus.MCCIMBIM_API_STATUS_OK)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedCommands: status = {0}", querySupportedCommandsResponse.status);
                return false;
            };

            if (querySupportedCommandsResponse.deviceServiceUUID != ussdGuid)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedCommands: wrong deviceServiceUUID = {0}", querySupportedCommandsResponse.deviceServiceUUID);
                return false;
            }

            if (querySupportedCommandsResponse.deviceServiceMethodIDResponse != McciMethodResponse.QuerySupportedCommands)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedCommands: Wrong response {0}", querySupportedCommandsResponse.deviceServiceMethodIDResponse);
                return false;
            }

            if (querySupportedCommandsResponse.deviceId != argDeviceId)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedCommands: deviceId wrong {0} != {1}", querySupportedCommandsResponse.deviceId, argDeviceId);
                return false;
            }

            bool foundUssd = false;
            foreach (Cid cid in querySupportedCommandsResponse.cidList)
            {
                if (cid == Cid.Ussd)
                {
                    foundUssd = true;
                    break;
                }
            }

            if (!foundUssd)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedCommands: Cid USSD missing");
                return false;
            }


            return true;
        }

        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "MyQuerySupportedCommands: " + ex.ToString());
            return false;
        }
        finally
        {
            querySupportedCommandsResponse = null;
        }
    }

    /// <summary>
    /// Request: 4-byte method id, 16-byte service UUID and a 4-byte maximum session version of 1,
    /// so 4 + 16 + 4 = 24 bytes.
    /// </summary>
    bool MyOpenCommandSession(string argDeviceId)
    {
        try
        {
            IMbnInterface intf = MbnInterface(argDeviceId);

            IMbnVendorSpecificOperation vendorOperation = intf as IMbnVendorSpecificOperation;

            VsData data = new VsData(24);

            // deviceServiceMethodIDRequest
            data.Add((uint)McciMethod.OpenCommandSession);

            // deviceServiceUUID
            data.Add(ussdGuid);

            // deviceServiceSessionMaxVersion
            data.Add(1);

            MbnHelperLogger.Log(TraceLevel.Verbose, "OpenCommandSession send data:{0}", HexDump(data.Data));

            McciRespondEvent.Reset();

            uint requestId;
            vendorOperation.SetVendorSpecific(data.Data, out requestId);

            MbnHelperLogger.Log(TraceLevel.Info, "MyOpenCommandSession: RequestId={0}", requestId);

            if (!McciRespondEvent.WaitOne(mcciTimeout))
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyOpenCommandSession: timeout");
                return false;
            };

            if (openCommandSessionsResponse == null)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyOpenCommandSession: no respons data available");
                return false;
            };

            if (openCommandSessionsResponse.status != McciStatus.MCCIMBIM_API_STATUS_OK)
            {
                // A session that is already open is logged as a warning only. The UUID, method and
                // device checks below still run before true is returned.
                if (openCommandSessionsResponse.status != McciStatus.MCCIMBIM_API_STATUS_SESSION_ALREADY_OPEN)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "MyOpenCommandSession: status = {0}", openCommandSessionsResponse.status);
                    return false;
                }
                else
                {
                    MbnHelperLogger.Log(TraceLevel.Warning, "MyOpenCommandSession: status = {0}", openCommandSessionsResponse.status);
                }
            };

            if (openCommandSessionsResponse.deviceServiceUUID != ussdGuid)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyOpenCommandSession: wrong deviceServiceUUID = {0}", openCommandSessionsResponse.deviceServiceUUID);
                return false;
            }

            if (openCommandSessionsResponse.deviceServiceMethodIDResponse != McciMethodResponse.OpenCommandSession)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyOpenCommandSession: Wrong response {0}", openCommandSessionsResponse.deviceServiceMethodIDResponse);
                return false;
            }

            if (openCommandSessionsResponse.deviceId != argDeviceId)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyOpenCommandSession: deviceId wrong {0} != {1}", openCommandSessionsResponse.deviceId, argDeviceId);
                return false;
            }

            return true;
        }

        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "MyOpenCommandSession: " + ex.ToString());
            return false;
        }
        finally
        {
            openCommandSessionsResponse = null;
        }
    }

    /// <summary>
    /// Works on the currently selected deviceId, not on an argument; DeselectDevice calls it while
    /// deviceId is still set. Request: method id plus service UUID, 20 bytes.
    /// </summary>
    bool MyCloseCommandSession()
    {
        try
        {
            IMbnInterface intf = MbnInterface(deviceId);

            IMbnVendorSpecificOperation vendorOperation = intf as IMbnVendorSpecificOperation;

            VsData data = new VsData(20);

            // deviceServiceMethodIDRequest
            data.Add((uint)McciMethod.CloseCommandSession);

            // deviceServiceUUID
            data.Add(ussdGuid);

            MbnHelperLogger.Log(TraceLevel.Verbose, "CloseCommandSession send data:{0}", HexDump(data.Data));

            McciRespondEvent.Reset();

            uint requestId;
            vendorOperation.SetVendorSpecific(data.Data, out requestId);

            MbnHelperLogger.Log(TraceLevel.Info, "MyCloseCommandSession: RequestId={0}", requestId);

            if (!McciRespondEvent.WaitOne(mcciTimeout))
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyCloseCommandSession: timeout");
                return false;
            };

            if (closeCommandSessionsResponse == null)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyCloseCommandSession: no respons data available");
                return false;
            };

            if (closeCommandSessionsResponse.status != McciStatus.MCCIMBIM_API_STATUS_OK)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyCloseCommandSession: status = {0}", closeCommandSessionsResponse.status);
                return false;
            };

            if (closeCommandSessionsResponse.deviceServiceUUID != ussdGuid)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyCloseCommandSession: wrong deviceServiceUUID = {0}", closeCommandSessionsResponse.deviceServiceUUID);
                return false;
            }

            if (closeCommandSessionsResponse.deviceServiceMethodIDResponse != McciMethodResponse.CloseCommandSession)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyCloseCommandSession: Wrong response {0}", closeCommandSessionsResponse.deviceServiceMethodIDResponse);
                return false;
            }

            if (closeCommandSessionsResponse.deviceId != deviceId)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "MyCloseCommandSession: deviceId wrong {0} != {1}", closeCommandSessionsResponse.deviceId, deviceId);
                return false;
            }

            return true;
        }

        catch (Exception ex)
        {
            // An exception with this exact HResult is treated as a successful close and is not
            // logged.
            if (ex.HResult == -2147023728)
            {
                return true;
            }
            MbnHelperLogger.Log(TraceLevel.Error, "MyCloseCommandSession: " + ex.ToString());
            return false;
        }
        finally
        {
            closeCommandSessionsResponse = null;
        }
    }

    /// <summary>
    /// Sends a query command without waiting on McciRespondEvent. Its reply is routed by
    /// HandleSetVendorSpecificComplete to QueryCommandResponse. Layout: method id, service UUID,
    /// cid 1, payload length, payload.
    /// </summary>
    bool MyQueryCommand(string deviceId, Guid deviceServiceUUID, VsData data)
    {
        try
        {
            IMbnInterface intf = MbnInterface(deviceId);

            IMbnVendorSpecificOperation vendorOperation = intf as IMbnVendorSpecificOperation;

            // The payload length is rounded up to a multiple of 4 before being added to the fixed
            // part. For example, 10 bytes gives (10 + 3) & ~3 = 12, so the capacity is 32 + 12 =
            // 44.
            VsData vsData = new VsData(32 + (int)((data.Length + 3) & (~3)));

            // deviceServiceMethodIDRequest
            vsData.Add((uint)McciMethod.QueryCommand);

            // deviceServiceUUID
            vsData.Add(deviceServiceUUID);

            // cid
            vsData.Add(1);

            // informationBufferLength
            vsData.Add(data.Length);

            // informationBuffer
            vsData.Add(data.Data, true);

            MbnHelperLogger.Log(TraceLevel.Verbose, "QueryCommand send data:{0}", HexDump(vsData.Data));

            uint requestId;
            vendorOperation.SetVendorSpecific(vsData.Data, out requestId);

            MbnHelperLogger.Log(TraceLevel.Info, "MyQueryCommand: RequestId={0}", requestId);

            return true;
        }

        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "MyQueryCommand: " + ex.ToString());
            return false;
        }
    }

    /// <summary>
    /// Checks status, service UUID, method id, device id, cid and MBIM status in turn. The first
    /// mismatch logs and returns without raising ReadUssd. Only a reply passing every check is
    /// decoded and delivered with its request id.
    /// </summary>
    void QueryCommandResponse(McciQueryCommandResponse queryCommandResponse, uint reqId)
    {
        try
        {
            if (queryCommandResponse.status != McciStatus.MCCIMBIM_API_STATUS_OK)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "ProcessQueryCommandResponse: status = {0}", queryCommandResponse.status);
                return;
            };

            if (queryCommandResponse.deviceServiceUUID != ussdGuid)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "ProcessQueryCommandResponse: wrong deviceServiceUUID = {0}", queryCommandResponse.deviceServiceUUID);
                return;
            }

            if (queryCommandResponse.deviceServiceMethodIDResponse != McciMethodResponse.QueryCommand)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "ProcessQueryCommandResponse: Wrong response {0}", queryCommandResponse.deviceServiceMethodIDResponse);
                return;
            }

            if (queryCommandResponse.deviceId != deviceId)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "ProcessQueryCommandResponse: deviceId wrong {0} != {1}", queryCommandResponse.deviceId, deviceId);
                return;
            }

            if (queryCommandResponse.cid != Cid.Ussd)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "ProcessQueryCommandResponse: wrong cid {0}", queryCommandResponse.cid);
                return;
            }

            if (queryCommandResponse.mbimCidStatus != MbimStatusCodes.Success)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "ProcessQueryCommandResponse: wrong MBIM status {0}", queryCommandResponse.mbimCidStatus);
                return;
            }

            // Query replies are decoded with the same decoder as set replies.
            string atRespondMessage = UssdCodecs.DecodeSetResponse(queryCommandResponse.informationBuffer);

            FireRetrievedUssd(atRespondMessage, reqId);
        }

        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "ProcessQueryCommandResponse: " + ex.ToString());
            return;
        }

    }

    /// <summary>
    /// Builds and sends a set command for the selected device and returns the request id right
    /// away. The reply is handled later by SetCommandResponse. Returns 0 if building or sending
    /// throws.
    /// </summary>
    uint MySetCommand(Guid deviceServiceUUID, VsData data)
    {
        try
        {
            IMbnInterface intf = MbnInterface(deviceId);

            IMbnVendorSpecificOperation vendorOperation = intf as IMbnVendorSpecificOperation;

            // Header of 28 bytes plus the payload rounded up to 4 bytes. For example, a 13-byte
            // payload gives (13 + 3) & ~3 = 16, so the capacity is 28 + 16 = 44.
            VsData vsData = new VsData(28 + (int)((data.Length + 3) & (~3)));

            // deviceServiceMethodIDRequest
            vsData.Add((uint)McciMethod.SetCommand);

            // deviceServiceUUID
            vsData.Add(deviceServiceUUID);

            // cid
            vsData.Add(1);

            // informationBufferLength
            vsData.Add(data.Length);

            // informationBuffer
            vsData.Add(data.Data, true);

            MbnHelperLogger.Log(TraceLevel.Verbose, "MySetCommand send data:{0}", HexDump(vsData.Data));

            uint requestId;
            vendorOperation.SetVendorSpecific(vsData.Data, out requestId);

            MbnHelperLogger.Log(TraceLevel.Info, "MySetCommand: RequestId={0}", requestId);

            return requestId;
        }

        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "MySetCommand: " + ex.ToString());
            return 0;
        }
    }


    /// <summary>
    /// Runs on the thread that delivered the completion. A reply failing any check is logged and
    /// dropped, so the caller holding that request id never gets a ReadUssd call for it.
    /// </summary>
    void SetCommandResponse(McciSetCommandResponse setCommandResponse, uint reqId)
    {
        try
        {
            if (setCommandResponse.status != McciStatus.MCCIMBIM_API_STATUS_OK)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "SetCommandResponse: status = {0}", setCommandResponse.status);
                return;
            };

            if (setCommandResponse.deviceServiceUUID != ussdGuid)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "SetCommandResponse: wrong deviceServiceUUID = {0}", setCommandResponse.deviceServiceUUID);
                return;
            }

            if (setCommandResponse.deviceServiceMethodIDResponse != McciMethodResponse.SetCommand)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "SetCommandResponse: Wrong response {0}", setCommandResponse.deviceServiceMethodIDResponse);
                return;
            }

            if (setCommandResponse.deviceId != deviceId)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "SetCommandResponse: deviceId wrong {0} != {1}", setCommandResponse.deviceId, deviceId);
                return;
            }

            if (setCommandResponse.cid != Cid.Ussd)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "SetCommandResponse: wrong cid {0}", setCommandResponse.cid);
                return;
            }

            if (setCommandResponse.mbimCidStatus != MbimStatusCodes.Success)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "SetCommandResponse: wrong MBIM status {0}", setCommandResponse.mbimCidStatus);
                return;
            }

            // The informationBuffer holds only the payload bytes cut out by
            // DecodeSetCommandResponse, so the codec sees the USSD body without the outer header.
            string atRespondMessage = UssdCodecs.DecodeSetResponse(setCommandResponse.informationBuffer);

            MbnHelperLogger.Log(TraceLevel.Info, "SetCommandResponse: USSD respond: {0}", atRespondMessage);

            FireRetrievedUssd(atRespondMessage, reqId);
        }

        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "SetCommandResponse: " + ex.ToString());
            return;
        }

    }

    /// <summary>
    /// Notifications carry no status fields, so only the service UUID, device id and cid are
    /// checked. The message is delivered with request id 0, which sets it apart from replies to
    /// UssdSend and UssdCancel.
    /// </summary>
    void UnsolicitedEvent(McciUnsolicitedEvents unsolicitedEvent)
    {
        try
        {
            if (unsolicitedEvent.deviceServiceUUID != ussdGuid)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "UnsolicitedEvent: wrong deviceServiceUUID = {0}", unsolicitedEvent.deviceServiceUUID);
                return;
            }

            if (unsolicitedEvent.deviceId != deviceId)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "UnsolicitedEvent: deviceId wrong {0} != {1}", unsolicitedEvent.deviceId, deviceId);
                return;
            }

            if (unsolicitedEvent.cid != Cid.Ussd)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "UnsolicitedEvent: wrong cid {0}", unsolicitedEvent.cid);
                return;
            }

            string atRespondMessage = UssdCodecs.DecodeSetResponse(unsolicitedEvent.informationBuffer);

            FireRetrievedUssd(atRespondMessage, 0);
        }

        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "UnsolicitedEvent: " + ex.ToString());
            return;
        }

    }

    /// <summary>
    /// Turns a null interface into an exception, so every caller's catch block handles an unknown
    /// device the same way as any other failure.
    /// </summary>
    private IMbnInterface MbnInterface(string interfaceId)
    {
        IMbnInterface intf = infMgr.GetInterface(interfaceId);
        if (intf == null)
        {
            throw new NullReferenceException();
        }
        return intf;
    }

    #endregion

    #region Externals : VS_EVENT

    /// <summary>
    /// Entry point for unsolicited vendor-specific notifications. Null data is logged and ignored.
    /// The byte[] cast throws InvalidCastException for any other array type, and the catch below
    /// logs it. Decoding or delivery failures never propagate out of this method.
    /// </summary>
    public void HandleEventNotification(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData)
    {
        try
        {
            if (vendorSpecificData == null)
            {
                MbnHelperLogger.Log(TraceLevel.Warning, "HandleEventNotification: vendorSpecificData=null");
                return;
            }

            MbnHelperLogger.Log(TraceLevel.Info, "HandleEventNotification: vendorSpecificData.Length={0}", vendorSpecificData.Length);

            MbnHelperLogger.Log(TraceLevel.Verbose, HexDump((byte[])vendorSpecificData));

            VsData vsData = new VsData(vendorSpecificData);

            McciUnsolicitedEvents unsolicitedEvent = DecodeUnsolicitedEvents(vsData);

            UnsolicitedEvent(unsolicitedEvent);
        }
        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "HandleEventNotification: {0}", ex);
        }
    }

    #endregion

    #region Externals : COMPLETION

    /// <summary>
    /// Entry point for completions of SetVendorSpecific. It dispatches on the first 32-bit value of
    /// the data: replies to the four session methods are stored and signalled to the waiting
    /// helper, while command replies are processed on this thread and raised through ReadUssd.
    /// Exceptions are logged here.
    /// </summary>
    public void HandleSetVendorSpecificComplete(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData, uint reqId, int status)
    {
        try
        {
            string logtxt = "HandleSetVendorSpecificComplete: requestID=" + reqId.ToString();

            if (vendorSpecificData == null)
            {
                logtxt += ", vendorSpecificData=null";
                MbnHelperLogger.Log(TraceLevel.Info, logtxt);

                // Signalling without filling a slot wakes the waiting helper at once; it then
                // fails with "no respons data" and does not wait the full 30 seconds.
                McciRespondEvent.Set();
                return;
            }

            logtxt += ", vendorSpecificData.Length=" + vendorSpecificData.Length;
            MbnHelperLogger.Log(TraceLevel.Info, logtxt);

            MbnHelperLogger.Log(TraceLevel.Verbose, HexDump((byte[])vendorSpecificData));

            VsData vsData = new VsData(vendorSpecificData);
            UInt32 methodResponse = vsData.ReadUInt32();
            // Rewinds the reader, because each decoder reads the method id again as its first
            // field.
            vsData.ReadReset();

            switch ((McciMethodResponse)methodResponse)
            {
                case McciMethodResponse.QuerySupportedServices:
                    querySupportedServicesResponse = DecodeQuerySupportedServicesResponse(vsData);
                    McciRespondEvent.Set();
                    break;

                case McciMethodResponse.QuerySupportedCommands:
                    querySupportedCommandsResponse = DecodeQuerySupportedCommandResponse(vsData);
                    McciRespondEvent.Set();
                    break;

                case McciMethodResponse.OpenCommandSession:
                    openCommandSessionsResponse = DecodeOpenCommandSessionResponse(vsData);
                    McciRespondEvent.Set();
                    break;

                case McciMethodResponse.CloseCommandSession:
                    closeCommandSessionsResponse = DecodeCloseCommandSessionResponse(vsData);
                    McciRespondEvent.Set();
                    break;

                case McciMethodResponse.QueryCommand:
                    McciQueryCommandResponse queryCommandResponse = DecodeQueryCommandResponse(vsData);
                    QueryCommandResponse(queryCommandResponse, reqId);
                    break;

                case McciMethodResponse.SetCommand:
                    McciSetCommandResponse setCommandResponse = DecodeSetCommandResponse(vsData);
                    SetCommandResponse(setCommandResponse, reqId);
                    break;


                // An unknown method id is only logged. McciRespondEvent is not set, so a helper
                // waiting at that moment keeps waiting until its timeout.
                default:
                    MbnHelperLogger.Log(TraceLevel.Error, "Default HandleSetVendorSpecificComplete, value={0}", methodResponse);
                    break;

            }
        }
        catch (Exception ex)
        {
            MbnHelperLogger.Log(TraceLevel.Error, "HandleSetVendorSpecificComplete: {0}", ex);
        }

    }

    #endregion

    #region  MCCI driven

    /// <summary>
    /// Notification layout: service UUID, 32-bit length and device id string, 32-bit cid, 32-bit
    /// length and payload bytes. There is no method id or status field, unlike the replies.
    /// </summary>
    static McciUnsolicitedEvents DecodeUnsolicitedEvents(VsData vsData)
    {
        McciUnsolicitedEvents unsolicitedEvent = new McciUnsolicitedEvents();

        MbnHelperLogger.Log(TraceLevel.Verbose, "UnsolicitedEvents:");

        unsolicitedEvent.deviceServiceUUID = vsData.ReadGuid();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceServiceUUID={0}", unsolicitedEvent.deviceServiceUUID);

        unsolicitedEvent.deviceId = vsData.ReadString((int)vsData.ReadUInt32());

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceId={0}", unsolicitedEvent.deviceId);

        unsolicitedEvent.cid = (Cid)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    Cid={0}", unsolicitedEvent.cid.ToString());

        unsolicitedEvent.informationBuffer = new VsData(vsData.ReadArray((int)vsData.ReadUInt32()));

        MbnHelperLogger.Log(TraceLevel.Verbose, "    InformationBufferLength={0}", unsolicitedEvent.informationBuffer.Length);

        return unsolicitedEvent;
    }

    /// <summary>
    /// Reply layout: method id, 32-bit length and device id string, status, 32-bit count, then that
    /// many GUIDs. This reply carries no service UUID.
    /// </summary>
    static McciQuerySupportedServicesResponse DecodeQuerySupportedServicesResponse(VsData vsData)
    {
        McciQuerySupportedServicesResponse querySupportedServicesResponse = new McciQuerySupportedServicesResponse();

        MbnHelperLogger.Log(TraceLevel.Verbose, "QuerySupportedCommandsCompletion:");

        querySupportedServicesResponse.deviceServiceMethodIDResponse = (McciMethodResponse)vsData.ReadUInt32();

        querySupportedServicesResponse.deviceId = vsData.ReadString((int)vsData.ReadUInt32());

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceId={0}", querySupportedServicesResponse.deviceId);

        querySupportedServicesResponse.status = (McciStatus)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    Status={0}", PrintStatus(querySupportedServicesResponse.status));

        // The count is read as unsigned and cast to int. A value above int.MaxValue becomes
        // negative, and the List constructor throws. The dispatcher then logs the exception,
        // leaves the slot empty and does not set the event, so the waiting helper times out.
        int count = (int)vsData.ReadUInt32();
        querySupportedServicesResponse.deviceServicesList = new List<Guid>(count);

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceServicesCount={0}", count);

        // Runs exactly count times; a count of 0 leaves an empty list, and the later search then
        // fails.
        while (count-- > 0)
        {
            Guid tmp = vsData.ReadGuid();
            querySupportedServicesResponse.deviceServicesList.Add(tmp);
            MbnHelperLogger.Log(TraceLevel.Verbose, "        {0}", tmp.ToString());
        }

        // A length mismatch is only logged; the decoded reply is still returned and used.
        if (vsData.Length != vsData.Maxlen)
        {
            MbnHelperLogger.Log(TraceLevel.Warning, "Read length missmatch : vsData lenght={0}, maxLength={1}", vsData.Length, vsData.Maxlen);
        }

        return querySupportedServicesResponse;
    }

    /// <summary>
    /// Reply layout: method id, service UUID, 32-bit length and device id string, status, 32-bit
    /// count, then that many 32-bit cids.
    /// </summary>
    static McciQuerySupportedCommandsResponse DecodeQuerySupportedCommandResponse(VsData vsData)
    {
        McciQuerySupportedCommandsResponse querySupportedCommandsResponse = new McciQuerySupportedCommandsResponse();

        MbnHelperLogger.Log(TraceLevel.Verbose, "QuerySupportedCommandsCompletion:");

        querySupportedCommandsResponse.deviceServiceMethodIDResponse = (McciMethodResponse)vsData.ReadUInt32();

        querySupportedCommandsResponse.deviceServiceUUID = vsData.ReadGuid();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceServiceUUID={0}", querySupportedCommandsResponse.deviceServiceUUID);

        querySupportedCommandsResponse.deviceId = vsData.ReadString((int)vsData.ReadUInt32());

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceId={0}", querySupportedCommandsResponse.deviceId);

        querySupportedCommandsResponse.status = (McciStatus)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    Status={0}", PrintStatus(querySupportedCommandsResponse.status));

        int count = (int)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    CidCount={0}", count);

        querySupportedCommandsResponse.cidList = new List<Cid>(count);

        while (count-- > 0)
        {
            Cid tmp = (Cid)vsData.ReadUInt32();
            querySupportedCommandsResponse.cidList.Add(tmp);
            MbnHelperLogger.Log(TraceLevel.Verbose, "        {0}", tmp.ToString());
        }

        if (vsData.Length != vsData.Maxlen)
        {
            MbnHelperLogger.Log(TraceLevel.Warning, "Read length mismatch : vsData length={0}, maxLength={1}", vsData.Length, vsData.Maxlen);
        }

        return querySupportedCommandsResponse;
    }

    /// <summary>
    /// Reply layout: method id, service UUID, 32-bit length and device id string, status. There is
    /// no payload.
    /// </summary>
    static McciOpenCommandSessionsResponse DecodeOpenCommandSessionResponse(VsData vsData)
    {
        McciOpenCommandSessionsResponse openCommandSessionsResponse = new McciOpenCommandSessionsResponse();

        MbnHelperLogger.Log(TraceLevel.Verbose, "OpenCommandSessionCompletion:");

        openCommandSessionsResponse.deviceServiceMethodIDResponse = (McciMethodResponse)vsData.ReadUInt32();

        openCommandSessionsResponse.deviceServiceUUID = vsData.ReadGuid();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceServiceUUID={0}", openCommandSessionsResponse.deviceServiceUUID);

        openCommandSessionsResponse.deviceId = vsData.ReadString((int)vsData.ReadUInt32());

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceId={0}", openCommandSessionsResponse.deviceId);

        openCommandSessionsResponse.status = (McciStatus)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    Status={0}", PrintStatus(openCommandSessionsResponse.status));

        if (vsData.Length != vsData.Maxlen)
        {
            MbnHelperLogger.Log(TraceLevel.Warning, "Read length missmatch : vsData lenght={0}, maxLength={1}", vsData.Length, vsData.Maxlen);
        }
        return openCommandSessionsResponse;
    }

    /// <summary>
    /// Same layout as the open-session reply: method id, service UUID, device id, status.
    /// </summary>
    static McciCloseCommandSessionsResponse DecodeCloseCommandSessionResponse(VsData vsData)
    {
        McciCloseCommandSessionsResponse closeCommandSessionsResponse = new McciCloseCommandSessionsResponse();

        MbnHelperLogger.Log(TraceLevel.Verbose, "CloseCommandSessionCompletion:");

        closeCommandSessionsResponse.deviceServiceMethodIDResponse = (McciMethodResponse)vsData.ReadUInt32();

        closeCommandSessionsResponse.deviceServiceUUID = vsData.ReadGuid();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceServiceUUID={0}", closeCommandSessionsResponse.deviceServiceUUID);

        closeCommandSessionsResponse.deviceId = vsData.ReadString((int)vsData.ReadUInt32());

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceId={0}", closeCommandSessionsResponse.deviceId);

        closeCommandSessionsResponse.status = (McciStatus)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    Status={0}", PrintStatus(closeCommandSessionsResponse.status));

        if (vsData.Length != vsData.Maxlen)
        {
            MbnHelperLogger.Log(TraceLevel.Warning, "Read length missmatch : vsData lenght={0}, maxLength={1}", vsData.Length, vsData.Maxlen);
        }
        return closeCommandSessionsResponse;
    }

    /// <summary>
    /// Command reply layout: method id, status, service UUID, device id, cid, MBIM status, 32-bit
    /// length, payload. Here status comes before the UUID, unlike in the session replies.
    /// </summary>
    static McciQueryCommandResponse DecodeQueryCommandResponse(VsData vsData)
    {
        McciQueryCommandResponse queryCommandResponse = new McciQueryCommandResponse();

        MbnHelperLogger.Log(TraceLevel.Verbose, "QueryCommandCompletion:");

        queryCommandResponse.deviceServiceMethodIDResponse = (McciMethodResponse)vsData.ReadUInt32();

        queryCommandResponse.status = (McciStatus)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    Status={0}", PrintStatus(queryCommandResponse.status));

        queryCommandResponse.deviceServiceUUID = vsData.ReadGuid();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceServiceUUID={0}", queryCommandResponse.deviceServiceUUID);

        queryCommandResponse.deviceId = vsData.ReadString((int)vsData.ReadUInt32());

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceId={0}", queryCommandResponse.deviceId);

        queryCommandResponse.cid = (Cid)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    Cid={0}", queryCommandResponse.cid.ToString());

        // Converted through int, so in the default unchecked context a value above int.MaxValue
        // becomes negative before the enum conversion.
        queryCommandResponse.mbimCidStatus = (MbimStatusCodes)(int)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    MbimCidStatus={0}", queryCommandResponse.mbimCidStatus.ToString());

        int length = (int)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    InformationBufferLength={0}", length);

        // Copies exactly the stated number of payload bytes into a separate VsData for the codec.
        queryCommandResponse.informationBuffer = new VsData(vsData.ReadArray(length));

        if (vsData.Length != vsData.Maxlen)
        {
            MbnHelperLogger.Log(TraceLevel.Warning, "Read length mismatch : vsData lenght={0}, maxLength={1}", vsData.Length, vsData.Maxlen);
        }

        return queryCommandResponse;
    }

    /// <summary>
    /// Same layout and field order as the query-command reply.
    /// </summary>
    static McciSetCommandResponse DecodeSetCommandResponse(VsData vsData)
    {
        McciSetCommandResponse setCommandResponse = new McciSetCommandResponse();

        MbnHelperLogger.Log(TraceLevel.Verbose, "SetCommandCompletion:");

        setCommandResponse.deviceServiceMethodIDResponse = (McciMethodResponse)vsData.ReadUInt32();

        setCommandResponse.status = (McciStatus)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    Status={0}", PrintStatus(setCommandResponse.status));

        setCommandResponse.deviceServiceUUID = vsData.ReadGuid();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceServiceUUID={0}", setCommandResponse.deviceServiceUUID);

        setCommandResponse.deviceId = vsData.ReadString((int)vsData.ReadUInt32());

        MbnHelperLogger.Log(TraceLevel.Verbose, "    DeviceId={0}", setCommandResponse.deviceId);

        setCommandResponse.cid = (Cid)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    Cid={0}", setCommandResponse.cid.ToString());

        setCommandResponse.mbimCidStatus = (MbimStatusCodes)(int)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    MbimCidStatus={0}", setCommandResponse.mbimCidStatus.ToString());

        int length = (int)vsData.ReadUInt32();

        MbnHelperLogger.Log(TraceLevel.Verbose, "    InformationBufferLength={0}", length);

        setCommandResponse.informationBuffer = new VsData(vsData.ReadArray(length));

        if (vsData.Length != vsData.Maxlen)
        {
            MbnHelperLogger.Log(TraceLevel.Warning, "Read length mismatch : vsData length={0}, maxLength={1}", vsData.Length, vsData.Maxlen);
        }

        return setCommandResponse;
    }

    /// <summary>
    /// OK prints plain, and the listed error codes are wrapped in markers so they stand out in the
    /// log. Any other value prints as eight hex digits; for example, 42 gives "Invalid status
    /// 0x0000002A".
    /// </summary>
    static string PrintStatus(McciStatus status)
    {
        switch (status)
        {
            case McciStatus.MCCIMBIM_API_STATUS_OK:
                return status.ToString();

            case McciStatus.MCCIMBIM_API_STATUS_ACCESSDENIED:
            case McciStatus.MCCIMBIM_API_STATUS_NOT_INITIALIZED:
            case McciStatus.MCCIMBIM_API_STATUS_INVAL_PARAMS:
            case McciStatus.MCCIMBIM_API_STATUS_UNSUPPORTED_FEATURE:
            case McciStatus.MCCIMBIM_API_STATUS_NOT_READY:
            case McciStatus.MCCIMBIM_API_STATUS_SESSION_ALREADY_OPEN:
            case McciStatus.MCCIMBIM_API_STATUS_OTHER:
                return ">>> " + status.ToString() + " <<<<";

            default:
                return "Invalid status 0x" + ((uint)status).ToString("X8");
        }
    }

    #endregion

    #region debug

    /// <summary>
    /// Formats bytes for the verbose log, one line per bytesPerLine bytes: an 8-digit hex offset,
    /// the hex bytes with an extra space after every eighth byte, then the printable characters.
    /// With the default 16, the hex starts at column 11 and the characters at column 11 + 48 + 1 +
    /// 2 = 62.
    /// </summary>
    static string HexDump(byte[] bytes, int bytesPerLine = 16)
    {
        try
        {
            if (bytes == null) return "<null>";
            int bytesLength = bytes.Length;

            char[] HexChars = "0123456789ABCDEF".ToCharArray();

            int firstHexColumn =
                  8                   // 8 characters for the address
                + 3;                  // 3 spaces

            int firstCharColumn = firstHexColumn
                + bytesPerLine * 3        // - 2 digit for the hexadecimal value and 1 space
                + (bytesPerLine - 1) / 8  // - 1 extra space every 8 characters from the 9th
                + 2;                      // 2 spaces 

            // With 16 bytes per line and a two-character newline, each line is 62 + 16 + 2 = 80
            // characters.
            int lineLength = firstCharColumn
                + bytesPerLine           // - characters to show the ascii value
                + Environment.NewLine.Length; // Carriage return and line feed (should normally be 2)

            // The line buffer is reused for every row. Each hex and character position is
            // overwritten on every pass, blanks included for a short last row, so no bytes from
            // the previous row remain.
            char[] line = (new String(' ', lineLength - Environment.NewLine.Length) + Environment.NewLine).ToCharArray();
            // Ceiling division: 20 bytes with 16 per line gives (20 + 15) / 16 = 2 lines.
            int expectedLines = (bytesLength + bytesPerLine - 1) / bytesPerLine;
            StringBuilder result = new StringBuilder(expectedLines * lineLength + Environment.NewLine.Length);
            // Starts with a newline, so the dump begins on its own line after the log prefix.
            result.AppendLine("");

            for (int i = 0; i < bytesLength; i += bytesPerLine)
            {
                // Writes the byte offset i as eight hex digits, one nibble per shift, from the
                // highest to the lowest.
                line[0] = HexChars[(i >> 28) & 0xF];
                line[1] = HexChars[(i >> 24) & 0xF];
                line[2] = HexChars[(i >> 20) & 0xF];
                line[3] = HexChars[(i >> 16) & 0xF];
                line[4] = HexChars[(i >> 12) & 0xF];
                line[5] = HexChars[(i >> 8) & 0xF];
                line[6] = HexChars[(i >> 4) & 0xF];
                line[7] = HexChars[(i >> 0) & 0xF];

                int hexColumn = firstHexColumn;
                int charColumn = firstCharColumn;

                for (int j = 0; j < bytesPerLine; j++)
                {
                    // Adds one extra column before bytes 8, 16 and so on, which splits each row of
                    // 16 into two groups of eight.
                    if (j > 0 && (j & 7) == 0) hexColumn++;
                    // Past the end of the input, the slots are filled with spaces so the last row
                    // keeps the same width.
                    if (i + j >= bytesLength)
                    {
                        line[hexColumn] = ' ';
                        line[hexColumn + 1] = ' ';
                        line[charColumn] = ' ';
                    }
                    else
                    {
                        byte b = bytes[i + j];
                        line[hexColumn] = HexChars[(b >> 4) & 0xF];
                        line[hexColumn + 1] = HexChars[b & 0xF];
                        // Control bytes below 32 print as spaces. Other bytes are cast straight to
                        // char.
                        line[charColumn] = (char)(b < 32 ? 32 : b);
                    }
                    hexColumn += 3;
                    charColumn++;
                }
                result.Append(line);
            }

            // Drops the trailing newline of the last row. For an empty array no rows are added, so
            // removing the leading newline leaves an empty string.
            result.Length -= Environment.NewLine.Length;

            return result.ToString();
        }
        catch (Exception ex)
        {
            // Errors come back as text, so logging a dump never throws.
            return "HexDump " + ex.Message;
        }
    }

    #endregion


}

}
