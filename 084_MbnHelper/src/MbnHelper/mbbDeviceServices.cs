/*
 * Drives the phonebook device service of a mobile broadband modem through the MBN device-services
 * COM API. It reads, writes and deletes entries, queries the phonebook configuration, and turns
 * the binary replies into PbEntry lists and configuration strings that it raises as events. Init
 * must run first: it builds the retry timer, advises the shared DeviceServicesEventHandler on the
 * manager's connection point, and caches the services context and size limits. Each operation
 * checks whether the phonebook command session is open; if it is not, the operation queues a
 * CommandQueueType in mbimCommandQueues and opens the session, and queued commands are later
 * dispatched one at a time through mbbDeviceServices_DoNextPbCommandEvent. Requests are registered
 * with DevServCallsManager by request id so the query-complete handler can tell which reply it
 * received, and failed read or configuration queries are requeued and retried from a two-second
 * one-shot timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using MbnApi;

namespace MbnHelper
{
    /// <summary>
    /// Process-wide single instance, obtained through GetObject, that holds the COM objects,
    /// session state and phonebook size limits shared by every method below.
    /// </summary>
    public class mbbDeviceServices
    {
        /// <summary>
        /// Lazily creates the single instance; the lock makes the null check and creation one step,
        /// so concurrent first callers all get the same object.
        /// </summary>
        public static mbbDeviceServices GetObject()
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new mbbDeviceServices();
                }
                return singleton;
            }
        }
        /// <summary>
        /// Dedicated lock object guarding creation of the singleton.
        /// </summary>
        private static readonly Object singletonLock = new Object();
        /// <summary>
        /// Stays null until the first GetObject call.
        /// </summary>
        private static mbbDeviceServices singleton = null;

        /// <summary>
        /// Device id recorded by a successful Init; queued commands are dispatched only for this
        /// id.
        /// </summary>
        private string currentDevId = String.Empty;

        /// <summary>
        /// Delay in milliseconds before a failed read or configuration query is retried from
        /// retryTimer.
        /// </summary>
        private const int RETRY_TIMEOUT = 2 * 1000;//2 seconds
        /// <summary>
        /// Phonebook device service id, the same GUID that Guid2Name labels as Phonebook; used to
        /// find the service in the enumeration and to fetch it from the context.
        /// </summary>
        private const string phonebook = "{4bf38476-1e6a-41db-b1d8-bed289c25bdb}";

        //mbnsdkapi
        private IMbnDeviceServicesManager mbnDevServManager;
        /// <summary>
        /// Context for the device given to Init; ReadPhonebook fetches it again if it is still
        /// null.
        /// </summary>
        private IMbnDeviceServicesContext mbnDevServContext;

        /// <summary>
        /// Phonebook service object reused by the send methods; set by ReadPhonebook and
        /// GetPhonebookConfigurationInfo, so one of them must run before a write or delete is sent.
        /// </summary>
        private IMbnDeviceService pbService;
        /// <summary>
        /// Failure count shared by read and configuration retries; any successful query resets it
        /// to zero.
        /// </summary>
        private int pbTries;

        //Event Handler
        private bool m_disposed = false;
        /// <summary>
        /// True while the event sink is advised on the connection point; Unattach clears it.
        /// </summary>
        private bool attached;
        /// <summary>
        /// Shared DeviceServicesEventHandler passed to Advise as the COM event sink.
        /// </summary>
        private DeviceServicesEventHandler eventHandler;
        //Calls manager
        private DevServCallsManager callsManager;
        /// <summary>
        /// One-shot timer, created disarmed in Init, armed on a failed query and disarmed again
        /// after it fires.
        /// </summary>
        private System.Threading.Timer retryTimer;
        /// <summary>
        /// Delegate for RetryTimer_Tick, kept in a field alongside the timer and cleared in
        /// Dispose.
        /// </summary>
        private TimerCallback retryTmrCallback;

        //Event handler
        uint cookie_devServ = 0;
        /// <summary>
        /// Connection point found in Attach; its Unadvise with cookie_devServ detaches the sink in
        /// Unattach.
        /// </summary>
        IConnectionPoint devServCP;
        // events received from MBN API
        internal event Action<MbnDeviceServicesEventArgs> MbnReadEntriesEvent;
        /// <summary>
        /// Raised by FireOnWriteEntriesEvent with the stored write request id and the reply status.
        /// </summary>
        internal event Action<MbnDeviceServicesEventArgs> MbnWriteEntriesEvent;
        /// <summary>
        /// Raised by FireOnDeleteEntriesEvent with the stored delete request id and the reply
        /// status.
        /// </summary>
        internal event Action<MbnDeviceServicesEventArgs> MbnDeleteEntriesEvent;
        /// <summary>
        /// Raised with the "max+used+numLen+nameLen" string built by ParseMbimPbConfigurationInfo.
        /// </summary>
        internal event Action<String> MbnPhonebookConfigEvent;

        /// <summary>
        /// Copied from the context in Init; not read by the phonebook methods shown here.
        /// </summary>
        uint maxDataSize = 0;
        /// <summary>
        /// Copied from the context in Init; sizes the command buffers for read and write requests.
        /// </summary>
        uint maxCommandSize = 0;
        /// <summary>
        /// Name limit set only when ParseMbimPbConfigurationInfo reads the full configuration
        /// reply; starts at zero and bounds names in TrimPbEntry.
        /// </summary>
        uint maxNameLength = 0;
        /// <summary>
        /// Number limit set by ParseMbimPbConfigurationInfo once the configuration reply holds that
        /// field; starts at zero and bounds numbers in TrimPbEntry.
        /// </summary>
        uint maxNumLength = 0;

        /// <summary>
        /// Prepares the object for one device and returns false on any failure, logging why. The
        /// out list receives the enumerated services, and is left empty if creation or Attach fails
        /// first. The timer and the event sink are set up before the context is fetched, so both
        /// exist even when a later step fails.
        /// </summary>
        internal bool Init(String deviceId, out IList<MBN_DEVICE_SERVICE> availableDevServices)
        {
            callsManager = DevServCallsManager.GetObject();
            retryTmrCallback = new TimerCallback(RetryTimer_Tick);
            // Infinite due time and period leave the timer disarmed until a failed query calls
            // Change.
            retryTimer = new System.Threading.Timer(retryTmrCallback, null, Timeout.Infinite, Timeout.Infinite);

            availableDevServices = new List<MBN_DEVICE_SERVICE>();
            mbnDevServManager = new MbnDeviceServicesManagerClass();
            if (mbnDevServManager == null)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "Couldn't get MbnDeviceServicesManager");
                return false;
            }
            //Get interface for devServices

            attached = Attach();

            if (attached == false)
            {
                return false;
            }
            //Attach internal evets
            DeviceServicesEventHandler.GetObject().DoNextPbCommandEvent += mbbDeviceServices_DoNextPbCommandEvent;
            DeviceServicesEventHandler.GetObject().QueryCompleteHandler += new DeviceServicesEventHandler.OnQueryCommandCompleteHandler(mbbDeviceServices_QueryCompleteHandler);

            try
            {
                mbnDevServContext = mbnDevServManager.GetDeviceServicesContext(deviceId);
                if (mbnDevServContext == null)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "Could not get DeviceServicesContext");
                    return false;
                }

                // The returned COM array is cast to MBN_DEVICE_SERVICE[]; availableDevServices is
                // assigned before the null and empty checks, so callers see the raw result even
                // when Init returns false.
                IList<MBN_DEVICE_SERVICE> deviceServices = (MBN_DEVICE_SERVICE[])mbnDevServContext.EnumerateDeviceServices();
                availableDevServices = deviceServices;

                if (deviceServices == null)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "EnumerateDeviceServices returned null");
                    return false;
                }
                else if (deviceServices.Count == 0)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "No Device Services are available");
                    return false;
                }

                MbnHelperLogger.Log(TraceLevel.Info, deviceServices.Count.ToString() + " deviceServices interfaces are available");

                Guid phonebookGuid = new Guid(phonebook);
                Guid devServGuid;
                // Logs every service id with its Guid2Name label, e.g. "…-bed289c25bdb Phonebook".
                foreach (MBN_DEVICE_SERVICE ds in deviceServices)
                {
                    devServGuid = new Guid(ds.DeviceServiceID);
                    MbnHelperLogger.Log(TraceLevel.Info, "Found deviceService interface:" + devServGuid.ToString() + Guid2Name(devServGuid));
                }

                // Only the first phonebook match is used; its supported-commands query is sent and
                // its request id is not kept.
                foreach (MBN_DEVICE_SERVICE ds in deviceServices)
                {
                    devServGuid = new Guid(ds.DeviceServiceID);
                    if (phonebookGuid == devServGuid)
                    {
                        QuerySupportedCommands(deviceId, ds.DeviceServiceID);
                        break;
                    }
                }
                // currentDevId and the size limits are recorded only after enumeration succeeds,
                // so a failed Init leaves them at their previous values.
                currentDevId = deviceId;
                maxDataSize = mbnDevServContext.MaxDataSize;
                maxCommandSize = mbnDevServContext.MaxCommandSize;
            }
            catch (Exception exc)
            {
                MbnHelperLogger.Log(TraceLevel.Error, exc.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stops and releases the retry timer once; m_disposed turns later calls into no-ops.
        /// Detaching the event sink is left to Unattach.
        /// </summary>
        public void Dispose()
        {
            if (!m_disposed)
            {
                retryTimer.Change(Timeout.Infinite, Timeout.Infinite);
                retryTimer.Dispose();
                retryTimer = null;
                retryTmrCallback = null;
                m_disposed = true;
            }
        }

        /// <summary>
        /// Looks up the connection point for IMbnDeviceServicesEvents on the manager and advises
        /// the shared handler; the returned cookie is kept for Unattach. Any COM or cast failure is
        /// caught and reported as false.
        /// </summary>
        private bool Attach()
        {
            // set up event interface
            var IID_devServEvents = new Guid();
            IID_devServEvents = typeof(IMbnDeviceServicesEvents).GUID;

            try
            {
                // The as cast yields null if the manager is not a connection point container; the
                // following call then throws into the catch below.
                IConnectionPointContainer co = mbnDevServManager as IConnectionPointContainer;
                co.FindConnectionPoint(ref IID_devServEvents, out devServCP);

                if (devServCP == null)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "Can't find ConnectionPoint for device services events, fail");
                    return false;
                }

                eventHandler = DeviceServicesEventHandler.GetObject();
                devServCP.Advise(eventHandler, out cookie_devServ);
            }
            catch (Exception exception)
            {
                exception.GetBaseException();
                MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());

                return false;
            }
            return true;
        }

        /// <summary>
        /// Detaches the event sink with the stored cookie; errors from Unadvise are swallowed so
        /// attached is always cleared.
        /// </summary>
        public void Unattach()
        {
            // unregister - this should work for all source interfaces
            var IID_devServEvents = typeof(IMbnDeviceServicesEvents).GUID;

            try
            {
                devServCP.Unadvise(cookie_devServ);
            }
            catch (Exception exception)
            {
                exception.GetBaseException();
            }
            attached = false;
        }

        /// <summary>
        /// Starts a phonebook read and returns a request id, or 0 below Windows 8.1 or on failure.
        /// With the session closed, the returned id is the session-open request and the read is
        /// queued to run when the next command is dispatched; with it open, the read is sent now
        /// and its id is stored for FireOnReadEntriesEvent.
        /// </summary>
        internal uint ReadPhonebook(String deviceId)
        {
            uint reqId = 0;
            if (!MbnUtilities.IsWin8PointOneOrHigher())
            {
                MbnHelperLogger.Log(TraceLevel.Error, "Tried to call IMbnDeviceServices, WinVer < 8.1");
                return reqId;
            }
            MbnHelperLogger.Log(TraceLevel.Info, "Enter ReadPhonebook");
            try
            {

                // A missing context is fetched again here instead of failing.
                if (mbnDevServContext == null)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "dev serv context shouldn't be null here");
                    mbnDevServContext = mbnDevServManager.GetDeviceServicesContext(deviceId);
                }
                // Find phonebook DevServ

                if (mbnDevServContext == null)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "Could not get DeviceServicesContext");
                    return 0;
                }

                // Refreshes pbService so the later write, delete and dispatch paths use the same
                // service object.
                pbService = mbnDevServContext.GetDeviceService(phonebook);
                MbnHelperLogger.Log(TraceLevel.Info, "Got Phonebook DevServ object");
                if (Convert.ToBoolean(pbService.IsCommandSessionOpen) == false)
                {
                    // Queued before opening so that the next dispatch of the command queue finds
                    // the read waiting.
                    CommandQueueType cqt = new CommandQueueType(MbimPbCommands.MbimCidPhonebookRead, null);
                    mbimCommandQueues.Add(cqt);
                    pbService.OpenCommandSession(out reqId);
                    MbnHelperLogger.Log(TraceLevel.Info, "ReadPhonebook:Waiting for CommandSessionOpen;reqId=" + reqId.ToString());
                }
                else
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "ReadPhonebook:pbService Command Session is open");
                    reqId=SendReadPhonebookCommand();
                    // Stored only on this path; a read that was queued keeps whatever id was
                    // stored before.
                    mbimPhonebook.StoredReadPbEntriesReqId = reqId;
                }
            }
            catch (Exception exc)
            {
                exc.GetBaseException();
                MbnHelperLogger.Log(TraceLevel.Info, exc.ToString());
            }
            return reqId;
        }

        /// <summary>
        /// Sends the read query (command 2) on the phonebook service if its command session is
        /// open, registers the request as OnReadEntries, and returns its id; otherwise, below
        /// Windows 8.1 or on an exception it returns 0.
        /// </summary>
        private uint SendReadPhonebookCommand()
        {
            if (!MbnUtilities.IsWin8PointOneOrHigher())
            {
                MbnHelperLogger.Log(TraceLevel.Error, "Tried to call IMbnDeviceServices, WinVer < 8.1");
                return 0u;
            }
            MbnHelperLogger.Log(TraceLevel.Info, "Enter SendReadPhonebookCommand");
            uint reqId = 0;
            IMbnDeviceService ds = pbService;
            if (ds.IsCommandSessionOpen == 1)
            {
                try
                {
                    // The request body is a buffer of maxCommandSize bytes, built from two 32-bit
                    // zero values.
                    byte[] cmd = new byte[maxCommandSize];
                    int op = 0;
                    byte[] opBytes = BitConverter.GetBytes(op);

                    int zero = 0;
                    byte[] zeroBytes = BitConverter.GetBytes(zero);


                    // Byte order is reversed only on big-endian hosts, so the values go out
                    // little-endian.
                    if (!BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(opBytes);
                        Array.Reverse(zeroBytes);
                    }

                    Buffer.BlockCopy(cmd, 0, opBytes, 0, opBytes.Length);
                    Buffer.BlockCopy(cmd, opBytes.Length, zeroBytes, 0, zeroBytes.Length);

                    // send command
                    uint CID_readPhonebook = 2;
                    ds.QueryCommand(CID_readPhonebook, cmd, out reqId);
                    // Registering the id lets the query-complete handler map the reply back to
                    // OnReadEntries.
                    callsManager.mbnCall(reqId, MbnDevServicesEventType.OnReadEntries);
                    MbnHelperLogger.Log(TraceLevel.Info, "DEVSERV OUT:Query ReadPhonebook:ReqId=" + reqId);
                }
                catch (Exception exc)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, exc.ToString());
                }
            }
            return reqId;
        }

        /// <summary>
        /// Writes one entry per call. With the session closed the whole list is queued and the
        /// session opened; with it open the first entry is taken off the list, the rest is requeued
        /// as a new write command, and the taken entry is sent as a write or, if its name is empty,
        /// as a delete of its index. The caller's list is modified in place, and an empty list
        /// throws inside the try and is only logged.
        /// </summary>
        internal void WritePhonebookEntries(String deviceId, List<PbEntry> entries)
        {
            if (!MbnUtilities.IsWin8PointOneOrHigher())
            {
                MbnHelperLogger.Log(TraceLevel.Error, "Tried to call IMbnDeviceServices, WinVer < 8.1");
                return;
            }
            MbnHelperLogger.Log(TraceLevel.Info, "mbbDeviceServices.WritePhonebookEntries");
            IMbnDeviceService ds = pbService;
            try
            {
                uint reqId = 0;
                // The stored write id is reset to 0 and replaced only by a session-open id, so a
                // write sent on an open session reports 0 in FireOnWriteEntriesEvent.
                mbimPhonebook.StoredWritePbEntriesReqId = reqId;
                if (Convert.ToBoolean(ds.IsCommandSessionOpen) == false)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "mbbDeviceServices.WritePhonebookEntries:command session not open");
                    // The same list instance is queued, so later edits to it by the caller change
                    // what will be written.
                    CommandQueueType cqt = new CommandQueueType(MbimPbCommands.MbimCidPhonebookWrite, entries);
                    mbimCommandQueues.Add(cqt);
                    ds.OpenCommandSession(out reqId);
                    mbimPhonebook.StoredWritePbEntriesReqId = reqId;
                }
                else
                {
                    // Example: entries [A, B, C] sends A now and queues [B, C]; the next two
                    // dispatches send B and then C, and the queue gets no write command after C.
                    MbnHelperLogger.Log(TraceLevel.Info, "mbbDeviceServices.WritePhonebookEntries: command session is open");
                    // 1. Get first entry from write Queue
                    PbEntry pbe = entries.Select(m => m).First();

                    // 2. Remove chosen entry from Write queue
                    entries.RemoveAt(0);

                    // 3. If all the entries were not send add new write command with current state of write queue
                    if (entries.Count != 0)
                    {
                        CommandQueueType cqt = new CommandQueueType(MbimPbCommands.MbimCidPhonebookWrite, entries);
                        mbimCommandQueues.Add(cqt);
                    }

                    // 4.A If Name isn't null or empty add Write command
                    if (false == String.IsNullOrEmpty(pbe.Name))
                    {
                        MbnHelperLogger.Log(TraceLevel.Info, "mbbDeviceServices.WritePhonebookEntries:Write:name len" + pbe.Name.Length.ToString() +
                            ";number len" + pbe.PhoneNumber.ToString());
                        SendWritePhonebookCommand(pbe);
                    }
                    else
                    {//4.B Empty name indicates deletion
                        MbnHelperLogger.Log(TraceLevel.Info, "mbbDeviceServices.DeletePhonebookEntries:call delete index {0}", pbe.Index.ToString());
                        // An entry with an empty name is sent as a delete of its index, so a write
                        // batch can also remove slots.
                        SendDeletePhonebookCommand(pbe.Index);
                    }
                }
            }
            catch (Exception exc)
            {
                MbnHelperLogger.Log(TraceLevel.Error, exc.GetBaseException().ToString());
            }
        }

        /// <summary>
        /// Deletes by index with the same one-at-a-time scheme as WritePhonebookEntries: queue and
        /// open the session if it is closed, otherwise send the first entry's index and requeue the
        /// rest. Returns at once if no phonebook service has been fetched yet.
        /// </summary>
        internal void DeletePhonebookEntries(String deviceId, List<PbEntry> entries)
        {
            if (!MbnUtilities.IsWin8PointOneOrHigher())
            {
                MbnHelperLogger.Log(TraceLevel.Error, "Tried to call IMbnDeviceServices, WinVer < 8.1");
                return;
            }
            IMbnDeviceService ds = pbService;
            // pbService is null until ReadPhonebook or GetPhonebookConfigurationInfo has run.
            if (ds == null)
            {
                return;
            }
            try
            {
                uint reqId = 0;
                if (Convert.ToBoolean(ds.IsCommandSessionOpen) == false)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "mbbDeviceServices.DeletePhonebookEntries:command session not open");
                    CommandQueueType cqt = new CommandQueueType(MbimPbCommands.MbimCidPhonebookDelete, entries);
                    mbimCommandQueues.Add(cqt);
                    ds.OpenCommandSession(out reqId);
                    // Only the session-open path stores a delete id; direct sends leave the
                    // previous value in place.
                    mbimPhonebook.StoredDeletePbEntriesReqId = reqId;
                }
                else
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "mbbDeviceServices.DeletePhonebookEntries: command session is open");
                    // 1. Get first entry from write Queue
                    PbEntry pbe = entries.Select(m => m).First();

                    // 2. Remove chosen entry from Write queue
                    entries.RemoveAt(0);
                    MbnHelperLogger.Log(TraceLevel.Info, "mbbDeviceServices.DeletePhonebookEntries: Send entry {0}", pbe.ToString());
                    // 3. If all the entries were not send add new write command with current state of write queue
                    if (entries.Count != 0)
                    {
                        CommandQueueType cqt = new CommandQueueType(MbimPbCommands.MbimCidPhonebookDelete, entries);
                        mbimCommandQueues.Add(cqt);
                    }

                    // 4.B Empty name indicates deletion
                    SendDeletePhonebookCommand(pbe.Index);
                }
            }
            catch (Exception exc)
            {
                MbnHelperLogger.Log(TraceLevel.Error, exc.GetBaseException().ToString());
            }
        }

        /// <summary>
        /// Resolves the service afresh via GetMbnDevService and reports its command-session flag as
        /// a bool; a missing service or a COM exception reads as false.
        /// </summary>
        private bool GetIsCommandSessionOpen(string deviceId, string devServId)
        {
            IMbnDeviceService DevService = GetMbnDevService(deviceId, devServId);
            if (DevService != null)
            {
                try
                {
                    return Convert.ToBoolean(DevService.IsCommandSessionOpen);
                }
                catch (Exception exc)
                {
                    exc.GetBaseException();
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern as GetIsCommandSessionOpen, for the data-session flag.
        /// </summary>
        private bool GetIsDataSessionOpen(string deviceId, string devServId)
        {
            IMbnDeviceService DevService = GetMbnDevService(deviceId, devServId);
            if (DevService != null)
            {
                try
                {
                    return Convert.ToBoolean(DevService.IsDataSessionOpen);
                }
                catch (Exception exc)
                {
                    exc.GetBaseException();
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Generic wrapper: resolves the service by id and returns the request id of the close, or
        /// 0 if the service is missing or the call throws.
        /// </summary>
        private uint CloseCommandSession(string deviceId, string devServId)
        {
            uint reqId = 0;
            IMbnDeviceService DevService = GetMbnDevService(deviceId, devServId);
            if (DevService != null)
            {
                try
                {
                    DevService.CloseCommandSession(out reqId);
                }
                catch (Exception exc)
                {
                    exc.GetBaseException();
                    return reqId;
                }
            }
            return reqId;
        }

        /// <summary>
        /// Same wrapper pattern as CloseCommandSession, closing the data session instead.
        /// </summary>
        private uint CloseDataSession(string deviceId, string devServId)
        {
            uint reqId = 0;
            IMbnDeviceService DevService = GetMbnDevService(deviceId, devServId);
            if (DevService != null)
            {
                try
                {
                    DevService.CloseDataSession(out reqId);
                }
                catch (Exception exc)
                {
                    exc.GetBaseException();
                    return reqId;
                }
            }
            return reqId;
        }

        /// <summary>
        /// Same wrapper pattern; the phonebook paths above call OpenCommandSession on pbService
        /// directly instead.
        /// </summary>
        private uint OpenCommandSession(string deviceId, string devServId)
        {
            uint reqId = 0;
            IMbnDeviceService DevService = GetMbnDevService(deviceId, devServId);
            if (DevService != null)
            {
                try
                {
                    DevService.OpenCommandSession(out reqId);
                }
                catch (Exception exc)
                {
                    exc.GetBaseException();
                    return reqId;
                }
            }
            return reqId;
        }

        /// <summary>
        /// Same wrapper pattern, opening the data session.
        /// </summary>
        private uint OpenDataSession(string deviceId, string devServId)
        {
            uint reqId = 0;
            IMbnDeviceService DevService = GetMbnDevService(deviceId, devServId);
            if (DevService != null)
            {
                try
                {
                    DevService.OpenDataSession(out reqId);
                }
                catch (Exception exc)
                {
                    exc.GetBaseException();
                    return reqId;
                }
            }
            return reqId;
        }

        /// <summary>
        /// Generic query wrapper taking any command id and payload; returns 0 on a missing service
        /// or exception.
        /// </summary>
        private uint QueryCommand(string deviceId, string devServId,
            uint commandID, Array deviceServiceData)
        {
            uint reqId = 0;
            IMbnDeviceService DevService = GetMbnDevService(deviceId, devServId);
            if (DevService != null)
            {
                try
                {
                    DevService.QueryCommand(commandID, deviceServiceData, out reqId);
                }
                catch (Exception exc)
                {
                    exc.GetBaseException();
                    return reqId;
                }
            }
            return reqId;
        }

        /// <summary>
        /// Asks the service for its supported commands; Init uses this for the phonebook service
        /// and ignores the request id.
        /// </summary>
        private uint QuerySupportedCommands(string deviceId, string devServId)
        {
            uint reqId = 0;
            IMbnDeviceService DevService = GetMbnDevService(deviceId, devServId);
            if (DevService != null)
            {
                try
                {
                    DevService.QuerySupportedCommands(out reqId);
                }
                catch (Exception exc)
                {
                    exc.GetBaseException();
                    return reqId;
                }
            }
            return reqId;
        }

        /// <summary>
        /// Generic set wrapper with the same 0-on-failure return as QueryCommand.
        /// </summary>
        private uint SetCommand(string deviceId, string devServId,
            uint commandID, Array deviceServiceData)
        {
            uint reqId = 0;
            IMbnDeviceService DevService = GetMbnDevService(deviceId, devServId);
            if (DevService != null)
            {
                try
                {
                    DevService.SetCommand(commandID, deviceServiceData, out reqId);
                }
                catch (Exception exc)
                {
                    exc.GetBaseException();
                    return reqId;
                }
            }
            return reqId;
        }

        /// <summary>
        /// Writes raw data on the service's data session; returns 0 on a missing service or
        /// exception.
        /// </summary>
        private uint WriteData(String deviceId, string devServId, Array deviceServiceData)
        {
            uint reqId = 0;
            IMbnDeviceService DevService = GetMbnDevService(deviceId, devServId);
            if (DevService != null)
            {
                try
                {
                    DevService.WriteData(deviceServiceData, out reqId);
                }
                catch (Exception exc)
                {
                    exc.GetBaseException();
                    return reqId;
                }
            }
            return reqId;
        }

        private uint MaxDataSize
        {
            get { return maxDataSize; }
        }

        private uint MaxCommandSize
        {
            get { return maxCommandSize; }
        }

        /// <summary>
        /// Returns the pending event data from DevServCallsManager, or a fixed message when it is
        /// null or empty.
        /// </summary>
        public string PassEventArgs(String deviceId)
        {
            DevServCallsManager calls = DevServCallsManager.GetObject();
            string retValue = calls.GetEventData();
            if (string.IsNullOrEmpty(retValue))
            {
                retValue = "No event data available";
            }
            return retValue;

        }
        
        /// <summary>
        /// Requests the phonebook configuration: queues it and opens the session if the session is
        /// closed, or sends query command 1 with no payload and registers it as
        /// OnQueryPbConfiguration. The reply's limits feed TrimPbEntry, so this must complete
        /// before writes are trimmed to real limits.
        /// </summary>
        internal void GetPhonebookConfigurationInfo()
        {
            MbnHelperLogger.Log(TraceLevel.Info, "GetPhonebookConfigurationInfo");
            uint reqId = 0;
            // Fetches and caches the phonebook service; if it comes back null nothing is sent.
            pbService = mbnDevServContext.GetDeviceService(phonebook);
            MbnHelperLogger.Log(TraceLevel.Info, "Got Phonebook DevServ object:{0}",
                pbService == null ? "NULL" : "NOT NULL");
            if (pbService != null)
            {
                if (Convert.ToBoolean(pbService.IsCommandSessionOpen) == false)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "GetPbConfigurationInfo: open commandSession now");
                    CommandQueueType cqt = new CommandQueueType(MbimPbCommands.MbimCidPhonebookConfiguration, null);
                    mbimCommandQueues.Add(cqt);
                    pbService.OpenCommandSession(out reqId);
                    MbnHelperLogger.Log(TraceLevel.Info, "Waiting for OnCommandSessionOpenComplete ReqId=" + reqId.ToString());
                }
                else
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "CommandSession is open, get PbConfig");
                    pbService.QueryCommand(1, null, out reqId);
                    // Lets mbbDeviceServices_QueryCompleteHandler route the reply to
                    // ParseMbimPbConfigurationInfo.
                    callsManager.mbnCall(reqId, MbnDevServicesEventType.OnQueryPbConfiguration);
                    MbnHelperLogger.Log(TraceLevel.Info, "Now wait for OnQueryCommandComplete, ReqId=" + reqId.ToString());
                }
            }

        }

        /// <summary>
        /// Returns a copy of the entry with name and number cut to maxNameLength and maxNumLength
        /// characters. Example: with maxNameLength 14, a 20-character name keeps its first 14
        /// characters. Both limits are zero until the configuration reply is parsed, and an
        /// exception, such as a null name, is logged and returns the copy as built so far.
        /// </summary>
        private PbEntry TrimPbEntry(PbEntry entry)
        {
            PbEntry retVal = new PbEntry(entry.Index, entry.PhoneNumber, entry.Name);
            try
            {
                if (entry.Name.Length > maxNameLength)
                {
                    retVal.Name = entry.Name.Substring(0, (int)maxNameLength);
                    MbnHelperLogger.Log(TraceLevel.Info, "Name is too long:" + entry.Name.Length + " trimmed to " + maxNameLength);
                }
                if (entry.PhoneNumber.Length > maxNumLength)
                {
                    retVal.PhoneNumber = entry.PhoneNumber.Substring(0, (int)maxNumLength);
                    MbnHelperLogger.Log(TraceLevel.Info, "Number is too long:" + entry.PhoneNumber.Length + " trimmed to " + maxNumLength);
                }
            }
            catch (Exception exc) { MbnHelperLogger.Log(TraceLevel.Error, exc.ToString()); }
            return retVal;
        }

        /// <summary>
        /// Builds and sends a write request (SetCommand with command 4) for one trimmed entry and
        /// registers it as OnWriteEntries. The body is six little-endian 32-bit fields — data index
        /// 0, a zero field, number offset, number length, name offset, name length — followed by
        /// the number and then the name as two-byte characters, in a buffer of maxCommandSize
        /// bytes.
        /// </summary>
        internal void SendWritePhonebookCommand(PbEntry entry)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "mbbDeviceServices.SendWritePhonebook");
            uint reqId = 0;
            try
            {
                // Trimming depends on the limits read from the configuration reply; see
                // TrimPbEntry.
                entry = TrimPbEntry(entry);
                // The whole maxCommandSize buffer is sent, so bytes after the last copied field
                // stay zero; an entry too big for it makes a BlockCopy throw and the write is only
                // logged.
                byte[] cmdBytes = new byte[maxCommandSize];
                int offset = 0;
                int dataIndex = 0;
                byte[] dataIndexBytes = BitConverter.GetBytes(dataIndex);
                int unused = 0;
                byte[] unusedBytes = BitConverter.GetBytes(unused);

                // 24 is the size of the six 4-byte header fields, so the number follows right
                // after them.
                int numOffset = 24;
                byte[] numOffBytes = BitConverter.GetBytes(numOffset);
                MbnHelperLogger.Log(TraceLevel.Info, "SendWritePb:NumberOffset= {0}", numOffset.ToString());
                char[] entryNumberChrs = entry.PhoneNumber.ToCharArray();
                // Two bytes per char. Example: number "123" gives numLen 6, so nameOffset is 24 +
                // 6 = 30; with name "Bob" (nameLen 6) the final offset is 36.
                int numLen = entryNumberChrs.Length * 2;
                byte[] numLenBytes = BitConverter.GetBytes(numLen);
                MbnHelperLogger.Log(TraceLevel.Info, "SendWritePb:NumberLength= {0} bytes", numLen.ToString());
                int nameOffset = 24 + numLen;
                byte[] nameOffBytes = BitConverter.GetBytes(nameOffset);
                MbnHelperLogger.Log(TraceLevel.Info, "SendWritePb:NameOffset= {0}", nameOffset.ToString());
                char[] entryNameChrs = entry.Name.ToCharArray();
                int nameLen = entryNameChrs.Length * 2;
                byte[] nameLenBytes = BitConverter.GetBytes(nameLen);
                MbnHelperLogger.Log(TraceLevel.Info, "SendWritePb:NameLength= {0} bytes", nameLen.ToString());

                byte[] numBytes = new byte[numLen];
                // Buffer.BlockCopy copies the chars' raw UTF-16 bytes; on a little-endian host
                // this is UTF-16LE.
                Buffer.BlockCopy(entryNumberChrs, 0, numBytes, 0, numLen);
                byte[] nameBytes = new byte[nameLen];
                Buffer.BlockCopy(entryNameChrs, 0, nameBytes, 0, nameLen);

                // Only the header integers are reversed on big-endian hosts; the character bytes
                // are copied as they are.
                if (!BitConverter.IsLittleEndian)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "SendWritePb:reversing arrays");
                    Array.Reverse(dataIndexBytes);
                    Array.Reverse(unusedBytes);
                    Array.Reverse(numOffBytes);
                    Array.Reverse(numLenBytes);
                    Array.Reverse(nameOffBytes);
                    Array.Reverse(nameLenBytes);
                }

                // set the bytes into the cmd
                offset = 0;
                Buffer.BlockCopy(dataIndexBytes, 0, cmdBytes, offset, dataIndexBytes.Length);
                offset += dataIndexBytes.Length;
                Buffer.BlockCopy(unusedBytes, 0, cmdBytes, offset, unusedBytes.Length);
                offset += unusedBytes.Length;
                Buffer.BlockCopy(numOffBytes, 0, cmdBytes, offset, numOffBytes.Length);
                offset += numOffBytes.Length;
                Buffer.BlockCopy(numLenBytes, 0, cmdBytes, offset, numLenBytes.Length);
                offset += numLenBytes.Length;
                Buffer.BlockCopy(nameOffBytes, 0, cmdBytes, offset, nameOffBytes.Length);
                offset += nameOffBytes.Length;
                Buffer.BlockCopy(nameLenBytes, 0, cmdBytes, offset, nameLenBytes.Length);
                offset += nameLenBytes.Length;
                // Number bytes start at offset 24 and name bytes at nameOffset, matching the
                // header values written above.
                Buffer.BlockCopy(numBytes, 0, cmdBytes, offset, numBytes.Length);
                offset += numBytes.Length;
                Buffer.BlockCopy(nameBytes, 0, cmdBytes, offset, nameBytes.Length);
                offset += nameBytes.Length;
                MbnHelperLogger.Log(TraceLevel.Info, "final offset=" + offset.ToString());

                uint CID_writePhonebook = 4;

                // Sent on pbService, which ReadPhonebook or GetPhonebookConfigurationInfo must
                // have set.
                pbService.SetCommand(CID_writePhonebook, cmdBytes, out reqId);
                DevServCallsManager calls = DevServCallsManager.GetObject();
                calls.mbnCall(reqId, MbnDevServicesEventType.OnWriteEntries);
                MbnHelperLogger.Log(TraceLevel.Info, "mbbDeviceServices.SendWritePhonebook:sent xxxxx;ReqId=" + reqId.ToString());
            }
            catch (Exception exc)
            {
                MbnHelperLogger.Log(TraceLevel.Error, exc.ToString());
            }
        }
        
        /// <summary>
        /// Sends a delete-by-index request (SetCommand with command 3) on pbService and registers
        /// it as OnDeleteEntries; exceptions are logged.
        /// </summary>
        internal void SendDeletePhonebookCommand(uint index)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "SendDeletePhonebookCommand:index=" + index);
            uint reqId = 0;
            try
            {
                // Eight bytes: a uint32 by-index flag of 1 followed by the uint32 index. Index 5
                // gives 01 00 00 00 05 00 00 00 on little-endian.
                byte[] cmdBytes = new byte[8];
                
                // Despite its name, this value is the by-index flag 1 that opens the request.
                uint zero = 1;
                byte[] zeroBytes = BitConverter.GetBytes(zero);
                MbnHelperLogger.Log(TraceLevel.Info, "Index Flag length=" + zeroBytes.Length);

                byte[] indexBytes = BitConverter.GetBytes(index);
                MbnHelperLogger.Log(TraceLevel.Info, "Index length=" + indexBytes.Length);

                if (!BitConverter.IsLittleEndian)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "SendDeletePb:reversing arrays");
                    Array.Reverse(zeroBytes);
                    Array.Reverse(indexBytes);
                }

                int offset = 0;
                // set the bytes into the cmd
                Buffer.BlockCopy(zeroBytes, 0, cmdBytes, offset, zeroBytes.Length);
                offset += zeroBytes.Length;
                Buffer.BlockCopy(indexBytes, 0, cmdBytes, offset, indexBytes.Length);
                offset += indexBytes.Length;
                
                MbnHelperLogger.Log(TraceLevel.Info, "final offset=" + offset.ToString());
                uint CID_deletePhonebook = 3;
                // The eight-byte buffer is passed whole, so the request carries exactly the flag
                // and the index.
                pbService.SetCommand(CID_deletePhonebook, cmdBytes, out reqId);

                DevServCallsManager calls = DevServCallsManager.GetObject();
                calls.mbnCall(reqId, MbnDevServicesEventType.OnDeleteEntries);
                MbnHelperLogger.Log(TraceLevel.Info, "mbbDeviceServices.SendDeletePhonebook:sent " +
                    Encoding.UTF8.GetString(cmdBytes) + ";ReqId=" + reqId.ToString());
            }
            catch (Exception exc)
            {
                MbnHelperLogger.Log(TraceLevel.Info, exc.ToString());
            }
        }

        /// <summary>
        /// Joins each service as "id,readSupported,writeSupported," and drops the final comma; the
        /// list must hold at least one element, as Remove is called with Length - 1.
        /// </summary>
        private string DevServIds2String(IList<MBN_DEVICE_SERVICE> devServIds)
        {
            StringBuilder builder = new StringBuilder(null);
            foreach (MBN_DEVICE_SERVICE iter in devServIds)
            {
                builder.Append(iter.DeviceServiceID);
                builder.Append(",");
                builder.Append(iter.dataReadSupported.ToString());
                builder.Append(",");
                builder.Append(iter.dataWriteSupported.ToString());
                builder.Append(",");
            }
            String ids = builder.ToString();
            ids = ids.Remove(ids.Length - 1);
            return ids;
        }

        /// <summary>
        /// Maps a service GUID to a label with a leading space, for appending to log lines;
        /// unlisted ids give " Unknown".
        /// </summary>
        private String Guid2Name(Guid input)

        {
            // Guid.ToString() gives lowercase hyphenated text, which is the form the case labels
            // use.
            switch (input.ToString())
            { 
                case "a289cc33-bcbb-8b4f-b6b0-133ec2aae6df": 
                    return " basic connect";
                case "533fbeeb-14fe-4467-9f90-33a223e56c3f":
                    return " SMS";
                case "e550a0c8-5e82-479e-82f7-10abf4c3351f":
                    return " USSD";
                case "4bf38476-1e6a-41db-b1d8-bed289c25bdb":
                    return " Phonebook";
                case "d8f20131-fcb5-4e17-8602-d6ed3816164c":
                    return " Sim Took Kit";
                case "1d2b5ff7-0aa1-48b2-aa52-50f15767174e":
                    return " auth";
                default:
                    break;
            
            } return " Unknown";
        
        }

        /// <summary>
        /// Fetches a fresh context for the device on every call and returns the named service from
        /// it; this does not use the cached mbnDevServContext.
        /// </summary>
        private IMbnDeviceService GetMbnDevService(String deviceId, string devServId)
        {
            IMbnDeviceServicesContext devServContext = mbnDevServManager.GetDeviceServicesContext(deviceId);
            IMbnDeviceService retVal = devServContext.GetDeviceService(devServId);
            return retVal;
        }

        /// <summary>
        /// Raises MbnPhonebookConfigEvent with the parsed configuration string.
        /// </summary>
        internal void FireOnPhonebookConfigurationEvent(String configData)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "FireOnPbConfig: " + configData);
            // Copying the delegate first means an unsubscribe on another thread between the check
            // and the call cannot make the invoked value null.
            Action<String> lMbnPhonebookConfigEvent = MbnPhonebookConfigEvent;
            if (lMbnPhonebookConfigEvent != null)
            {
                lMbnPhonebookConfigEvent(configData);
            }
        }

        /// <summary>
        /// Raises MbnReadEntriesEvent with the parsed entries; the request id reported is the
        /// stored read id, not the id of the reply being handled.
        /// </summary>
        internal void FireOnReadEntriesEvent(int status, List<PbEntry> entries)
        {
            MbbEventExArgs extra = new MbbEventExArgs(mbimPhonebook.StoredReadPbEntriesReqId, status);
            MbnDeviceServicesEventArgs eventArgs = new MbnDeviceServicesEventArgs(
                MbnDevServicesEventType.OnReadEntries, entries, extra);
            MbnHelperLogger.Log(TraceLevel.Info, "FireOnReadEntries sent from mbbDeviceServices");
            Action<MbnDeviceServicesEventArgs> lMbnReadEntriesEvent = MbnReadEntriesEvent;
            if (lMbnReadEntriesEvent != null)
            {
                lMbnReadEntriesEvent(eventArgs);
            }
        }

        /// <summary>
        /// Raises MbnWriteEntriesEvent with the stored write id and the status; the status is
        /// logged in hex.
        /// </summary>
        internal void FireOnWriteEntriesEvent(int status)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "DeviceServices-MbnWriteEntriesEvent: status=0x" + ((uint)status).ToString("X"));
            MbbEventExArgs extra = new MbbEventExArgs(mbimPhonebook.StoredWritePbEntriesReqId, status);
            MbnDeviceServicesEventArgs eventArgs = new MbnDeviceServicesEventArgs(
                MbnDevServicesEventType.OnWriteEntries, extra);
            Action<MbnDeviceServicesEventArgs> lMbnWriteEntriesEvent = MbnWriteEntriesEvent;
            if (lMbnWriteEntriesEvent != null)
            {
                lMbnWriteEntriesEvent(eventArgs);
            }
        }

        /// <summary>
        /// Raises MbnDeleteEntriesEvent with the stored delete id and the status.
        /// </summary>
        internal void FireOnDeleteEntriesEvent(int status)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "DeviceServices-MbnDeleteEntriesEvent: status=" + status.ToString());
            MbbEventExArgs extra = new MbbEventExArgs(mbimPhonebook.StoredDeletePbEntriesReqId, status);
            MbnDeviceServicesEventArgs eventArgs = new MbnDeviceServicesEventArgs(
                MbnDevServicesEventType.OnDeleteEntries, extra);
            Action<MbnDeviceServicesEventArgs> lMbnDeleteEntriesEvent = MbnDeleteEntriesEvent;
            if (lMbnDeleteEntriesEvent != null)
            {
                lMbnDeleteEntriesEvent(eventArgs);
            }
        }

        /// <summary>
        /// Dispatches the first queued phonebook command for the current device. It runs when
        /// DeviceServicesEventHandler raises DoNextPbCommandEvent, after a configuration reply, and
        /// from the retry timer.
        /// </summary>
        internal void mbbDeviceServices_DoNextPbCommandEvent()
        {
            CommandQueueType cqt = mbimCommandQueues.GetFirstInPbCommandQueue();
            this.DoNextPbCommand(cqt, currentDevId);
        }

       /// <summary>
       /// Routes one queued command to the method that sends it; writes and deletes take their
       /// remaining entries from cqt.Param. These methods may queue further commands, which later
       /// dispatches pick up.
       /// </summary>
       private void DoNextPbCommand(CommandQueueType cqt, String deviceId)
        {
            // Commands are run only for the device recorded by Init.
            if (deviceId != currentDevId)
            {
                MbnHelperLogger.Log(TraceLevel.Info, "DoNextPbCommand: wrong DeviceId, so return");
                return;
            }
            switch (cqt.Command)
            {
                // MbimNoCid marks an empty queue, so nothing is sent.
                case MbimPbCommands.MbimNoCid:
                    MbnHelperLogger.Log(TraceLevel.Info, "No phonebook commands so return");
                    break;
                case MbimPbCommands.MbimCidPhonebookConfiguration:
                    GetPhonebookConfigurationInfo();
                    break;
                case MbimPbCommands.MbimCidPhonebookRead:
                    SendReadPhonebookCommand();
                    break;
                case MbimPbCommands.MbimCidPhonebookWrite:
                    {
                        List<PbEntry> entries = cqt.Param;
                        WritePhonebookEntries(deviceId, entries);
                        break;
                    }
                case MbimPbCommands.MbimCidPhonebookDelete:
                    {
                        List<PbEntry> entries = cqt.Param;
                        DeletePhonebookEntries(deviceId, entries);
                        break;
                    }
                default:
                    MbnHelperLogger.Log(TraceLevel.Info, "Unknown Mbim Phonebook CID:" + cqt.Command);
                    break;
            }
       }

        /// <summary>
        /// Handles query completions: looks up the event type registered for the request id, parses
        /// read or configuration replies on success, and on failure requeues the read or
        /// configuration query with a two-second retry. Only read and configuration replies are
        /// routed here; exceptions are logged.
        /// </summary>
        internal void mbbDeviceServices_QueryCompleteHandler(object sender, QueryCompleteEventArgs e)
        {
            try
            {
                // Maps the reply's request id back to the event type recorded by mbnCall when the
                // query was sent.
                MbnDevServicesEventType evnType = callsManager.mbnCallback(e.RequestID);

                if (e.Status == 0) //No errors
                {
                    // Any success resets the retry budget for both read and configuration queries.
                    pbTries = 0;

                    MbnHelperLogger.Log(TraceLevel.Info, "OnQueryCommandComplete: eventType=" + evnType);
                    switch (evnType)
                    {
                        case MbnDevServicesEventType.OnReadEntries:
                            {
                                // The service interface id is passed as the deviceId argument, and
                                // Status here is always 0.
                                HandleOnReadEntries(e.DeviceService.InterfaceID, e.DeviceServiceData, e.Status, e.RequestID);
                                break;
                            }
                        case MbnDevServicesEventType.OnQueryPbConfiguration:
                            {
                                String configParamString = ParseMbimPbConfigurationInfo(e.DeviceServiceData);
                                FireOnPhonebookConfigurationEvent(configParamString);
                                MbnHelperLogger.Log(TraceLevel.Info, "Send internal DoNextPbCommandEvent");
                                // Continues with the next queued command, such as a read queued
                                // while the configuration query was outstanding.
                                mbbDeviceServices_DoNextPbCommandEvent();
                                break;
                            }
                    }
                }
                else //We had an error
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "OnQueryCommandComplete: eventType=" + evnType.ToString() +
                       "faild " + e.Status + ", requestId " + e.RequestID);
                    switch (evnType)
                    {
                        case MbnDevServicesEventType.OnReadEntries:
                            {
                                // Post-increment: counts 0 through 9 pass, so at most ten retries
                                // follow before failures are only logged; the count is shared with
                                // configuration retries.
                                if (pbTries++ < 10)
                                {
                                    CommandQueueType cqt = new CommandQueueType(MbimPbCommands.MbimCidPhonebookRead, null);
                                    mbimCommandQueues.Add(cqt);
                                    // Arms the one-shot timer; RetryTimer_Tick then dispatches the
                                    // queued command after two seconds.
                                    retryTimer.Change(RETRY_TIMEOUT, Timeout.Infinite);
                                }
                                break;
                            }
                        case MbnDevServicesEventType.OnQueryPbConfiguration:
                            {
                                MbnHelperLogger.Log(TraceLevel.Info, "status is fail, and event is phonebook config info; pbTries=" + pbTries.ToString());
                                // Same budget and retry path as the read case, but requeues the
                                // configuration query.
                                if (pbTries++ < 10)
                                {
                                    CommandQueueType cqt = new CommandQueueType(MbimPbCommands.MbimCidPhonebookConfiguration, null);
                                    mbimCommandQueues.Add(cqt);
                                    retryTimer.Change(RETRY_TIMEOUT, Timeout.Infinite);
                                }
                                break;
                            }
                        default:
                            MbnHelperLogger.Log(TraceLevel.Info, "Some other event, handle this!");
                            break;

                    }
                }
            }
            catch (Exception exc) { MbnHelperLogger.Log(TraceLevel.Error, exc.ToString()); }
        }

        #region PhonebookParameterParsing
        /// <summary>
        /// Parses a read reply into PbEntry objects and always finishes by raising
        /// MbnReadEntriesEvent. The reply starts with a 32-bit element count, then one 8-byte
        /// offset/size pair per element, then the entry bodies at the listed offsets. Any bounds
        /// failure raises the event with no entries, and an exception raises it with the entries
        /// parsed before it.
        /// </summary>
        private void HandleOnReadEntries(string deviceId, Array devServData, int status, uint requestID)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "HandleOnReadEntries:devServData=" + (devServData == null ? "NULL" : "NOT NULL"));
            MbnHelperLogger.Log(TraceLevel.Info, "HandleOnReadEntries:devServData=" + (devServData==null?"NULL":devServData.ToString()));
            MbnHelperLogger.Log(TraceLevel.Info, "HandleOnReadEntries:devServData.Length=" + devServData.Length);
            MbnHelperLogger.Log(TraceLevel.Info, "HandleOnReadEntries:status=" + ((uint)status));
            List<PbEntry> pbEntries = new List<PbEntry>();
            // devServData must not be null, as its Length is read above without a check.
            int bytesLength = devServData.Length;
            int pbOffset = 0;
            try
            {
                // At least the 4-byte count plus one more byte is needed; a non-zero status is
                // reported with an empty list.
                if (bytesLength < 5 || status != 0) {
                    MbnHelperLogger.Log(TraceLevel.Info, "HandleOnReadEntries:Data length was "+
                     bytesLength.ToString() + ";status=0x" + ((uint)status).ToString("X"));
                    FireOnReadEntriesEvent(status, pbEntries);
                    return;//..Nothing can be parsed
                }

                byte[] uintBytes = new Byte[4];

                /* uint ElementCount */
                Buffer.BlockCopy(devServData, pbOffset, uintBytes, 0, uintBytes.Length);
                // BitConverter reads in host byte order, so the little-endian fields are read
                // correctly only on little-endian hosts.
                uint elementCount = BitConverter.ToUInt32(uintBytes, 0);
                pbOffset += uintBytes.Length;
                MbnHelperLogger.Log(TraceLevel.Info, "HandleOnReadEntries: elementCount=" + elementCount.ToString() + ";offset=" + pbOffset.ToString());

                // Example: elementCount 2 needs 4 + 16 = 20 bytes before any entry body; a shorter
                // reply raises the event with no entries.
                if (devServData.Length < pbOffset + 8u * elementCount)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "HandleOnReadEntries: devServData was not long enough for pb ref list parameter");
                    FireOnReadEntriesEvent(status, pbEntries);
                    return;
                }

                /*next read OL pair reference list, (elementCount*8) bytes*/
                byte[] refListBytes = new byte[8u * elementCount];
                // The pair list starts at offset 4, right after the count.
                Buffer.BlockCopy(devServData, pbOffset, refListBytes, 0, refListBytes.Length);
                pbOffset += refListBytes.Length;
                MbnHelperLogger.Log(TraceLevel.Info, "HandleOnReadEntries:refListBytes=" + refListBytes.ToString() +
                    ";offset after reading refList=" + pbOffset.ToString());

                // Parse the OL pair list
                List<OlPairListElement> olPairs = new List<OlPairListElement>();
                byte[] olOffsetBytes = new byte[4];
                uint olOffset = 0;
                byte[] olSizeBytes = new byte[4];
                uint olSize = 0;
                MbnHelperLogger.Log(TraceLevel.Info, "Starting read OL pairs from refList...");

                // Each 8-byte step yields an offset and then a size, both as little-endian uint32.
                for (int i = 0; i < refListBytes.Length; i += 8)
                {
                    Buffer.BlockCopy(refListBytes, i, olOffsetBytes, 0, olOffsetBytes.Length);
                    Buffer.BlockCopy(refListBytes, i + olOffsetBytes.Length, olSizeBytes, 0, olSizeBytes.Length);

                    olOffset = BitConverter.ToUInt32(olOffsetBytes, 0);
                    olSize = BitConverter.ToUInt32(olSizeBytes, 0);
                    MbnHelperLogger.Log(TraceLevel.Info, "OL pair list no: " + i + ";off=" + olOffset + ";size=" + olSize);
                    OlPairListElement olPair = new OlPairListElement(olOffset, olSize);
                    olPairs.Add(olPair);
                }

                MbnHelperLogger.Log(TraceLevel.Info, "Starting Read PB entries from devServData...");

                List<byte[]> entryBytes = new List<byte[]>();

                // Entry bodies are taken from each pair's offset, measured from the start of the
                // data, using each pair's size.
                for (int i = 0; i < elementCount; i++)
                {
                    // Offsets are absolute within the reply, so pbOffset is reset from each pair
                    // rather than advanced.
                    pbOffset = (int)olPairs[i].Offset;
                    byte[] entryParamBytes = new byte[olPairs[i].Size];
                    // An entry running past the end of the reply stops all parsing; since bodies
                    // are only collected here, the event carries no entries.
                    if ((pbOffset + entryParamBytes.Length) > devServData.Length)
                    {
                        MbnHelperLogger.Log(TraceLevel.Error, "HandleOnReadEntries: devServData was too short for OLPairList");
                        FireOnReadEntriesEvent(status, pbEntries);
                        return;
                    }

                    Buffer.BlockCopy(devServData, pbOffset, entryParamBytes, 0, entryParamBytes.Length);
                    MbnHelperLogger.Log(TraceLevel.Info, "HandleOnReadEntries:PbEntry no=" + i.ToString() + ";num len=" + entryParamBytes.ToString().Length);
                    entryBytes.Add(entryParamBytes);
                    pbOffset += entryParamBytes.Length;
                }

                // Entries that ParsePbEntry rejects are skipped, so the list can be shorter than
                // elementCount.
                for (int i=0;i< entryBytes.Count; i++)
                {
                    PbEntry pbEntry = ParsePbEntry(entryBytes[i]);
                    if (pbEntry != null)
                    {
                        pbEntries.Add(pbEntry);
                        MbnHelperLogger.Log(TraceLevel.Info, "Added entry no " + i);
                    } 
                } //End of for loop
            }
            catch (Exception exc) { MbnHelperLogger.Log(TraceLevel.Error, exc.ToString()); }
            // Reached after success or after a caught exception, so subscribers are notified once
            // in either case.
            FireOnReadEntriesEvent(status, pbEntries);
        }

        /// <summary>
        /// Parses the configuration reply — state, max entries, used entries, max number length,
        /// max name length, each a 32-bit value — into
        /// "maxEntries+usedEntries+maxNumLen+maxNameLen". Example: values 1, 100, 5, 20, 14 give
        /// "100+5+20+14" and set both limits on this object and in mbimPhonebook. Short replies
        /// yield zeros for the missing fields.
        /// </summary>
        private string ParseMbimPbConfigurationInfo(Array devServData)
        {
            StringBuilder devServConfigParams = new StringBuilder();
            uint state = 0;
            uint maxEntries = 0;
            uint usedEntries = 0;
            uint maxNumberLength = 0;
            uint maxNameLength = 0;
            int offset = 0;

            int length = devServData.Length;
            String retVal;

            // The shared limits are zeroed first and updated only when the reply holds all five
            // fields.
            mbimPhonebook.UpdatePbConfigData(0, 0);
            try
            {
                
                // With fewer than 4 bytes the result is a message instead of the plus-separated
                // form.
                if (length < 4)
                {
                    retVal = "Only " + devServData.Length + " bytes in MBIM_PHONEBOOK_CONFIGURATION_INFO";
                    return retVal;
                }
                byte[] uintValue = new byte[4];
                
                Buffer.BlockCopy(devServData, offset, uintValue, 0, uintValue.Length);
                try
                {
                    state = BitConverter.ToUInt32(uintValue, 0);
                }
                catch (Exception exc1)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, exc1.ToString());
                    state = 0;
                    
                }
                MbnHelperLogger.Log(TraceLevel.Info, "ParseMbimPbConfigInfo:state=" + ((MbimPhonebookState)state));
                offset += uintValue.Length;

                // A state of 0 or fewer than 12 bytes gives "0+0+0+0" and leaves both local length
                // limits as they were.
                if (state == 0 || length < (offset + 8))
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "ParseMbimPbConfigInfo:Return 0+0+0+0;length=" + length +
                        ";offset+8=" + (offset + 8));
                    devServConfigParams.Append("0+0+0+0");
                    retVal = devServConfigParams.ToString();
                    return retVal;
                }

                Buffer.BlockCopy(devServData, offset, uintValue, 0, uintValue.Length);
                try
                {
                    maxEntries = BitConverter.ToUInt32(uintValue, 0);
                }
                catch (Exception exc1)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, exc1.ToString());
                    maxEntries = 0;

                }
                MbnHelperLogger.Log(TraceLevel.Info, "ParseMbimPbConfigInfo:maxEntries=" + maxEntries);
                offset += uintValue.Length;

                // maxEntries and usedEntries go into the string only; nothing here stores them
                // elsewhere.
                devServConfigParams.Append(maxEntries);
                devServConfigParams.Append('+');

                Buffer.BlockCopy(devServData, offset, uintValue, 0, uintValue.Length);
                try
                {
                    usedEntries = BitConverter.ToUInt32(uintValue, 0);
                }
                catch (Exception exc1)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, exc1.ToString());
                    usedEntries = 0;

                }
                MbnHelperLogger.Log(TraceLevel.Info, "ParseMbimPbConfigInfo:usedEntries=" + usedEntries);
                offset += uintValue.Length;
                devServConfigParams.Append(usedEntries);
                devServConfigParams.Append('+');

                // With exactly 12 bytes the result is "max+used+0+0".
                if (length < (offset + 4))
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "ParseMbimPbConfigInfo:Return 0s for maxNumLen + maxNameLen");

                    devServConfigParams.Append("0+0");
                    retVal = devServConfigParams.ToString();
                    return retVal;
                }
                Buffer.BlockCopy(devServData, offset, uintValue, 0, uintValue.Length);
                try
                {
                    maxNumberLength = BitConverter.ToUInt32(uintValue, 0);
                }
                catch (Exception exc1)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, exc1.ToString());
                    maxNumberLength = 0;

                }
                // Set before the name-length check, so a 16-byte reply updates maxNumLength while
                // mbimPhonebook keeps the zeros set above.
                maxNumLength = maxNumberLength;

                offset += uintValue.Length;
                MbnHelperLogger.Log(TraceLevel.Info, "ParseMbimPbConfigInfo:maxNumLength=" + maxNumberLength);
                devServConfigParams.Append(maxNumberLength);
                devServConfigParams.Append('+');

                // With exactly 16 bytes the result ends in "+0" for the name length.
                if (length < (offset + 4))
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "ParseMbimPbConfigInfo:Return 0s for maxNameLen");

                    devServConfigParams.Append("0");
                    retVal = devServConfigParams.ToString();
                    return retVal;
                }

                Buffer.BlockCopy(devServData, offset, uintValue, 0, uintValue.Length);
                try
                {
                    maxNameLength = BitConverter.ToUInt32(uintValue, 0);
                }
                catch (Exception exc1)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, exc1.ToString());
                    maxNameLength = 0;

                }

                // this. is needed because the local maxNameLength hides the field of the same
                // name.
                this.maxNameLength = maxNameLength;
                offset += uintValue.Length;
                MbnHelperLogger.Log(TraceLevel.Info, "ParseMbimPbConfigInfo:maxNameLength=" + maxNameLength);
                devServConfigParams.Append(maxNameLength);
                // Reached only when all five fields were read.
                mbimPhonebook.UpdatePbConfigData(maxNumberLength, maxNameLength);

                MbnHelperLogger.Log(TraceLevel.Info, "ParseMbimPbConfigInfo:return " + devServConfigParams);
                retVal = devServConfigParams.ToString();

            }
            catch (Exception exc) {
                MbnHelperLogger.Log(TraceLevel.Error, exc.ToString());
                // On an exception the fields appended so far are returned, so the string may be
                // incomplete.
                retVal = devServConfigParams.ToString();
            }
            return retVal;
        }

        /// <summary>
        /// Decodes one entry body: five 32-bit header fields (index, number offset, number length,
        /// name offset, name length) followed by the strings, with offsets counted from the start
        /// of this body. Returns null when the body is under 20 bytes or the name range runs past
        /// its end. Example: a 32-byte body with number at 20 length 6 and name at 26 length 6
        /// gives three-character number and name.
        /// </summary>
        private PbEntry ParsePbEntry(byte[] pbStruct)
        {
            int pbLength = pbStruct.Length;
            MbnHelperLogger.Log(TraceLevel.Info, "ParsePbEntry:pbStruct.length=" + pbLength);
            byte[] uintBytes = new byte[4];
            String name = String.Empty;
            String number = String.Empty;
            uint pbEntryIndex = 0;
            uint pbEntryNumOffset = 0;
            uint pbEntryNumLength = 0;
            uint pbEntryNameOffset = 0;
            uint pbEntryNameLength = 0;
            
            int offset = 0;
            // 20 bytes is the size of the five header fields.
            if (pbLength < 20)
            { 
                MbnHelperLogger.Log(TraceLevel.Info, "ParsePbEntry:pbStruct was too short");
                return null;
            }//Return.... nothing to parse

            // Each field is copied into the scratch buffer and read in host byte order; the Clear
            // calls reset it between reads.
            Buffer.BlockCopy(pbStruct, offset, uintBytes, 0, uintBytes.Length);
            pbEntryIndex = BitConverter.ToUInt32(uintBytes, 0);
            offset += 4;
            Array.Clear(uintBytes, 0, uintBytes.Length);
            MbnHelperLogger.Log(TraceLevel.Info, "ParsePbEntry:pbEntryIndex=" + pbEntryIndex);

            Buffer.BlockCopy(pbStruct, offset, uintBytes, 0, uintBytes.Length);
            pbEntryNumOffset = BitConverter.ToUInt32(uintBytes, 0);
            offset += 4;
            Array.Clear(uintBytes, 0, uintBytes.Length);
            MbnHelperLogger.Log(TraceLevel.Info, "ParsePbEntry:numOffset=" + pbEntryNumOffset);

            Buffer.BlockCopy(pbStruct, offset, uintBytes, 0, uintBytes.Length);
            pbEntryNumLength = BitConverter.ToUInt32(uintBytes, 0);
            offset += 4;
            Array.Clear(uintBytes, 0, uintBytes.Length);
            MbnHelperLogger.Log(TraceLevel.Info, "ParsePbEntry:numLength=" + pbEntryNumLength);

            Buffer.BlockCopy(pbStruct, offset, uintBytes, 0, uintBytes.Length);
            pbEntryNameOffset = BitConverter.ToUInt32(uintBytes, 0);
            offset += 4;
            Array.Clear(uintBytes, 0, uintBytes.Length);
            MbnHelperLogger.Log(TraceLevel.Info, "ParsePbEntry:nameOffset=" + pbEntryNameOffset);

            Buffer.BlockCopy(pbStruct, offset, uintBytes, 0, uintBytes.Length);
            pbEntryNameLength = BitConverter.ToUInt32(uintBytes, 0);
            offset += 4;
            Array.Clear(uintBytes, 0, uintBytes.Length);
            MbnHelperLogger.Log(TraceLevel.Info, "ParsePbEntry:nameLength=" + pbEntryNameLength);

            // Lengths are in bytes, two per character.
            byte[] phoneBytes = new byte[pbEntryNumLength];
            byte[] nameBytes = new byte[pbEntryNameLength];
            //Just play safe..
            if ((pbEntryNameOffset + pbEntryNameLength) > pbLength)
            {
                // Only the name range is compared with the body length here; any other
                // out-of-range copy throws and is caught in HandleOnReadEntries.
                MbnHelperLogger.Log(TraceLevel.Info,"Invalid Pb Entry");
                return null; //Return because something not correct....
            } 
            else
            {
                Buffer.BlockCopy(pbStruct, (int)pbEntryNumOffset, phoneBytes, 0, (int)pbEntryNumLength);
                Buffer.BlockCopy(pbStruct, (int)pbEntryNameOffset, nameBytes, 0, (int)pbEntryNameLength);

                // Encoding.Unicode decodes UTF-16LE, the same two-byte form the write path sends.
                number = System.Text.Encoding.Unicode.GetString(phoneBytes);
                name = System.Text.Encoding.Unicode.GetString(nameBytes);
            }

            // The index is kept so the entry can later be deleted by index.
            PbEntry entry = new PbEntry(pbEntryIndex, number, name);
            return entry;
        }
        #endregion

        /// <summary>
        /// Runs on a thread-pool thread when a retry is due: dispatches the next queued command,
        /// then disarms the timer; exceptions are logged so they do not escape the callback.
        /// </summary>
        private void RetryTimer_Tick(object state)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "Send internal DoNextPbCommandEvent");
                mbbDeviceServices_DoNextPbCommandEvent();
                // Disarmed after dispatch, so a failure reported during dispatch that re-arms the
                // timer can be cancelled here.
                retryTimer.Change(Timeout.Infinite, Timeout.Infinite);

            }
            catch (Exception exc) { MbnHelperLogger.Log(TraceLevel.Error, exc.ToString()); }
        }
    }

}
