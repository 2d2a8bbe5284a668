/*
 * Runs USSD requests to the device one at a time and interprets what the device sends back.
 * Requests go into pendingUssdList, and only the head entry is sent to the device, guarded by a
 * one-shot timer. When the head finishes through a matched reply, an error status, an
 * invalid-command report, device loss or the timer, ResetUssdList removes it (or the whole queue)
 * and sends the next. Each reply's status flag sets lastUssdResultCode, and its text is decoded as
 * hex UCS-2, ASCII or GSM, published, and passed to HandleSpecialUssd, which asks a fixed chain of
 * profile handlers whether it answers the pending request. SendReceiveUssd makes this path
 * blocking by polling until its type leaves the queue and then reading the shared result code.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Utilities = Galrotro.Platform.Utilities;

#endregion

namespace Galrotro.Core.Internals.UssdCommandsManager
{
    internal class UssdCommandsManager : IUssdCommands, ITestSpecialUssd
    {
        #region Static and constant private attributes

        /// <summary>
        /// AT command with mode 2, sent to the modem to cancel the current USSD session.
        /// </summary>
        private const string AtCommandCancelUssd = "AT+CUSD=2";
        #endregion

        #region Private attributes

        private readonly Logger logger;
        private readonly IL1UssdCommands ussdCommands;
        private readonly IL1AtCommands atCommands;
        private readonly IMobileCore mobileCore;
        private readonly IRemotingDataManager remotingDataManager;
        /// <summary>
        /// The USSD setting as it was at construction, restored by OnDeviceHasUssdCommands when the
        /// device reports USSD support again after a report that turned it to Forbidden.
        /// </summary>
        private readonly L0Communication originalOpcoSetting;
        /// <summary>
        /// FIFO of requests; index 0 is the request currently sent to the device and the only one
        /// with a running timer. The list is also the lock object for every read and change of the
        /// queue, and the lock is re-entered by nested calls on the same thread.
        /// </summary>
        private readonly List<PendingUssdCommand> pendingUssdList;
        /// <summary>
        /// Holds the most recently built request; the list keeps its own copy because
        /// PendingUssdCommand is a struct.
        /// </summary>
        private PendingUssdCommand pendingUssdCommand;
        /// <summary>
        /// One timer at a time, serving the head request; StopUssdTimer disposes it and sets it
        /// back to null.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// Shared by all requests and overwritten by every device event and by the timer;
        /// SendReceiveUssd and the OnUssdCanceled arguments read whatever value it holds at that
        /// moment.
        /// </summary>
        private UssdResultCode lastUssdResultCode = UssdResultCode.OperationNotSupported;

        #endregion

        #region ctor

        /// <summary>
        /// Only remotingDataManager is checked for null. With a null ussdCommands the manager
        /// subscribes to nothing, SendUssdCommand returns false and SendReceiveUssd throws
        /// NotSupportedException.
        /// </summary>
        internal UssdCommandsManager(
            IL1AtCommands atCommands, IL1UssdCommands ussdCommands, IMobileCore mobileCore,
            IRemotingDataManager remotingDataManager)
        {
            if (remotingDataManager == null)
            {
                throw new ArgumentNullException("remotingDataManager");
            }

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Ussd, "USSDCM");
            // Captured before the device events are hooked up, so a later Forbidden set by
            // OnDeviceHasUssdCommands can be undone back to this value.
            originalOpcoSetting = OpcoSettings.Profile.Features.UssdCommunication;

            this.atCommands = atCommands;
            this.ussdCommands = ussdCommands;
            this.mobileCore = mobileCore;
            if (this.ussdCommands != null)
            {
                this.ussdCommands.DeviceHasUssdCommands += OnDeviceHasUssdCommands;
                this.ussdCommands.InvalidReceivedCommand += OnInvalidReceivedCommand;
                // the device hands the reply text over as its bytes, one character each
                this.ussdCommands.ValidReceivedCommand += (mFlag, message, dcs) =>
                    OnValidReceivedCommand(mFlag, message == null ? string.Empty : Encoding.GetEncoding(28591).GetString(message), dcs);
            }
            this.remotingDataManager = remotingDataManager;
            pendingUssdList = new List<PendingUssdCommand>();

            logger.Log(TraceLevel.Info, "created");
        }

        #endregion

        /// <summary>
        /// True only for EnabledByUser or NotApplicable; every other value, including the Forbidden
        /// set on device loss, blocks sending. Each read writes a log line.
        /// </summary>
        private bool SendUssdAllowed
        {
            get
            {
                logger.Log(TraceLevel.Info,
                    "SendUssdAllowed=" + OpcoSettings.Profile.Features.UssdCommunication);
                if ((OpcoSettings.Profile.Features.UssdCommunication == L0Communication.EnabledByUser) ||
                    (OpcoSettings.Profile.Features.UssdCommunication == L0Communication.NotApplicable))
                {
                    return true;
                }
                return false;
            }
        }

        #region IUssdCommands Members

        /// <summary>
        /// Raised by HandleError with the head request's type and the current lastUssdResultCode,
        /// while this thread holds the list lock.
        /// </summary>
        public event EventHandler<UssdCanceledEventArgs> OnUssdCanceled;

        /// <summary>
        /// Blocking wrapper around SendUssdCommand. It queues the request, waits until no entry of
        /// this type is left in the queue, then returns text taken from the profile for VOUCHER and
        /// USSD_API, or an empty string for other types. It returns "ERROR" when the shared result
        /// code is anything other than Ok or SimToolkit.
        /// </summary>
        public string SendReceiveUssd(USSD ussdType, string param, int timeout, out UssdResultCode ussdResultCode)
        {
            ussdResultCode = UssdResultCode.OperationNotSupported;
            if (ussdCommands == null)
            {
                throw new NotSupportedException("IL1UssdCommands missing");
            }

            // These types are refused here but SendUssdCommand still accepts them for
            // fire-and-forget sending.
            if (ussdType == USSD.DEFAULT || ussdType == USSD.MSISDN ||
                ussdType == USSD.ULTRACARDRETRIEVE || ussdType == USSD.ULTRACARDUPDATE ||
                ussdType == USSD.BALANCE || ussdType == USSD.DIABLEDREGISTER)
            {
                throw new NotSupportedException("USSD:" + ussdType);
            }

            if (!SendUssdAllowed)
            {
                // Returns without sending, and ussdResultCode stays OperationNotSupported from the
                // start of the method.
                return string.Empty;
            }

            bool ret = SendUssdCommand(ussdType, param, timeout);
            using (new Tracer())
            {
                // A rejected USSD_API request (one of that type is already queued) does not throw;
                // it falls through and waits for the existing one to finish.
                if (ret == false && ussdType != USSD.USSD_API)
                {
                    throw new InvalidOperationException("Busy USSD:" + ussdType);
                }

                bool waiting = true;
                var retMessage = string.Empty;
                // Exits only once no entry of this type remains. That happens on a matched reply,
                // an error status, an invalid command, device loss or the request's timer, so the
                // wait has no limit of its own. The sleep runs at least once, so every call takes
                // at least 100 ms.
                while (waiting)
                {
                    lock (pendingUssdList)
                    {
                        waiting = false;
                        foreach (PendingUssdCommand command in pendingUssdList)
                        {
                            if (command.ussdType == ussdType)
                            {
                                waiting = true;
                                break;
                            }
                        }
                    }
                    Thread.Sleep(100);
                }

                if (ussdType == USSD.VOUCHER)
                {
                    retMessage = OpcoSettings.Profile.Voucher.Message;
                }
                else if (ussdType == USSD.USSD_API)
                {
                    retMessage = OpcoSettings.Profile.UssdApi.MessageReceived;
                }
                // Read only after the wait, so it reflects the last event that set the field,
                // which may belong to a different request than this one.
                ussdResultCode = lastUssdResultCode;
                if (ussdResultCode != UssdResultCode.SimToolkit && ussdResultCode != UssdResultCode.Ok)
                {
                    retMessage = "ERROR";
                }
                return retMessage;
            }
        }

        /// <summary>
        /// Queues a request and returns true, or returns false when it cannot queue it: no device
        /// interface, sending not allowed, or a request of the same type already in the queue. The
        /// request is sent at once only when the queue was empty; otherwise it waits for
        /// SendUssdCommandFromList.
        /// </summary>
        public bool SendUssdCommand(USSD ussdType, string param, int timeout)
        {
            // Set before any check, so the UltraCard option changes even when this call then
            // returns false.
            if (ussdType == USSD.ULTRACARDRETRIEVE || ussdType == USSD.ULTRACARDUPDATE)
            {
                OpcoSettings.Profile.UltraCard.Option = ussdType;
            }

            if (ussdCommands == null)
            {
                logger.Log(TraceLevel.Info, "ussdComands=0");
                return false;
            }

            if (!SendUssdAllowed)
            {
                return false;
            }

            if (ussdType == USSD.USSD_API)
            {
                // The API parameter is recorded in the profile before the duplicate check, so a
                // rejected API request still calls Sent.
                OpcoSettings.Profile.UssdApi.Sent(param);
            }

            lock (pendingUssdList)
            {
                using (var myTracer = new Tracer("*UCM* " + ussdType))
                {
                    pendingUssdCommand = new PendingUssdCommand();
                    pendingUssdCommand.loggingAllowed = true;
                    pendingUssdCommand.ussdType = ussdType;
                    pendingUssdCommand.param = param;
                    // Timeouts are in seconds (StartUssdTimer multiplies by 1000); 0 becomes 30,
                    // so the timer fires after 30000 ms.
                    if (timeout == 0)
                    {
                        // if no timeout specified use specific default
                        pendingUssdCommand.timeout = 30;
                    }
                    else
                    {
                        // timeout specified use it
                        pendingUssdCommand.timeout = timeout;
                    }
                    pendingUssdCommand.pendingTime = DateTime.Now;
                    // Queued behind the head: no timer is started and nothing is sent until
                    // ResetUssdList removes the entries ahead of it.
                    if (pendingUssdList.Count != 0)
                    {
                        myTracer.WriteTraceLine("*UCM* Pending list not empty:" + LogList());
                        foreach (PendingUssdCommand command in pendingUssdList)
                        {
                            // Only one request per USSD type may be queued; a second one of that
                            // type is discarded, not merged.
                            if (command.ussdType == ussdType)
                            {
                                myTracer.WriteTraceLine("*UCM* UssdCommand {0} already active: discard",
                                    ussdType.ToString());
                                return false;
                            }
                        }
                        myTracer.WriteTraceLine("*UCM* Add {0} to Pending List",
                            pendingUssdCommand.ussdType.ToString());
                        pendingUssdList.Add(pendingUssdCommand);
                    }
                    else
                    {
                        myTracer.WriteTraceLine("*UCM* Add {0} to Pending List",
                            pendingUssdCommand.ussdType.ToString());
                        // Queue was empty, so this request becomes the head and is sent
                        // immediately with its timer running.
                        pendingUssdList.Add(pendingUssdCommand);
                        StartUssdTimer(pendingUssdCommand.timeout);
                        ussdCommands.SendUssdCommand(pendingUssdCommand.param);
                        myTracer.WriteTraceLine("*UCM* Send Ussd Command:" + LogCommand(pendingUssdCommand));
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// Acts only when nothing is queued: with a pending request it returns without cancelling
        /// anything. Otherwise it sends the cancel AT command to the modem.
        /// </summary>
        public void CancelUssdSession()
        {
            using (var myTracer = new Tracer())
            {
                myTracer.WriteTraceLine("*UCM* CancelUssdSession: PendigUssdList.Count =" + pendingUssdList.Count);
                if (pendingUssdList.Count != 0)
                {
                    return;
                }

                HandleError(myTracer, false);
                atCommands.SendAtCommand(AtCommandCancelUssd);
            }
        }

        #endregion

        /// <summary>
        /// Ends the head request. resetAll drops the whole queue. Otherwise only index 0 is removed
        /// and the next request, if any, is sent. With resetAll false the queue must not be empty,
        /// because RemoveAt(0) throws on an empty list.
        /// </summary>
        private void ResetUssdList(bool resetAll)
        {
            using (var myTracer = new Tracer())
            {
                // The timer belongs to the head being removed, so it is stopped before the list
                // changes; the next send then creates a fresh one.
                StopUssdTimer();
                if (resetAll)
                {
                    myTracer.WriteTraceLine("*UCM* Clear list: " + LogList());
                    lock (pendingUssdList)
                    {
                        pendingUssdList.Clear();
                    }
                }
                else
                {
                    myTracer.WriteTraceLine("*UCM* Remove:" + LogCurrentCommand() + " from Pending List");
                    lock (pendingUssdList)
                    {
                        pendingUssdList.RemoveAt(0);
                    }
                    if (pendingUssdList.Count != 0)
                    {
                        // Chains the queue: each finished head triggers the send of the one behind
                        // it.
                        SendUssdCommandFromList();
                    }
                }
            }
        }

        /// <summary>
        /// Feeds a simulated reply into the normal receive path. The enum's numeric value becomes
        /// the status flag text, so it goes through the same switch as a device reply, and
        /// dataCodingSchema must parse as a byte or the reply is dropped.
        /// </summary>
        public void TestUssdCommand(
            USSD ussdType, UssdResultCode ussdResultCode, string message, string dataCodingSchema)
        {
            using (var myTracer = new Tracer(string.Format(
                "{0} UssdResultCode={1} dataCodingSchema={2}", ussdType, ussdResultCode, dataCodingSchema)))
            {
                try
                {
                    if (ussdType == USSD.ULTRACARDRETRIEVE || ussdType == USSD.ULTRACARDUPDATE)
                    {
                        OpcoSettings.Profile.UltraCard.Option = ussdType;
                    }
                    OnValidReceivedCommand(((int)ussdResultCode).ToString(), message, dataCodingSchema);
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Runs the matcher chain against the live operator and connection profiles; see the
        /// private overload.
        /// </summary>
        public bool HandleSpecialUssd(string message, USSD outstandingType)
        {
            return HandleSpecialUssd(
                message, outstandingType, OpcoSettings.Profile, MisaliaSettings.Profile);
        }

        /// <summary>
        /// Tries handlers in a fixed order, and the first one that recognises the message wins, so
        /// later handlers never see it. Handlers tied to a request type pop the queue head only
        /// when that type is the outstanding one. Returns true when some handler recognised the
        /// text, false when none did. Exceptions are logged and rethrown.
        /// </summary>
        private bool HandleSpecialUssd(
            string message, USSD outstandingType, OPCO opco, MobileConnectProfile profile)
        {
            using (var myTracer = new Tracer("Waiting for Ussd response: "))
            {
                InUssdDef checkdef = null;
                try
                {
                    // An empty message counts as handled, so the caller does not report it as
                    // unsolicited.
                    if (string.IsNullOrEmpty(message))
                    {
                        myTracer.WriteTraceLine("Empty message");
                        return true;
                    }

                    // ***************   API  *****
                    if (opco.UssdApi != null && outstandingType == USSD.USSD_API)
                    {
                        // Any text received while an API request is at the head is taken as its
                        // answer, with no content check.
                        opco.UssdApi.SaveMessage(message, profile);
                        ResetUssdList(false);
                        myTracer.WriteTraceLine("Response to Ussd via API");
                        return true;
                    }

                    // With nothing outstanding, SpecialUpdates gets the first look; it is also
                    // tried again as the last fallback.
                    if (checkdef == null && outstandingType == USSD.DEFAULT)
                    {
                        checkdef = opco.SpecialUpdates.IncomingUssd(message, profile);
                    }

                    if (checkdef == null && opco.Voucher != null &&
                        opco.Voucher.Enabled && outstandingType == USSD.VOUCHER &&
                        opco.Voucher.Type == ChannelType.OutOfBand)
                    {
                        checkdef = opco.Voucher.IsResponse(message, profile);
                        if (checkdef != null)
                        {
                            ResetUssdList(false);
                        }
                    }

                    if (checkdef == null)
                    {
                        // Tried for every outstanding type. A match ends the chain, but the head
                        // is popped only when MSISDN was requested, so a match during another
                        // request leaves that request pending.
                        checkdef = mobileCore.ConvertIncomingUssdIntoMsisdn(message);
                        if (checkdef != null && outstandingType == USSD.MSISDN)
                        {
                            ResetUssdList(false);
                        }
                    }

                    if (checkdef == null)
                    {
                        if (outstandingType == USSD.ULTRACARDRETRIEVE || outstandingType == USSD.ULTRACARDUPDATE)
                        {
                            checkdef = mobileCore.ConvertIncomingUssdIntoUltraCard(message);
                            if (checkdef != null)
                            {
                                ResetUssdList(false);
                            }
                        }
                    }

                    if (checkdef == null &&
                        opco.Balance != null &&
                        opco.Balance.Type == ChannelType.OutOfBand && outstandingType == USSD.BALANCE)
                    {
                        checkdef = opco.Balance.IsResponse(message, profile);
                        if (checkdef != null)
                        {
                            ResetUssdList(false);
                        }
                    }

                    // SpecialUssd and SpecialUpdates never pop the queue, so a pending request
                    // stays until its own reply or its timer.
                    if (checkdef == null)
                    {
                        checkdef = opco.SpecialUssd.IncomingUssd(message, profile);
                    }

                    if (checkdef == null)
                    {
                        checkdef = opco.SpecialUpdates.IncomingUssd(message, profile);
                    }

                    if (checkdef == null)
                    {
                        // False makes OnValidReceivedCommand report the text as unsolicited.
                        return false;
                    }
                    return true;
                }
                catch(Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                    throw;
                }
            }
        }

        #region DEVICE ACCESS Events

        /// <summary>
        /// When USSD is available, restores the setting captured at construction. When it is not,
        /// it forbids sending, records UssdCommandsNotSupported and clears the whole queue, raising
        /// OnUssdCanceled once, for the head only.
        /// </summary>
        private void OnDeviceHasUssdCommands(bool available)
        {
            using (var myTracer = new Tracer(available))
            {
                if (available)
                {
                    OpcoSettings.Profile.Features.UssdCommunication = originalOpcoSetting;
                }
                else
                {
                    OpcoSettings.Profile.Features.UssdCommunication = L0Communication.Forbidden;
                    lastUssdResultCode = UssdResultCode.UssdCommandsNotSupported;
                    HandleError(myTracer, true);
                }
            }
        }

        /// <summary>
        /// The device rejected the command, so the head is dropped with InvalidUssdCommand and the
        /// next queued request is sent.
        /// </summary>
        private void OnInvalidReceivedCommand(string command)
        {
            using (var myTracer = new Tracer())
            {
                lastUssdResultCode = UssdResultCode.InvalidUssdCommand;
                HandleError(myTracer, false);
            }
        }

        /// <summary>
        /// Handles a device reply: the status flag decides the result code, and only flags 0 and 1
        /// lead on to decoding. The decoded text is published, then matched against the outstanding
        /// type. Text that no handler recognises is recorded as an unsolicited message with the
        /// remoting data manager.
        /// </summary>
        private void OnValidReceivedCommand(string mFlag, string origMesssage, string dcs)
        {
            try
            {
                using (var myTracer = new Tracer("*UCM* <m>=" + mFlag + ", <dcs>=" + dcs))
                {
                    /*
                    0 no further user action required
                    1 further user action required
                    2 USSD terminated by network
                    3 other local client has responded
                    4 operation not supported
                    5 network time out
                    */
                    switch (mFlag)
                    {
                        // Flags 0 and 1 only record the code; the head stays queued until a
                        // handler recognises the text and pops it, or its timer fires and turns
                        // the code into Timeout.
                        case "0":
                            lastUssdResultCode = UssdResultCode.Ok;
                            break;
                        case "1":
                            lastUssdResultCode = UssdResultCode.SimToolkit;
                            break;
                        // Flags 2 to 5 end the head request at once with the matching code, and
                        // any text with them is ignored.
                        case "2":
                            lastUssdResultCode = UssdResultCode.TerminatedByNetwork;
                            HandleError(myTracer, false);
                            return;
                        case "3":
                            lastUssdResultCode = UssdResultCode.OtherClientResponse;
                            HandleError(myTracer, false);
                            return;
                        case "4":
                            lastUssdResultCode = UssdResultCode.OperationNotSupported;
                            HandleError(myTracer, false);
                            return;
                        case "5":
                            lastUssdResultCode = UssdResultCode.NetworkTimeout;
                            HandleError(myTracer, false);
                            return;
                        // Unknown flags change neither the code nor the queue, so the head keeps
                        // waiting on its timer.
                        default:
                            // notification only: no action reqired
                            myTracer.WriteErrorLine("*UCM* Network returned: " + mFlag);
                            return;
                    }
                    // If the message is not empty
                    // Notify all others that USSD is complete
                    // and pass the message to the interested parties
                    if (origMesssage == string.Empty)
                    {
                        // The code is already set to Ok or SimToolkit, but the head is not
                        // removed, so its timer will still end it.
                        myTracer.WriteTraceLine("*UCM* UssdMessage is empty");
                        return;
                    }
                    // The reply text arrives as characters, so each character is taken back out as
                    // one byte before the encoding is detected. Convert.ToByte throws on a dcs that
                    // is not a number from 0 to 255; the outer catch logs that and the reply is
                    // dropped. The dcs value is passed on but plays no part in choosing the
                    // decoding.
                    var dc = Convert.ToByte(dcs);
                    //the message gets received from the firmware as an encoded string not a byten array.
                    //therefore we need to get the bytes first
                    var originalMessageByteArray = origMesssage.Select(c => (byte) c).ToArray();
                    var message = ConvertByteArrayToString(
                        originalMessageByteArray, 
                        origMesssage,
                        dc);
                    myTracer.WriteTraceLine("*UCM* ConvertedMessage:>" + message + "<");
                    // Published before matching, so subscribers receive every decoded reply,
                    // including ones later reported as unsolicited.
                    DataAccessor.Customization.Publisher.Publish(L0Hotspot.OnMessageReceived, message, null);
                    bool supported;
                    // The lock is held through the whole matcher chain, so the head cannot change
                    // between reading its type and a handler popping it.
                    lock (pendingUssdList)
                    {
                        if (pendingUssdList.Count != 0)
                        {
                            supported = HandleSpecialUssd(message, pendingUssdList[0].ussdType);
                        }
                        else
                        {
                            // With nothing pending, matching runs as DEFAULT, which lets
                            // SpecialUpdates look first.
                            supported = HandleSpecialUssd(message, USSD.DEFAULT);
                        }
                    }
                    if (supported)
                    {
                        return;
                    }
                    myTracer.WriteTraceLine("*UCM* Unsolicited!");
                    var extraEx = new OneParamException("Message", MessageID.Unsolicited, message);
                    remotingDataManager.AddExtraException(extraEx);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }
        
        /// <summary>
        /// this will convert an UTF32 into a string
        /// </summary>
        /// <param name="msg">the encoded UTF32 string</param>
        /// <returns>the resulting string</returns>
        private string Utf32Encoding(string msg)
        {
            // Reads the text as hex: each group of four hex digits becomes one 16-bit code unit,
            // and the units are decoded as UCS-2. For example, "00410042" gives 0x0041 and 0x0042,
            // which decode to "AB". A character that is not a hex digit makes Convert.ToInt16
            // throw FormatException, which reaches the catch in OnValidReceivedCommand.
            var wordbuffer = new List<short>();
            var buffer = new List<Byte>();
            Encoding enc = Encoding.GetEncoding("UCS-2");

            // Each group of 4 hex characters becomes one 16-bit value. Any characters left over
            // after the last full group of 4 are ignored.
            for (int i = 0; i + 3 < msg.Count(); i += 4)
            {
                // Groups above 7FFF parse as negative shorts, which is harmless because the byte
                // split below masks and shifts the bits; "FFFF" gives bytes 0xFF, 0xFF.
                wordbuffer.Add(Convert.ToInt16(msg[i] + "" + msg[i + 1] + "" + msg[i + 2] + "" + msg[i + 3], 16));
            }

            foreach (var item in wordbuffer)
            {
                // Low byte first, then high byte, is the order the UCS-2 decoder reads each code
                // unit in.
                buffer.Add((byte) (item & 0xff));
                buffer.Add((byte) (item >> 8));
            }
            return enc.GetString(buffer.ToArray());
        }
        #endregion

        /// <summary>
        /// Chooses a decoding by inspecting the raw bytes. Text of hex digit pairs whose length is
        /// a multiple of four goes through Utf32Encoding; otherwise text that is mostly below 0x7f
        /// goes through ASCII, and anything else is treated as GSM characters. Returns an empty
        /// string for empty input.
        /// </summary>
        private string ConvertByteArrayToString(byte[] byteArray, string origString, byte receivedCbsDcs)
        {
            var userData = string.Empty;
            var arrayLen = byteArray.GetLength(0);

            if (arrayLen > 0)
            {
                // A single trailing zero byte is dropped before counting, so it affects neither
                // the length checks nor the copied bytes.
                if (byteArray[arrayLen - 1] == 0)
                {
                    arrayLen--;
                }
            }

            if ((arrayLen == 0) || (origString == string.Empty))
            {
                return userData;
            }
            var byteGsm = new byte[arrayLen];

            // To determin whether string is coded in Ascii, count the number of
            // bytes above and below 127. If most are above 127 it is not Ascii.
            bool isAscii = true;

            // To determin if the string is in UTF-32, count the digits
            // that follow a zero.
            bool isUtf32 = false;
            int utf32 = 0;
            int above127 = 0;
            int below127 = 0;

            for (int i = 0; i < arrayLen; i++)
            {
                byteGsm[i] = byteArray[i];
                // 0x7f itself counts on the high side.
                if (byteGsm[i] >= 0x7f)
                {
                    above127++;
                }
                else
                {
                    below127++;
                }

                if (i > 0)
                {
                    // Counts positions where one of these digits follows '0'. For "00410042" the
                    // hits are at indexes 1, 2, 5 and 6, so utf32 is 4.
                    switch (byteGsm[i])
                    {
                        case 0x30:
                        case 0x31:
                        case 0x33:
                        case 0x34:
                        case 0x36:
                            if (byteGsm[i - 1] == 0x30)
                            {
                                utf32++;
                            }
                            break;
                    }
                }
            }
            // A tie keeps ASCII; GSM is chosen only when high bytes are the strict majority.
            if (above127 > below127)
            {
                isAscii = false;
            }

            // For "00410042", utf32 is 4, which is at least 8 / 4 = 2, and 8 % 4 is 0, so the hex
            // path is taken.
            if (utf32 >= (byteGsm.Length/4) && (byteGsm.Length % 4 == 0))
            {
                isUtf32 = true;
            }

            if (isUtf32)
            {
                // Decodes the original string rather than the trimmed byte copy.
                userData = Utf32Encoding(origString);
            }
            else if (isAscii)
            {
                var ascii = new ASCIIEncoding();
                logger.Log(TraceLevel.Info, "Assume it is in ASCII character format");
                // ASCIIEncoding turns any byte of 0x80 or above into '?', so the minority of high
                // bytes is lost.
                userData = ascii.GetString(byteGsm);
            }
            else
            {
                logger.Log(TraceLevel.Info, "Assume it is in GSM character format");
                userData = Utilities.DecodeGSM2Char(byteGsm);
            }

            return userData;
        }

        private byte GetValue(byte x)
        {
            if ((x >= 0x30) && (x <= 0x39))
            {
                return (byte) (x - 0x30);
            }
            if ((x >= 0x41) && (x <= 0x46))
            {
                return (byte) (x - 0x41 + 10);
            }
            if ((x >= 0x61) && (x <= 0x66))
            {
                return (byte) (x - 0x61 + 10);
            }
            return x;
        }

        #region Private method

        /// <summary>
        /// Sends the current head request, with a fresh timestamp and its own timer. If sending has
        /// become forbidden in the meantime, it records OperationNotSupported and clears the whole
        /// queue instead of sending.
        /// </summary>
        private void SendUssdCommandFromList()
        {
            lock (pendingUssdList)
            {
                using (var myTracer = new Tracer())
                {
                    try
                    {
                        if (!SendUssdAllowed)
                        {
                            lastUssdResultCode = UssdResultCode.OperationNotSupported;
                            HandleError(myTracer, true);
                            return;
                        }
                        if (pendingUssdList.Count == 0)
                        {
                            return;
                        }
                        var command = pendingUssdList[0];
                        command.pendingTime = DateTime.Now;
                        // PendingUssdCommand is a struct, so the changed timestamp reaches the
                        // list only by writing the copy back.
                        pendingUssdList[0] = command;
                        StartUssdTimer(command.timeout);
                        myTracer.WriteTraceLine("*UCM* Send Ussd Command:" + LogCurrentCommand());
                        ussdCommands.SendUssdCommand(command.param);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Notify the USSD is complete and pass the error code USSD interested parties.
        /// </summary>
        /// <param name="myTracer"> </param>
        /// <param name="removeAll"></param>
        private void HandleError(Tracer myTracer, bool removeAll)
        {
            // Ends the head request with the current lastUssdResultCode: it notifies subscribers,
            // then removes the head (removeAll false, which then sends the next) or the whole
            // queue. It does nothing, not even raise the event, when the queue is empty.
            lock (pendingUssdList)
            {
                if (pendingUssdList.Count == 0)
                {
                    return;
                }
                myTracer.WriteTraceLine("*UCM* USSD Error: CurrentCommand=" + LogCurrentCommand() + " " +
                                        lastUssdResultCode.ToString());
                // Copying the delegate first means an unsubscribe on another thread cannot null it
                // between the check and the call.
                var del = OnUssdCanceled;
                if (del != null)
                {
                    var ussdtype = pendingUssdList[0].ussdType;
                    del(this, new UssdCanceledEventArgs(ussdtype, lastUssdResultCode));
                }
                // Runs inside the same lock, which ResetUssdList re-enters on this thread.
                ResetUssdList(removeAll);
            }
        }

        /// <summary>
        /// Lists every queued request for tracing; the parameter is left out for entries whose
        /// loggingAllowed is false.
        /// </summary>
        private string LogList()
        {
            lock (pendingUssdList)
            {
                if (pendingUssdList == null)
                {
                    return string.Empty;
                }
                var sb = new StringBuilder(1000);
                sb.AppendLine("PendingUssdCommand List =");
                foreach (PendingUssdCommand command in pendingUssdList)
                {
                    sb.Append(command.ussdType.ToString()).Append(" ");
                    if (command.loggingAllowed)
                    {
                        sb.Append(command.param).Append(" ");
                    }
                    sb.Append(command.timeout.ToString()).Append(" ");
                    sb.AppendLine(command.pendingTime.ToString("dd/MM/yyyy HH:mm:ss.fff"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Describes the head request for tracing, or returns an empty string when the queue is
        /// empty.
        /// </summary>
        private string LogCurrentCommand()
        {
            lock (pendingUssdList)
            {
                if ((pendingUssdList != null) && (pendingUssdList.Count != 0))
                {
                    if (pendingUssdList[0].loggingAllowed)
                    {
                        return pendingUssdList[0].ussdType.ToString()
                               + " "
                               + pendingUssdList[0].param
                               + " Timeout="
                               + pendingUssdList[0].timeout
                               + " TimeSend="
                               + pendingUssdList[0].pendingTime.ToString("dd/MM/yyyy HH:mm:ss.fff");
                    }
                    else
                    {
                        return pendingUssdList[0].ussdType.ToString()
                               + " Timeout="
                               + pendingUssdList[0].timeout
                               + " TimeSend="
                               + pendingUssdList[0].pendingTime.ToString("dd/MM/yyyy HH:mm:ss.fff");
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same format as LogCurrentCommand but for a given request, used before that request is
        /// read back from the list.
        /// </summary>
        private string LogCommand(PendingUssdCommand command)
        {
            if (command.loggingAllowed)
            {
                return command.ussdType.ToString()
                       + " "
                       + command.param
                       + " Timeout="
                       + command.timeout
                       + " TimeSend="
                       + command.pendingTime.ToString("dd/MM/yyyy HH:mm:ss.fff");
            }
            else
            {
                return command.ussdType.ToString()
                       + " Timeout="
                       + command.timeout
                       + " TimeSend="
                       + command.pendingTime.ToString("dd/MM/yyyy HH:mm:ss.fff");
            }
        }

        #endregion

        #region UssdTimer

        /// <summary>
        /// Starts the head request's timer. The timeout is in seconds and is converted to
        /// milliseconds, so 30 gives 30000. Any exception is logged, not thrown.
        /// </summary>
        private void StartUssdTimer(int timeout)
        {
            using (var myTracer = new Tracer())
            {
                int org_timeout = timeout;
                try
                {
                    if (timeout == 0)
                    {
                        org_timeout = 5;
                        myTracer.WriteErrorLine("*UCM* Ussd Timeout = 0");
                    }
                    myTracer.WriteTraceLine("*UCM* Ussd Timeout = " + org_timeout.ToString());

                    // The interval is set only when a new timer is created; restarting an existing
                    // timer keeps the interval it was created with.
                    if (timer == null)
                    {
                        timer = new System.Timers.Timer();
                        timer.Interval = timeout*1000;
                        // Fires once per start, so a request times out once and no further events
                        // follow.
                        timer.AutoReset = false;
                        timer.Elapsed += TimerElapsed;
                    }
                    timer.Start();
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Disposing and clearing the field makes the next StartUssdTimer build a new timer with
        /// the new request's interval.
        /// </summary>
        private void StopUssdTimer()
        {
            using (var myTracer = new Tracer())
            {
                try
                {
                    if (timer != null)
                    {
                        timer.Stop();
                        timer.Dispose();
                        timer = null;
                    }
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Raised on a thread pool thread; HandleError takes the list lock, so the timeout is
        /// serialised with sends and replies. It records Timeout, drops the head and sends the next
        /// request.
        /// </summary>
        private void TimerElapsed(object sender, EventArgs e)
        {
            using (var myTracer = new Tracer())
            {
                try
                {
                    lastUssdResultCode = UssdResultCode.Timeout;
                    HandleError(myTracer, false);
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                }
            }
        }

        #endregion 

        #region struct

        /// <summary>
        /// A value type, so the list stores copies: reading an element and changing it does not
        /// update the list unless the copy is written back.
        /// </summary>
        private struct PendingUssdCommand
        {
            internal USSD ussdType { get; set; }
            internal string param { get; set; }
            internal int timeout { get; set; }
            internal DateTime pendingTime { get; set; }
            internal bool loggingAllowed { get; set; }
        }

        #endregion
    }
}
