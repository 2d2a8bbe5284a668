/*
 * Sends USSD commands through a UssdSession and reports each reply via OnSendUssdCommand.
 * GetObject hands out one shared instance, while the session, its interface id, a request counter
 * and an active flag live in static fields guarded by singletonLock. SendUssd reuses or replaces
 * the session, numbers the request and starts sendMessage on a thread-pool task, returning the
 * number at once. sendMessage awaits the reply, closes superseded sessions or ones needing no
 * further action, and raises the event with the reply or an error code.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Sms;
using Windows.Foundation;
using System.Xml.Serialization;
using System.Diagnostics;

namespace MbnsdkWinRtWrapper
{
    public class WinRtUssd
    {
        static readonly object singletonLock = new object();
        static WinRtUssd singleton = null;

        /// <summary>
        /// True from a send until the reply for the newest request arrives; a send while it is true
        /// replaces the session.
        /// </summary>
        static bool isActive;     

        /* Move these parameters out of the object to preserve values when we recreate it */
        static string  sInterfaceId = String.Empty;
        static Windows.Networking.NetworkOperators.UssdSession sUssdSession = null;
        /// <summary>
        /// Incremented on each send, so the first request is numbered 1; sendMessage compares its
        /// own number against it to detect a newer send.
        /// </summary>
        static uint sRequestId = 0;

        /// <summary>
        /// Raised with the formatted reply and error code 0 on success, or an empty message and
        /// error code -1 on failure.
        /// </summary>
        public event Action<UssdEventArgs> OnSendUssdCommand;

        public static WinRtUssd GetObject()
        {
            WinRtLogger.Log(TraceLevel.Verbose, "WinRtUssd GetObject()");
            WinRtUssd retVal;
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new WinRtUssd();
                }

                retVal = singleton;
            }

            return retVal;
        }

        private WinRtUssd()
        {
            WinRtLogger.Log(TraceLevel.Verbose, "WinRtUssd CTOR");
        }

        /// <summary>
        /// Returns this send's request number, or 0 if setup throws; the reply itself arrives later
        /// through OnSendUssdCommand.
        /// </summary>
        public int SendUssd(string interfaceId, string ussdCommand)
        {
            uint requestId = 0;

            WinRtLogger.Log(TraceLevel.Verbose, "WinRtUssd.SendUssd(" + interfaceId + ", " + ussdCommand + ")");
            try
            {
                Windows.Networking.NetworkOperators.UssdSession lUssdSession;
                uint lRequestId;
                lock (singletonLock)
                {
                    // Example: after an ActionRequired reply the session stays open and isActive
                    // is false, so the next send on the same interface reuses it to continue the
                    // dialog; a send on another interface, or while a reply is pending, closes it
                    // and opens a new one.
                    if (isActive || (sInterfaceId != interfaceId))
                    {
                        /* Session already active on a different interface, or it's not active anymore
                         * an a command is coming in from a different interface: terminate old session */
                        if (sUssdSession != null)
                        {
                            sUssdSession.Close();
                            // release (tell Garbage Collector to destroy previous UssdSession).
                            sUssdSession = null;
                        }
                    }
                    if (sUssdSession == null)
                    {
                        WinRtLogger.Log(TraceLevel.Verbose, "WinRtUssd.SendUssd: create USSD session");
                        sUssdSession = Windows.Networking.NetworkOperators.UssdSession.CreateFromNetworkInterfaceId(interfaceId);
                        sInterfaceId = interfaceId;
                    }
                    sRequestId++;

                    /* pass local copies to task and return */
                    lUssdSession = sUssdSession;
                    // Snapshot taken under the lock, so the task uses the session and number this
                    // call chose even if another send changes the statics meanwhile.
                    lRequestId = sRequestId;
                    isActive = true;
                }
                Windows.Networking.NetworkOperators.UssdMessage ussdMessage = new Windows.Networking.NetworkOperators.UssdMessage(ussdCommand);
                // The task is not awaited; sendMessage catches its own exceptions and reports them
                // through the event.
                _ = Task.Run(async () =>
                {
                    WinRtLogger.Log(TraceLevel.Verbose, "WinRtUssd.SendUssd: before await");
                    /* await doesn't compile inside lock() */
                    await sendMessage(lRequestId, interfaceId, lUssdSession, ussdMessage);
                    WinRtLogger.Log(TraceLevel.Verbose, "WinRtUssd.SendUssd after await");
                }).ConfigureAwait(false);
                WinRtLogger.Log(TraceLevel.Verbose, "WinRtUssd.SendUssd: after Task.Run, seqNr=" + lRequestId);
                // sRequestId may already have been raised by a concurrent send;
                // lRequestId is the number this call assigned.
                requestId = lRequestId;
            }
            catch (Exception e)
            {
                WinRtLogger.Log(TraceLevel.Error, "WinRtUssd.SendUssd: " + e);

                // The error event carries request number 0 and code -1, and the method then
                // returns 0 as well.
                const UInt32 defReqId = 0;
                const int defErrorCode = -1;  // temp error..
                WinRtEventExArgs exArgs = new WinRtEventExArgs(defReqId, defErrorCode);
                UssdEventArgs args = new UssdEventArgs(string.Empty, interfaceId, exArgs);

                var onSendUssdCommand = this.OnSendUssdCommand;
                if (onSendUssdCommand != null)
                {
                    onSendUssdCommand(args);
                }
            }

            return (int)requestId;
        }

        private async Task sendMessage(uint seqNr, string interfaceId, Windows.Networking.NetworkOperators.UssdSession ussdSession, Windows.Networking.NetworkOperators.UssdMessage ussdMessage)
        {
            WinRtLogger.Log(TraceLevel.Verbose, "Task WinRtUssd.sendMessage start");
            try
            {
                Windows.Networking.NetworkOperators.UssdReply reply = await ussdSession.SendMessageAndGetReplyAsync(ussdMessage);
                WinRtLogger.Log(TraceLevel.Verbose, "Task WinRtUssd.sendMessage: after await ussdSession");
                lock (singletonLock)
                {
                    // A different counter value means a later SendUssd has run and owns the
                    // statics, so only this local session is closed and isActive and sUssdSession
                    // are left alone.
                    if (seqNr != sRequestId)
                    {
                        /* Terminate this old session; this sendUssd event was superseded by a new session */
                        WinRtLogger.Log(TraceLevel.Info, "Task WinRtUssd.sendMessage: close terminated session " + seqNr);
                        ussdSession.Close();
                        /* Don't clear data for new session here! */
                    }
                    else
                    {
                        /* Current active session; if need to wrap session up, do it here */
                        isActive = false;
                        // ActionRequired means the network expects another message in the same
                        // dialog, so the session is kept for the next SendUssd; any other result
                        // ends it.
                        if (reply.ResultCode != Windows.Networking.NetworkOperators.UssdResultCode.ActionRequired)
                        {
                            WinRtLogger.Log(TraceLevel.Verbose, "Task WinRtUssd.sendMessage: close session");
                            ussdSession.Close();
                            sUssdSession = null;
                        }
                    }
                }
                // Formats code, quoted text, coding scheme: result code 0 with text Balance 5 and
                // scheme 15 gives 0,"Balance 5",15.
                string replyMessageData = string.Format(@"{0},""{1}"",{2}", (Int32)reply.ResultCode, reply.Message.PayloadAsText, reply.Message.DataCodingScheme);
                WinRtLogger.Log(TraceLevel.Verbose, "Task WinRtUssd.sendMessage: msg=" + replyMessageData);

                Int32 defErrorCode = 0;
                WinRtEventExArgs exArgs = new WinRtEventExArgs(seqNr, defErrorCode);
                UssdEventArgs args = new UssdEventArgs(replyMessageData, interfaceId, exArgs);

                var onSendUssdCommand = this.OnSendUssdCommand;
                if (onSendUssdCommand != null)
                {
                    onSendUssdCommand(args);
                }
            }
            catch (Exception e)
            {
                WinRtLogger.Log(TraceLevel.Error, "Task WinRtUssd.sendMessage: " + e);
                Int32 defErrorCode = -1; // temp value..
                WinRtEventExArgs exArgs = new WinRtEventExArgs(seqNr, defErrorCode);
                UssdEventArgs args = new UssdEventArgs(string.Empty, interfaceId, exArgs);

                var onSendUssdCommand = this.OnSendUssdCommand;
                if (onSendUssdCommand != null)
                {
                    onSendUssdCommand(args);
                }
            }
        }
    }

    /// <summary>
    /// Immutable payload of OnSendUssdCommand: reply text, interface id and the extended args built
    /// from request number and error code.
    /// </summary>
    public class UssdEventArgs : EventArgs
    {
        public UssdEventArgs(string message, string deviceId, WinRtEventExArgs eventExArgs)
        {
            Message = message;
            DeviceId = deviceId;
            EventExArgs = eventExArgs;
        }

        public string Message { get; private set; }
        public string DeviceId { get; private set; }
        public WinRtEventExArgs EventExArgs
        { get; private set; }
    }
}
