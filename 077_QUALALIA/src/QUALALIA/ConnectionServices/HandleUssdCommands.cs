namespace QUALALIA.ConnectionServices
{
    using System;
    using System.Text;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;
    using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
    using Galrotro.Base.Contracts;

    /// <summary>
    ///     MessageNumber and Ussd are used in this class.
    /// </summary>
    public sealed class HandleUssdCommands
    {
        /// <summary>
        /// duration for waiting for an USSD message after sending an USSD command
        /// </summary>
        private const long maxMsecForWaitOnUssd = 30000;

        /// <summary>
        /// TopUpRespond from TopUp USSS 
        /// this is set just on arriving of the USSD message for TopUp
        /// </summary>
        internal string TopUpRespond;

        /// <summary>
        /// only if true TopUpRespond become avaliable
        /// </summary>
        internal bool bGotTopUpRespond;

        #region Class Constructor

        /// <summary>
        /// Initializes static members of the HandleUssdCommands class.
        /// </summary>
        private HandleUssdCommands()
        {
            // The constructor assigns the static DM and DI fields, so they stay null until the
            // first GetHandleUssdCommands call; static users must go through the singleton first.
            DM = DeviceManager.GetDeviceManager();
            DI = DeviceInfoCache.GetDeviceInfoCache();
        }

        #endregion Class Constructor

        #region Singleton

        /// <summary>
        /// The single instance of the HandleUssdCommands class.
        /// </summary>
        private static HandleUssdCommands handleUssdCmds;

        /// <summary>
        /// Creates an instance of HandleUssdCommands class if needed & returns it
        /// </summary>
        /// <returns>returns the instance of HandleUssdCommands class</returns>
        internal static HandleUssdCommands GetHandleUssdCommands()
        {
            // Locking on the type object makes the null check and creation atomic, so concurrent
            // first callers all get the same instance.
            lock (typeof(HandleUssdCommands))
            {
                if (handleUssdCmds == null)
                {
                    handleUssdCmds = new HandleUssdCommands();
                }

                return handleUssdCmds;
            }
        }

        #endregion Singleton

        #region References

        /// <summary>
        ///     logger
        /// </summary>
        private static Logger LG
        {
            get
            {
                return ObraTo.logger;
            }
        }

        /// <summary>
        ///     ObraTo Synchronizer
        /// </summary>
        private static Synchronizer SY
        {
            get
            {
                return ObraTo.SY;
            }
        }

        /// <summary>
        ///     ResourceManager
        /// </summary>
        private static ResourceManager RM
        {
            get
            {
                return ObraTo.RM;
            }
        }

        /// <summary>
        /// Gets SW Interface object
        /// </summary>
        private static MWan MWan
        {
            get
            {
                return ObraTo.MWan;
            }
        }

        /// <summary>
        ///     DeviceManager;
        /// </summary>
        internal static DeviceManager DM;

        /// <summary>
        ///     static DeviceInfoCache DeviceInfoCache;
        /// </summary>
        internal static DeviceInfoCache DI;

        #endregion References

        #region Action

        /// <summary>
        ///  only true, when USSD balance request is sent
        /// </summary>
        private bool bPrepayBalance;

        /// <summary>
        ///  only true, when USSD get ultra card status is sent
        /// </summary>
        private bool bGetUltraCardStatus;

        /// <summary>
        ///  only true, when USSD Top-Up is sent
        /// </summary>
        private bool bToUpActiv;

        /// <summary>
        ///  only true, when USSD activate Ultra Card is sent
        /// </summary>
        private bool bSetUltraCardStatus;

        /// <summary>
        /// if >0, the time when the USSD balance request is sent
        /// when there is no balance request: =0
        /// </summary>
        private long sentTickCountOfUssdBalChk;

        /// <summary>
        /// if >0, the time when the USSD get ultra card status request is sent
        /// when there is no this request: =0
        /// </summary>
        private long sentTickCountOfUssdGetUStat;

        /// <summary>
        /// if >0, the time when the USSD set ultra card request is sent
        /// when there is no this request: =0
        /// </summary>
        private long sentTickCountOfUssdSetUStat;

        /// <summary>
        /// if >0, the time when the USSD top-up number request is sent
        /// when there is no this request: =0
        /// </summary>
        private long sentTickCountOfUssdTopUp;

        /// <summary>
        /// if >0, the time when the USSD own phone number request is sent
        /// when there is no this request: =0
        /// </summary>
        private long sentTickCountofUssdOwnNr;

        /// <summary>
        /// internal sPhoneNumber string
        /// </summary>
        private string sPhoneNumber;

        /// <summary>
        /// Ultra Card SIM
        /// </summary>
        private SIM curUCSIM;

        /// <summary>
        /// receivedStatus used sometimes to receive the WanUssdStatus
        /// </summary>
        private WanUssdStatus receivedStatus;

        /// <summary>
        /// receivedCbsDcs sometimes to receive the CbsDcs
        /// </summary>
        private byte receivedCbsDcs;

        /// <summary>
        /// receivedBAStr sometimes to receive the byte array of message; empty at the beginning
        /// </summary>
        private string receivedBAStr = string.Empty;

        /// <summary>
        /// USSD wait synchronizer argument
        /// </summary>
        private class UssdWaitSyncEventArgs : SyncEventArgs
        {
            /// <summary>
            /// execute the synchronization method object sender
            /// </summary>
            /// <param name="sender">Sender object</param>
            public override void Execute(object sender)
            {
                // The synchronizer passes the HandleUssdCommands instance as sender; any other
                // sender type throws InvalidCastException here.
                HandleUssdCommands myHandleUssdCommands = (HandleUssdCommands)sender;
                myHandleUssdCommands.ResetWaitUssdMessage();
            }
        }   //  end private class UssdWaitSyncEventArgs

        /// <summary>
        /// Send the ussdstring "N1", "*123#" or "#12345678#"
        /// </summary>
        /// <param name='ussdType'>USSD to send</param>
        /// <param name='ussdString'>string to send</param>
        /// <returns>true: send is successful, false: failed</returns>
        internal bool SendUssdCommand(USSD ussdType, string ussdString)
        {

            // Only one tracked request may be pending at a time, so a reply can be matched to the
            // single request that is waiting. Own-number requests set no flag and are never
            // blocked here.
            if (this.bPrepayBalance || this.bSetUltraCardStatus || this.bGetUltraCardStatus || this.bToUpActiv)
            {
                LG.Log(System.Diagnostics.TraceLevel.Warning, "SendUssdCommand Type=" + ussdType.ToString() + ", " + ussdString);
                return false;
            }

            // ASCIIEncoding replaces characters above 127 with '?', so a service code must be
            // plain ASCII to reach the modem unchanged.
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            byte[] ussdByteArray = asciiEncoding.GetBytes(ussdString);
            int ussdByteLength = ussdByteArray.GetLength(0);
            // Data coding scheme 15 is the value the send path always uses; incoming replies above
            // 15 are ignored in WaitForUssdMessage.
            byte dcs = (byte)15;
            LG.Log(System.Diagnostics.TraceLevel.Info, "SendUssdCommand Len=" + ussdByteLength + ", \"" + ussdString + "\"");

            // Each case records the send tick; AnalyseUssdMessage treats a reply as solicited only
            // while that tick is above zero. USSD.Other sets nothing, so its reply is handled as
            // unsolicited.
            switch (ussdType)
            {
                case USSD.Ownnr:
                    this.sentTickCountofUssdOwnNr = Utilities.TickCount;
                    break;
                case USSD.Prepaybalance:
                    this.sentTickCountOfUssdBalChk = Utilities.TickCount;
                    this.bPrepayBalance = true;
                    break;
                case USSD.SetUCStatus:
                    this.sentTickCountOfUssdSetUStat = Utilities.TickCount;
                    this.bSetUltraCardStatus = true;
                    break;
                case USSD.GetUCStatus:
                    this.sentTickCountOfUssdGetUStat = Utilities.TickCount;
                    this.bGetUltraCardStatus = true;
                    break;
                case USSD.Topup:
                    this.sentTickCountOfUssdTopUp = Utilities.TickCount;
                    this.bToUpActiv = true;
                    // The previous top-up answer is cleared before sending, so readers polling
                    // bGotTopUpRespond never pick up a stale TopUpRespond.
                    this.TopUpRespond = null;
                    this.bGotTopUpRespond = false;
                    break;
            }

            // Flags and ticks are set before the send, so a reply that arrives immediately already
            // finds its request marked as pending.
            DM.SendUssdCommand(ussdByteArray, ussdByteLength, dcs);

            return true;
        }

        /// <summary>
        /// started, when first USSD command is sent, the listener is added
        /// </summary>
        internal void WaitForUssdMessageAdd()
        {
            // remove 1. just to be sure that there isn't already a listener
            MWan.UssdMessage -= new EventHandler<UssdMessageEventArgs>(WaitForUssdMessage);

            // start logging time: sent-tick-count = 0; and start listening
            LG.Log(System.Diagnostics.TraceLevel.Info, "UssdMessage: Add listener");
            // This is a second attach after removing the same handler, so repeated calls leave
            // exactly one UssdMessage subscription. The CardNotDetected and DeviceDeselected
            // handlers below are not removed first, so each call adds another copy of them.
            MWan.UssdMessage += new EventHandler<UssdMessageEventArgs>(WaitForUssdMessage);
            // add card-not-detected => reset
            MWan.CardNotDetected += new EventHandler<WanEventArgs>(WaitForUssdMessageReset);
            // add device deselect => reset
            DM.DeviceDeselected += new EventHandler<CsEventArgs>(WaitForUssdMessageReset);
        }

        /// <summary>
        /// start Log Remove for an USSD Message
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Execute arguments see <see cref="EventArgs"/></param>
        internal void WaitForUssdMessageRemove(object sender, EventArgs e)
        {
            // This is the event-signature wrapper, so the removal can be attached as an event
            // handler.
            this.WaitForUssdMessageRemove();
        }

        /// <summary>
        /// start Reset for an USSD Message
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Execute arguments see <see cref="EventArgs"/></param>
        internal void WaitForUssdMessageReset(object sender, EventArgs e)
        {
            // This is the event-signature wrapper for CardNotDetected and DeviceDeselected; it
            // clears pending state but keeps the listeners attached.
            this.WaitForUssdMessageReset();
        }
        
        /// <summary>
        /// started by UssdMessage remove listener
        /// </summary>
        internal void ResetWaitUssdMessage()
        {
            LG.Log(System.Diagnostics.TraceLevel.Info, "UssdMessage: all Ussd flags are reset now");
            // Every path that ends a request goes through here, so a single log line marks each
            // flag reset.
            this.WaitForUssdMessageReset();
        }

        /// <summary>
        /// reset all waiting flags - almost equal to remove but all flags and Ticks
        /// </summary>
        internal void WaitForUssdMessageReset()
        {
            // Clearing all flags unblocks SendUssdCommand for the next request.
            this.bPrepayBalance = false;
            this.bGetUltraCardStatus = false;
            this.bToUpActiv = false;
            this.bSetUltraCardStatus = false;

            // Zero means "nothing pending"; AnalyseUssdMessage tests for ticks above zero, so a
            // late reply after a reset is treated as unsolicited.
            this.sentTickCountOfUssdBalChk = 0;
            this.sentTickCountOfUssdGetUStat = 0;
            this.sentTickCountOfUssdSetUStat = 0;
            this.sentTickCountOfUssdTopUp = 0;
            this.sentTickCountofUssdOwnNr = 0;
        }

        /// <summary>
        /// started by UssdMessage remove listener and CardNotDetected
        /// </summary>
        internal void WaitForUssdMessageRemove()
        {
            // stop logging time: sent-tick-count = 0; and remove_listener
            LG.Log(System.Diagnostics.TraceLevel.Info, "UssdMessage: Deregister listener");
            // The handler delegates must match the ones added in WaitForUssdMessageAdd, otherwise
            // the -= has no effect.
            MWan.UssdMessage -= new EventHandler<UssdMessageEventArgs>(WaitForUssdMessage);
            MWan.CardNotDetected -= new EventHandler<WanEventArgs>(WaitForUssdMessageReset);
            DM.DeviceDeselected -= new EventHandler<CsEventArgs>(WaitForUssdMessageReset);
            // Unlike WaitForUssdMessageReset, this does not clear sentTickCountofUssdOwnNr, so a
            // pending own-number request survives listener removal.
            this.bPrepayBalance = false;
            this.bGetUltraCardStatus = false;
            this.bToUpActiv = false;
            this.bSetUltraCardStatus = false;

            this.sentTickCountOfUssdBalChk = 0;
            this.sentTickCountOfUssdGetUStat = 0;
            this.sentTickCountOfUssdSetUStat = 0;
            this.sentTickCountOfUssdTopUp = 0;
        }

        /// <summary>
        /// USSD analyse method (listener for the UssdMessage event)
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the arguments from the UssdMessage-EventArgs</param>
        internal void WaitForUssdMessage(object sender, UssdMessageEventArgs e)
        {
            // The event fields are copied into locals before any checks.
            WanUssdStatus status = e.Status;
            byte[] byteArray = e.ByteArray;
            int byteLength = e.Length;
            byte cbsdcs = e.CbsDcs;

            // create Tracer
            using (Tracer myTracer = new Tracer())
            {
                try
                {
                    LG.Log(System.Diagnostics.TraceLevel.Info, "  WaitForUssdMessage: ");

                    // too long delay, ignore
                    if (DM.IsOutdated(e.TickCount))
                    {
                        this.ResetWaitUssdMessage();
                        return;
                    }

                    // no valid device
                    if (DM.CurDev == null)
                    {
                        LG.Log(System.Diagnostics.TraceLevel.Error, " CurDev is null");
                        this.ResetWaitUssdMessage();
                        return;
                    }

                    // A null payload leaves the pending flags untouched, so the request keeps
                    // waiting for a proper reply.
                    if (byteArray == null)
                    {
                        LG.Log(System.Diagnostics.TraceLevel.Warning, "UssdMessage returned a null pointer as result");
                        return;
                    }

                    // we want to wait for the next Ussd message
                    this.receivedStatus = status;
                    this.receivedCbsDcs = cbsdcs;
                    this.receivedBAStr = this.ConvertByteArrayToString(byteArray);
                    LG.Log(System.Diagnostics.TraceLevel.Info, "  WaitForUssdMessage: message received = >" + this.receivedBAStr + "<");

                    // only use status=0 for analysing because this is a normal answer
                    if (this.receivedStatus != 0)
                    {
                        LG.Log(System.Diagnostics.TraceLevel.Warning, "  WanUssdStatus got = " + this.receivedStatus.ToString() + "; message text is not analysed and used!");
                        return;
                    }

                    // skip USSD answers according to cbs_dcs values
                    if (this.receivedCbsDcs > 15)
                    {
                        LG.Log(System.Diagnostics.TraceLevel.Info, "  CBS data coding scheme got = " + this.receivedCbsDcs.ToString());
                        return;
                    }

                    // use the USSD answer for analysing purposes
                    this.AnalyseUssdMessage();
                }
                catch (Exception exc)
                {
                    // Any exception clears all pending requests, so a failed parse never leaves
                    // SendUssdCommand blocked.
                    LG.Log(System.Diagnostics.TraceLevel.Info, "Ussd message:Ussd flags are reset now");
                    this.WaitForUssdMessageReset();
                }
            }
        }

        /// <summary>
        /// analyse the received message as own phone number or prepaid balance USSD
        /// </summary>
        private void AnalyseUssdMessage()
        {
            // create Tracer
            using (new Tracer())
            {
                // NOW
                long nowTickCount = Utilities.TickCount;
                long diffMsec = 0;

                // Trailing whitespace is trimmed only for the phone-number test and the stored
                // number; the other branches use the untrimmed receivedBAStr.
                string messageNumber = this.receivedBAStr.TrimEnd();
                // An all-digit reply is always routed as an own number, checked before any pending
                // balance or Ultra Card request, so a numeric answer to those requests is never
                // matched to them.
                bool isPhoneNumber = CheckStringIsPhoneNumber(messageNumber, messageNumber.Length);

                if (isPhoneNumber)
                {
                    if (sentTickCountofUssdOwnNr > 0)
                    {
                        LG.Log(System.Diagnostics.TraceLevel.Info, " USSD message phone number got: " + this.receivedBAStr);
                        diffMsec = nowTickCount - this.sentTickCountofUssdOwnNr;
                        this.TreatUssdMessage(USSD.Ownnr, messageNumber);
                    }
                    else
                    {
                        LG.Log(System.Diagnostics.TraceLevel.Info, "Unsolicited USSD message phone number got: " + messageNumber);
                    }

                    LG.Log(System.Diagnostics.TraceLevel.Verbose, "UssdMessage: At the end of WaitForUssdMessage.");
                    return;
                }

                // Priority order is balance, get status, set status, then top-up; only one can be
                // pending because SendUssdCommand blocks a second send.
                if (this.sentTickCountOfUssdBalChk > 0 && this.bPrepayBalance)
                {
                    diffMsec = nowTickCount - this.sentTickCountOfUssdBalChk;
                    // This splits the elapsed time for the log, for example 2345 ms gives "2,345".
                    // A remainder below 100 prints without padding, so 2045 ms shows as "2,45".
                    long diffSec = diffMsec / 1000;
                    long diffMsec100 = diffMsec - (diffSec * 1000);
                    LG.Log(System.Diagnostics.TraceLevel.Info, "USSD message seems to be PrepayBalance. It was received " + diffSec.ToString() + "," + diffMsec100.ToString() + " seconds after the USSD command was sent.");
                    this.TreatUssdMessage(USSD.Prepaybalance, this.receivedBAStr);
                }
                else if (this.sentTickCountOfUssdGetUStat > 0 && this.bGetUltraCardStatus)
                {
                    diffMsec = nowTickCount - this.sentTickCountOfUssdGetUStat;
                    long diffSec = diffMsec / 1000;
                    long diffMsec100 = diffMsec - (diffSec * 1000);
                    LG.Log(System.Diagnostics.TraceLevel.Info, "USSD message seems to be Answer to UltraCardStatus. It was received  " + diffSec.ToString() + "," + diffMsec100.ToString() + " seconds after the USSD command was sent.");
                    this.TreatUssdMessage(USSD.GetUCStatus, this.receivedBAStr);
                }
                else if (this.sentTickCountOfUssdSetUStat > 0 && this.bSetUltraCardStatus)
                {
                    diffMsec = nowTickCount - this.sentTickCountOfUssdSetUStat;
                    long diffSec = diffMsec / 1000;
                    long diffMsec100 = diffMsec - (diffSec * 1000);
                    LG.Log(System.Diagnostics.TraceLevel.Info, "USSD message seems to be Answer to UltraCardActivate. It was received  " + diffSec.ToString() + "," + diffMsec100.ToString()  + " seconds after the USSD command was sent.");
                    this.TreatUssdMessage(USSD.SetUCStatus, this.receivedBAStr);
                }
                else if (this.sentTickCountOfUssdTopUp > 0 && this.bToUpActiv)
                {
                    diffMsec = nowTickCount - this.sentTickCountOfUssdTopUp;
                    long diffSec = diffMsec / 1000;
                    long diffMsec100 = diffMsec - (diffSec * 1000);
                    LG.Log(System.Diagnostics.TraceLevel.Info, "USSD message seems to be Answer to UssdTopUp. It was received  " + diffSec.ToString() + "," + diffMsec100.ToString() + " seconds after the USSD command was sent.");
                    this.TreatUssdMessage(USSD.Topup, this.receivedBAStr);
                }
                else
                {
                    // unsolicited USSD message
                    LG.Log(System.Diagnostics.TraceLevel.Info, "  Unsolicited USSD message received");
                    // Any non-number reply with no pending tracked request is shown to the user as
                    // a warning message.
                    this.TreatUssdMessage(USSD.Other, this.receivedBAStr);
                }

                LG.Log(System.Diagnostics.TraceLevel.Verbose, "UssdMessage: At the end of WaitForUssdMessage.");
            }
        }

        /// <summary>
        /// treat the received, maybe decoded message
        /// </summary>
        /// <param name="ussdType">the type of the Ussd whose message is just arrived</param>
        /// <param name="ussdMessageText">Message text of the USSD message</param>
        internal void TreatUssdMessage(USSD ussdType, string ussdMessageText)
        {
            using (Tracer myTracer = new Tracer())
            {
                string newMessageText = "";
                newMessageText = ussdMessageText;

                switch (ussdType)
                {
                    case USSD.Ownnr:
                        {
                            // The number is cached locally and in DeviceInfoCache before the SIM
                            // data update reads it.
                            this.sPhoneNumber = newMessageText;
                            DI.SubNumber = this.sPhoneNumber;
                            LG.Log(System.Diagnostics.TraceLevel.Info, "  .. inserting it into DeviceInfoCache ...");
                            DM.UpdatePhoneNumInSIMData();
                            // Only the own-number tick is cleared here; other pending requests are
                            // unaffected.
                            this.sentTickCountofUssdOwnNr = 0;
                            break;
                        }

                    case USSD.Prepaybalance:
                        // NOT SolicitedMessageEventArgs, use method Ussd
                        if (string.Compare(this.receivedBAStr, "unknown command", true) == 0)
                        {
                            RM.AddException(new OneParamException("Message", MessageID.CouldntCheckCard_UnknownCard, this.receivedBAStr));
                        }
                        else
                        {
                            RM.AddException(new OneParamException("Message", MessageID.CouldntCheckCard_NoResponse, this.receivedBAStr));
                        }

                        this.ResetWaitUssdMessage();
                        break;

                    case USSD.SetUCStatus:
                        // The comparison text is matched literally against the reply, so it must
                        // match the network's wording exactly.
                        string strErr = "Die Aktivierung war leider nicht erfolgreich. Bitte wenden Sie sich an Ihre Galrotro Kundenbetreuung";
                        // The master marker comes from the operator profile; only this substring
                        // marks the current SIM as master.
                        if (this.receivedBAStr.Contains(OpcoSettings.Profile.UltraCard.SetMaster))
                        {
                            // "activated master card"
                            this.curUCSIM = MisaliaSettings.Profile.Sims.Current;
                            // With no current SIM the reply is consumed without recording the
                            // state.
                            if (this.curUCSIM != null)
                            {
                                this.curUCSIM.UltraCard = TFU.UltraCardMaster;
                            }
                        }
                        else if (receivedBAStr.Contains(strErr))
                        {
                            // wrong activation password
                        }

                        this.ResetWaitUssdMessage();
                        break;

                    case USSD.GetUCStatus:
                        // An "unknown command" reply, or a reply matching none of the markers,
                        // keeps bGetUltraCardStatus true. The request then stays pending and
                        // blocks further sends until a later reply or a reset.
                        if (string.Compare(this.receivedBAStr, "unknown command", true) == 0)
                        {
                            // "unknown commad"
                        }
                        else
                        {
                            strErr = "Die Aktivierung war leider nicht erfolgreich. Bitte wenden Sie sich an Ihre Galrotro Kundenbetreuung";
                            if (this.receivedBAStr.Contains(strErr))
                            {
                                // wrong activation password
                                this.bGetUltraCardStatus = false;
                            }
                            else if (this.receivedBAStr.Contains(OpcoSettings.Profile.UltraCard.RequestMaster))
                            {
                                // "is master card"
                                RM.AddException(new OneParamException("Message", MessageID.UC_RequestUltraCardStatus, receivedBAStr));
                                this.curUCSIM = MisaliaSettings.Profile.Sims.Current;
                                if (this.curUCSIM != null)
                                {
                                    this.curUCSIM.UltraCard = TFU.UltraCardMaster;
                                }

                                this.bGetUltraCardStatus = false;
                            }
                            else if (this.receivedBAStr.Contains(OpcoSettings.Profile.UltraCard.RequestSlave))
                            {
                                // "not activated"
                                RM.AddException(new OneParamException("Message", MessageID.WarningUltraCardNotActivated, receivedBAStr));
                                this.curUCSIM = MisaliaSettings.Profile.Sims.Current;
                                if (this.curUCSIM != null)
                                {
                                    this.curUCSIM.UltraCard = TFU.UltraCardSlave;
                                }

                                this.bGetUltraCardStatus = false;
                            }
                        }

                        // Only a recognised answer ends the status request.
                        if (this.bGetUltraCardStatus == false)
                        {
                            this.ResetWaitUssdMessage();
                        }

                        break;

                    case USSD.Topup:
                        // NOT SolicitedMessageEventArgs, use method Ussd
                        TopUpRespond = receivedBAStr;
                        bGotTopUpRespond = true;
                        this.ResetWaitUssdMessage();
                        break;

                    case USSD.Other:
                        // NOT SolicitedMessageEventArgs, use just Ussd
                        RM.AddException(new OneParamException("Message", MessageID.Ussd_WarningMessage, this.receivedBAStr));
                        break;
                }
            }
        }

        #endregion Action

        #region Utilities

        /// <summary>
        /// convert a byte array into a string
        /// </summary>
        /// <param name="byteArray">byte array</param>
        /// <returns>string from byte array</returns>
        internal string ConvertByteArrayToString(byte[] byteArray)
        {
            string str = string.Empty;
            int byteLength = byteArray.GetLength(0);

            // get rid of trailing zeros
            if (byteLength > 0 && byteArray[byteLength - 1] == 0) {byteLength--;}

            // empty string
            if (byteLength == 0)
            {
                return str;
            }

            byte[] byteArray2 = new byte[byteLength];

            // check if any character is 127 (0x7F) or greater. If none is, it is a normal ASCII code
            bool isASCII = true;
            for (int k = 0; k < byteLength; k++)
            {
                byteArray2[k] = byteArray[k];
                // A byte of 127 or above selects GSM decoding for the whole array, so mixed
                // content is never partly decoded as ASCII.
                if (byteArray2[k] >= 127)
                {
                    isASCII = false;
                }
            }

            if (isASCII)
            {
                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                str = asciiEncoding.GetString(byteArray2);
            }
            else
            {
                // if it is a GSM code, use a conversion function
                str = Utilities.DecodeGSM2ASCII(byteArray2);
            }

            return str;
        }

        /// <summary>
        /// check if strStr is a valid phone number
        /// </summary>
        /// <param name="sStr">The string for checking</param>
        /// <param name="iLen">length of the string sStr</param>
        /// <returns>true: Number is valid</returns>
        internal bool CheckStringIsPhoneNumber(string sStr, int iLen)
        {
            string validPhoneChars = "+0123456789";
            bool bRv = true;

            if (string.IsNullOrEmpty(sStr))
            {
                bRv = false;
            }
            else
            {
                // iLen must not exceed sStr.Length, or Substring throws
                // ArgumentOutOfRangeException; callers pass the string's own length.
                for (int i = 0; i < iLen; i++)
                {
                    // Only '+' and digits pass, so a '+' anywhere, spaces or dashes are judged by
                    // this character set alone.
                    if (!validPhoneChars.Contains(sStr.Substring(i, 1)))
                    {
                        bRv = false;
                        break;
                    }
                }
            }

            return bRv;
        }
        #endregion Utilities

        #region Properties
        /// <summary>
        /// Gets mobile phone number
        /// </summary>
        internal string PhoneNumber
        {
            get { return this.sPhoneNumber; }
        }
        #endregion Properties
    }
}
