/*
 * Runs a modem's secondary AT serial port on a worker thread. It opens and configures the port,
 * then loops: it runs every queued AtCmdQueue command that is due, does a short serial read,
 * re-checks the operator's access technology every fifth pass, and waits on the queue event. Lines
 * that AtSerCom reports as unsolicited go to HandleUnsolicitedMessages, which tracks location and
 * assembles USSD replies that span several lines. Results leave through static events passed to
 * DelegateHandler.AsyncInvoke. Shared static state (terminate, supportUssd, currentAct,
 * cpbsSelected, ussdContinue and ussdMessage) links the queue handlers, the unsolicited handler
 * and the parsers. Every phonebook operation must select a memory with AT+CPBS before it sends any
 * read or write command.
 */
namespace Galrotro.Jalnetia.Mbnsdk
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;
    using System.Threading;
    using Galrotro.Jalnetia.Contracts;

    /// <summary>
    /// collection of static methods that are used in additional thread;@n
    /// the AT interface is used for location data, phonebook, USSD, and bearer preference requests
    /// </summary>
    internal class AtCmdThread
    {
        #region Public Data
        /// <summary>
        /// true if additional thread should terminate
        /// </summary>
        internal static bool terminate = false;
        #endregion

        /// <summary>
        /// true if AT interface was initialized successfully and _JalnetiaAtInterfaceAvailable event was raised
        /// </summary>
        internal static bool atInterfaceAvailable = false;

        /// <summary>
        /// true if modem successfully responded to AT+CUSD; @n
        /// switched from false to true, if modem successfully responded on first SendUSD; @n
        /// switched from false to true, if ^USSDMODE=0 > AT+CUSD=1,\"%s\",15 successfull
        /// switched from true to false, if modem returns +CME or 'No service' to the call to SendUSD
        /// </summary>
        private static bool supportUssd = false;

        /// <summary>
        /// true if AtCmdThread communicates over port actually handling AT commands @n
        /// same as is returned by Win32Helper::Find_Device_Ports::indxAtPort
        /// </summary>
        private static bool isModemPort = false;

        /// <summary>
        /// manufacturer of the modem, taken from the start options
        /// </summary>
        private static MbnHelper.Manufacturer mfr = MbnHelper.Manufacturer.Unknown;

        #region Variables for the main loop
            
        /// <summary>
        /// information about the specific memory
        /// </summary>
        private static CpbsStr cpbsSelected = null;
        #endregion

        #region Events to the main program

        /// <summary>
        /// Occurs when phonebook entries got deleted
        /// </summary>
        internal static event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnDeleteEntries;

        /// <summary>
        /// Occurs when phonebook entries got read
        /// </summary>
        internal static event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnReadEntries;

        /// <summary>
        /// Occurs when phonebook entries got written
        /// </summary>
        internal static event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnWriteEntries;

        /// <summary>
        /// Occurs when parsing additional AT data started
        /// </summary>
        internal static event JalnetiaActionWithResult OnStartAtMonitoring;

        /// <summary>
        /// Occurs when parsing additional AT data stopped
        /// </summary>
        internal static event JalnetiaActionWithResult OnStopAtMonitoring;

        /// <summary>
        /// Notifies AtCmdWrapper that a USSD response message was sent
        /// </summary>
        internal static event JalnetiaActionWithResult<string> OnSendUssdCommand;

        /// <summary>
        /// Notifies AtCmdWrapper upon receiving location update from additional AT interface
        /// </summary>
        internal static event Action<IJalnetiaNetRegistrationData> OnNetRegistrationDataChanged;

        /// <summary>
        /// Notifies AtCmdWrapper upon setting preferred bearer via AT command
        /// </summary>
        internal static event JalnetiaActionWithResult OnSetBearerPreference;

        /// <summary>
        /// Notifies AtCmdWrapper upon getting preferred bearer via AT command
        /// </summary>
        internal static event JalnetiaActionWithResult<JalnetiaRadioAccessPreference> OnGetBearerPreference;

        #endregion

        #region Main function to handle commands sent by callbacks from other threads

        /// <summary>
        /// Serviced in a startup thread; @n
        /// Opens and initializes AT interface, it waits for 2 Events; @n
        ///     - QueEvent: receives commands issued by FireAtCommand e.g. @n
        ///       | AT+CMEE = 1 | issued by AtCmdWrapper.SetData) @n
        ///       | AT+CPBS    | issued by AtCmdWrapper.EvaluateCpbsD @n
        ///       | AT+CPBR    | issued by AtCmdWrapper.EvaluateCpbrD @n
        ///       | AT+CPBW    | issued by AtCmdWrapper.WritePhonebook and AtCmdWrapper.DeletePhonebook) @n
        ///       | AT+CUSD    | issued by AtCmdWrapper.SendUssd) @n
        ///       | AT+CREG?   | issued by AtCmdWrapper.ARP_Initialize @n
        ///       | AT+CGREG?  | issued by AtCmdWrapper.ARP_Initialize) @n
        ///       | AT+CEREG?  | issued by AtCmdWrapper.ARP_Initialize) @n
        ///     - at_inqueue; For each at_command posted by HandleUnsolicitedMessages:@n
        ///       +CREG: |+CGREG: |+CEREG: |+CUSD:
        /// 
        /// resulting Events are sent into the main thread by function "Fire..."
        /// </summary>
        /// <param name="startData">command parameters</param>
        internal static void ProcessAtCmd(object startData)
        {
            // Counts passes of the outer loop; when it reaches 5 it is reset and the operator is
            // polled. If the queue is idle and its event is not signalled, each pass waits up to
            // 1000 ms after a 10 ms read, so a poll happens roughly every five seconds.
            int counter = 0;
            try
            {
                // If startData is not a StartOptions, the cast throws; the outer catch logs it and
                // finally still closes the port. The manufacturer is saved here because SendUssd
                // uses it to choose a second attempt for Galvorio modems.
                AtCmdWrapper.StartOptions startOptions = (AtCmdWrapper.StartOptions)startData;
                AtCmdThread.mfr = startOptions.mfr;
                JalnetiaLogger.Log(TraceLevel.Info, "AtC ProcessAtCmd thread started");

                // InitializeAtInterface has already set the start event by the time it returns, so
                // the starter is released whether or not this returns early. The finally block
                // still calls CloseSerial on this path.
                if (!InitializeAtInterface(startOptions))
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "AtC Open/Initialisation failed");
                    return;
                }

                // Removing the handler before adding it means a restarted thread registers it only
                // once; a double registration would handle each unsolicited line twice and raise
                // duplicate events. Removing a handler that is not registered does nothing.
                AtSerCom.UnsolicitedMessage.UnsolicitedMessageEvent -= HandleUnsolicitedMessages;
                AtSerCom.UnsolicitedMessage.UnsolicitedMessageEvent += HandleUnsolicitedMessages;

                JalnetiaLogger.Log(TraceLevel.Verbose, "AtC ProcessAtCmd thread enter loop");

                // terminate is only read here and in InitializeAtInterface's SIM wait loop, so a
                // request to stop is seen after the current drain, read or wait finishes.
                while (!terminate)
                {
                    AtCmdQueue.QueElement que = null;
                    // Drains every element that is already due before the port is read again. It
                    // stops at the first element that is not yet due or when nothing is queued.
                    while (true)
                    {
                        long expectedResponse = 0;
                        // The head element runs only once its expected tick is not later than the
                        // current tick. Example: with the head expected at 12000, a pass at tick
                        // 11500 breaks out and a pass at 12000 or later reads it.
                        if (!AtCmdQueue.QueProbeTime(ref expectedResponse) || expectedResponse > JalnetiaTickCount.TickCount)
                        {
                            break;
                        }

                        // A null element also ends the drain, so the switch below never sees a
                        // null element.
                        que = AtCmdQueue.QueRead(false);
                        if (que == null)
                        {
                            break;
                        }

                        // The element's state is copied into the result so that the listener can
                        // match the event to its request; each case sets Error itself.
                        JalnetiaRequestResult requestResult = new JalnetiaRequestResult();
                        requestResult.State = que.state;

                        AtCmdQueue.Order order = que.order;
                        switch (order)
                        {
                        // que.obj holds a bool: true starts monitoring and raises
                        // OnStartAtMonitoring, false stops it and raises OnStopAtMonitoring. Error
                        // is always None here.
                        case AtCmdQueue.Order.ATMonitoring:
                            AtSerCom.ATMonitoring((bool)que.obj);
                            requestResult.Error = JalnetiaError.None;

                            if ((bool)que.obj)
                            {
                                DelegateHandler.AsyncInvoke(OnStartAtMonitoring, requestResult);
                            }
                            else
                            {
                                DelegateHandler.AsyncInvoke(OnStopAtMonitoring, requestResult);
                            }

                            break;

                        case AtCmdQueue.Order.EvaluatePhonebookData:
                            // Runs the phonebook evaluation, which queues itself again after a
                            // delay if no phonebook data is available yet.
                            EvaluatePhonebookData();
                            break;

                        case AtCmdQueue.Order.ReadPhonebook:
                            // from and to are passed through unchanged; ReadPhonebook takes 0 to
                            // mean the first or last index of the memory. The event carries
                            // whatever entries were collected, even when result is false.
                            AtCmdWrapper.ReadPhonebookData pbdRead = (AtCmdWrapper.ReadPhonebookData)que.obj;

                            List<IJalnetiaPhonebookEntry> readList = new List<IJalnetiaPhonebookEntry>();

                            bool result = ReadPhonebook(pbdRead.storage, pbdRead.from, pbdRead.to, readList);

                            requestResult.Error = result ? JalnetiaError.None : JalnetiaError.Internal;
                            DelegateHandler.AsyncInvoke(OnReadEntries, readList, requestResult);

                            break;

                        case AtCmdQueue.Order.WritePhonebook:
                            AtCmdWrapper.PhonebookList pbdToWrite = (AtCmdWrapper.PhonebookList)que.obj;
                            List<IJalnetiaPhonebookEntry> writeList = new List<IJalnetiaPhonebookEntry>();

                            result = WritePhonebook(pbdToWrite.storage, pbdToWrite.entries, writeList);

                            requestResult.Error = result ? JalnetiaError.None : JalnetiaError.Internal;
                            // writeList holds the entries that WritePhonebook failed to write or
                            // delete, not the ones it handled, so an empty list together with
                            // Error None means everything went through.
                            DelegateHandler.AsyncInvoke(OnWriteEntries, writeList, requestResult);

                            // After the write, AtCmdWrapper.EvaluatePhonebookData is called, so
                            // the phonebook evaluation runs again once the wrapper acts on it.
                            AtCmdWrapper.EvaluatePhonebookData(null);
                            break;

                        case AtCmdQueue.Order.DeletePhonebook:
                            AtCmdWrapper.PhonebookList pbdToDelete = (AtCmdWrapper.PhonebookList)que.obj;
                            List<IJalnetiaPhonebookEntry> deleteList = new List<IJalnetiaPhonebookEntry>();

                            result = DeletePhonebook(pbdToDelete.storage, pbdToDelete.entries, deleteList);

                            requestResult.Error = result ? JalnetiaError.None : JalnetiaError.Internal;
                            // As with writing, deleteList holds only the entries whose AT+CPBW
                            // delete failed.
                            DelegateHandler.AsyncInvoke(OnDeleteEntries, deleteList, requestResult);

                            AtCmdWrapper.EvaluatePhonebookData(null);
                            break;

                        case AtCmdQueue.Order.SendUssd:
                            // On success no event is raised here: SendUssd raises
                            // OnSendUssdCommand itself when the reply arrives at once, and
                            // HandleUnsolicitedMessages raises it when the reply comes later. Only
                            // a failure produces the empty-string event below.
                            result = SendUssd((string)que.obj);
                            if (!result) 
                            {
                                JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT: OnSendUssdCommand (empty)");
                                requestResult.Error = JalnetiaError.Internal;
                                DelegateHandler.AsyncInvoke(OnSendUssdCommand, string.Empty, requestResult);
                            }

                            break;

                        case AtCmdQueue.Order.SendAtCommand:
                            // Raw AT commands produce no event; the result is not passed on.
                            result = SendAtCommand((string)que.obj);
                            break;

                        case AtCmdQueue.Order.SetBearerPreference:
                            result = SetBearerPref((AtCmdWrapper.BearerPref)que.obj);
                            if (!result)
                            {
                                requestResult.Error = JalnetiaError.Internal;
                            }

                            // Always raised. Error is set only on failure; otherwise it is left at
                            // whatever JalnetiaRequestResult starts with.
                            DelegateHandler.AsyncInvoke(OnSetBearerPreference, requestResult);
                            break;

                        case AtCmdQueue.Order.GetBearerPreference:
                            // GetBearerPref writes AtCmdWrapper.LastPref, and it sets Unknown when
                            // the query itself fails. LastPref is read after the call returns, so
                            // the event carries the value just stored, or the previous one if the
                            // reply had no parameters.
                            result = GetBearerPref((AtCmdWrapper.BearerPref)que.obj);
                            if (!result)
                            {
                                requestResult.Error = JalnetiaError.Internal;
                            }

                            DelegateHandler.AsyncInvoke(OnGetBearerPreference, AtCmdWrapper.LastPref, requestResult);
                            break;

                        default:
                            // An order without a case is logged and dropped; no event is raised
                            // for it.
                            JalnetiaLogger.Log(TraceLevel.Error, "AtC ProcessAtCmd default, order={0}", que.order);
                            break;
                        }
                    }

                    // Checking again after the drain skips the serial read and the wait once a
                    // stop has been requested.
                    if (terminate)
                    {
                        break;
                    }

                    /*
                     * Read serial interface with 10 msec timeout.
                     * Via a callback handler the results are sent to function HandleUnsolicitedMessages. 
                     */
                    string line;
                    // The line returned here is not used; unsolicited content reaches
                    // HandleUnsolicitedMessages through the subscription made above.
                    AtSerCom.ReceiveSerial(10, out line);

                    if (++counter == 5)
                    {
                        counter = 0; 
                        CregDStr creg;
                        // The location result is not used here, because SetLocationSource updates
                        // the wrapper and raises OnNetRegistrationDataChanged itself when a valid
                        // cell changes.
                        SetLocationSource(out creg);
                    }

                    // detect if a command read by ReceiveSerial causes to post a command into the queue;
                    // in this case the queue for ever would be favored to the reading of serial interface
                    long timesTamp = 0;
                    // The wait is bounded by the next due time so that delayed commands run on
                    // time. Examples: due in 350 ms gives a 350 ms wait, due in 5 s is capped at
                    // 1000, and overdue by 20 ms gives 1. With nothing queued the wait stays 1000,
                    // and a signal on QueEventHandle ends it early.
                    int waitTime = 1000;
                    if (AtCmdQueue.QueProbeTime(ref timesTamp))
                    {
                        waitTime = (int)(timesTamp - JalnetiaTickCount.TickCount);
                        if (waitTime > 1000)
                        {
                            waitTime = 1000;
                        }
                        else if (waitTime < 0)
                        {
                            waitTime = 1;  // 0 would actually mean no timeout
                        }
                    }

                    // wait for an event from the main thread 
                    // that causes to post a command on the queue
                    AtCmdQueue.QueEventHandle.WaitOne(waitTime, false);
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from a handler or a cast of que.obj, ends the whole
                // loop; the thread does not restart itself here.
                JalnetiaLogger.Log(TraceLevel.Error, "AtC ProcessAtCmd: {0}", e);
            }
            finally
            {
                // The port is closed on every exit: after an initialisation failure, after a stop
                // request and after an exception.
                AtSerCom.CloseSerial();
                JalnetiaLogger.Log(TraceLevel.Info, "AtC ProcessAtCmd thread terminated");
            }
        }

        #endregion

        #region AT interface sequence initialization and parameter evaluation sequence

        /// <summary>
        /// Open additional AT interface and do the basic setup (set and galvorio specific)
        /// </summary>
        /// <param name="startOptions">start parameter, port names</param>
        /// <returns>true if successful, else if open failed</returns>
        private static bool InitializeAtInterface(AtCmdWrapper.StartOptions startOptions)
        {
            // Starts as a failure value, so empty modem and port lists end as a failed open.
            AtSerCom.SwitchStatus sts = AtSerCom.SwitchStatus.NotImplemented;
            // Stays true only if one of the modem ports opens; it is cleared before the fallback
            // ports are tried and later decides the AT^PORTSEL value.
            isModemPort = true;

            // at first try the ports actually connected to a modem
            foreach (string port in startOptions.modems)
            {
                sts = AtSerCom.OpenSerial(port);
                if (sts == AtSerCom.SwitchStatus.Success)
                {
                    break;
                }
            }

            // The fallback list is tried only when no modem port could be opened; the first port
            // that opens wins in either list.
            if (sts != AtSerCom.SwitchStatus.Success)
            {
                isModemPort = false;

                // now try whatever else we have
                foreach (string port in startOptions.otherPorts)
                {
                    sts = AtSerCom.OpenSerial(port);
                    if (sts == AtSerCom.SwitchStatus.Success)
                    {
                        break;
                    }
                }
            }

            // atInterfaceAvailable is set before the start event below, and only when a port
            // opened.
            if (sts == AtSerCom.SwitchStatus.Success)
            {
                atInterfaceAvailable = true;
            }

            // The event is set before any AT traffic and before the SIM wait, so the starting
            // thread is released even if the SIM is never ready. It is set on failure too.
            startOptions.initEvent.Set();

            if (sts != AtSerCom.SwitchStatus.Success)
            {
                return false;
            }

            // OK, we have a connection, so let's get busy
            string line;
            // A 10 ms read clears pending input before the first command, so earlier output does
            // not mix into the replies.
            AtSerCom.ReceiveSerial(10, out line);

            List<string> outList;
            // ATE0 turns off command echo and AT+CMEE=2 asks for verbose error text; ATI requests
            // identification. None of these replies is checked.
            AtSerCom.SendSerial("ATE0", out outList);
            AtSerCom.SendSerial("AT+CMEE=2", out outList);
            AtSerCom.SendSerial("ATI", out outList);

            do
            {
                // Polls the SIM state every 2 seconds until the first reply line shows READY or
                // SIM PIN2, accepting both the spaced and the unspaced form, or until terminate is
                // set.
                AtSerCom.SendSerial("AT+CPIN?", out outList);
                if (sts == AtSerCom.SwitchStatus.Success 
                    && outList.Count > 0
                    && (outList[0] == "+CPIN: READY" || outList[0] == "+CPIN: SIM PIN2"
                     || outList[0] == "+CPIN:READY" || outList[0] == "+CPIN:SIM PIN2"))
                {
                    break;
                }

                Thread.Sleep(2000);

            }
            while (!terminate);
            
            if (terminate)
            {
                // A stop request during the SIM wait returns false, and ProcessAtCmd then exits
                // before entering its loop.
                return false;
            }

            // AT+CUSD=1 enables unsolicited USSD result codes. Only Success sets supportUssd;
            // NotImplemented triggers the second attempt below, and any other status leaves
            // supportUssd false with no retry.
            sts = AtSerCom.SendSerial("AT+CUSD=1", out outList);
            if (sts == AtSerCom.SwitchStatus.Success)
            {
                supportUssd = true;
                }

            // if no ussd support, some Galvorio models may support it if ^USSDMODE=0 was sent once before;
            // after this the module behaves as other not-Galvorio modules (and thus it is required to send another AT+CUSD=1)
            else if (sts == AtSerCom.SwitchStatus.NotImplemented)
            {
                JalnetiaLogger.Log(TraceLevel.Info, "+CUSD was not supported; try ^USSDMODE=0");
                                
                // ^USSDMODE is only available for Galvorio modules
                sts = AtSerCom.SendSerial("AT^USSDMODE=0", out outList);
                if (sts == AtSerCom.SwitchStatus.Success)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "^USSDMODE=0 was successful, try +CUSD again");
                    sts = AtSerCom.SendSerial("AT+CUSD=1", out outList);
                    // Only the status of the repeated AT+CUSD=1 decides supportUssd here; if
                    // AT^USSDMODE=0 itself fails, supportUssd stays false.
                    supportUssd = (sts == AtSerCom.SwitchStatus.Success) ? true : false;
            }
            }

            // disable "normal" network registration message reception, redundant with "^"
            sts = AtSerCom.SendSerial("AT+CREG=0", out outList);
            // The replies to these disables are not checked; SetLocationSource later enables
            // exactly the one that matches the current access technology with the value 2.
            sts = AtSerCom.SendSerial("AT+CGREG=0", out outList);
            sts = AtSerCom.SendSerial("AT+CEREG=0", out outList);

            // update location
            CregDStr creg;
            // currentAct is still none at this point, so if an operator is selected this call
            // enables a registration report and reads the cell. On a true result creg is never
            // null; the wrapper is updated and the event raised whenever the cell is valid.
            if (SetLocationSource(out creg))
            {
                AtCmdWrapper.SetNetRegistrationData(creg.isLacCellValid, creg.lac, creg.ci);

                if (creg.isLacCellValid)
                {
                    DelegateHandler.AsyncInvoke(OnNetRegistrationDataChanged, AtCmdWrapper.NetworkRegistrationData);
                }
            }

            // The value depends on whether the open port came from the modem list or from the
            // fallback list; the reply is ignored.
            string atPortselCmd = isModemPort ? "AT^PORTSEL=1" : "AT^PORTSEL=0";
            sts = AtSerCom.SendSerial(atPortselCmd, out outList);

            // Phonebook evaluation is queued with the value 2000 instead of running now, so it
            // runs in the main loop's drain once it is due.
            AtCmdQueue.QueAdd(AtCmdQueue.Order.EvaluatePhonebookData, 2000, null, null);

            return true;
        }

        /// <summary>
        /// Evaluate phonebook data
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">if thrown by SelectMemory</exception>
        private static void EvaluatePhonebookData()
        {
            // AT+CSCS check
            List<string> outList;
            // The first line of the supported-charset list is checked for UCS2, either plainly or
            // in the hex-encoded form that SetCscsUnicode also recognises; the answer is stored in
            // the wrapper before any memory is evaluated.
            AtSerCom.SwitchStatus sts = AtSerCom.SendSerial("AT+CSCS=?", out outList);
            if (sts == AtSerCom.SwitchStatus.Success 
                && outList.Count > 0
                && (outList[0].Contains("UCS2") || outList[0].Contains("0055004300530032")))
            {
                AtCmdWrapper.SetPhonebookData(true);
            }
            else
            {
                AtCmdWrapper.SetPhonebookData(false);
            }

            // Passing true lets SetCscsAscii resend the IRA request in hex form if the plain form
            // fails; its result is ignored.
            SetCscsAscii(true);

            // Device is evaluated before SIM; each SelectStorageType leaves its memory selected,
            // so the SIM memory is the one selected afterwards.
            EvaluatePhonebookData(JalnetiaPhonebookStorage.Device);
            EvaluatePhonebookData(JalnetiaPhonebookStorage.Sim);
        
            // retry to evalute phonebook data after some delay if failed
            if (!AtCmdWrapper.IsPhonebookDataAvailable())
            {
                // There is no retry count: the evaluation keeps requeuing itself with the value
                // 5000 until IsPhonebookDataAvailable reports true.
                AtCmdQueue.QueAdd(AtCmdQueue.Order.EvaluatePhonebookData, 5000, null, null); 
            }
        }

        /// <summary>
        /// Evaluate phonebook data for specified memory
        /// </summary>
        /// <param name="storage">memory to be evaluated</param>
        /// <exception cref="ArgumentOutOfRangeException">if thrown by SelectMemory</exception>
        private static void EvaluatePhonebookData(JalnetiaPhonebookStorage storage)
        {
            // selected receives used and total from AT+CPBS?, and free space is derived from them.
            // Example: total 250 and used 40 are stored as 210 free and 40 used, along with the
            // two lengths from AT+CPBR=?.
            CpbsStr selected;
            if (SelectStorageType(storage, out selected))
            {
                List<string> outList;
                AtSerCom.SwitchStatus sts = AtSerCom.SendSerial("AT+CPBR=?", out outList);

                // maximum length of number and name
                CpbrTStr valOut;
                // If the query or the parse fails, nothing is stored for this memory; no error is
                // logged here.
                if (sts == AtSerCom.SwitchStatus.Success 
                    && outList.Count > 0
                    && SplitCpbrT(outList[0], out valOut))
                {
                    AtCmdWrapper.SetPhonebookData(storage, selected.total - selected.used, selected.used, valOut.nameLength, valOut.numberLength);
                }
            }
        }
        #endregion

        #region Process of unsolicited AT commands

        /// <summary>
        /// received unsolicited AT commands from additional AT interface
        /// </summary>
        /// <param name="line">AT command</param>
        private static void HandleUnsolicitedMessages(string line)
        {
            // Any exception is logged and kept here, so that one malformed line does not propagate
            // back into the serial reader.
            try
            {
                // A space follows the colon, so items[0] is the bare prefix. Example: '+CREG:
                // 1,"1A","2B"' gives '+CREG:' first.
                string[] items = line.Split(splitSpaceComma, StringSplitOptions.RemoveEmptyEntries);
                if (items.Length == 0)
                {
                    return;
                }

                // additional AT commands are processed here.
                switch (items[0])
                {
                case "+CUSD:":
                    CusdDStr valOutUcusd = null;
                    // Clearing first means a new +CUSD always starts a fresh message and discards
                    // any unfinished multi-line text.
                    ResetUssd();
                    bool resultUcusd = SplitUCusdD(line, out valOutUcusd);

                    // When SplitUCusdD starts a continuation, it returns true with a null value
                    // and sets ussdContinue, so nothing is raised until the closing line arrives.
                    if (!resultUcusd)
                    {
                        JalnetiaLogger.Log(TraceLevel.Error, "AtCU invalid USSD message");
                    }
                    else if (!ussdContinue)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "AtCU Unsolicited USSD:JALNETIA OUT: {0}", valOutUcusd.message);

                        JalnetiaRequestResult requestResult = new JalnetiaRequestResult();
                        requestResult.Error = JalnetiaError.None;

                        DelegateHandler.AsyncInvoke(OnSendUssdCommand, valOutUcusd.message, requestResult);
                    }

                    break;

                case "+CREG:":
                case "+CGREG:":
                case "+CEREG:":
                    // Unsolicited registration lines carry no <n> field, so SplitUCregD is used;
                    // its fields sit one place earlier than in SplitCregD.
                    CregDStr cregUcusd = new CregDStr();
                    bool result = SplitUCregD(line, out cregUcusd);
                    if (!result)
                    {
                        JalnetiaLogger.Log(TraceLevel.Error, "AtCU invalid location data returned");
                    }
                    else
                    {
                        if (cregUcusd.isLacCellValid == false)
                        {
                            JalnetiaLogger.Log(TraceLevel.Info, "AtCU Location: no location data available");
                        }
                        else
                        {
                            JalnetiaLogger.Log(TraceLevel.Info, "AtCU Location: LAC={0}, CellId={1}", cregUcusd.lac, cregUcusd.ci);
                        }

                        // The event is raised only when the wrapper reports that the stored data
                        // changed, so repeated identical reports raise nothing.
                        if (AtCmdWrapper.SetNetRegistrationData(cregUcusd.isLacCellValid, cregUcusd.lac, cregUcusd.ci))
                        {
                            DelegateHandler.AsyncInvoke(OnNetRegistrationDataChanged, AtCmdWrapper.NetworkRegistrationData);
                        }
                    }

                    break;

                default:
                    // Any other line counts as USSD text only while a continuation is open;
                    // otherwise it is ignored. Completion is detected by ussdContinue turning
                    // false, not by the split's return value.
                    if (ussdContinue)
                    {
                        CusdDStr valOutUcusdCont;
                        SplitUCusdDCont(line, out valOutUcusdCont);
                        if (!ussdContinue)
                        {
                            JalnetiaLogger.Log(TraceLevel.Info, "AtCU USSD 2nd unsolicited part:JALNETIA OUT: {0}", valOutUcusdCont.message);

                            JalnetiaRequestResult requestResult = new JalnetiaRequestResult();
                            requestResult.Error = JalnetiaError.None;

                            DelegateHandler.AsyncInvoke(OnSendUssdCommand, valOutUcusdCont.message, requestResult);
                        }
                    }

                    break;
                }
            }
            catch (Exception ex)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtCU HandleUnsolicitedMessages: {0}", ex.ToString());
            }
        }
        #endregion

        #region Phonebook

        /// <summary>
        /// Selects the phonebook memory and retrieves its used and total number of entries
        /// </summary>
        /// <param name="storageType">memory to be selected</param>
        /// <param name="valOut">information about the selected memory</param>
        /// <returns>true if successful</returns>
        private static bool SelectStorageType(JalnetiaPhonebookStorage storageType, out CpbsStr valOut)
        {
            // valOut stays null on every failure before a matching memory is found, so callers
            // must rely on the return value.
            valOut = null;

            List<string> outList;
            // AT+CPBS=? lists the supported memories; SplitCpbsT turns them into entries that hold
            // only the name.
            AtSerCom.SwitchStatus sts = AtSerCom.SendSerial("AT+CPBS=?", out outList);
            List<CpbsStr> supported;
            if (sts != AtSerCom.SwitchStatus.Success
                || outList.Count == 0
                || !SplitCpbsT(outList[0], out supported))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC get the supported storage failed.");
                return false;
            }

            string storageName;
            // ME and SM are the 27.007 codes for the device phonebook and the SIM phonebook.
            switch (storageType)
            {
            case JalnetiaPhonebookStorage.Device:
                storageName = "ME";
                break;
            case JalnetiaPhonebookStorage.Sim:
                storageName = "SM";
                break;
            default:
                JalnetiaLogger.Log(TraceLevel.Error, "AtC undefined storage type {0}.", storageType);
                return false;
            }

            // The first exact name match wins. Comparison is case-sensitive, so a name the modem
            // reports in lower case would not match.
            foreach (CpbsStr cpbs in supported)
            {
                if (cpbs.storage == storageName)
                {
                    valOut = cpbs;
                    break;
                }
            }

            if (valOut == null)
            {
                JalnetiaLogger.Log(TraceLevel.Warning, "AtC requested memory '{0}' is not supported.", storageType);
                return false;
            }

            // The name is sent back quoted, exactly as the modem listed it.
            sts = AtSerCom.SendSerial("AT+CPBS=\"" + valOut.storage + "\"", out outList);
            if (sts != AtSerCom.SwitchStatus.Success)
            {
                JalnetiaLogger.Log(TraceLevel.Warning, "AtC failed to select memory '{0}'.", storageType);
                return false;
            }

            // A failure after this point returns false with valOut already set but without counts;
            // the callers check only the bool.
            sts = AtSerCom.SendSerial("AT+CPBS?", out outList);
            if (sts != AtSerCom.SwitchStatus.Success)
            {
                return false;
            }

            // SplitCpbsD fills used and total into the same object, and fails if the memory it
            // reports differs from the one just selected.
            if (outList.Count == 0 || !SplitCpbsD(outList[0], ref valOut))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC failed to get more data about memory {0}.", storageType);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the phonebook entries from index "from" to index "to" of the specified memory
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool ReadPhonebook(JalnetiaPhonebookStorage storageType, int from, int to, List<IJalnetiaPhonebookEntry> pbList)
        {
            // The selection result goes into the static cpbsSelected, which WritePhonebook and
            // DeletePhonebook overwrite in the same way.
            if (!SelectStorageType(storageType, out cpbsSelected))
            {
                return false;
            }

            bool needUnicodeNumber;
            // needUnicodeNumber tells the parser whether numbers come back hex-encoded as well as
            // names.
            if (!SetCscsUnicode(out needUnicodeNumber))
            {
                return false;
            }

            try
            {
                // remaining stops the scan once as many entries as the memory reports in use have
                // been read. Example: total 250, used 3, entries at 1..3: the 1-100 block yields 3
                // entries and no further block is requested.
                int remaining = cpbsSelected.used;

                // Bounds are checked against total; 0 for from or to means the first or the last
                // index.
                if (from > cpbsSelected.total)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "from({0}) > total({1})", from, cpbsSelected.total);
                    return false;
                }

                if (from == 0)
                {
                    from = 1;
                }

                if (to > cpbsSelected.total)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "to({0}) > total({1})", to, cpbsSelected.total);
                    return false;
                }

                if (to == 0)
                {
                    to = cpbsSelected.total;
                }

                // read in blocks of 100 entries
                for (int first = from; first <= to && remaining > 0; first += 100)
                {
                    // Each AT+CPBR request covers at most 100 indices. Example: from 1 to 250
                    // sends 1-100, 101-200 and 201-250.
                    int last = first + 100 - 1;
                    if (last > to)
                    {
                        last = to;
                    }

                    List<string> outList;
                    // A failed block is skipped and the loop moves on, but a single line that does
                    // not parse aborts the whole read with false; pbList keeps the entries added
                    // so far.
                    AtSerCom.SwitchStatus sts = AtSerCom.SendSerial("AT+CPBR=" + first + "," + last, out outList);
                    if (sts == AtSerCom.SwitchStatus.Success)
                    {
                        foreach (string line in outList)
                        {
                            JalnetiaPhonebookEntry entry;
                            if (!SplitCpbrD(line, needUnicodeNumber, out entry))
                            {
                                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbrD failed");
                                return false;
                            }

                            pbList.Add(entry);
                            remaining--;
                        }
                    }
                }

                return true;
            }
            finally
            {
                // Runs on every return inside the try, including the failures, so the charset goes
                // back to IRA after each read that got as far as UCS2.
                SetCscsAscii(needUnicodeNumber);
            }
        }

        /// <summary>
        /// Writes the entries into the specified memory; entries without name and number are deleted
        /// </summary>
        /// <returns>true if all entries were written</returns>
        private static bool WritePhonebook(JalnetiaPhonebookStorage storageType, IList<IJalnetiaPhonebookEntry> misaliaList, List<IJalnetiaPhonebookEntry> notWrittenList)
        {
            bool needUnicodeNumber;
            // The charset switch runs only after the memory has been selected.
            if (!SelectStorageType(storageType, out cpbsSelected) || !SetCscsUnicode(out needUnicodeNumber))
            {
                return false;
            }

            try
            {
                foreach (IJalnetiaPhonebookEntry entry in misaliaList)
                {
                    // An entry with neither a name nor a number becomes a delete: AT+CPBW with
                    // only an index clears that location.
                    if (string.IsNullOrEmpty(entry.Name) && string.IsNullOrEmpty(entry.Phone))
                    {
                        List<string> outList;
                        AtSerCom.SwitchStatus sts = AtSerCom.SendSerial("AT+CPBW=" + entry.Index, out outList);
                        if (sts != AtSerCom.SwitchStatus.Success)
                        {
                            JalnetiaLogger.Log(TraceLevel.Error, "AtC WritePhonebook: Delete failed.");
                            notWrittenList.Add(entry);
                        }
                    }
                    else if (!WritePhonebookEntry(entry, needUnicodeNumber))
                    {
                        JalnetiaLogger.Log(TraceLevel.Error, "AtC WritePhonebook: Write failed.");
                        notWrittenList.Add(entry);
                    }
                }

                // true only when no entry was added to notWrittenList during this call.
                return notWrittenList.Count == 0;
            }
            finally
            {
                SetCscsAscii(needUnicodeNumber);
            }
        }

        /// <summary>
        /// Writes one entry; if the modem refuses it, the name is shortened and the write is repeated
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool WritePhonebookEntry(IJalnetiaPhonebookEntry we, bool needUnicodeNumber)
        {
            // A refused write is retried with the name shortened by one character each time, while
            // the name is longer than 6. Example: a 10-character name is tried at 10, 9, 8 and 7
            // characters, then gives up at 6. A 5-character name gets one attempt, since the
            // shortened 4 already ends the loop.
            string name = we.Name;
            string cmd;
            List<string> outList;
            AtSerCom.SwitchStatus sts;

            do
            {
                cmd = BuildWriteCmd(we.Index, needUnicodeNumber, we.Phone, name);
                sts = AtSerCom.SendSerial(cmd, out outList);
                if (sts != AtSerCom.SwitchStatus.Success && name.Length > 2)
                {
                    name = name.Remove(name.Length - 1);
                }
            }
            while (sts != AtSerCom.SwitchStatus.Success && name.Length > 6);

            return sts == AtSerCom.SwitchStatus.Success;
        }

        /// <summary>
        /// Builds the "AT+CPBW" command; the name is always encoded as unicode hex
        /// </summary>
        private static string BuildWriteCmd(int index, bool needUnicodeNumber, string number, string name)
        {
            // Produces AT+CPBW=<index>,"<number>",<type>,"<name>". An index of -1 is left out,
            // giving 'AT+CPBW=,"...', which in 27.007 writes to the first free location.
            StringBuilder cmd = new StringBuilder();
            cmd.Append("AT+CPBW=");
            if (index != -1)
            {
                cmd.Append(index);
            }

            cmd.Append(",\"");

            if (needUnicodeNumber)
            {
                // Each character becomes four hex digits, high nibble first. Example: '5' (0x35)
                // becomes 0035.
                for (int i = 0; i < number.Length; i++)
                {
                    char c = number[i];
                    cmd.Append(ToHex(c >> 12));
                    cmd.Append(ToHex(c >> 8));
                    cmd.Append(ToHex(c >> 4));
                    cmd.Append(ToHex(c));
                }
            }
            else
            {
                // A number not sent as hex has quotes, CR and LF removed, so it cannot end the
                // quoted field or the command line.
                cmd.Append(RemoveAtDelimiters(number));
            }

            // international numbers have type 145, all others 129
            if (number.Length > 0 && number[0] == '+')
            {
                // The type is decided from the original number before encoding, so a '+' number
                // gets 145 even when it is sent as hex.
                cmd.Append("\",145,\"");
            }
            else
            {
                cmd.Append("\",129,\"");
            }

            // The name is always hex-encoded, because writes run with the UCS2 charset selected.
            // Example: "AB" becomes 00410042.
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                cmd.Append(ToHex(c >> 12));
                cmd.Append(ToHex(c >> 8));
                cmd.Append(ToHex(c >> 4));
                cmd.Append(ToHex(c));
            }

            cmd.Append("\"");
            return cmd.ToString();
        }

        /// <summary>
        /// Deletes the entries from the specified memory; an empty list deletes all entries
        /// </summary>
        /// <returns>true if all entries were deleted</returns>
        private static bool DeletePhonebook(JalnetiaPhonebookStorage storageType, List<IJalnetiaPhonebookEntry> entries, List<IJalnetiaPhonebookEntry> notDeletedList)
        {
            // An empty list means delete everything: ReadPhonebook with 0 and 0 reads the whole
            // memory, selects it and restores the charset, and each index it finds is deleted. A
            // non-empty list only selects the memory, since deletes send nothing but indices.
            bool success = true;

            if (entries.Count == 0)
            {
                entries = new List<IJalnetiaPhonebookEntry>();
                if (!ReadPhonebook(storageType, 0, 0, entries))
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "AtC DeletePhonebook: Read all failed");
                    return false;
                }
            }
            else if (!SelectStorageType(storageType, out cpbsSelected))
            {
                return false;
            }

            // Deleting continues after a failure; each failed entry is recorded and the overall
            // result becomes false.
            foreach (IJalnetiaPhonebookEntry entry in entries)
            {
                List<string> outList;
                AtSerCom.SwitchStatus sts = AtSerCom.SendSerial("AT+CPBW=" + entry.Index, out outList);
                if (sts != AtSerCom.SwitchStatus.Success)
                {
                    notDeletedList.Add(entry);
                    success = false;
                }
            }

            return success;
        }
        #endregion

        #region Parameter evaluation

            #region 3GPP TS 27.007 V10.3.0 (2011-06) +COPS location data source register
            
        // <act> for +COPS parameter
        private enum AcT
        {
            /** <summary>GSM</summary> */
            GSM = 0,
            /** <summary>GSM Compact</summary> */
            GSMCompact,
            /** <summary>UTRAN</summary> */
            UTRAN,
            /** <summary>EGPRS (UTRAN only)</summary> */
            EGPRS,
            /** <summary>HSDPA (UTRAN only)</summary> */
            HSDPA,
            /** <summary>HSUPA (UTRAN only)</summary> */
            HSUPA,
            /** <summary>HSPA (UTRAN only)</summary> */
            HSPA,
            /** <summary>E-UTRAN</summary> */
            EUTRAN,
            /** <summary>unseated</summary> */
            none = 99
        }

        // access technology for which the network registration reports are currently enabled
        private static AcT currentAct = AcT.none;

        /// <summary>
        /// Flag values 1, 2 and 4 can be combined with OR; for example, Creg with Cereg gives 5.
        /// </summary>
        [Flags]
        private enum Registration
        {
            /** <summary>"AT+CREG"</summary> */
            Creg = 1,
            /** <summary>"AT+CGREG"</summary> */
            Cgreg = 2,
            /** <summary>"AT+CEREG"</summary> */
            Cereg = 4
        }

        /// <summary>
        /// store output from ParseCopsD
        /// </summary>
        private class CopsDStr
        {
            /// <summary>
            /// Set only by SplitCopsD after mode, format, oper and act have all parsed; a bare
            /// "+COPS: &lt;mode&gt;" reply leaves it false.
            /// </summary>
            internal bool isOperatorSelected;
            internal int mode;
            internal int format;
            internal string oper;
            /// <summary>
            /// Holds the raw &lt;AcT&gt; number cast to the enum, so a value with no named member
            /// is kept as that number.
            /// </summary>
            internal AcT act;
        }
        #endregion

            #region 3GPP TS 27.007 V10.3.0 (2011-06) Network Status Reporting

        /// <summary>
        /// store output from ParseCpbsD and ParseCregD
        /// </summary>
        private class CpbsStr
        {
            /// <summary>
            /// The storage name as the modem listed it. used and total stay 0 until SplitCpbsD
            /// fills them from AT+CPBS?.
            /// </summary>
            internal string storage;
            internal int used;
            internal int total;
        }

        /// <summary>
        /// store output from ParseCregD
        /// </summary>
        private class CregDStr
        {
            /// <summary>
            /// true only when stat is 1 or 5 (registered at home or roaming) and both lac and ci
            /// were present.
            /// </summary>
            internal bool isLacCellValid;
            /// <summary>
            /// Parsed from solicited replies; SplitUCregD sets it to 2 because unsolicited lines do
            /// not contain it.
            /// </summary>
            internal int n;
            internal int stat;
            /// <summary>
            /// lac and ci are kept as the text the modem sent, without their quotes, and are passed
            /// to the wrapper unchanged.
            /// </summary>
            internal string lac;
            internal string ci;
        }

        /// <summary>
        /// store output from ParseCpbrT
        /// </summary>
        private class CpbrTStr
        {
            /// <summary>
            /// Filled from "+CPBR: (first-last),a,b"; the minus sign is a separator, so the range
            /// splits into two numbers.
            /// </summary>
            internal int startIdx;
            internal int endIdx;
            /// <summary>
            /// By SplitCpbrT's field order, nameLength takes the first value after the range and
            /// numberLength the second.
            /// </summary>
            internal int nameLength;
            internal int numberLength;
        }
        #endregion
        #endregion

        #region sets and gets

        /// <summary>
        /// Retrieves the network operator using AT interface; @n
        /// if location source has changed, CREG mode will be recalculated @n
        /// and send to modem via AT interface
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool SetLocationSource(out CregDStr valOut)
        {
            // Queries AT+COPS?. If an operator is selected and its access technology differs from
            // currentAct, the old registration report is disabled, the matching one is enabled
            // with 2, and it is read back with "?" to get the cell.
            CopsDStr cops = new CopsDStr();
            valOut = null;

            List<string> outList;
            AtSerCom.SwitchStatus sts = AtSerCom.SendSerial("AT+COPS?", out outList);
            if (sts != AtSerCom.SwitchStatus.Success
                || outList.Count == 0
                || !SplitCopsD(outList[0], ref cops))
            {
                JalnetiaLogger.Log(TraceLevel.Warning, "AtC SetLocationSource failed");
                return false;
            }

            // Without a selected operator there is no access technology to follow, so nothing is
            // changed.
            if (!cops.isOperatorSelected)
            {
                return false;
            }

            // When the technology is unchanged, the poll ends here without sending any
            // registration command; cell changes then arrive as unsolicited lines.
            if (cops.act == currentAct)
            {
                return false;
            }

            // currentAct is reset to none only if disabling the old report succeeded.
            string cregCmd = GetCregCmd(currentAct);
            if (!string.IsNullOrEmpty(cregCmd))
            {
                sts = AtSerCom.SendSerial(cregCmd + "=0", out outList);
                if (sts == AtSerCom.SwitchStatus.Success)
                {
                    currentAct = AtCmdThread.AcT.none;
                }
            }

            cregCmd = GetCregCmd(cops.act);
            if (!string.IsNullOrEmpty(cregCmd))
            {
                // enable the right one
                sts = AtSerCom.SendSerial(cregCmd + "=2", out outList);
                // currentAct changes only if enabling succeeded, so a failed enable is tried again
                // at the next poll because the technologies still differ.
                if (sts == AtSerCom.SwitchStatus.Success)
                {
                    currentAct = cops.act;
                }
            }

            // With n=2 the reply has the form "+CxREG: 2,<stat>,<lac>,<ci>", which SplitCregD
            // parses.
            sts = AtSerCom.SendSerial(cregCmd + "?", out outList);
            if (sts != AtSerCom.SwitchStatus.Success)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SetLocationSource? failed");
                return false;
            }

            // there has to be only one line, check
            if (outList.Count == 0 || !SplitCregD(outList[0], out valOut))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC invalid location data returned");
                return false;
            }

            // Returns true with a non-null valOut whose isLacCellValid is false; the wrapper is
            // not touched in this case.
            if (!valOut.isLacCellValid)
            {
                JalnetiaLogger.Log(TraceLevel.Verbose, "AtC Location: no data available");
                return true;
            }

            JalnetiaLogger.Log(TraceLevel.Verbose, "AtC Location: LAC={0}, CellId={1}", valOut.lac, valOut.ci);
            // The event follows only a change reported by the wrapper, as in
            // HandleUnsolicitedMessages.
            if (AtCmdWrapper.SetNetRegistrationData(valOut.isLacCellValid, valOut.lac, valOut.ci))
            {
                DelegateHandler.AsyncInvoke(OnNetRegistrationDataChanged, AtCmdWrapper.NetworkRegistrationData);
            }

            return true;
        }

        /// <summary>
        /// return either AT+CREG, AT+CEREG, AT+CGREG (or GSMCompat);
        /// empty string for none;
        /// "UnknownAct" followed by the value for any other act
        /// </summary>
        private static string GetCregCmd(AcT act)
        {
            // Maps the GSM group to AT+CGREG, the UTRAN group to AT+CREG and EUTRAN to AT+CEREG.
            // Example: a +COPS act of 7 gives AT+CEREG, and an unnamed value such as 9 gives
            // "UnknownAct9", because an undefined enum value prints as its number.
            AcT nct = act;
            switch (nct)
            {
            case AcT.GSM:
            case AcT.GSMCompact:
            case AcT.EGPRS:
                return "AT+CGREG";
            case AcT.UTRAN:
            case AcT.HSDPA:
            case AcT.HSUPA:
            case AcT.HSPA:
                return "AT+CREG";
            case AcT.EUTRAN:
                return "AT+CEREG";
            case AcT.none:
                return string.Empty;
            default:
                return "UnknownAct" + act;
            }
        }

        /// <summary>
        /// Sends a USSD request; the response is reported by OnSendUssdCommand
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool SendUssd(string message)
        {
            // Any partly assembled reply from an earlier request is discarded before the new
            // request is sent.
            ResetUssd();

            // supportUssd is decided during initialisation; with it false no AT+CUSD is sent, and
            // ProcessAtCmd reports the failure with an empty message.
            if (!supportUssd)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC USSD not supported");
                return false;
            }

            // The request is quoted with its delimiters removed; the trailing 15 is the <dcs>
            // field of +CUSD.
            string ussdCmd = "AT+CUSD=1,\"" + RemoveAtDelimiters(message) + "\",15";

            List<string> outList;
            AtSerCom.SwitchStatus sts = AtSerCom.SendSerial(ussdCmd, out outList);
            if (sts != AtSerCom.SwitchStatus.Success)
            {
                // On a Galvorio modem where ^USSDMODE=0 fails, sts stays failed and execution falls
                // through to the outList checks below.
                if (mfr == MbnHelper.Manufacturer.Galvorio)
                {
                    sts = AtSerCom.SendSerial("AT^USSDMODE=0", out outList);
                    if (sts == AtSerCom.SwitchStatus.Success)
                    {
                        sts = AtSerCom.SendSerial(ussdCmd, out outList);
                        if (sts != AtSerCom.SwitchStatus.Success)
                        {
                            JalnetiaLogger.Log(TraceLevel.Error, "AtC send CUSD failed at 2nd attempt (Galvorio)");
                            return false;
                        }
                    }
                }
                else
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "AtC send CUSD failed");
                    return false;
                }
            }

            // the response may arrive later as unsolicited message
            if (outList.Count == 0)
            {
                // An empty reply still counts as success, because the answer can arrive later as
                // an unsolicited +CUSD.
                return true;
            }

            CusdDStr valOut;
            // The first reply line is parsed like an unsolicited one; if it starts a multi-line
            // message, the rest is collected by HandleUnsolicitedMessages.
            if (!SplitUCusdD(outList[0], out valOut))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC invalid USSD message");
                return false;
            }

            // the rest of the message arrives later as unsolicited lines
            if (valOut == null)
            {
                return true;
            }

            // The message passed on is everything after "+CUSD: ", trimmed. Example: '+CUSD:
            // 0,"Hello",15' yields '0,"Hello",15', with status and dcs included.
            JalnetiaLogger.Log(TraceLevel.Info, "AtC SendUSSD: JALNETIA OUT: {0}", valOut.message);

            JalnetiaRequestResult requestResult = new JalnetiaRequestResult();
            requestResult.Error = JalnetiaError.None;

            DelegateHandler.AsyncInvoke(OnSendUssdCommand, valOut.message, requestResult);
            return true;
        }

        /// <summary>
        /// removes the characters that would end a quoted parameter or the AT command line
        /// </summary>
        private static string RemoveAtDelimiters(string value)
        {
            // null and empty values are returned as they are.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Example: '*100#"' followed by CR becomes *100#.
            return value.Replace("\"", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
        }

        /// <summary>
        /// Sets the bearer preference with the device specific AT command and verifies it
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool SetBearerPref(AtCmdWrapper.BearerPref bearerPref)
        {
            // The set command, the query command and the reply tag all come from the
            // deviceBehaviour object, so this method does not depend on the model.
            AtSerCom.SwitchStatus sts = AtSerCom.SwitchStatus.Success;
            List<string> outList = new List<string>();

            string prefCmd = bearerPref.deviceBehaviour.SetBearerPrefString(bearerPref.pref);
            sts = AtSerCom.SendSerial(prefCmd, out outList);
            if (sts != AtSerCom.SwitchStatus.Success)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC Set Bearer Pref failed");
                return false;
            }

            // An empty reply is taken as success without checking it with a query.
            if (outList.Count == 0)
            {
                return true;
            }

            // isOk is true when any token of the first reply line is exactly OK.
            bool isOk = ParseOkOrError(outList[0]);
            bool succeeded = false;
            // prefValue is the first parameter after '='. Example: 'AT^SYSCFGEX="0302",3fffffff'
            // gives 0302. Without '=', IndexOf returns -1, so the whole command is split instead.
            string[] prefItems = prefCmd.Substring(prefCmd.IndexOf('=') + 1).Split(new char[] { ' ', ',', '"' }, StringSplitOptions.RemoveEmptyEntries);
            string prefValue = prefItems.Length > 0 ? prefItems[0] : string.Empty;

            // Success requires either the query's first value to equal the first parameter of the
            // set command, or an "OK" reply together with a failed or empty query.
            sts = AtSerCom.SendSerial(bearerPref.deviceBehaviour.GetBearerPrefString, out outList);
            if (sts != AtSerCom.SwitchStatus.Success || outList.Count == 0)
            {
                if (isOk)
                {
                    succeeded = true;
                }
            }

            // The query's first line is split, its leading tag is stripped when it contains
            // AtString, and the first remaining value must equal prefValue exactly.
            if (outList.Count > 0 && SplitReplyCompareFirstLine(outList[0], prefValue, bearerPref.deviceBehaviour.AtString))
            {
                succeeded = true;
            }

            JalnetiaLogger.Log(TraceLevel.Info, "AtC SetBearerPref" + (succeeded ? "succeeded" : "failed"));
            return succeeded;
        }

        /// <summary>
        /// Sets the bearer preference of Galvorio modules with AT^SYSCFGEX and verifies it
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool SetGalvorioBearerPref(AtCmdWrapper.BearerPref bearerPref)
        {
            // Maps each preference to an acquisition order string: 01, 02 and 03 each stand for
            // one technology, 0302 for two, and the Preferred values are built by
            // Jalnetia2GalvorioPreferredString.
            AtSerCom.SwitchStatus sts = AtSerCom.SwitchStatus.Success;
            List<string> outList = new List<string>();
            string acqOrder = string.Empty;

            switch (bearerPref.pref)
            {
            case JalnetiaRadioAccessPreference.G3Only:
                acqOrder = "02";
                break;
            case JalnetiaRadioAccessPreference.G4G3Only:
                acqOrder = "0302";
                break;
            case JalnetiaRadioAccessPreference.G4Only:
                acqOrder = "03";
                break;
            case JalnetiaRadioAccessPreference.GprsOnly:
                acqOrder = "01";
                break;
            case JalnetiaRadioAccessPreference.G3Preferred:
                acqOrder = Jalnetia2GalvorioPreferredString(JalnetiaRadioAccessPreference.G3Preferred);
                break;
            case JalnetiaRadioAccessPreference.G4Preferred:
                acqOrder = Jalnetia2GalvorioPreferredString(JalnetiaRadioAccessPreference.G4Preferred);
                break;
            case JalnetiaRadioAccessPreference.GprsPreferred:
                acqOrder = Jalnetia2GalvorioPreferredString(JalnetiaRadioAccessPreference.GprsPreferred);
                break;
            default:
                JalnetiaLogger.Log(TraceLevel.Info, "Invalid bearer pref in AtCmdThread: return");
                return false;
            }

            // Only the quoted order changes between requests; the other AT^SYSCFGEX fields are
            // sent as fixed values.
            sts = AtSerCom.SendSerial("AT^SYSCFGEX=\"" + acqOrder + "\",3fffffff,2,4,7fffffffffffffff,,", out outList);
            if (sts != AtSerCom.SwitchStatus.Success)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC Set Bearer Pref failed");
                return false;
            }

            if (outList.Count == 0)
            {
                return true;
            }

            bool isOk = ParseOkOrError(outList[0]);
            bool succeeded = false;

            sts = AtSerCom.SendSerial("AT^SYSCFGEX?", out outList);
            if (sts != AtSerCom.SwitchStatus.Success || outList.Count == 0)
            {
                if (isOk)
                {
                    succeeded = true;
                }
            }

            // The tag SYSCFG matches the reply prefix ^SYSCFGEX: because StripAtString compares
            // with Contains.
            if (outList.Count > 0 && SplitReplyCompareFirstLine(outList[0], acqOrder, "SYSCFG"))
            {
                succeeded = true;
            }

            if (!succeeded)
            {
                JalnetiaLogger.Log(TraceLevel.Warning, "AtC SetGalvorioBearerPref failed");
                return false;
            }

            JalnetiaLogger.Log(TraceLevel.Info, "AtC SetGalvorioBearerPref succeeded");
            return true;
        }

        /// <summary>
        /// Builds the Galvorio acquisition order out of the supported technologies with the preferred one first
        /// </summary>
        private static string Jalnetia2GalvorioPreferredString(JalnetiaRadioAccessPreference jalnetiaPref)
        {
            string acqOrder = string.Empty;
            List<string> technologies = new List<string>();

            // Any value other than the three Preferred values is logged and returns an empty
            // order.
            if (jalnetiaPref != JalnetiaRadioAccessPreference.G3Preferred
                && jalnetiaPref != JalnetiaRadioAccessPreference.G4Preferred
                && jalnetiaPref != JalnetiaRadioAccessPreference.GprsPreferred)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "Jalnetia2GalvorioPreferredString: can't convert {0}", jalnetiaPref.ToString());
                return acqOrder;
            }

            // Technologies are listed in the order LTE, UMTS, GSM, keeping only those present in
            // SupportedPrefs. Example: all supported with GprsPreferred gives "010302".
            if (((int)AtCmdWrapper.SupportedPrefs & (int)JalnetiaRadioAccessPreference.G4Preferred) == (int)JalnetiaRadioAccessPreference.G4Preferred)
            {
                technologies.Add("03");
            }

            if (((int)AtCmdWrapper.SupportedPrefs & (int)JalnetiaRadioAccessPreference.G3Preferred) == (int)JalnetiaRadioAccessPreference.G3Preferred)
            {
                technologies.Add("02");
            }

            if (((int)AtCmdWrapper.SupportedPrefs & (int)JalnetiaRadioAccessPreference.GprsPreferred) == (int)JalnetiaRadioAccessPreference.GprsPreferred)
            {
                technologies.Add("01");
            }

            JalnetiaLogger.Log(TraceLevel.Info, "Supported technologies list(Hw format):{0}", technologies.ToString());

            // G4Preferred needs no reordering because LTE is already first when supported.
            if (jalnetiaPref == JalnetiaRadioAccessPreference.G3Preferred)
            {
                // G3Preferred moves 02 to the front only if it is present and not already first.
                // Example: all supported gives 020301; with only LTE and GSM supported the order
                // stays 0301.
                if (technologies.Contains("02") && technologies.IndexOf("02") != 0)
                {
                    technologies.Remove("02");
                    technologies.Insert(0, "02");
                }
            }
            else if (jalnetiaPref == JalnetiaRadioAccessPreference.GprsPreferred && technologies.Contains("01"))
            {
                technologies.Remove("01");
                technologies.Insert(0, "01");
            }

            foreach (string technology in technologies)
            {
                acqOrder += technology;
            }

            JalnetiaLogger.Log(TraceLevel.Info, "Galvorio preference string is {0}", acqOrder);
            return acqOrder;
        }

        /// <summary>
        /// Sets the bearer preference of Sierra modules with AT!SELRAT and verifies it
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool SetSierraBearerPref(AtCmdWrapper.BearerPref bearerPref)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "AtCmdThread.SetSierraBearerPref");

            AtSerCom.SwitchStatus sts = AtSerCom.SwitchStatus.Success;
            List<string> outList = new List<string>();
            string rat = string.Empty;

            // The codes sent with AT!SELRAT are fixed per preference; G4G3Only and any unlisted
            // value return false without sending anything.
            switch (bearerPref.pref)
            {
            case JalnetiaRadioAccessPreference.G3Only:
                rat = "01";
                break;
            case JalnetiaRadioAccessPreference.G3Preferred:
                rat = "03";
                break;
            case JalnetiaRadioAccessPreference.G4Only:
                rat = "06";
                break;
            case JalnetiaRadioAccessPreference.G4Preferred:
                rat = "07";
                break;
            case JalnetiaRadioAccessPreference.GprsOnly:
                rat = "02";
                break;
            case JalnetiaRadioAccessPreference.GprsPreferred:
                rat = "04";
                break;
            case JalnetiaRadioAccessPreference.Automatic:
                rat = "00";
                break;
            default:
                JalnetiaLogger.Log(TraceLevel.Info, "Invalid bearer pref in AtCmdThread: return");
                return false;
            }

            sts = AtSerCom.SendSerial("AT!SELRAT=" + rat, out outList);
            if (sts != AtSerCom.SwitchStatus.Success)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SetSierraBearerPref failed");
                return false;
            }

            // As in SetBearerPref, an empty reply counts as success without a query.
            if (outList.Count == 0)
            {
                return true;
            }

            bool isOk = ParseOkOrError(outList[0]);
            bool succeeded = false;

            sts = AtSerCom.SendSerial("AT!SELRAT?", out outList);
            if (sts != AtSerCom.SwitchStatus.Success || outList.Count == 0)
            {
                if (isOk)
                {
                    succeeded = true;
                }
            }

            // The tag SELRAT matches the !SELRAT: prefix of the reply, and the first value must
            // equal the code that was sent.
            if (outList.Count > 0 && SplitReplyCompareFirstLine(outList[0], rat, "SELRAT"))
            {
                succeeded = true;
            }

            if (!succeeded)
            {
                JalnetiaLogger.Log(TraceLevel.Warning, "AtC SetSierraBearerPref failed");
                return false;
            }

            JalnetiaLogger.Log(TraceLevel.Info, "AtC SetSierraBearerPref succeeded");
            return true;
        }

        /// <summary>
        /// Sets the bearer preference of Ericsson modules with AT+CFUN and verifies it
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool SetEricssonBearerPref(AtCmdWrapper.BearerPref bearerPref)
        {
            // Sends AT+CFUN with 6, 5 or 1 for G3Only, GprsOnly or Automatic; other preferences,
            // apart from G4Only, return false before anything is sent.
            AtSerCom.SwitchStatus sts = AtSerCom.SwitchStatus.Success;
            List<string> outList = new List<string>();
            string fun = string.Empty;

            switch (bearerPref.pref)
            {
            case JalnetiaRadioAccessPreference.G3Only:
                fun = "6";
                break;
            // G4Only is logged as invalid but not returned, so "AT+CFUN=" is sent with no value.
            case JalnetiaRadioAccessPreference.G4Only:
                JalnetiaLogger.Log(TraceLevel.Info, "Invalid bearer pref in AtCmdThread: return");
                break;
            case JalnetiaRadioAccessPreference.GprsOnly:
                fun = "5";
                break;
            case JalnetiaRadioAccessPreference.Automatic:
                fun = "1";
                break;
            default:
                JalnetiaLogger.Log(TraceLevel.Info, "Invalid bearer pref in AtCmdThread: return");
                return false;
            }

            sts = AtSerCom.SendSerial("AT+CFUN=" + fun, out outList);
            if (sts != AtSerCom.SwitchStatus.Success)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SetEricssonBearerPref failed");
                return false;
            }

            // Unlike the other setters, an empty reply does not return success at once: isOk is
            // false, so success then depends only on the AT+CFUN? comparison.
            bool isOk = outList.Count > 0 && ParseOkOrError(outList[0]);
            bool succeeded = false;

            sts = AtSerCom.SendSerial("AT+CFUN?", out outList);
            if (sts != AtSerCom.SwitchStatus.Success || outList.Count == 0)
            {
                if (isOk)
                {
                    succeeded = true;
                }
            }

            if (outList.Count > 0 && SplitReplyCompareFirstLine(outList[0], fun, "CFUN"))
            {
                succeeded = true;
            }

            if (!succeeded)
            {
                JalnetiaLogger.Log(TraceLevel.Warning, "AtC SetEricssonBearerPref failed");
                return false;
            }

            JalnetiaLogger.Log(TraceLevel.Info, "AtC SetEricssonBearerPref succeeded");
            return true;
        }

        /// <summary>
        /// Queries the bearer preference with the device specific AT command and stores it in AtCmdWrapper.LastPref
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool GetBearerPref(AtCmdWrapper.BearerPref pref)
        {
            // The logs record whether deviceBehaviour is set; if it is null, the next access
            // throws, and ProcessAtCmd's outer catch then ends the loop and closes the port.
            JalnetiaLogger.Log(TraceLevel.Info, "AtCmdThread.GetBearerPref():pref.deviceBehaviour=" + (pref.deviceBehaviour == null ? "NULL" : "NOT NULL"));
            JalnetiaLogger.Log(TraceLevel.Info, "AtCmdThread.GetBearerPref():pref.pref=" + pref.pref.ToString());

            AtSerCom.SwitchStatus sts = AtSerCom.SwitchStatus.Success;
            List<string> outList = new List<string>();

            string prefCmd = pref.deviceBehaviour.GetBearerPrefString;
            sts = AtSerCom.SendSerial(prefCmd, out outList);
            JalnetiaLogger.Log(TraceLevel.Info, "number lines={0};SwitchStatus={1}", outList.Count.ToString(), sts.ToString());

            // A failed or empty query stores Unknown in LastPref before returning false, so the
            // event in ProcessAtCmd carries Unknown.
            if (sts != AtSerCom.SwitchStatus.Success || outList.Count == 0)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC Get Bearer Pref failed");
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Unknown;
                return false;
            }

            JalnetiaLogger.Log(TraceLevel.Info, "log 5");
            string[] items = outList[0].Split(new char[] { ' ', ',', '"' }, StringSplitOptions.RemoveEmptyEntries);
            JalnetiaLogger.Log(TraceLevel.Info, "log 6");
            List<string> itemList = StripAtString(items, pref.deviceBehaviour.AtString);
            JalnetiaLogger.Log(TraceLevel.Info, "log 7");

            // If the reply held only the tag, nothing is converted and LastPref keeps its earlier
            // value, while the result is still true.
            if (itemList.Count != 0)
            {
                pref.deviceBehaviour.ConvertAndStoreAtPref(itemList);
            }

            return true;
        }

        /// <summary>
        /// Queries the bearer preference of ZTE modules with AT+ZSNT
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool GetZteBearerPref()
        {
            AtSerCom.SwitchStatus sts = AtSerCom.SwitchStatus.Success;
            List<string> outList = new List<string>();

            // Same pattern as GetBearerPref, with the AT+ZSNT query and the ZSNT tag fixed in the
            // code.
            sts = AtSerCom.SendSerial("AT+ZSNT?", out outList);
            if (sts != AtSerCom.SwitchStatus.Success || outList.Count == 0)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC Get Bearer Pref failed");
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Unknown;
                return false;
            }

            string[] items = outList[0].Split(new char[] { ' ', ',', '"' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> itemList = StripAtString(items, "ZSNT");
            if (itemList.Count != 0)
            {
                ConvertAndStoreZteAtPref(itemList);
            }

            return true;
        }

        /// <summary>
        /// converts the +ZSNT reply into AtCmdWrapper.LastPref
        /// </summary>
        private static void ConvertAndStoreZteAtPref(List<string> itemList)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "Preference returned by +ZSNT:{0}", itemList.ToString());

            // Decides from the first value and, for 0 and 7, from the third. Example: "+ZSNT:
            // 0,0,2" strips to 0,0,2 and gives G3Preferred. A first value of 7 with a third of 0
            // or 3 gives G4G3Only.
            switch (itemList[0])
            {
            case "0":
                if (itemList.Count < 3)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Did not set AtCmdWrapper.LastPref");
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Unknown;
                    return;
                }

                if (itemList[2] == "0")
                {
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Automatic;
                }
                else if (itemList[2] == "1")
                {
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.GprsPreferred;
                }
                else if (itemList[2] == "2")
                {
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G3Preferred;
                }
                else if (itemList[2] == "3")
                {
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G4Preferred;
                }

                // A third value outside 0..3 falls out of the chain above without assigning
                // anything, so LastPref keeps its previous value.
                break;

            case "1":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.GprsOnly;
                break;

            case "2":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G3Only;
                break;

            case "6":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G4Only;
                break;

            case "7":
                if (itemList.Count < 3)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Did not get AtCmdWrapper.LastPref");
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Unknown;
                    return;
                }

                if (itemList[2] == "2")
                {
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G3Preferred;
                }
                else if (itemList[2] == "0" || itemList[2] == "3")
                {
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G4G3Only;
                }

                // A third value of 1, or one outside 0..3, leaves LastPref unchanged, just as in
                // the case for 0.
                break;

            default:
                JalnetiaLogger.Log(TraceLevel.Info, "Did not get AtCmdWrapper.LastPref");
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Unknown;
                break;
            }
        }

        /// <summary>
        /// Queries the bearer preference of Galvorio modules with AT^SYSCFGEX
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool GetGalvorioBearerPref()
        {
            AtSerCom.SwitchStatus sts = AtSerCom.SwitchStatus.Success;
            List<string> outList = new List<string>();

            sts = AtSerCom.SendSerial("AT^SYSCFGEX?", out outList);
            if (sts != AtSerCom.SwitchStatus.Success || outList.Count == 0)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC Get Bearer Pref failed");
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Unknown;
                return false;
            }

            JalnetiaLogger.Log(TraceLevel.Error, "AtC Get Bearer Pref didn't fail...");
            string[] items = outList[0].Split(new char[] { ' ', ',', '"' }, StringSplitOptions.RemoveEmptyEntries);
            JalnetiaLogger.Log(TraceLevel.Error, "AtC Got items");

            // After the tag is stripped, the first value is the acquisition order. Example:
            // '^SYSCFGEX: "0302",...' gives 0302, which maps to G4G3Only.
            if (items.Length != 0)
            {
                List<string> itemList = StripAtString(items, "SYSCFGEX");
                if (itemList.Count != 0)
                {
                    ConvertAndStoreGalvorioAtPref(itemList[0]);
                }
            }

            return true;
        }

        /// <summary>
        /// converts the Galvorio acquisition order into AtCmdWrapper.LastPref
        /// </summary>
        private static void ConvertAndStoreGalvorioAtPref(string atPref)
        {
            bool converted = false;
            JalnetiaLogger.Log(TraceLevel.Error, "Start ConvertAndStoreHauweiAtPref");
            JalnetiaLogger.Log(TraceLevel.Info, "Preference returned by AT^SYSCFGEX={0}", atPref);

            // Exact orders are matched first; 0 and 00 both mean Automatic.
            switch (atPref)
            {
            case "00":
            case "0":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Automatic;
                converted = true;
                break;
            case "01":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.GprsOnly;
                converted = true;
                break;
            case "02":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G3Only;
                converted = true;
                break;
            case "03":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G4Only;
                converted = true;
                break;
            case "0302":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G4G3Only;
                converted = true;
                break;
            }

            if (!converted)
            {
                // Orders not matched exactly are read by their first technology. Example: "0201"
                // gives G3Preferred.
                if (atPref.StartsWith("01", StringComparison.Ordinal))
                {
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.GprsPreferred;
                    converted = true;
                }
                else if (atPref.StartsWith("02", StringComparison.Ordinal))
                {
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G3Preferred;
                    converted = true;
                }
                else if (atPref.StartsWith("03", StringComparison.Ordinal))
                {
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G4Preferred;
                    converted = true;
                }
            }

            // Orders that match nothing, including an empty one, become Unknown. Example: 99 is
            // neither an exact match nor does it start with 01, 02 or 03.
            if (!converted)
            {
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Unknown;
                JalnetiaLogger.Log(TraceLevel.Info, "Did not set AtCmdWrapper.LastPref");
            }
        }

        /// <summary>
        /// Queries the bearer preference of Sierra modules with AT!SELRAT
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool GetSierraBearerPref()
        {
            AtSerCom.SwitchStatus sts = AtSerCom.SwitchStatus.Success;
            List<string> outList = new List<string>();

            sts = AtSerCom.SendSerial("AT!SELRAT?", out outList);
            if (sts != AtSerCom.SwitchStatus.Success || outList.Count == 0)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC Get Bearer Pref failed");
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Unknown;
                return false;
            }

            string[] items = outList[0].Split(new char[] { ' ', ',', '"' }, StringSplitOptions.RemoveEmptyEntries);
            // The first value after the SELRAT tag is the RAT code that
            // ConvertAndStoreSierraAtPref maps.
            List<string> itemList = StripAtString(items, "SELRAT");
            if (itemList.Count != 0)
            {
                ConvertAndStoreSierraAtPref(itemList[0]);
            }

            return true;
        }

        /// <summary>
        /// converts the AT!SELRAT reply into AtCmdWrapper.LastPref
        /// </summary>
        private static void ConvertAndStoreSierraAtPref(string atPref)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "Preference returned by AT!SELRAT={0}", atPref);

            // Several SELRAT values map back to Automatic, so a value set as "03" (G3Preferred)
            // reads back as Automatic.
            switch (atPref)
            {
            // Both the one-digit and the two-digit forms of zero are accepted as Automatic.
            case "0":
            case "00":
            case "03":
            case "04":
            case "07":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Automatic;
                break;
            case "01":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G3Only;
                break;
            case "02":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.GprsOnly;
                break;
            case "06":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G4Only;
                break;
            default:
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Unknown;
                JalnetiaLogger.Log(TraceLevel.Info, "Did not get AtCmdWrapper.LastPref");
                break;
            }
        }

        /// <summary>
        /// Queries the bearer preference of Ericsson modules with AT+CFUN
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool GetEricssonBearerPref()
        {
            AtSerCom.SwitchStatus sts = AtSerCom.SwitchStatus.Success;
            List<string> outList = new List<string>();

            sts = AtSerCom.SendSerial("AT+CFUN?", out outList);
            if (sts != AtSerCom.SwitchStatus.Success || outList.Count == 0)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC Get Bearer Pref failed");
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Unknown;
                return false;
            }

            string[] items = outList[0].Split(new char[] { ' ', ',', '"' }, StringSplitOptions.RemoveEmptyEntries);
            // The first value after the CFUN tag is the functionality level that
            // ConvertAndStoreEricssonAtPref maps.
            List<string> itemList = StripAtString(items, "CFUN");
            if (itemList.Count != 0)
            {
                ConvertAndStoreEricssonAtPref(itemList[0]);
            }

            return true;
        }

        /// <summary>
        /// converts the AT+CFUN reply into AtCmdWrapper.LastPref
        /// </summary>
        private static void ConvertAndStoreEricssonAtPref(string atPref)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "Preference returned by AT+CFUN is {0}", atPref);

            // Only 1, 5 and 6 are mapped; any other level, such as 4, is stored as Unknown.
            switch (atPref)
            {
            case "1":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Automatic;
                return;
            case "5":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.GprsOnly;
                return;
            case "6":
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G3Only;
                return;
            }

            AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Unknown;
            JalnetiaLogger.Log(TraceLevel.Info, "Did not set AtCmdWrapper.LastPref");
        }

        /// <summary>
        /// Sends an AT command as it is
        /// </summary>
        /// <returns>true if successful</returns>
        private static bool SendAtCommand(string command)
        {
            List<string> outList;
            // The command is sent exactly as given; the reply lines are discarded and only the
            // status decides the result.
            AtSerCom.SwitchStatus sts = AtSerCom.SendSerial(command, out outList);
            if (sts != AtSerCom.SwitchStatus.Success)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SendAtCommand failed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Switches the character set to UCS2
        /// </summary>
        /// <param name="needUnicodeNumber">true if the modem expects numbers in unicode hex, too</param>
        /// <returns>true if successful</returns>
        private static bool SetCscsUnicode(out bool needUnicodeNumber)
        {
            // needUnicodeNumber is false on every failure path. The supported list is read after
            // the switch: if its first line contains the hex-encoded marker, the modem hex-encodes
            // even that reply, so numbers are treated as hex too. Otherwise a plain UCS2 entry is
            // required.
            needUnicodeNumber = false;

            List<string> outList;
            AtSerCom.SwitchStatus sts = AtSerCom.SendSerial("AT+CSCS=\"UCS2\"", out outList);
            if (sts != AtSerCom.SwitchStatus.Success)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC AT+CSCS=\"UCS2\" failed");
                return false;
            }

            sts = AtSerCom.SendSerial("AT+CSCS=?", out outList);
            if (sts != AtSerCom.SwitchStatus.Success || outList.Count == 0)
            {
                return false;
            }

            if (outList[0].Contains("0055004300530032"))
            {
                needUnicodeNumber = true;
                return true;
            }

            if (!outList[0].Contains("UCS2"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Switches the character set back to IRA
        /// </summary>
        /// <param name="needUnicode">true if the command may have to be sent in unicode hex</param>
        /// <returns>true if successful</returns>
        private static bool SetCscsAscii(bool needUnicode)
        {
            // The plain IRA request is tried first. Only if it fails and needUnicode is set is the
            // charset name resent as hex digits, for a modem that reads string parameters as hex
            // while UCS2 is active.
            List<string> outList;
            AtSerCom.SwitchStatus sts = AtSerCom.SendSerial("AT+CSCS=\"IRA\"", out outList);
            if (sts != AtSerCom.SwitchStatus.Success)
            {
                if (needUnicode)
                {
                    sts = AtSerCom.SendSerial("AT+CSCS=\"004900520041\"", out outList);
                }
            }

            if (sts != AtSerCom.SwitchStatus.Success)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC AT+CSCS=\"IRA\" failed");
                return false;
            }

            // Success requires the current-charset query to show IRA in its first line, not just
            // an accepted set command.
            sts = AtSerCom.SendSerial("AT+CSCS?", out outList);
            if (sts != AtSerCom.SwitchStatus.Success || outList.Count == 0)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC AT+CSCS? failed");
                return false;
            }

            if (!outList[0].Contains("IRA"))
            {
                return false;
            }

            return true;
        }

        // for SplitCopsD, SplitCpbsT and SplitCpbrT 
        private static readonly char[] splitComma = new char[] { ',' };
        /// <summary>
        /// Keeps quotes: HandleUnsolicitedMessages only needs the prefix token, and SplitCpbrD
        /// trims the quotes from each field itself.
        /// </summary>
        private static readonly char[] splitSpaceComma = new char[] { ' ', ',' };
        /// <summary>
        /// Used for solicited storage replies and for registration replies, where the quotes around
        /// values must disappear.
        /// </summary>
        private static readonly char[] splitSpaceCommaQuotes = new char[] { ' ', ',', '"' };
        /// <summary>
        /// Brackets are separators too, so a parenthesised list of memories splits into bare names.
        /// </summary>
        private static readonly char[] splitSpaceCommaBracketsQuotes = new char[] { ' ', ',', '(', ')', '"' };
        /// <summary>
        /// The minus sign is a separator, so the index range "(1-250)" becomes the two numbers 1
        /// and 250.
        /// </summary>
        private static readonly char[] splitSpaceCommaBracketsMinus = new char[] { ' ', ',', '(', '-', ')' };

        /// <summary>
        /// Split "+COPS: %d" data; for format provided by "?"
        /// </summary>
        /// <param name="ptxt">"+COPS: %d[,<format>,<oper>[,<Act>]]</param>
        /// <param name="item">number</param>
        /// <returns>true if successful</returns>
        private static bool SplitCopsD(string lineInp, ref CopsDStr valRef)
        {
            // Splitting on commas only keeps operator names that contain spaces in one piece.
            // Example: '+COPS: 0,0,"Op Name",7' gives mode 0, format 0, oper with its quotes kept,
            // and act 7, and sets isOperatorSelected.
            string[] items = lineInp.Trim().Split(splitComma, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 0 || !items[0].StartsWith("+COPS:", StringComparison.Ordinal))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCopsD; unexpected line <{0}>", lineInp);
                return false;
            }

            // <mode>
            if (items[0].Length < 8 || !int.TryParse(items[0].Substring(7), out valRef.mode))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCopsD; unexpected <mode> <{0}>", lineInp);
                return false;
            }

            // <format>
            if (items.Length <= 1 || !int.TryParse(items[1], out valRef.format))
            {
                // o.k. if output format omitted
                return true;
            }

            // <oper>
            if (items.Length <= 2)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCopsD; unexpected <oper> <{0}>", lineInp);
                return false;
            }

            valRef.oper = items[2];

            //  <Act>
            int valInt;
            // Once a format is present, both oper and act are required; a reply without act fails
            // and isOperatorSelected stays false.
            if (items.Length <= 3 || !int.TryParse(items[3], out valInt))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCopsD; unexpected <act> <{0}>", lineInp);
                return false;
            }

            valRef.act = (AcT)valInt;

            // success
            valRef.isOperatorSelected = true;
            return true;
        }

        /// <summary>
        /// Split "+CPBS: (%s)" data; for format "+CPBS=?"
        /// </summary>
        /// <param name="ptxt">"+CPBS: (%s)"</param>
        /// <param name="item">string</param>
        /// <returns>true if successful</returns>
        private static bool SplitCpbsT(string lineInp, out List<CpbsStr> valOuts)
        {
            List<CpbsStr> mslValOut = new List<CpbsStr>();
            valOuts = null;

            // Example: '+CPBS: ("SM","ME")' splits into +CPBS:, SM and ME, giving two entries with
            // zero counts.
            string[] items = lineInp.Split(splitSpaceCommaBracketsQuotes, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 0 || items[0] != "+CPBS:")
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbsT; unexpected line <{0}>", lineInp);
                return false;
            }

            for (int i = 1; i < items.Length; ++i)
            {
                CpbsStr p = new CpbsStr();
                p.storage = items[i];
                mslValOut.Add(p);
            }

            valOuts = mslValOut;
            return true;
        }

        /// <summary>
        /// Split "+CPBS: %s,%d,%d" data; for format "+CPBS?"
        /// </summary>
        /// <param name="ptxt">"+CPBS: %s,%d,%d"</param>
        /// <param name="item">string</param>
        /// <returns>true if successful</returns>
        private static bool SplitCpbsD(string lineInp, ref CpbsStr valRef)
        {
            // Example: '+CPBS: "SM",12,250' gives used 12 and total 250, provided valRef.storage
            // is SM.
            string[] items = lineInp.Split(splitSpaceCommaQuotes, StringSplitOptions.RemoveEmptyEntries);

            if (items.Length == 0 || items[0] != "+CPBS:")
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbsD; unexpected line <{0}>", lineInp);
                return false;
            }

            if (items.Length <= 1 || items[1] != valRef.storage)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbsD; unexpected <storage> <{0}>", lineInp);
                return false;
            }

            if (items.Length <= 2 || !int.TryParse(items[2], out valRef.used))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbsD; unexpected <used> <{0}>", lineInp);
                return false;
            }

            if (items.Length <= 3 || !int.TryParse(items[3], out valRef.total))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbsD; unexpected <total> <{0}>", lineInp);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Split "+CREG %d" data
        /// </summary>
        /// <param name="ptxt">"+CREG %d"</param>
        /// <param name="item">number</param>
        /// <returns>true if successful</returns>
        private static bool SplitCregD(string lineInp, out CregDStr valOut)
        {
            // Only n=2 leads on to parsing stat, lac and ci. With any other n the method returns
            // true with just n set and isLacCellValid false.
            CregDStr s = new CregDStr();
            valOut = null;

            string[] items = lineInp.Split(splitSpaceCommaQuotes, StringSplitOptions.RemoveEmptyEntries);

            if (items.Length == 0 || (items[0] != "+CREG:" && items[0] != "+CGREG:" && items[0] != "+CEREG:"))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCregD; unexpected line <{0}>", lineInp);
                return false;
            }

            // <n> (?)
            if (items.Length <= 1 || !int.TryParse(items[1], out s.n))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCregD; unexpected <n> <{0}>", lineInp);
                return false;
            }

            // <stat>
            if (s.n == 2)
            {
                if (items.Length <= 2 || !int.TryParse(items[2], out s.stat))
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCregD; unexpected <stat> <{0}>", lineInp); 
                    return false;
                }

                // Example: '+CREG: 2,1,"00C3","A1B2"' gives stat 1, lac 00C3, ci A1B2, and marks
                // the cell valid. A stat other than 1 or 5 returns true without a cell.
                if (s.stat == 1 || s.stat == 5)
                {
                    // <lac>
                    if (items.Length <= 3)
                    {
                        JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCregD; unexpected <lac> <{0}>", lineInp);
                        return false;
                    }

                    s.lac = items[3];

                    // <ci>
                    if (items.Length <= 4)
                    {
                        JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCregD; unexpected <ci> <{0}>", lineInp);
                        return false;
                    }

                    s.ci = items[4];
                    s.isLacCellValid = true;
                }
            }

            valOut = s;
            return true;
        }

        /// <summary>
        /// Parses unsolicited registration lines, which carry no &lt;n&gt;, so stat is the first
        /// value. Example: '+CGREG: 5,"1A","2B"' gives a valid cell. A stat of 1 or 5 with lac or
        /// ci missing fails, and the handler then logs invalid data.
        /// </summary>
        private static bool SplitUCregD(string lineInp, out CregDStr valOut)
        {
            CregDStr parsed = new CregDStr();
            valOut = null;

            string[] items = lineInp.Split(splitSpaceCommaQuotes, StringSplitOptions.RemoveEmptyEntries);

            if (items.Length == 0 || (items[0] != "+CREG:" && items[0] != "+CGREG:" && items[0] != "+CEREG:"))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitUCregD; unexpected line <{0}>", lineInp);
                return false;
            }

            // <n> assumed 2

            // <stat>
            parsed.n = 2;
            if (items.Length <= 1 || !int.TryParse(items[1], out parsed.stat))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitUCregD; unexpected <stat> <{0}>", lineInp);
                return false;
            }

            if (parsed.stat == 1 || parsed.stat == 5)
            {
                // <lac>
                if (items.Length <= 2)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitUCregD; unexpected <lac> <{0}>", lineInp);
                    return false;
                }

                parsed.lac = items[2];

                // <ci>
                if (items.Length <= 3)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitUCregD; unexpected <ci> <{0}>", lineInp);
                    return false;
                }

                parsed.ci = items[3];

                parsed.isLacCellValid = true;
            }

            valOut = parsed;
            return true;
        }
        #endregion

        #region Split parameters

        /// <summary>
        /// Splits a reply into its items without the leading AT command
        /// </summary>
        private static List<string> StripAtString(string[] items, string atCom)
        {
            // Copies every item, then drops the first item only if it contains atCom; the
            // substring match lets SYSCFG strip ^SYSCFGEX:. A reply without the tag keeps all its
            // items.
            List<string> itemList = new List<string>();

            int i = 0;
            while (i < items.Length)
            {
                JalnetiaLogger.Log(TraceLevel.Info, "itemList.Add({0})", items[i]);
                itemList.Add(items[i++]);
            }

            if (itemList.Count != 0 && itemList[0].Contains(atCom))
            {
                itemList.Remove(itemList[0]);
            }

            return itemList;
        }

        /// <summary>
        /// Compares the first parameter of the reply with the expected preference
        /// </summary>
        /// <returns>true if equal</returns>
        private static bool SplitReplyCompareFirstLine(string lineInp, string atPref, string atCom)
        {
            // Example: '!SELRAT: 03' with tag SELRAT leaves 03, which must equal atPref exactly,
            // so 3 would not match 03.
            string[] items = lineInp.Split(new char[] { ' ', ',', '"' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> itemList = StripAtString(items, atCom);

            if (itemList.Count < 1 || itemList[0] != atPref)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Split "+CPBR %d,%d,%d,%d" data; for format "+CPBR=?"
        /// </summary>
        /// <param name="ptxt">"+CPBR: %d, ..."</param>
        /// <param name="item">string</param>
        /// <returns>true if successful</returns>
        private static bool SplitCpbrT(string lineInp, out CpbrTStr valOut)
        {
            CpbrTStr parsed = new CpbrTStr();
            valOut = null;

            // Example: "+CPBR: (1-250),40,16" gives startIdx 1, endIdx 250, nameLength 40 and
            // numberLength 16.
            string[] items = lineInp.Split(splitSpaceCommaBracketsMinus, StringSplitOptions.RemoveEmptyEntries);

            if (items.Length == 0 || items[0] != "+CPBR:")
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbrT; unexpected line <{0}>", lineInp);
                return false;
            }

            if (items.Length <= 1 || !int.TryParse(items[1], out parsed.startIdx))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbrT; unexpected <index-1> <{0}>", lineInp);
                return false;
            }

            if (items.Length <= 2 || !int.TryParse(items[2], out parsed.endIdx))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbrT; unexpected <index-2> <{0}>", lineInp);
                return false;
            }

            if (items.Length <= 3 || !int.TryParse(items[3], out parsed.nameLength))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbrT; unexpected <nlength> <{0}>", lineInp);
                return false;
            }

            if (items.Length <= 4 || !int.TryParse(items[4], out parsed.numberLength))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbrT; unexpected <tlength> <{0}>", lineInp);
                return false;
            }

            valOut = parsed;
            return true;
        }

        /// <summary>
        /// Split "+CPBR %d,%d,%d,%d" data; for format "+CPBR?"
        /// </summary>
        /// <param name="ptxt">"+CPBR: %d"</param>
        /// <param name="item">number</param>
        /// <returns>true if successful</returns>
        private static bool SplitCpbrD(string lineInp, bool expectUnicode, out JalnetiaPhonebookEntry valOut)
        {
            JalnetiaPhonebookEntry parsed = new JalnetiaPhonebookEntry();
            valOut = null;

            // The names are returned with quotation marks, strip them, too.
            string[] items = lineInp.Split(splitSpaceComma, StringSplitOptions.RemoveEmptyEntries);

            if (items.Length == 0 || items[0] != "+CPBR:")
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbrD; unexpected line <{0}>", lineInp);
                return false;
            }

            // <index>
            int val;
            // Example: '+CPBR: 3,"+4912",145,"0041"' gives index 3, number +4912 and name "A";
            // items[3], the type, is not read.
            if (items.Length <= 1 || !int.TryParse(items[1], out val))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbrD; unexpected <index> <{0}>", lineInp);
                return false;
            }

            parsed.Index = val;

            if (items.Length <= 2)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbrD; unexpected <number> <{0}>", lineInp);
                return false;
            }

            try
            {
                // NumUnicodeHex2Unicode decides from the digits whether the number is hex; a
                // non-hex digit inside what looks like hex raises MyDecodingException, and the
                // line is rejected.
                parsed.Phone = NumUnicodeHex2Unicode(items[2].Trim(new char[] { '"' }), expectUnicode);
            }
            catch (MyDecodingException)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbrD; unexpected <number> coding <{0}>", lineInp);
                return false;
            }

            // <type> skipped

            // <name>
            if (items.Length <= 4)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbrD; unexpected <name> <{0}>", lineInp);
                return false;
            }

            string val1 = items[4].Trim(new char[] { '"' });

            try
            {
                // Names are always decoded as hex; a non-hex character makes the line fail, and
                // ReadPhonebook then stops with false.
                parsed.Name = UnicodeHex2Unicode(val1);
            }
            catch (MyDecodingException)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitCpbrD; unexpected <name> coding <{0}>", lineInp);
                return false;
            }

            valOut = parsed;
            return true;
        }

        /// <summary>
        /// +CME, +CMS, No service, OK
        /// </summary>
        private static bool ParseOkOrError(string lineInp)
        {
            // true when any token is exactly OK. Example: "+CME ERROR: 3" has no OK token, so it
            // is logged and gives false.
            string[] items = lineInp.Split(new char[] { ' ', ',', '"' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string item in items)
            {
                if (item == "OK")
                {
                    return true;
                }
            }

            JalnetiaLogger.Log(TraceLevel.Error, "AtC ParseOkOrError: unexpected line <{0}>", lineInp);
            return false;
        }
        #endregion

        #region http://www.activexperts.com/activsocket/sdk/atcom/ussdresponse/ 
        /// <summary>
        /// true while a multi-line USSD reply is being assembled. SplitUCusdD sets it;
        /// SplitUCusdDCont clears it on completion or overflow, and ResetUssd clears it as well.
        /// </summary>
        private static bool ussdContinue = false;
        /// <summary>
        /// Holds the partial USSD text, with each line followed by Environment.NewLine, until the
        /// closing line arrives.
        /// </summary>
        private static string ussdMessage = string.Empty;

        /// <summary>
        /// store output from ParseCusdD
        /// </summary>
        private class CusdDStr
        {
            /// <summary>
            /// The raw text after "+CUSD: ", including the status code, quotes and dcs.
            /// </summary>
            internal string message;
        }

        /// <summary>
        /// clear global variables
        /// </summary>
        private static void ResetUssd()
        {
            // Called before each send and on each unsolicited +CUSD, so a new reply never
            // continues an old one.
            ussdContinue = false;
            ussdMessage = String.Empty;
        }

        /// <summary>
        /// Split decorated "+CUSD: <rsp>[,<str><dcs>]" from unsolicited response; @n
        /// if split was successful and if USSD message continuation pending update global member variables
        /// </summary>
        /// <param name="ptxt">"+CUSD: <state>[,<message><bytes>]"</param>
        /// <param name="item">decorated string</param>
        /// <returns>true if successful</returns>
        private static bool SplitUCusdD(string lineInp, out CusdDStr valOut)
        {
            // A complete reply returns true with valOut set. A reply whose closing '",' is missing
            // returns true with valOut null and opens a continuation. A reply without ',"', such
            // as "+CUSD: 2", returns false.
            valOut = null;

            string prefix = "+CUSD: ";
            if (!lineInp.StartsWith(prefix, StringComparison.Ordinal))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitUCusdD; unexpected line <{0}>", lineInp);
                return false;
            }

            string message = lineInp.Substring(prefix.Length).Trim();
            if (string.IsNullOrEmpty(message))
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitUCusdD; no msg in <{0}>", lineInp);
                return false;
            }

            int jQuote = message.IndexOf(",\"");

            if (jQuote < 0)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitUCusdD; no ',\"' in <{0}>", lineInp);
                return false;
            }

            // The search for the closing '",' starts after the opening ',"'. Example: in
            // 0,"Hello",15 the opening is at 1 and the closing at 8, so the reply is complete.
            int lastChar = message.IndexOf("\",", jQuote + 2);
            if (lastChar < 0)
            {
                // this message part needs continuation afterwards
                ussdMessage = message + System.Environment.NewLine;
                ussdContinue = true;
            }
            else
            {
                CusdDStr s = new CusdDStr();
                s.message = message;
                valOut = s;
            }

            return true;
        }

        /// <summary>
        /// 2nd unsolicited message part of USSD
        /// </summary>
        /// <param name="ptxt">2nd unsolicited message part</param>
        /// <returns>true if successful</returns>
        private static bool SplitUCusdDCont(string lineInp, out CusdDStr valOut)
        {
            valOut = null;
            // A line containing '",' completes the message as the stored text plus this line.
            // Example: after '1,"Line one' and a NewLine, the line 'two",15' completes it.
            int lastChar = lineInp.IndexOf("\",");
            if (lastChar >= 0)
            {
                CusdDStr s = new CusdDStr();
                s.message = ussdMessage + lineInp;
                valOut = s;
                ussdContinue = false;
            }
            else
            {
                ussdMessage = ussdMessage + lineInp + System.Environment.NewLine;
                
                // Once the text collected exceeds 182 characters, assembly is abandoned:
                // ussdContinue is cleared and false is returned, and the partial text stays until
                // the next ResetUssd.
                if (ussdMessage.Length > 182)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "AtC SplitUCusdDCont; message too long <{0}>", ussdMessage);
                    ussdContinue = false;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// unicode hex to unicode
        /// </summary>
        private static string UnicodeHex2Unicode(string data)
        {
            // Decodes groups of four hex digits, high nibble first. Example: 00410042 gives "AB".
            // Because the loop needs four remaining characters, 1 to 3 trailing digits are
            // dropped.
            StringBuilder retVal = new StringBuilder();
            char[] items = data.ToCharArray();
            
            int i = 0;
            while (i < items.Length - 3)
            {
                char val = (char)(Nibble(items[i++]) << 12);
                val |= (char)(Nibble(items[i++]) << 8);
                val |= (char)(Nibble(items[i++]) << 4);
                val |= (char)Nibble(items[i++]);
                retVal.Append(val);
            }

            return retVal.ToString();
        }

        /// <summary>
        /// unicode hex to unicode and check expect unicode
        /// </summary>
        private static string NumUnicodeHex2Unicode(string data, bool expectUnicode)
        {
            // The check reads the first two digits of each four-digit group. Example: 00310032
            // passes and is decoded; 00491234 fails at 1 and 2 and is returned unchanged; +4912
            // fails at once.
            char[] items = data.ToCharArray();
            bool hasUnicodeHexFormat = true;
            
            int i;
            for (i = 0; i < items.Length - 3; i += 3)
            {
                if (items[i] == '0' && items[++i] == '0')
                {
                    continue;
                }

                hasUnicodeHexFormat = false;
                break;
            }

            if (!hasUnicodeHexFormat)
            {
                if (expectUnicode)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "Unicode number expected ");
                }
                
                return data;
            }

            if (!expectUnicode)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "Unicode number unexpected");
            }

            StringBuilder retVal = new StringBuilder();
            int j = 0;

            // take advantage of the fact that BCD numbers are always padded to be nibble aligned
            while (j < items.Length - 3)
            {
                char val = (char)(Nibble(items[j++]) << 12);
                val |= (char)(Nibble(items[j++]) << 8);
                val |= (char)(Nibble(items[j++]) << 4);
                val |= (char)Nibble(items[j++]);
                retVal.Append(val);
            }

            return retVal.ToString();
        }

        /// <summary>
        /// Thrown only by Nibble; SplitCpbrD catches it to reject a line whose hex does not decode.
        /// </summary>
        [Serializable]
        private class MyDecodingException : System.Exception
        {
            public MyDecodingException()
            {
            }
        }

        /// <summary>
        /// nibble
        /// </summary>
        /// <returns>the 4 bits of the a converted to number</returns>
        private static byte Nibble(char a)
        {
            // Accepts 0-9, A-F and a-f. Example: 'b' gives 11, while 'G' throws
            // MyDecodingException.
            byte r = 0x00;

            if (a >= '0' && a <= '9')
            {
                r = (byte)(a - '0');
            }
            else if (a >= 'A' && a <= 'F')
            {
                r = (byte)((a - 'A') + 0xa);
            }
            else if (a >= 'a' && a <= 'f')
            {
                r = (byte)((a - 'a') + 0xa);
            }
            else
            {
                throw new MyDecodingException();
            }

            return (byte)(r & 0xF);
        }
        
        /// <summary>
        /// encode each nibble of val into a hex
        /// </summary>
        private static char ToHex(int val)
        {
            // Masking keeps only the low four bits, so callers can pass a shifted char directly.
            // Example: 0x00E9 shifted by 12, 8 and 4, then unshifted, gives the upper-case digits
            // 00E9.
            val &= 0xf;
            if (val <= 9)
            {
                return (char)(val + '0');
            }

            return (char)((val + 'A') - 10);
        }
        #endregion
    }
}
