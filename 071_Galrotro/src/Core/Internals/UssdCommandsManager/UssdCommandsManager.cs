namespace Galrotro.Core.Internals.UssdCommandsManager
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Diagnostics;
    using System.Threading;
    using System.Timers;

    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Core.Internals;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.LogEngine;
    using Galrotro.Platform;

    /// <summary>
    /// Class to build and maintain USSD commands
    /// </summary>
    internal class UssdCommandsManager : IUssdCommands, ITestSpecialUssd
    {
        #region Fields

        /// <summary>
        /// Format of date and time in log lines
        /// </summary>
        private const string DateAndTimeLogFormat = "dd/MM/yyyy HH:mm:ss.fff";

        private readonly Logger logger;

        /// <summary>
        /// L1 interface object for sending and receiving Ussd commands
        /// </summary>
        private readonly IL1UssdCommands ussdCommands;

        private readonly IL1AtCommands atCommands;

        /// <summary>
        /// Remoting layer used to report unsolicited Ussd messages
        /// </summary>
        private readonly IL2RemotingDataManager remotingDataManager;

        /// <summary>
        /// Remember the original OPCompanySettings of UssdCommands
        /// </summary>
        private L0Communication originalOpcoSetting;

        /// <summary>
        /// List of pending commands
        /// </summary>
        private readonly List<PendingUssdCommand> pendingUssdList;

        /// <summary>
        /// Struct of PendingUssdCommand
        /// </summary>
        private PendingUssdCommand pendingUssdCommand;

        /// <summary>
        /// Create a timer in order to count the time between command is send and answer is received
        /// </summary>
        private System.Timers.Timer timer;

        private UssdResultCode lastUssdResultCode = UssdResultCode.Unknown;
        private string AtCommandCancelUssd = "AT+CUSD=2";

        #endregion Fields

        #region ctor..

        /// <summary>
        /// Initializes a new instance of the UssdCommandsManager class
        /// </summary>
        internal UssdCommandsManager(IL1AtCommands atCommands, IL1UssdCommands ussdCommands, IL2RemotingDataManager remotingDataManager)
        {
            if (remotingDataManager == null)
            {
                throw new System.ArgumentNullException("remotingDataManager");
            }

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.PCUI, "USSDCM");

            originalOpcoSetting = OpcoSettings.Profile.Features.UssdCommunication;

            this.ussdCommands = ussdCommands;
            this.atCommands = atCommands;
            if (this.ussdCommands != null)
            {
                this.ussdCommands.DeviceHasUssdCommands += this.OnDeviceHasUssdCommands;

                this.ussdCommands.InvalidReceivedCommand += this.OnInvalidReceivedCommand;

                this.ussdCommands.ValidReceivedCommand += this.OnValidReceivedCommand;
            }

            this.remotingDataManager = remotingDataManager;

            this.pendingUssdList = new List<PendingUssdCommand>(); //in order to keep all pendingommands

            this.logger.Log(TraceLevel.Info,  "created");
        }

        private bool SendUssdAllowed
        {
            get
            {
                return OpcoSettings.Profile.Features.UssdCommunication == L0Communication.WhenPossible
                    || OpcoSettings.Profile.Features.UssdCommunication == L0Communication.System;
            }
        }
        #endregion ctor..

        /// <summary>
        /// This event is raised if the outstanding UssdCommand is canceled
        /// </summary>
        public event EventHandler<UssdCanceledEventArgs> OnUssdCanceled;

        #region Methodes for IUssdCommands interface..
        /// <summary>
        /// Send a Ussd command of the given type
        /// If a USSD command is sent, the method is executed synchronously, which means it waits
        /// until the answer is received, raises an timeout or causes an unexpected error.
        /// Mapping from ussdType to initial ussdCode is from OpcoSettings
        /// </summary>
        /// <param name="ussdType">Type of Ussd</param>
        /// <param name="param">The Param</param>
        /// <param name="timeout">Timeout for receiving response</param>
        /// <param name="ussdResultCode">Ussd result received</param>
        /// <returns>The response message</returns>
        public string SendReceiveUssd(USSD ussdType, string param, int timeout, out UssdResultCode ussdResultCode)
        {
            ussdResultCode = UssdResultCode.Unknown;

            if (this.ussdCommands == null)
            {
                throw new NotSupportedException("IL1UssdCommands missing");
            }

            // No other USSDs accepted in this method...
            if (ussdType == USSD.Standard ||
                ussdType == USSD.UltraCard ||
                ussdType == USSD.UltraCardBalance ||
                ussdType == USSD.OwnNumber ||
                ussdType == USSD.Balance ||
                ussdType == USSD.Special)
            {
                throw new NotSupportedException("USSD:" + ussdType);
            }

            // Command not send
            if (!SendUssdAllowed)
            {
                return string.Empty;
            }

            bool commandIsSend = SendUssdCommand(ussdType, param, timeout);
            using (new Tracer())
            {
                // For UssdApi a refused send does not throw, so the wait loop runs anyway. If
                // nothing of that type is pending it finds none at once and returns.
                if (!commandIsSend)
                {
                    if (ussdType != USSD.UssdApi)
                    {
                        throw new InvalidOperationException("Busy USSD:" + ussdType);
                    }
                }

                // Ok, let's wait for reply!
                bool isInList = true;
                var response = string.Empty;
                // Polls every 100 ms until no entry of this type is left in the pending list. The
                // entry leaves only on a matched reply, an error, a timeout or a cancel, so this
                // call blocks until one of those happens.
                while (isInList)
                {
                    lock (pendingUssdList)
                    {
                        isInList = false;
                        foreach (PendingUssdCommand pc in pendingUssdList)
                        {
                            if (pc.ussdType == ussdType)
                            {
                                isInList = true;
                                break;
                            }
                        }
                    }

                    Thread.Sleep(100);
                }

                if (ussdType == USSD.Voucher)
                {
                    response = OpcoSettings.Profile.Voucher.Message;
                }
                else if (ussdType == USSD.UssdApi)
                {
                    response = OpcoSettings.Profile.UssdApi.MessageReceived;
                }
                
                // lastUssdResultCode is shared by all commands and is set by the callbacks, so it
                // holds the outcome of whichever reply or error came last, not necessarily this
                // command's.
                ussdResultCode = this.lastUssdResultCode;

                // Only OK (m=0) and ActionRequired (m=1) count as success; every other code,
                // including Unknown, turns the reply into "ERROR".
                if (ussdResultCode != UssdResultCode.ActionRequired && ussdResultCode != UssdResultCode.OK)
                {
                    response = "ERROR";
                }

                return response;
            }
        }

        /// <summary>
        /// Send Ussd command (e.g. *5050#)
        /// If command is already in the List and still waits for response, then function returns false,
        /// because command is discarded
        /// </summary>
        /// <param name="ussdType">Type of Ussd</param>
        /// <param name="param">Parameters for Ussd</param>
        /// <param name="timeout">timeout occurrs if no Ussd response is received within this period</param>
        /// <returns>false if command could not be send, true otherwise</returns>
        public bool SendUssdCommand(USSD ussdType, string param, int timeout)
        {
            if (this.ussdCommands == null)
            {
                return false;
            }

            if (!SendUssdAllowed)
            {
                return false;
            }

            if (ussdType == USSD.UssdApi)
            {
                OpcoSettings.Profile.UssdApi.Sent(param);
            }

            lock (pendingUssdList)
            {
                using (Tracer myTracer = new Tracer("*UCM* " + ussdType.ToString()))
                {
                    this.pendingUssdCommand = new PendingUssdCommand();
                    this.pendingUssdCommand.loggingAllowed = true;
                    this.pendingUssdCommand.ussdType = ussdType;
                    this.pendingUssdCommand.param = param;
                    // A timeout of 0 becomes 30 seconds here, so StartUssdTimer's own fallback for
                    // 0 is not reached from this path.
                    if (timeout == 0)
                    {
                        this.pendingUssdCommand.timeout = 30;
                    }
                    else
                    {
                        this.pendingUssdCommand.timeout = timeout;
                    }

                    this.pendingUssdCommand.pendingTime = DateTime.Now;

                    // Only the head of the list is on the air. A command added behind it waits
                    // until ResetUssdList removes the head and sends the next one.
                    if (pendingUssdList.Count != 0)
                    {
                        // Pending list is not empty
                        myTracer.WriteTraceLine("*UCM* Pending list not empty:" + LogList());

                        // First check against the same command
                        foreach (PendingUssdCommand ussdCommand in pendingUssdList)
                        {
                            // At most one entry per USSD type may be queued; a second request of
                            // the same type is dropped and false is returned.
                            if (ussdCommand.ussdType == ussdType)
                            {
                                myTracer.WriteTraceLine("*UCM* UssdCommand {0} already active: discard", ussdType.ToString());
                                return false;
                            }
                        }

                        myTracer.WriteTraceLine("*UCM* Add {0} to Pending List", this.pendingUssdCommand.ussdType.ToString());
                        pendingUssdList.Add(this.pendingUssdCommand);
                    }
                    else
                    {
                        myTracer.WriteTraceLine("*UCM* Add {0} to Pending List", this.pendingUssdCommand.ussdType.ToString());
                        pendingUssdList.Add(this.pendingUssdCommand);

                        //We added our command first in the list, 
                        this.StartUssdTimer(this.pendingUssdCommand.timeout);

                        this.ussdCommands.SendUssdCommand(this.pendingUssdCommand.param);

                        myTracer.WriteTraceLine("*UCM* Send Ussd Command:" + LogCommand(this.pendingUssdCommand));
                    }

                    return true;
                }
            }
        }
        #endregion Methodes for IUssdCommands interface..

        /// <summary>
        /// Cancel Ussd is foregoing Ussd session is still active
        /// and there is no outstanding Ussd command
        /// </summary>
        public void CancelUssdSession()
        {
            using (Tracer myTracer = new Tracer())
            {
                myTracer.WriteTraceLine("*UCM* CancelUssdSession: PendigUssdList.Count =" + this.pendingUssdList.Count);

                //if there are still outstanding Ussd commands, don't send!
                if (this.pendingUssdList.Count != 0)
                {
                    return;
                }

                this.HandleError(myTracer, false);

                this.atCommands.SendAtCommand(this.AtCommandCancelUssd);
            }
        }

        #region Timer and List managemenent

        /// <summary>
        /// Reset the UssdCommand List and look if next Ussd command needs to be send away.
        /// </summary>
        /// <param name="resetAll">true to clear the full list, false to remove only the current command</param>
        private void ResetUssdList(bool resetAll)
        {
            using (Tracer myTracer = new Tracer())
            {
                //First stop the timer
                this.StopUssdTimer();

                // Clear full list
                if (resetAll)
                {
                    myTracer.WriteTraceLine("*UCM* Clear list: " + LogList());

                    lock (this.pendingUssdList)
                    {
                        this.pendingUssdList.Clear();
                    }
                }
                else
                {
                    //Remove only the current command
                    myTracer.WriteTraceLine("*UCM* Remove:" + LogCurrentCommand() + " from Pending List");

                    lock (this.pendingUssdList)
                    {
                        // Removes the head without checking Count. Callers must make sure the list
                        // is not empty, as HandleError does.
                        this.pendingUssdList.RemoveAt(0);
                    }

                    // if still other pending commands are available, send handle them
                    if (this.pendingUssdList.Count != 0)
                    {
                        this.SendUssdCommandFromList();
                    }
                }
            }
        }
        #endregion Timer and List managemenent

        /// <summary>
        /// Test Ussd on received cbs message
        /// Only used for diagnostics, will look similar to the message received from OnValidReceivedUssd
        /// m = 0 no further user action required 
        /// 1 further user action required. 
        /// 2 USSD terminated by network.
        /// 3 other local client has responded.
        /// 4 operation not supported.
        /// 5 network time out.
        /// </summary>
        public void TestUssdCommand(USSD ussdType, UssdResultCode ussdResultCode, byte[] message, string dataCodingSchema)
        {
            var m = ((int)ussdResultCode);
            OnValidReceivedCommand(m.ToString(), message, dataCodingSchema);
        }

        /// <summary>
        /// Check if USSD message is proper for handling
        /// If it is not needed, return false
        /// Otherwise handle message and return true;
        /// </summary>
        public bool HandleSpecialUssd(string message, USSD outstandingType)
        {
            return HandleSpecialUssd(message, outstandingType, OpcoSettings.Profile, MisaliaSettings.Profile);
        }

        private bool HandleSpecialUssd(string message, USSD outstandingType, OPCO opco, MobileConnectProfile profile)
        {
            using (var myTracer = new Tracer("Waiting for Ussd response: "))
            {
                try
                {
                    if (String.IsNullOrEmpty(message))
                    {
                        myTracer.WriteTraceLine("Empty message");
                        return true;
                    }

                    InUssdDef Ussd = null;

                    if (opco.UssdApi != null)
                    {
                        if (outstandingType == USSD.UssdApi)
                        {
                            opco.UssdApi.SaveMessage(message, profile);
                            // A reply while a UssdApi command is outstanding is always taken as
                            // the API's answer, before any other handler sees it.
                            ResetUssdList(false);
                            myTracer.WriteTraceLine("Response to Ussd via API");
                            return true;
                        }
                    }

                    if (Ussd == null)
                    {
                        if (outstandingType == USSD.Standard)
                        {
                            Ussd = opco.SpecialUpdates.IncomingUssd(message, profile);
                        }
                    }

                    // Handle voucher
                    if (Ussd == null)
                    {
                        if (opco.Voucher != null && opco.Voucher.Enabled == true)
                        {
                            if (outstandingType == USSD.Voucher &&
                                opco.Voucher.Type == ChannelType.Ussd)
                            {
                                Ussd = opco.Voucher.IsResponse(message, profile);
                                if (Ussd != null)
                                {
                                    ResetUssdList(false);
                                }
                            }
                        }
                    }

                    // handle ownnumber
                    if (Ussd == null)
                    {
                        if (opco.OwnNumber != null && opco.OwnNumber.Enabled == true)
                        {
                            if (opco.OwnNumber.TypeCurrent == ChannelType.Ussd)
                            {
                                Ussd = opco.OwnNumber.IsMSISDN(message, profile, opco.OpcoData.SmscPhonePrefix, opco.OpcoData.SmscTrunkPrefix);
                                if (Ussd != null)
                                {
                                    // An own-number reply counts as handled in every case, but it
                                    // frees the queue head only when OwnNumber is the outstanding
                                    // type.
                                    if (outstandingType == USSD.OwnNumber)
                                    {
                                        ResetUssdList(false);
                                    }
                                }
                            }
                        }
                    }

                    //handle Ultracard
                    if (Ussd == null)
                    {
                        if (opco.HasUltraCard == true)
                        {
                            if (outstandingType == USSD.UltraCard || outstandingType == USSD.UltraCardBalance)
                            {
                                Ussd = opco.UltraCard.IsResponse(message, profile);

                                if (Ussd != null)
                                {
                                    ResetUssdList(false);
                                }
                            }
                        }
                    }

                    // handle Balance (Ussd)
                    if (Ussd == null)
                    {
                        if (opco.Balance != null && opco.Balance.Type == ChannelType.Ussd && outstandingType == USSD.Balance)
                        {
                            Ussd = opco.Balance.IsResponse(message, profile);
                            if (Ussd != null)
                            {
                                ResetUssdList(false);
                            }
                        }
                    }

                    // SpecialUssd and SpecialUpdates get the message last, whatever type is
                    // outstanding. A match there counts as handled, but the queue head is not
                    // removed.
                    if (Ussd == null)
                    {
                        Ussd = opco.SpecialUssd.IncomingUssd(message, profile);
                    }

                    if (Ussd == null)
                    {
                        Ussd = opco.SpecialUpdates.IncomingUssd(message, profile);
                    }

                    //if there was no special ussd proposal found
                    return Ussd != null;
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                    throw;
                }
            }
        }
    
        /// <summary>
        /// Invoked when the device reports whether it supports Ussd commands
        /// </summary>
        /// <param name="available">true if Ussd commands are supported</param>
        private void OnDeviceHasUssdCommands(bool available)
        {
            using (Tracer myTracer = new Tracer(available))
            {
                if (available)
                {
                    // When support comes back, the USSD setting is restored to the value read in
                    // the constructor.
                    OpcoSettings.Profile.Features.UssdCommunication = originalOpcoSetting;
                    return;
                }
                
                // Setting None makes SendUssdAllowed false, so every send is refused from now on.
                OpcoSettings.Profile.Features.UssdCommunication = L0Communication.None;
                this.lastUssdResultCode = UssdResultCode.NotSupported;

                this.HandleError(myTracer, true);
            }
        }

        /// <summary>
        /// Invoked when an invalid response from Ussd is received (e.g. +CUSD: 4)
        /// Network operator or SIM card rejects request for further information
        /// </summary>
        private void OnInvalidReceivedCommand(string command)
        {
            using (Tracer myTracer = new Tracer())
            {
                this.lastUssdResultCode = UssdResultCode.NetworkRejected;

                this.HandleError(myTracer, false);
            }
        }

        /// <summary>
        /// On Valid received Ussd command
        /// Inform upper layers
        /// </summary>
        /// <param name="mFlag">Shows if further user action is required</param>
        /// <param name="byteArray">The Ussd data received from the network</param>
        /// <param name="dcs">Encoding scheme in which message is received</param>
        private void OnValidReceivedCommand(string mFlag, byte[] byteArray, string dcs)
        {
            try
            {
                using (Tracer myTracer = new Tracer("*UCM* <m>=" + mFlag + ", <dcs>=" + dcs))
                {
                    string strMessage;

                    // mFlag is the <m> field of a +CUSD reply. Codes 2 to 5 end the current
                    // command through HandleError without decoding any text, and unknown codes are
                    // only logged.
                    switch (mFlag)
                    {
                        case "0":
                            this.lastUssdResultCode = UssdResultCode.OK;
                            break;
                        case "1":
                            this.lastUssdResultCode = UssdResultCode.ActionRequired;
                            break;
                        case "2":
                            this.lastUssdResultCode = UssdResultCode.NetworkCancelled;
                            this.HandleError(myTracer, false);
                            return;
                        case "3":
                            this.lastUssdResultCode = UssdResultCode.AlreadyPerformed;
                            this.HandleError(myTracer, false);
                            return;
                        case "4":
                            this.lastUssdResultCode = UssdResultCode.Unknown;
                            this.HandleError(myTracer, false);
                            return;
                        case "5":
                            this.lastUssdResultCode = UssdResultCode.NetworkTimeout;
                            this.HandleError(myTracer, false);
                            return;
                        default:
                            myTracer.WriteErrorLine("*UCM* Network returned: " + mFlag);
                            return;
                    }

                    if (byteArray == null)
                    {
                        myTracer.WriteTraceLine("*UCM* UssdMessage returned a null pointer as result");
                        return;
                    }

                    //Test CellBroadCast DCS - Convert attached string byte array to string
                    byte receivedCBS_DCS = Convert.ToByte(dcs);

                    myTracer.WriteTraceLine("*UCM* Length Bytearray before converting:" + byteArray.Length);

                    strMessage = this.ConvertByteArrayToString(byteArray, receivedCBS_DCS);

                    myTracer.WriteTraceLine("*UCM* Message:>" + strMessage + "<");

                    Customization.Publisher.Publish(L0Hotspot.USSD__WhenCompleted, strMessage, null);

                    bool handled;
                    // The lock makes sure the head cannot change while it is read.
                    // HandleSpecialUssd may call ResetUssdList inside it, which is fine because
                    // the same thread already holds the lock and Monitor allows re-entry.
                    lock (this.pendingUssdList)
                    {
                        if (this.pendingUssdList.Count != 0)
                        {
                            handled = this.HandleSpecialUssd(strMessage, this.pendingUssdList[0].ussdType);
                        }
                        else
                        {
                            handled = this.HandleSpecialUssd(strMessage, USSD.Standard);
                        }
                    }

                    // Is this an unsolicted incoming Ussd warning?
                    // Create an allert message.
                    if (handled)
                    {
                        return;
                    }

                    myTracer.WriteTraceLine("*UCM* Unsolicited!");

                    Exception ex = new OneParamException("Message", MessageID.UnsolicitedAlert, strMessage);
                    this.remotingDataManager.AddExtraException(ex);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);              
            }
        }

        /// <summary>
        /// Translate byte array to a .NET string.
        /// The data is interpreted as hexadecimal text, as ASCII or as GSM 7-bit characters.
        /// </summary>
        private string ConvertByteArrayToString(byte[] byteArray, byte receivedCbsDcs)
        {
            // Returned in the format .NET supports
            var s = string.Empty;

            int numberOfBytes = byteArray.GetLength(0);

            if (numberOfBytes > 0)
            {
                // Is the last byte a "terminating" byte? Then ignore it..
                if (byteArray[numberOfBytes - 1] == 0)
                {
                    numberOfBytes--;
                }
            }

            if (numberOfBytes == 0)
            {
                return s;
            }

            byte[] byteAsString = new byte[numberOfBytes];

            // Assume it is ascii first..
            bool assumeAscii = true;
            bool assumeUtf32 = false;
            int zeroPairCount = 0;
            int nonAsciiByteCount = 0;
            int asciiByteCount = 0;

            for (int i = 0; i < numberOfBytes; i++)
            {
                byteAsString[i] = byteArray[i];
                // A byte of 127 or more counts as non-ASCII. If these outnumber the rest, the text
                // is decoded as GSM 7-bit instead of ASCII.
                if (byteAsString[i] >= 127)
                {
                    ++nonAsciiByteCount;
                }
                else
                {
                    ++asciiByteCount;
                }

                // Counts pairs of ASCII '0' characters that sit next to each other. The hex check
                // below needs at least one pair per 4 bytes and a length that is a multiple of 4.
                if (i > 0 && byteAsString[i] == 0x30 &&
                    byteAsString[i - 1] == 0x30)
                {
                    ++zeroPairCount;
                }
            }

            if (nonAsciiByteCount > asciiByteCount)
            {
                // If non-ASCII chars are more than ASCII chars, then do not assume ASCII
                assumeAscii = false;
            }

            if (zeroPairCount >= (byteAsString.Length / 4) && ((byteAsString.Length % 4) == 0))
            {
                // In this case we assume a hexadecimal text representation with
                // 4 characters per character: "00" followed by two hex digits.
                assumeUtf32 = true;
            }

            if (assumeUtf32)
            {
                byte[] newArray = new byte[numberOfBytes / 4];
                byte temp1, temp2, temp3;
                int j = 0;
                // Each group of 4 bytes gives one byte from its last two hex digits. For example,
                // "0041" gives 0x4 << 4 | 0x1 = 0x41.
                for (int i = 0; i < byteAsString.Length; i += 4)
                {
                    temp1 = this.GetValue(byteAsString[i + 2]);
                    temp2 = this.GetValue(byteAsString[i + 3]);
                    temp3 = (byte)(temp1 << 4 | temp2);
                    newArray[j] = temp3;
                    j++;
                }

                logger.Log(TraceLevel.Info,  "Assume it is in UTF32 character format");
                ASCIIEncoding ascii = new ASCIIEncoding();
                s = ascii.GetString(newArray);
                return s;
            }

            if (assumeAscii)
            {
                ASCIIEncoding ascii = new ASCIIEncoding();
                this.logger.Log(TraceLevel.Info,  "Assume it is in ASCII character format");
                s = ascii.GetString(byteAsString);
            }
            else
            {
                this.logger.Log(TraceLevel.Info,  "Assume it is in GSM character format");
                s = Utilities.DecodeGSM2Char(byteAsString);
            }

            return s;
        }

        /// <summary>
        /// Get the value of a hexadecimal digit
        /// </summary>
        private byte GetValue(byte x)
        {
            if (x >= 0x30 && x <= 0x39)
            {
                return (byte)(x - 0x30);
            }

            if (x >= 0x41 && x <= 0x46)
            {
                return (byte)(x - 0x41 + 10);
            }

            if (x >= 0x61 && x <= 0x66)
            {
                return (byte)(x - 0x61 + 10);
            }

            // A byte that is not a hex digit is returned as it is, so bad input gives wrong values
            // rather than an exception.
            return x;
        }
        #region Local functions

        /// <summary>
        /// Send Ussd Command from the top of the list
        /// </summary>
        private void SendUssdCommandFromList()
        {
            lock (this.pendingUssdList)
            {
                using (Tracer myTracer = new Tracer())
                {
                    try
                    {
                        if (!this.SendUssdAllowed)
                        {
                            this.lastUssdResultCode = UssdResultCode.NotSupported;
                            this.HandleError(myTracer, true);
                            return;
                        }

                        // Does the list contain pending commands
                        if (this.pendingUssdList.Count == 0)
                        {
                            return;
                        }

                        // Take the first command
                        PendingUssdCommand pendingCommand = this.pendingUssdList[0];

                        //Renew sending time and use for count
                        pendingCommand.pendingTime = DateTime.Now;
                        // PendingUssdCommand is a struct, so the changed copy has to be written
                        // back into the list.
                        this.pendingUssdList[0] = pendingCommand;

                        this.StartUssdTimer(pendingCommand.timeout);

                        myTracer.WriteTraceLine("*UCM* Send Ussd Command:" + LogCurrentCommand());

                        //Send the actual command
                        this.ussdCommands.SendUssdCommand(pendingCommand.param);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Handle the error in the Ussd communication
        /// </summary>
        /// <param name="myTracer">The Tracer object</param>
        /// <param name="removeAll">flag tells us if remove all or just the incoming or send command</param>
        private void HandleError(Tracer myTracer, bool removeAll)
        {
            lock (this.pendingUssdList)
            {
                if (this.pendingUssdList.Count == 0)
                {
                    return;
                }

                myTracer.WriteTraceLine("*UCM* USSD Error: CurrentCommand=" + LogCurrentCommand() + " " + this.lastUssdResultCode.ToString());

                EventHandler<UssdCanceledEventArgs> handler = this.OnUssdCanceled;
                if (handler != null)
                {
                    USSD ussdType = this.pendingUssdList[0].ussdType;
                    handler(this, new UssdCanceledEventArgs(ussdType, this.lastUssdResultCode));
                }

                // removeAll clears the whole queue; used when the device reports that it has no
                // USSD support.
                this.ResetUssdList(removeAll);
            }
        }

        /// <summary>
        /// Create a string of pending list
        /// </summary>
        private string LogList()
        {
            lock (this.pendingUssdList)
            {
                if (this.pendingUssdList == null)
                {
                    return string.Empty;
                }

                StringBuilder sb = new StringBuilder(1000);

                sb.AppendLine("PendingUssdCommand List =");
                foreach (PendingUssdCommand pu in this.pendingUssdList)
                {
                    sb.Append(pu.ussdType.ToString()).Append(" ");
                    if (pu.loggingAllowed)
                    {
                        sb.Append(pu.param).Append(" ");
                    }

                    sb.Append(pu.timeout.ToString()).Append(" ");
                    sb.AppendLine(pu.pendingTime.ToString(DateAndTimeLogFormat));
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Create a string of the current pending command
        /// </summary>
        private string LogCurrentCommand()
        {
            lock (this.pendingUssdList)
            {
                if (this.pendingUssdList != null)
                {
                    if (this.pendingUssdList.Count != 0)
                    {
                        if (this.pendingUssdList[0].loggingAllowed)
                        {
                            return this.pendingUssdList[0].ussdType.ToString() + " " + this.pendingUssdList[0].param
                              + " Timeout=" + this.pendingUssdList[0].timeout + " TimeSend=" + this.pendingUssdList[0].pendingTime.ToString(DateAndTimeLogFormat);                            
                        }
                        else
                        {
                            return this.pendingUssdList[0].ussdType.ToString() 
                              + " Timeout=" + this.pendingUssdList[0].timeout + " TimeSend=" + this.pendingUssdList[0].pendingTime.ToString(DateAndTimeLogFormat);
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Create a string of the given command
        /// </summary>
        private string LogCommand(PendingUssdCommand command)
        {
            if (command.loggingAllowed)
            {
                return command.ussdType.ToString() + " " +
                        command.param +
                        " Timeout=" + command.timeout +
                        " TimeSend=" + command.pendingTime.ToString(DateAndTimeLogFormat);
            }

            return command.ussdType.ToString() +
                    " Timeout=" + command.timeout +
                    " TimeSend=" + command.pendingTime.ToString(DateAndTimeLogFormat);
        }

        #region Timer functions

        /// <summary>
        /// Start timer for sending a Ussd command
        /// </summary>
        /// <param name="timeout">The time in seconds after which timer expires</param>
        private void StartUssdTimer(int timeout)
        {
            using (Tracer myTracer = new Tracer())
            {
                int myTimeout = timeout;
                try
                {
                    if (timeout == 0)
                    {
                        // if timeout is 0, fall back to 5 seconds
                        myTimeout = 5;
                        myTracer.WriteErrorLine("*UCM* Ussd Timeout = 0");
                    }

                    myTracer.WriteTraceLine("*UCM* Ussd Timeout = " + myTimeout);
                    if (this.timer == null)
                    {
                        this.timer = new System.Timers.Timer();
                        // Interval uses timeout and not myTimeout, so the 5-second fallback only
                        // shows in the log. The Interval is set only when a new timer is created,
                        // but StopUssdTimer always sets the field to null, so each start gets a
                        // fresh one.
                        this.timer.Interval = timeout * 1000;       // timeout is given in seconds
                        // The timer fires once per send. The next command gets its own timer from
                        // StartUssdTimer.
                        this.timer.AutoReset = false;
                        this.timer.Elapsed += new ElapsedEventHandler(this.TimerElapsed);
                    }

                    this.timer.Start();
                }
                catch (Exception e)
                {
                    myTracer.WriteErrorLine(e);
                }
            }
        }

        /// <summary>
        /// Stop Ussd timer if we received a response on the command
        /// </summary>
        private void StopUssdTimer()
        {
            using (Tracer myTracer = new Tracer())
            {
                try
                {
                    if (this.timer != null)
                    {
                        this.timer.Stop();
                        this.timer.Dispose();
                        this.timer = null;
                    }
                }
                catch (Exception e)
                {
                    myTracer.WriteErrorLine(e);
                }
            }
        }

        /// <summary>
        /// Handles the timer elapse
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">E objects</param>
        private void TimerElapsed(object sender, EventArgs e)
        {
            using (Tracer myTracer = new Tracer())
            {
                try
                {
                    // Runs on a thread-pool thread. A timeout drops only the head command and then
                    // sends the next one in the queue.
                    this.lastUssdResultCode = UssdResultCode.Timeout;
                    this.HandleError(myTracer, false);
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                }
            }
        }        
         #endregion Timer functions
        #endregion Local functions

        /// <summary>
        /// A Ussd command waiting to be sent or answered
        /// </summary>
        private struct PendingUssdCommand
        {
            internal USSD ussdType { get; set; }

            internal string param { get; set; }

            internal int timeout { get; set; }

            internal DateTime pendingTime { get; set; }

            /// <summary>
            /// When false, param is left out of every log line.
            /// </summary>
            internal bool loggingAllowed { get; set; }
        }
    }
}
