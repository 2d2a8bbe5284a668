namespace MbnHelper
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;

    using MbnApi;

    /// <summary>
    /// Main device service events handler class. Processes only OnOpenCommandSessionComplete() and OnQueryCommandComplete(),
    /// passes rest of events to respective handler classes
    /// </summary>
    internal class DeviceServicesEventHandler : IMbnDeviceServicesEvents
    {
        // For the singleton creation
        private static readonly object singletonLock = new object();

        // the singleton object that will be created
        private static DeviceServicesEventHandler singleton = null;

        /// <summary>
        /// Shared singleton that also holds the pending write and delete queues, so events handled
        /// here drive further commands on the same instance.
        /// </summary>
        private mbbDeviceServices mbbDevServ; //< private member to keep track of base Device Services class instance
        /// <summary>
        /// Same process-wide tracker that the command senders register request IDs with;
        /// completions are matched against it.
        /// </summary>
        private DevServCallsManager callsManager; //< private member to keep track of per class instance for thread safety

        /// <summary>
        /// private constructor
        /// </summary>
        private DeviceServicesEventHandler()
        {
            this.mbbDevServ    = mbbDeviceServices.GetObject();
            this.callsManager = DevServCallsManager.GetObject();
        }

        /// <summary>
        /// public function to get a singleton object
        /// </summary>
        /// <returns></returns>
        public static DeviceServicesEventHandler GetObject()
        {
            lock (singletonLock)
            {
                // if the singleton hasn't been created yet,
                // then create it
                if (singleton == null)
                {
                    singleton = new DeviceServicesEventHandler();
                }

                return singleton;
            }
        }

        /// <summary>
        /// Define delegate type
        /// </summary>
        /// <param name="sender"> Specifies event source.</param>
        /// <param name="e"> Specifies event arguments.</param>
        public delegate void OnQueryCommandCompleteHandler(object sender, QueryCompleteEventArgs e);

        /// <summary>
        /// Triggered when a query command completes
        /// </summary>
        public event OnQueryCommandCompleteHandler QueryCompleteHandler;

        /// <summary>
        /// Declared but never raised in this class; subscribers get nothing from it here.
        /// </summary>
        internal event Action DoNextPbCommandEvent;

        #region IMbnDeviceServicesEvents Members

        #region Un Expected Device Service Events
        /// <summary>
        /// OBselete Function, Triggered when Command session is closed
        /// </summary>
        /// <param name="deviceService"> Represents the device service the event is being sent from.</param>
        /// <param name="status"> Specifies command session status</param>
        /// <param name="requestID"> Request ID of the request that generated this error.</param>
        public void OnCloseCommandSessionComplete(IMbnDeviceService deviceService, Int32 status, UInt32 requestID)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "Received unexpected OnCloseCommandSessionComplete event");
        }

        /// <summary>
        ///  OBselete Function, Triggered when data session is closed
        /// </summary>
        /// <param name="deviceService"> Represents the device service the event is being sent from.</param>
        /// <param name="status"> Specifies data session status as defined in MBN_DATA_SESSION_STATUS enum</param>
        /// <param name="requestID"> Request ID of the request that generated this error.</param>
        public void OnCloseDataSessionComplete(IMbnDeviceService deviceService, Int32 status, UInt32 requestID)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "Received unexpected OnCloseDataSessionComplete event");
        }

        /// <summary>
        /// OBselete Function,Triggered when event occur in the device service
        /// </summary>
        /// <param name="deviceService">Represents the device service the event is being sent from.</param>
        /// <param name="eventID"> Represents event ID sent from the device</param>
        /// <param name="deviceServiceData"> Buffer containing event specific data</param>
        public void OnEventNotification(IMbnDeviceService deviceService, uint eventID, Array deviceServiceData)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "Received unexpected OnEventNotification event");
        }

        /// <summary>
        /// OBselete Function, Triggered when device service interface goes up or down
        /// </summary>
        /// <param name="InterfaceID">ID of the device service</param>
        /// <param name="stateChange">Is interface up or down</param>
        public void OnInterfaceStateChange(string InterfaceID, MBN_DEVICE_SERVICES_INTERFACE_STATE stateChange)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "Received unexpected OnInterfaceStateChange event");
        }

        /// <summary>
        /// Triggered when a command session has been opened; requests the phonebook configuration
        /// </summary>
        /// <param name="deviceService"></param>
        /// <param name="status"></param>
        /// <param name="requestID"></param>
        public void OnOpenCommandSessionComplete(IMbnDeviceService deviceService, int status, uint requestID)
        {
            // The status is logged in hex because failures arrive as HRESULT-style negative
            // values.
            MbnHelperLogger.Log(TraceLevel.Info, "OnOpenCommandSessionComplete:status=" + status.ToString("X") + ";reqId=" + requestID.ToString());

            // A null service means there is nothing to query, so the phonebook configuration
            // request is skipped.
            if(deviceService == null)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "DeviceService is null");
                return;
            }

            // Any nonzero status is a failure; the configuration request is only sent once the
            // session is open.
            if (status != 0)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "Could not open DevServ Command session");
                return;
            }

            // The reply to this request comes back later through OnQueryCommandComplete, not
            // through a return value.
            this.mbbDevServ.GetPhonebookConfigurationInfo();
            MbnHelperLogger.Log(TraceLevel.Info, "Sent GetPhonebookConfigInfo, wait for event");
        }

        /// <summary>
        /// Triggered for OnQueryCommandComplete event received from Device Services
        /// </summary>
        /// <param name="deviceService"></param>
        /// <param name="responseID"></param>
        /// <param name="deviceServiceData"></param>
        /// <param name="status"></param>
        /// <param name="requestID"></param>
        public void OnQueryCommandComplete(IMbnDeviceService deviceService, UInt32 responseID, System.Array deviceServiceData, int status, UInt32 requestID)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "INC: OnQueryCommandComplete");
            MbnHelperLogger.Log(TraceLevel.Info, "INC: OnQueryCommandComplete:ResponseId=" + responseID.ToString() + ";requestId=" + requestID.ToString() + ";status=0x" + ((uint)status).ToString("X"));
            // The raw buffer is passed through unparsed; subscribers decode it by ResponseID.
            QueryCompleteEventArgs queryCompleteArgs = new QueryCompleteEventArgs(deviceService, responseID, deviceServiceData, status, requestID);
            // With no subscriber the completion is dropped after logging.
            if (this.QueryCompleteHandler != null)
            {
                QueryCompleteHandler(this, queryCompleteArgs);
            }
        }

        /// <summary>
        /// OBselete Function, Triggered for OnQuerySupportedCommandsComplete event received from device services
        /// </summary>
        /// <param name="deviceService">Represents the device service the event is being sent from</param>
        /// <param name="commandIDList">List of commands supported by device</param>
        /// <param name="status">OnQuerySupportedCommandsComplete base block</param>
        /// <param name="requestID">Request ID of the request that generated this error</param>
        public void OnQuerySupportedCommandsComplete(IMbnDeviceService deviceService, System.Array commandIDList, int status, UInt32 requestID)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Length is taken as the number of 4-byte command IDs, while j walks the buffer in
                // bytes. BlockCopy throws if the array holds fewer than 4 * Length bytes, and the
                // catch below logs that.
                int dsCount = commandIDList.Length;
                int i = 0;
                int j = 0;
                byte[] data = new byte[4];
                while (i < dsCount)
                {
                    // Four bytes are read per ID and decoded in the machine's byte order. For
                    // example, bytes 01 00 00 00 give 1 on a little-endian host.
                    Buffer.BlockCopy(commandIDList, j, data, 0, data.Length);
                    UInt32 cmdVal = BitConverter.ToUInt32(data, 0);
                    sb.Append(cmdVal.ToString());
                    // A '+' goes between IDs but not after the last, giving for example "1+2+3".
                    if (i < (dsCount - 1))
                    {
                        sb.Append('+');
                    }

                    i++;
                    j += 4;

                    // Clear data
                    System.Array.Clear(data, 0, data.Length);
                }

                MbnHelperLogger.Log(TraceLevel.Info, "OnQuerySupportedCommandsComplete:" + deviceService.InterfaceID.ToString() + ":" + sb.ToString());
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Info, ex.ToString());
            }
        }

        /// <summary>
        /// Triggered when OnSetCommandComplete event is received from device services
        /// </summary>
        /// <param name="deviceService"> Represents the device service the event is being sent from</param>
        /// <param name="responseID"> Device service specific value that identifies the request associated with the event</param>
        /// <param name="deviceServiceData"> Event response buffer</param>
        /// <param name="status"> OnSetCommandComplete base block</param>
        /// <param name="requestID"> Request ID of the request that generated the completion</param>
        public void OnSetCommandComplete(IMbnDeviceService deviceService, uint responseID, Array deviceServiceData, int status, uint requestID)
        {
            try
            {
                if (deviceService == null || deviceService.InterfaceID == null)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "INC:OnSetCommandComplete:bad deviceService parameter");
                    return;
                }

                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSetCommandComplete:Status={0},DeviceId={1},ResponseId={2},ReqId={3}", status.ToString(), deviceService.InterfaceID.ToString(), responseID.ToString(), requestID.ToString());
                // This removes the request ID from the tracker, so a second completion with the
                // same ID comes back as Unknown and is ignored.
                MbnDevServicesEventType eventType = this.callsManager.mbnCallback(requestID);
                MbnHelperLogger.Log(TraceLevel.Info, "OnSetCommandComplete: eventType=" + eventType.ToString());
                switch (eventType)
                {
                    case MbnDevServicesEventType.OnWriteEntries:

                        // Write call
                        this.HandleOnWriteEntries(status, requestID);
                        break;
                    case MbnDevServicesEventType.OnDeleteEntries:

                        // Delete call
                        this.HandleOnDeleteEntries(status, requestID);
                        break;
                    // Unknown or untracked request IDs fall here and are silently dropped.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Info, ex.ToString());
            }
        }

        /// <summary>
        /// Call back function for WriteDataComplete event.Triggered when WriteDataComplete Event received from device service
        /// </summary>
        /// <param name="deviceService"> Represents the device service the event is being sent from</param>
        /// <param name="status"> Write Data complete operation status(MBN_WRITE_DATA_STATUS)</param>
        /// <param name="requestID"> Request ID of the request that generated this error</param>
        public void OnWriteDataComplete(IMbnDeviceService deviceService, int status, uint requestID)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "Received unexpected OnWriteDataComplete event");
        }

        /// <summary>
        ///  OBselete Function,Triggered when Read Data event received from Device Services
        /// </summary>
        /// <param name="deviceService"></param>
        /// <param name="deviceServiceData"></param>
        public void OnReadData(IMbnDeviceService deviceService, Array deviceServiceData)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "Received unexpected OnReadDataComplete event");
        }

        /// <summary>
        /// Obselete Function,Triggered when Event is received from Device Service
        /// </summary>
        /// <param name="deviceService"> Represents the device service the event is being sent from</param>
        /// <param name="status"> OpenDataSession base block</param>
        /// <param name="requestID"> Request ID of the request that generated the completion</param>
        public void OnOpenDataSessionComplete(IMbnDeviceService deviceService, int status, uint requestID)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "Received unexpected OnOpenDataSessionComplete event");
        }

        #endregion

        #endregion

        #region Local Support functions

        /// <summary>
        /// Performs processing required for OnWriteEntries event received from device services
        /// </summary>
        /// <param name="status"> OnWriteEntriesComplete base block</param>
        /// <param name="requestId"> Request ID of the write call that generated the completion</param>
        private void HandleOnWriteEntries(int status, uint requestId)
        {
            // This removes the newest queued write command from the queue, even when the list it
            // carries turns out to be empty.
            List<PbEntry> writeEntries = mbimCommandQueues.IsWritePbEntriesInCommandQ();
            // The entries are joined with PbEntry.ToString for the log only.
            string entries = string.Join<PbEntry>(",", writeEntries.ToArray());
            MbnHelperLogger.Log(TraceLevel.Info, "HandleOnWriteEntries:status={0},entries={1},reqId={2}", status.ToString(), entries, requestId.ToString());
            // A failed status or an exhausted list ends the chain, and the client event gets the
            // last status. A single failure stops the remaining writes.
            if (status != 0 || writeEntries.Count == 0)
            {
                //// We can return back to MbbDeviceServices to raise the event for the client's event handler
                this.mbbDevServ.FireOnWriteEntriesEvent(status);
            }
            else
            {
                // Only one entry is sent per round trip. Its completion re-enters this method
                // through OnSetCommandComplete, which keeps phonebook commands strictly serial.
                PbEntry pbEntry = writeEntries.First();
                // This removes from the local copy only. The rest of that list is not put back on
                // the queue by this code.
                writeEntries.RemoveAt(0);

                // Call the mbb phonebook API to write one entry - NO other mbim command to Phonebook will be processed until
                // We get the response
                this.mbbDevServ.SendWritePhonebookCommand(pbEntry);
            }
        }

        /// <summary>
        /// Performs processing required for OnDeleteEntries event received from device services
        /// </summary>
        /// <param name="status"> OnDeleteEntriesComplete base block</param>
        /// <param name="requestId"> Request ID of the delete call that generated the completion</param>
        private void HandleOnDeleteEntries(int status, uint requestId)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "HandleOnDeleteEntries:status={0},reqId={1}", status.ToString(), requestId.ToString());
            MbnHelperLogger.Log(TraceLevel.Info, "Calling HandleOnWriteEntries");
            // A delete completion goes through the write path, so queued writes continue after a
            // delete finishes.
            this.HandleOnWriteEntries(status, requestId);
        }

        #endregion
    }
}
