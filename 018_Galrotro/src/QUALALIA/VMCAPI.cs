/*
 * Exposes a COM-dispatchable facade (ProgId VMCAPI) that forwards SIM, SMS, contacts, WWAN
 * profile, USSD, AT, GPS and connection requests to a server process through an
 * IConnectionServices proxy obtained from RemotingFactory. Most public methods call Initialize
 * when the proxy is null, so the connection is made lazily and is made again after the failure
 * paths that drop it. The cached states, smsData and phonebookData are refreshed from the server
 * and then read by the checker methods, which gate calls by connection state, phonebook support
 * and input length or encoding. For COM clients, collections are walked through
 * Open/ReadNext/Close cursor triplets that keep one list and index per kind. Callbacks arrive over
 * an IPC server channel registered by AddCallbackHandler and are raised again through
 * EventHandler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;

using Galrotro;
using Galrotro.Api;
using Galrotro.Common;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Base.Win32;
using Galrotro.DataAccessor;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Collections;

namespace QUALALIA
{
    /// <summary>
    /// Class that hosts all functionality for the API
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch), ProgId("VMCAPI")]
    public class VMCAPI : IDisposable
    {
        #region FIELDS

        /// <summary>
        /// Upper bound in chars checked by CheckSmsMessage; a 1601-char message is rejected before
        /// anything reaches the server.
        /// </summary>
        private const int MaxLenSmsMessage = 1600;
        /// <summary>
        /// Fixed pause in milliseconds between StartDashboard launching the process and its first
        /// connection attempt; it is not counted against the caller's waitUntilReady.
        /// </summary>
        private const int WaitUntilMisaliaIsReady = 15000;

        /// <summary>
        /// Path chosen once in the constructor; Log opens, appends to and closes this file on every
        /// call that writes.
        /// </summary>
        private string logfileFn = string.Empty;
        /// <summary>
        /// Set by the first Log call that actually writes, so the buffered initMessages text
        /// appears once at the top of the file.
        /// </summary>
        private bool initMessagesWritten = false;
        /// <summary>
        /// Limits sending initMessages to the server to once per instance, even though Initialize
        /// runs again whenever the proxy has been dropped.
        /// </summary>
        private bool remotingLogWritten = false;
        /// <summary>
        /// Off by default; while false, Log writes nothing and initMessages stays pending for the
        /// first write after Logging is switched on.
        /// </summary>
        private bool logging = false;
        /// <summary>
        /// Gathers constructor and assembly-resolution notes before any log exists;
        /// AssemblyResolver keeps appending after it has been written, and those later additions
        /// reach neither log.
        /// </summary>
        private string initMessages = string.Empty;
        /// <summary>
        /// Last state snapshot; many methods refresh it from the server, but several only log or
        /// test the cached copy.
        /// </summary>
        private States states = null;
        /// <summary>
        /// Cached SMS capabilities; CheckSmsMessage reads it without a null test, so SendSMS loads
        /// it first when it is missing.
        /// </summary>
        private SmsData smsData = null;
        /// <summary>
        /// Reloaded by CheckContactsOption and ReadPhonebookData; Save_Contacts and CheckName read
        /// its limits and Unicode flag afterwards.
        /// </summary>
        private PhonebookData phonebookData = null;
        /// <summary>
        /// Set by ReadSIMs to the first SIM flagged current and cleared by Read_Sims; only ToString
        /// reads it.
        /// </summary>
        private SimCard currentSim = null;
        /// <summary>
        /// Static, so one AT queue exists per process across all instances; Guid.Empty means that
        /// no queue is open.
        /// </summary>
        private static Guid queueId = Guid.Empty;

        /// <summary>
        /// Connection preferences as last read by ReadConnectionPreferences; once that method has
        /// run, the field is not null.
        /// </summary>
        ReadOnlyCollection<ConnectionPreference> cps = null;
        /// <summary>
        /// Server proxy; null means not connected, and most public methods call Initialize(true)
        /// when they find it null.
        /// </summary>
        IConnectionServices remoting = null;

        /// <summary>
        /// Cursor state for OpenSims, ReadNextSim and CloseSims: a non-null list means a cursor is
        /// open, and the index is the next position to hand out.
        /// </summary>
        ReadOnlyCollection<Sim> simList = null;
        int simListIndex = 0;

        /// <summary>
        /// Cursor state for the device triplet; it is independent of the other cursors, so several
        /// kinds can be open at once.
        /// </summary>
        ReadOnlyCollection<Device> deviceList = null;
        int deviceListIndex = 0;

        /// <summary>
        /// Cursor state for the WWAN profile triplet, filled from a fresh read of the connection
        /// preferences when it is opened.
        /// </summary>
        ReadOnlyCollection<WWANProfile> wwanProfileList = null;
        int wwanProfileListIndex = 0;

        /// <summary>
        /// Cursor state for contact reads; a non-null list blocks a second OpenReadContacts until
        /// CloseReadContacts runs.
        /// </summary>
        ReadOnlyCollection<PhonebookEntry> contactList = null;
        int contactListIndex = 0;

        /// <summary>
        /// Buffer that WriteNextContact fills between OpenWriteContacts and CloseWriteContacts;
        /// non-null means a write session is open.
        /// </summary>
        List<PhonebookEntry> writeContacts = null;
        /// <summary>
        /// Storage option chosen in OpenWriteContacts and used again when the buffer is saved on
        /// close.
        /// </summary>
        ContactsOption writeOption;

        /// <summary>
        /// One inbox cursor shared by OpenReadSMSes, OpenReadSMSes2 and OpenReadInbox, so only one
        /// of them can be open at a time.
        /// </summary>
        int incomingSmsListIndex = 0;
        ReadOnlyCollection<SMS> incomingSmsList = null;

        /// <summary>
        /// Static, so Log calls from all instances and threads are serialised, even though each
        /// instance writes to its own file.
        /// </summary>
        private static readonly object logLock = new object();

        /// <summary>
        /// Static callback channel; AddCallbackHandler overwrites it and RemoveCallbackHandler
        /// clears it, so all instances share one slot.
        /// </summary>
        private static IChannel serverChannel = null;

        #endregion FIELDS

        #region CTOR

        /// <summary>
        /// constructor
        /// </summary>
        public VMCAPI()
        {
            logging = false;

            // initMessages starts with caller information and collects text that Log and
            // Initialize emit later, because no log is open yet.
            initMessages = Tools.CallerInfo("VMCAPI");

            Assembly me = Assembly.GetExecutingAssembly();

            // Records the assembly identity and whether it was loaded from the Global Assembly
            // Cache.
            initMessages += me.ToString() + ";GAC=" + RuntimeEnvironment.FromGlobalAccessCache(me) + Environment.NewLine;

            // Hooks the process-wide AssemblyResolve event; each constructed instance adds its own
            // handler.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolver);

            // The path is fixed here, but the file is created only by the first Log call made
            // while logging is on.
            logfileFn = LoggerProvider.GetUniqueLogFilePath("API");

            // Until the first Initialize replaces it, states reports QualaliaBusy, so
            // state-dependent reads before connecting see a non-ready state.
            states = new States(State.QualaliaBusy);

            initMessages += "Logfile=" + logfileFn + Environment.NewLine +
                Logger.FormatHHmmssfff(DateTime.Now) + " VMCAPI:OK" + Environment.NewLine;
        }

        #endregion CTOR

        #region BASIC

        /// <summary>
        /// AssemblyResolver
        /// </summary>
        private Assembly AssemblyResolver(object sender, ResolveEventArgs args)
        {
            // Every resolve request is noted, but the note reaches a log only if neither Log nor
            // Initialize has written initMessages yet.
            initMessages += "N=" + args.Name + Environment.NewLine;

            string version;
            string name;

            try
            {
                // A name with no ',' makes Substring or IndexOf fail. The failure is logged and
                // the name is not served, so the load fails as for a missing assembly.
                version = args.Name.Substring(args.Name.IndexOf('=') + 1);
                version = version.Substring(0, version.IndexOf(','));

                name = args.Name.Substring(0, args.Name.IndexOf(','));
            }
            catch (Exception)
            {
                Log("AssemblyResolver exception; name=" + args.Name);
                return null;
            }

            // Only the simple name is set, so Assembly.Load probes by name alone, without version,
            // culture or key, and returns whichever copy it finds.
            AssemblyName an = new AssemblyName();

            Assembly a;

            initMessages += "New=" + name + ";V=" + version + Environment.NewLine;

            an.Name = name;
            // A load failure here is not caught and propagates out of the resolve event.
            a = Assembly.Load(an);

            a.GetName().Version = new Version(version);

            return a;
        }

        /// <summary>
        /// Initialize
        /// </summary>
        private void Initialize(bool read)
        {
            // InitRemoting fills this with its diagnostic text even when it fails, so both error
            // paths below can report it.
            string remotingInit = string.Empty;

            // Cleared first, so a throw from InitRemoting leaves the not-connected state that
            // makes the next call try again.
            remoting = null;

            try
            {
                remoting = RemotingFactory.InitRemoting(out remotingInit);

            }
            catch (Exception ex)
            {
                Log("Initialize:" + Environment.NewLine + remotingInit + Environment.NewLine + ex.ToString());

                // Any exception from InitRemoting is wrapped as QUALALIANotReadyException,
                // carrying the diagnostic text and the caller.
                throw new QUALALIANotReadyException(
                    "REMOTING: " + Environment.NewLine + remotingInit + Environment.NewLine + ex.ToString(),
                    null, StackHandler.GetCaller());
            }

            if (remoting != null)
            {
                Log("Initialize: OK" + Environment.NewLine + remotingInit);

                #region Remoting Log

                // initMessages goes to the server only on the first successful connection;
                // reconnects after the proxy is dropped skip it.
                if (!remotingLogWritten)
                {
                    remoting.Log(initMessages);

                    remotingLogWritten = true;
                }

                #endregion Remoting Log

                // The server's snapshot replaces the local placeholder, so state checks from here
                // on reflect the server.
                states = remoting.ReadStates();

                Log("States=" + states.ToString());

                #region Go on

                // StartDashboard passes false so it can connect before the server has fully
                // started, and it calls ReadFromServer itself once the server reports that it has
                // started.
                if (read)
                {
                    ReadFromServer();
                }

                #endregion Go on
            }
            else
            {
                Log("Initialize: NOT done!" + Environment.NewLine + remotingInit);

                // The cached states are reset before throwing, so callers such as ReadStates that
                // catch this exception return the reset snapshot.
                states.Reset("Initialize");

                throw new QUALALIANotReadyException(
                    "REMOTING: " + Environment.NewLine + remotingInit,
                    null, StackHandler.GetCaller());
            }
        }

        /// <summary>
        /// ReadFromServer
        /// </summary>
        private void ReadFromServer()
        {
            #region Read SIMs

            // Each read is wrapped on its own: a SIM failure is only logged and does not stop the
            // preferences from being read, and neither failure makes Initialize fail.
            try
            {
                ReadSIMs();
            }
            catch (Exception ex)
            {
                Log("Initialize-ReadSims: " + ex.ToString());
            }

            #endregion Read SIMs

            #region Read ConnectionPreferences

            try
            {
                // Even if the server call throws, cps already holds the empty collection assigned
                // just before that call.
                ReadConnectionPreferences();
            }
            catch (Exception ex)
            {
                Log("Initialize-ReadConnectionPreferences: " + ex.ToString());
            }

            #endregion Read ConnectionPreferences
        }

        /// <summary>
        /// to string
        /// </summary>
        public override string ToString()
        {
            // Only the non-null parts are appended, one per line, after the log settings.
            string s =
                "Logfile=" + logfileFn + ";Logging=" + logging;

            #region Data

            if (states != null)
            {
                s = s + Environment.NewLine + states.ToString();
            }

            if (smsData != null)
            {
                s = s + Environment.NewLine + smsData.ToString();
            }

            if (phonebookData != null)
            {
                s = s + Environment.NewLine + phonebookData.ToString();
            }

            if (currentSim != null)
            {
                s = s + Environment.NewLine + currentSim.ToString();
            }
            #endregion Data

            return s;
        }

        /// <summary>
        /// dispose
        /// </summary>
        public void Dispose()
        {
            #region Unregister Channel

            // RemotingFactory is asked to unregister its channel and the returned text is only
            // logged; the callback channel from AddCallbackHandler is not touched here.
            string unregRc = RemotingFactory.UnregisterChannel();

            Log("Dispose: " + unregRc);

            #endregion Unregister Channel

            // Dropping the proxy means that any later call on this instance runs Initialize again
            // instead of using a closed connection.
            remoting = null;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Interface Connection Services
        /// </summary>
        public IConnectionServices ICS
        {
            // Returns the raw proxy, which is null before the first call that runs Initialize and
            // after Dispose or a dropped connection.
            get { return remoting; }
        }

        #region Events

        /// <summary>
        /// event
        /// </summary>
        public event MessageEventHandler EventHandler;

        #endregion Events

        #endregion BASIC

        #region CONNECT/DISCONNECT

        /// <summary>
        /// SelectWan
        /// </summary>
        public void SelectWan(int operatorID, ConnectionType connectionType)
        {
            // A lazy connect with read=true also refreshes the SIM and preference caches before
            // the state check runs.
            if (remoting == null) { Initialize(true); }

            // Only QualaliaReady is accepted; CheckState reads fresh states from the server first.
            CheckState(StackHandler.GetCaller(), State.QualaliaReady);

            // Only the three listed connection types reach the server; any other value falls
            // through to the parameter error below.
            switch (connectionType)
            {
                case ConnectionType.DEFAULTCONNECTION:
                case ConnectionType.NON_DEFAULTCONNECTION:
                case ConnectionType.MANUALNETWORKSELECTION:
                    remoting.SelectWan(operatorID, connectionType);
                    return;
            }

            #region n.i.

            throw new QUALALIAParameterErrorException("Error in method 'SelectWan'. ConnectionType not supported! " +
                StackHandler.GetCaller(), null, "ConnectToWan", "connectionType");

            #endregion n.i.
        }


        /// <summary>
        /// Connect
        /// </summary>
        public void Connect()
        {
            if (remoting == null) { Initialize(true); }

            // Connecting is allowed from QualaliaReady, and also from SelectionDone once a WAN has
            // been chosen.
            CheckState(StackHandler.GetCaller(), State.QualaliaReady, State.SelectionDone);

            // Signal only posts the Connect opcode and returns without waiting; ConnectAndWait
            // adds the wait.
            remoting.Signal(OpCode.Connect);
        }

        /// <summary>
        /// ConnectAndWait
        /// </summary>
        /// <param name="waitSeconds">nb. seconds to wait; > 1</param>
        public void ConnectAndWait(int waitSeconds)
        { 
            // The lower bound matches the 2-second polling step used below.
            if (waitSeconds < 2)
            {
                throw new QUALALIAParameterErrorException("waitSeconds > 2 seconds!",
                    null, StackHandler.GetCaller(), "waitSeconds");
            }

            // Connect runs Initialize when needed, so remoting is set before the polling loop
            // reads from it.
            Connect();

            Thread.Sleep(2000);

            // i counts elapsed seconds in steps of 2, and the state is read before the timeout
            // test. With waitSeconds 5 the reads happen at about 2, 4 and 6 seconds, and the
            // exception follows the read at i=6 because 6 > 5; a Ready state seen on that last
            // read still returns normally.
            for (int i = 2; ; i += 2)
            {
                #region Read State

                // Each poll also replaces the cached states, so after a timeout the cache holds
                // the last state seen.
                states = remoting.ReadStates();

                if (states.State == State.Ready)
                {
                    return; // OK
                }

                #endregion Read State

                // check timeout

                if (i > waitSeconds)
                {
                    Log("ConnectAndWait Timeout. State is " +
                        states.State.ToString() + " Mobile=" + states.MobileState.ToString());

                    // The log line above records both the overall and the mobile state before the
                    // timeout is reported.
                    throw new QUALALIATimeoutException("ConnectAndWait: Timeout",
                        null, StackHandler.GetCaller());
                }

                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Disconnect
        /// </summary>
        public void Disconnect()
        {
            if (remoting == null) { Initialize(true); }

            // Disconnecting is accepted while connected, after selection, or while a disconnect is
            // already pending.
            CheckState(StackHandler.GetCaller(), State.Ready, State.SelectionDone, State.DisconnectPending);

            remoting.Signal(OpCode.Disconnect);
        }


        /// <summary>
        /// DisconnectAndWait
        /// </summary>
        /// <param name="waitSeconds">nb. seconds to wait; > 1</param>
        public void DisconnectAndWait(int waitSeconds)
        {
            if (waitSeconds < 2)
            {
                throw new QUALALIAParameterErrorException("waitSeconds > 2 seconds!",
                    null, StackHandler.GetCaller(), "waitSeconds");
            }

            Disconnect();

            Thread.Sleep(2000);

            // Polls with the same 2-second step as ConnectAndWait, but success here is
            // QualaliaReady, the state that Connect starts from.
            for (int i = 2; ; i += 2)
            {
                #region Read State

                states = remoting.ReadStates();

                if (states.State == State.QualaliaReady)
                {
                    return; // OK
                }

                #endregion Read State

                // check timeout

                if (i > waitSeconds)
                {
                    Log("DisconnectAndWait Timeout. State is " +
                        states.State.ToString() + " Mobile=" + states.MobileState.ToString());

                    // As in ConnectAndWait, a QualaliaReady seen on the final read still returns
                    // before this timeout is thrown.
                    throw new QUALALIATimeoutException("DisconnectAndWait: Timeout",
                        null, StackHandler.GetCaller());
                }

                Thread.Sleep(2000);
            }
        }

        #endregion CONNECT/DISCONNECT

        #region CONNECTIONDATA

        /// <summary>
        /// ReadConnectionData
        /// </summary>
        public ConnectionData ReadConnectionData()
        {
            if (remoting == null) { Initialize(true); }

            // States are refreshed only for the log line; the connection data is returned whatever
            // the state is.
            states = remoting.ReadStates();

            Log("ReadConnectionData: state is " + states.ToString());

            ConnectionData cd = remoting.ReadMobileConnectionData();

            Log("ReadConnectionData: " + cd.ToString());

            return cd;
        }

        public ConnectionData ReadCurrentConnectionData()
        {
            // Initialize runs outside the try, so a failed connect throws to the caller instead of
            // returning null.
            if (remoting == null)
            {
                Initialize(true);
            }

            try
            {
                states = remoting.ReadStates();

                Log("ReadCurrentConnectionData: state is " + states.ToString());

                ConnectionData cd = remoting.ReadCurrentConnectionData();

                Log("ReadCurrentConnectionData: " + cd.ToString());

                return cd;
            }
            catch (RemotingException ex)
            {
                // A remoting failure drops the proxy so that the next call reconnects; other
                // exceptions below keep the proxy. Both paths return null instead of throwing.
                Log("Remoting: " + ex.ToString());

                remoting = null;
                return null;
            }
            catch (Exception ex)
            {
                Log("ReadCurrentConnectionData: " + ex.ToString());
                return null;
            }
        }

        #endregion CONNECTIONDATA

        #region GPS

        /// <summary>
        /// Hidden from COM clients; like the other GPS members, it connects lazily and forwards
        /// straight to the proxy without a state check.
        /// </summary>
        [ComVisible(false)]
        public void EnableGps()
        {
            if (remoting == null)
            {
                Initialize(true);
            }

            remoting.EnableGps();
        }

        [ComVisible(false)]
        public void DisableGps(bool force)
        {
            if (remoting == null)
            {
                Initialize(true);
            }

            remoting.DisableGps(force);
        }

        [ComVisible(false)]
        public void StartPositioning(bool useGps)
        {
            // useGps is passed on unchanged; positioning is started by the server.
            if (remoting == null)
            {
                Initialize(true);
            }

            remoting.StartPositioning(useGps);
        }

        [ComVisible(false)]
        public void StopPositioning()
        {
            if (remoting == null)
            {
                Initialize(true);
            }

            remoting.StopPositioning();
        }

        [ComVisible(false)]
        public GpsPosition GetPositionData()
        {
            if (remoting == null)
            {
                Initialize(true);
            }

            // The position object comes from the server as is; no state check or logging happens
            // here.
            GpsPosition pos = remoting.GetPositionData();

            return pos;
        }
        #endregion GPS

        #region CONTACTS

        /// <summary>
        /// RemoveContacts(SIM)
        /// </summary>
        public void RemoveContacts(ContactsOption option)
        {
            if (remoting == null) { Initialize(true); }

            // CheckContactsOption reloads phonebookData and throws unless the phonebook is ready
            // and supports the chosen storage, so only Sim or Device can pass.
            CheckContactsOption(option);

            remoting.RemoveContacts(option);
        }

        #endregion CONTACTS

        #region SMS

        /// <summary>
        /// RemoveSmsMessages
        /// </summary>
        /// <param name="remove">remove option</param>
        public void RemoveSmsMessages(RemoveSmsOption remove)
        {
            if (remoting == null) { Initialize(true); }

            // smsData is always refreshed here, replacing any cache that SendSMS left behind.
            smsData = remoting.ReadSmsData();

            Log(smsData.ToString());

            // Readiness is tested before the option, so an unsupported option on an SMS store that
            // is not ready gets InvalidOperationException, not the parameter error.
            if (smsData.IsReady == InfoMode.True)
            {
                // Only All and OutboxOnly are forwarded; every other value throws.
                switch (remove)
                {
                    case RemoveSmsOption.All:
                    case RemoveSmsOption.OutboxOnly:
                        break;
                    default:
                        throw new QUALALIAParameterErrorException(
                            "RemoveSmsMessages: 'remove'  '" + remove.ToString() + "' not supported!",
                            null, StackHandler.GetCaller(), "remove");

                }
            }
            else
            {
                throw new InvalidOperationException("RemoveSmsMessages: SMS not ready!");
            }

            // states is logged as cached; this method does not refresh it.
            Log("RemoveSmsMessages: state is " + states.ToString() + "; remove=" + remove);

            remoting.RemoveSmsMessages(remove);
        }

        #endregion SMS

        #region contacts

        #region contacts - read

        private ReadOnlyCollection<PhonebookEntry> ReadPhonebookEntries(ContactsOption option)
        {
            if (remoting == null) { Initialize(true); }

            // ReadAll bypasses CheckContactsOption, which accepts only Sim or Device and would
            // throw a parameter error for it.
            if (option != ContactsOption.ReadAll)
            {
                CheckContactsOption(option);
            }

            List<PhonebookEntry> tempCol = remoting.ReadContacts(option);

            // The read-only wrapper keeps cursor callers from changing the list; it is a view over
            // the list returned by the server.
            return new ReadOnlyCollection<PhonebookEntry>(tempCol);
        }

        /// <summary>
        /// ReadContacts
        /// </summary>
        /// <param name="option">contacts option</param>
        /// <returns>contacts collection</returns>
        [ComVisible(false)]
        public ReadOnlyCollection<PhonebookEntry> ReadContacts(ContactsOption option)
        {
            Log("ReadContacts");

            // Each entry is logged as well, which for a large phonebook means one log line per
            // contact.
            ReadOnlyCollection<PhonebookEntry> coll = ReadPhonebookEntries(option);

            #region Log

            foreach (PhonebookEntry pbe in coll)
            {
                Log("-" + pbe.ToString());
            }

            #endregion Log

            return coll;
        }

        /// <summary>
        /// OpenReadContacts
        /// </summary>
        /// <param name="option">contact option</param>
        /// <returns>nb. of phonebook entries</returns>
        public int OpenReadContacts(ContactsOption option)
        {
            // Opening while a previous cursor is still open throws; CloseReadContacts must run
            // first, even when the earlier read reached its end.
            if (contactList != null)
            {
                throw new InvalidOperationException("OpenReadContacts: PhonebookEntries not closed!");
            }

            Log("OpenReadContacts: " + option.ToString());

            // The index is reset before the read; if ReadPhonebookEntries throws, contactList
            // stays null and no cursor is left open.
            contactListIndex = 0;

            contactList = ReadPhonebookEntries(option);

            return contactList.Count;
        }

        /// <summary>
        /// ReadNextContact
        /// </summary>
        public PhonebookEntry ReadNextContact()
        {
            if (contactList == null)
            {
                throw new InvalidOperationException("ReadNextContact: PhonebookEntries not opened!");
            }

            // Past the end it returns null on every call instead of throwing, which is how COM
            // callers detect the end of the list.
            if (contactListIndex < contactList.Count)
            {
                // read current object
                PhonebookEntry pe = contactList[contactListIndex];

                // increment for next read shot
                contactListIndex++;

                Log("* ReadNextContact:" + pe.ToString());

                return pe;
            }
            else
            {
                // set flag for EOF
                Log("* ReadNextContact:EOF");

                return null;
            }
        }

        /// <summary>
        /// CloseReadContacts
        /// </summary>
        public void CloseReadContacts()
        {
            if (contactList == null)
            {
                throw new InvalidOperationException("CloseReadContacts: PhonebookEntries not opened!");
            }

            Log("CloseReadContacts");

            // Clearing the list is what allows the next OpenReadContacts.
            contactList = null;
            contactListIndex = 0;
        }

        #endregion contacts - read

        #region contacts - write

        /// <summary>
        /// Save_Contacts
        /// </summary>
        /// <param name="option">storage</param>
        /// <param name="phonebookEntries">phonebook entries</param>
        private void Save_Contacts(ContactsOption option, List<PhonebookEntry> phonebookEntries)
        {
            // Null is rejected before connecting, so a bad argument does not open the server
            // connection.
            if (phonebookEntries == null)
            {
                throw new ArgumentNullException("phonebookEntries");
            }

            if (remoting == null) { Initialize(true); }

            // Besides validating, this call reloads phonebookData, whose limits the switch below
            // reads.
            CheckContactsOption(option);

            int maxNumberLength = 32;
            int maxNameLength = 64;

            // The limits come from the phonebook data for the chosen storage; for a SIM allowing
            // 20 digits and 14 name chars, maxNumberLength becomes 20 and maxNameLength 14.
            switch (option)
            {
                case ContactsOption.Sim:

                    maxNumberLength = phonebookData.MaxSimContactNumberLength;
                    maxNameLength = phonebookData.MaxSimContactNameLength;

                    break;

                case ContactsOption.Device:

                    maxNumberLength = phonebookData.MaxDeviceContactNumberLength;
                    maxNameLength = phonebookData.MaxSimContactNameLength;

                    break;
            }

            // Every entry is checked before anything is sent, so one invalid entry rejects the
            // whole batch and nothing is saved.
            foreach (PhonebookEntry pe in phonebookEntries)
            {
                // Accepts digits only, with an optional leading '+', and at most maxNumberLength
                // chars.
                CheckPhoneNumber(pe.Phone, maxNumberLength);

                #region Name Length

                string nam = pe.Name;

                int entryNameLength = maxNameLength;

                // When the phonebook supports Unicode and the name has non-ASCII chars, the limit
                // is doubled plus 2, so a 14-char limit becomes 30; it is still compared with the
                // name's char count.
                if (phonebookData.PhonebookSupportsUnicode && !EncodingHandler.IsAscii(nam))
                {
                    entryNameLength *= 2;
                    entryNameLength += 2;
                }

                // CheckName rejects an empty name, and on phonebooks without Unicode support it
                // also rejects non-ASCII names.
                CheckName(pe.Name, pe.Name.Length, entryNameLength);

                #endregion Name Length
            }

            // Reached only when every entry passed; the list is sent as given, in the caller's
            // order.
            remoting.SaveContacts(option, phonebookEntries);
        }

        /// <summary>
        /// OpenWriteContacts
        /// </summary>
        public void OpenWriteContacts(ContactsOption option)
        {
            // The connection is made before the open-session check, so a failed connect throws
            // even when a session is already open.
            if (remoting == null) { Initialize(true); }

            if (writeContacts != null)
            {
                throw new InvalidOperationException("OpenWriteContacts: PhonebookEntries not closed!");
            }

            Log("OpenWriteContacts: " + option);

            // The option is validated now, when the session opens, and again when
            // CloseWriteContacts saves.
            CheckContactsOption(option);

            writeOption = option;
            // A fresh buffer for each session; nothing is sent to the server until the session
            // closes.
            writeContacts = new List<PhonebookEntry>();
        }

        /// <summary>
        /// WriteNextContact
        /// </summary>
        /// <param name="contact">contact</param>
        public void WriteNextContact(PhonebookEntry contact)
        {
            if (contact == null)
            {
                throw new ArgumentNullException("contact");
            }

            if (writeContacts == null)
            {
                throw new InvalidOperationException("WriteNextContact: PhonebookEntries not opened!");
            }

            Log("* WriteNextContact:" + contact.ToString());

            // Entries are only queued here; validation waits for CloseWriteContacts, where one bad
            // entry fails the whole batch.
            writeContacts.Add(contact);
        }


        /// <summary>
        /// CloseWriteContacts
        /// </summary>
        public void CloseWriteContacts()
        {
            if (writeContacts == null)
            {
                throw new InvalidOperationException("CloseWriteContacts: PhonebookEntries not opened!");
            }

            Log("CloseWriteContacts");

            // If the save throws, writeContacts is not cleared, so the session stays open: Close
            // can be retried, and OpenWriteContacts keeps refusing.
            Save_Contacts(writeOption, writeContacts);

            writeContacts = null;
        }

        /// <summary>
        /// SaveContacts
        /// </summary>
        /// <param name="option">storage</param>
        /// <param name="phonebookEntries">phonebook entries</param>
        [ComVisible(false)]
        public void SaveContacts(ContactsOption option, List<PhonebookEntry> phonebookEntries)
        {
            #region Log

            // Also checked here because Count is read for the log before Save_Contacts would test
            // for null.
            if (phonebookEntries == null)
            {
                throw new ArgumentNullException("phonebookEntries");
            }

            Log("SaveContacts: nb contacts=" + phonebookEntries.Count.ToString());

            #endregion Log

            Save_Contacts(option, phonebookEntries);
        }

        #endregion contacts - write

        #endregion contacts

        #region sms

        /// <summary>
        /// SendSMS
        /// </summary>
        /// <param name="to">service number</param>
        /// <param name="message">message</param>
        /// <param name="toOutbox">send to outbox</param>
        public void SendSMS(string to, string message, bool toOutbox)
        {
            if (to == null)
            {
                throw new ArgumentNullException("to");
            }

            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (remoting == null) { Initialize(true); }

            // States are refreshed so that the SIM accessibility test below uses current data.
            states = remoting.ReadStates();

            // Without an accessible SIM the call throws InvalidOperationException, whatever the
            // inputs are.
            if (states.SimAccessible)
            {
                // smsData is loaded only when no cache exists; CheckSmsMessage needs it for the
                // Unicode test, and a cache from ReadSmsData or RemoveSmsMessages is reused as it
                // is.
                if (smsData == null)
                {
                    smsData = remoting.ReadSmsData();
                }

                // A fixed 32-char limit applies to the recipient, unlike the per-storage phonebook
                // limits used by Save_Contacts.
                CheckPhoneNumber(to, 32);
                CheckSmsMessage(message);

                #region Log

                Log("SendSMS To=" + to + ";toOutbox=" + toOutbox + Environment.NewLine + ">" + message);

                #endregion Log

                // Each message gets a new Guid and the local time; the flag only chooses between
                // SendToOutbox and SendDirectly.
                if (toOutbox)
                {
                    remoting.SendSms(
                       Guid.NewGuid(),
                       to, message,
                       DateTime.Now,
                       SendSmsMode.SendToOutbox);

                }
                else
                {
                    remoting.SendSms(
                       Guid.NewGuid(),
                       to, message,
                       DateTime.Now,
                       SendSmsMode.SendDirectly);
                }
            }
            else
            {
                throw new InvalidOperationException("SendSMS: SMS not ready!");
            }
        }

        private ReadOnlyCollection<SMS> ReadInboxSMSes(DateTime arrivedAfter, SmsReadStatus read)
        {
            if (remoting == null) { Initialize(true); }

            // Shared by all inbox readers; filtering by arrival time and read status is done by
            // the server.
            return remoting.ReadInbox(arrivedAfter, read);
        }

        [ComVisible(false)]
        public ReadOnlyCollection<SMS> ReadInbox(DateTime arrivedAfter, SmsReadStatus read)
        {
            Log("ReadInbox");

            // The filtered collection is logged entry by entry before it is returned.
            ReadOnlyCollection<SMS> coll = ReadInboxSMSes(arrivedAfter, read);

            #region Log

            foreach (SMS sms in coll)
            {
                Log("*" + sms.ToString());
            }

            #endregion Log

            return coll;
        }

        /// <summary>
        /// ReadInbox
        /// </summary>
        [ComVisible(false)]
        public ReadOnlyCollection<SMS> ReadInbox()
        {
            Log("ReadInbox");

            // DateTime.MinValue and Any are the least restrictive arguments this call can pass.
            ReadOnlyCollection<SMS> coll = ReadInboxSMSes(DateTime.MinValue, SmsReadStatus.Any);

            #region Log

            foreach (SMS sms in coll)
            {
                Log("*" + sms.ToString());
            }

            #endregion Log

            return coll;
        }

        /// <summary>
        /// OpenReadSMSes
        /// </summary>
        /// <param name="arrivedAfter">only SMSes later than this parameter</param>
        /// <returns>nb. of SMS</returns>
        public int OpenReadSMSes(DateTime arrivedAfter, SmsReadStatus read)
        {
            // The same list serves all three inbox openers, so any of them throws while another
            // inbox cursor is open.
            if (incomingSmsList != null)
            {
                throw new InvalidOperationException("OpenReadSMSes: SMSes not closed!");
            }

            Log("OpenReadSMSes");

            incomingSmsListIndex = 0;

            // If the read throws, incomingSmsList stays null and no cursor is left open.
            incomingSmsList = ReadInboxSMSes(arrivedAfter, read);

            Log("OpenReadSMSes: Number of new SMSes=" + incomingSmsList.Count);

            return incomingSmsList.Count;
        }

        /// <summary>
        /// OpenReadSMSes2 (COM)
        /// </summary>
        /// <param name="arrivedAfter">string DateTime</param>
        /// <param name="readStatus">read status</param>
        /// <returns>count</returns>
        public int OpenReadSMSes2(string arrivedAfter, int readStatus)
        {
            DateTime dtArrivedAfter = new DateTime();

            try
            {
                // COM callers pass the date as text; Convert.ToDateTime parses it with the current
                // culture and turns null into DateTime.MinValue.
                dtArrivedAfter = Convert.ToDateTime(arrivedAfter);
            }
            catch (Exception)
            {
                 // An unparsable date falls back to DateTime.MinValue instead of failing the call.
                 dtArrivedAfter = DateTime.MinValue;
            }

            SmsReadStatus smr;

            // Only the numeric values of Yes and No are mapped; any other integer becomes Any, so
            // an out-of-range value widens the filter rather than failing.
            switch (readStatus)
            {
                case (int)SmsReadStatus.Yes:
                    smr = SmsReadStatus.Yes;
                    break;
                case (int)SmsReadStatus.No:
                    smr = SmsReadStatus.No;
                    break;
                default:
                    smr = SmsReadStatus.Any;
                    break;
            }

            return OpenReadSMSes(dtArrivedAfter, smr);
        }

        /// <summary>
        /// OpenReadInbox
        /// </summary>
        public int OpenReadInbox()
        {
            if (incomingSmsList != null)
            {
                throw new InvalidOperationException("OpenReadInbox: SMSes not closed!");
            }

            Log("OpenReadInbox");

            incomingSmsListIndex = 0;

            // Same as OpenReadSMSes with the least restrictive filter.
            incomingSmsList = ReadInboxSMSes(DateTime.MinValue, SmsReadStatus.Any);

            Log("OpenReadInbox: Number of new SMSes=" + incomingSmsList.Count);

            return incomingSmsList.Count;
        }

        /// <summary>
        /// ReadNextSMS
        /// </summary>
        public SMS ReadNextSMS()
        {
            if (incomingSmsList == null)
            {
                throw new InvalidOperationException("ReadNextSMS: SMSes not opened!");
            }

            // Returns null at and after the end, on every further call, until the cursor is
            // closed.
            if (incomingSmsListIndex < incomingSmsList.Count)
            {
                // read current object
                SMS sms = incomingSmsList[incomingSmsListIndex];

                // increment for next read shot
                incomingSmsListIndex++;

                Log("* ReadNextSMS:" + sms.ToString());

                return sms;
            }
            else
            {
                // no more messages
                Log("* ReadNextSMS: EOF");

                return null;
            }
        }

        /// <summary>
        /// CloseReadInbox
        /// </summary>
        public void CloseReadInbox()
        {
            if (incomingSmsList == null)
            {
                throw new InvalidOperationException("CloseReadInbox: SMSes not opened!");
            }

            Log("CloseReadInbox");

            // Closes whichever inbox cursor was opened, whatever method opened it.
            incomingSmsList = null;
            incomingSmsListIndex = 0;
        }

        public void DeleteSms(string id)
        {
            if (remoting == null) { Initialize(true); }

            Log("DeleteSms: " + id);

            // The id must be Guid text; new Guid throws ArgumentNullException for null and
            // FormatException for a malformed string, and this happens after the connection is
            // made.
            remoting.DeleteSms(new Guid(id));
        }

        public string ContactName(string phone)
        {
            // Empty text is rejected like null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(phone))
            {
                throw new ArgumentNullException("phone");
            }

            if (remoting == null) { Initialize(true); }

            Log("ContactName: " + phone);

            return remoting.ContactName(phone);
        }

        public void SmsIsRead(string id, bool isRead)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            if (remoting == null) { Initialize(true); }

            Log("SmsIsRead: " + id + ";isRead=" + isRead);

            // The same Guid-text rule as in DeleteSms applies to id; isRead is passed to the
            // server unchanged.
            remoting.SmsIsRead(new Guid(id), isRead);
        }


        #endregion sms

        #region control

        /// <summary>
        /// ReadStates
        /// </summary>
        /// <returns>states</returns>
        public States ReadStates()
        {
            // Unlike most methods, this one does not throw when connecting fails: a failed
            // Initialize resets the cached states, and those are returned.
            if (remoting == null)
            {
                try
                {
                    Initialize(true);
                }
                catch (Exception ex)
                {
                    // The exception text is passed to Reset so that it travels with the returned
                    // snapshot.
                    states.Reset("ReadStates(1): " + ex.ToString());

                    return states;
                }
            }

            try
            {
                states = remoting.ReadStates();

                Log("-ReadStates: " + states.ToString());
            }
            catch (Exception ex)
            {
                // A failed read drops the proxy, so the next call tries a full reconnect.
                states.Reset("ReadStates(2): " + ex.ToString());
                remoting = null;
            }

            return states;
        }

        /// <summary>
        /// LongPolling
        /// </summary>
        /// <param name="timeout">timeout in seconds</param>
        /// <returns>true: read status</returns>
        public bool LongPolling(int timeout)
        {
            // Follows the same pattern as ReadStates: connection problems become a false result
            // instead of an exception.
            if (remoting == null)
            {
                try
                {
                    Initialize(true);
                }
                catch (Exception ex)
                {
                    states.Reset("LongPolling(1): " + ex.ToString());

                    return false; // no new state
                }
            }

            // The server's answer is passed through; any failure maps to false, the same value as
            // no new state, and drops the proxy.
            try
            {
                return remoting.LongPolling(20);
            }
            catch (Exception ex)
            {
                states.Reset("LongPolling(2): " + ex.ToString());
                remoting = null;
            }

            return false; // no new state
        }

        /// <summary>
        /// EventData
        /// </summary>
        public EventData ReadEventData()
        {
            if (remoting == null) { Initialize(true); }

            // Forwarded without a state check; the event data comes from the server unchanged.
            return remoting.ReadEventData();
        }

        /// <summary>
        /// ReadPhonebookData
        /// </summary>
        public PhonebookData ReadPhonebookData()
        {
            if (remoting == null) { Initialize(true); }

            Log("ReadPhonebookData: state is " + states.ToString());

            // Also refreshes the cache that CheckName reads; the logged states are the cached
            // ones.
            phonebookData = remoting.ReadPhonebookData();

            return phonebookData;
        }

        /// <summary>
        /// GetString
        /// </summary>
        public string GetString(string stringId)
        {
            // Empty ids are rejected like null, before any connection is made.
            if (string.IsNullOrEmpty(stringId))
            {
                throw new ArgumentNullException("stringId");
            }

            if (remoting == null) { Initialize(true); }

            return remoting.GetString(stringId);
        }

        /// <summary>
        /// GetCurrentCulture
        /// </summary>
        public string GetCurrentCulture()
        {
            if (remoting == null) { Initialize(true); }

            return remoting.GetCurrentCulture();
        }

        /// <summary>
        /// ReadSmsData
        /// </summary>
        public SmsData ReadSmsData()
        {
            if (remoting == null) { Initialize(true); }

            Log("ReadSmsData: state is " + states.ToString());

            // Replaces the smsData cache, so a later SendSMS uses these capabilities for its
            // Unicode check.
            smsData = remoting.ReadSmsData();

            return smsData;
        }

        /// <summary>
        /// ReadDevices
        /// </summary>
        /// <returns>collection</returns>
        private ReadOnlyCollection<Device> Read_Devices()
        {
            if (remoting == null) { Initialize(true); }

            Log("Read_Devices: state is " + states.ToString());

            List<Device> tempCol = new List<Device>();

            // A null list from the server yields an empty collection rather than null, so callers
            // can iterate without a check.
            List<WanDevice> lc = remoting.GetClonedDevices();

            if (lc != null)
            {
                foreach (WanDevice d in lc)
                {
                    // Each server device is copied field by field into a Device; IsDefault is set
                    // to false for every entry.
                    Device dev = new Device();

                    dev.DriverVersion = d.DriverVersion;
                    dev.FirmwareVersion = d.FirmwareVersion;
                    dev.IMEI = d.IMEI;
                    dev.IsCurrent = d.IsCurrent;
                    dev.IsDefault = false;
                    dev.Manufacturer = d.Manufacturer;
                    dev.Model = d.Model;
                    dev.Name = d.Name;
                    dev.Type = d.Type;
                    dev.ActivityStatus = d.ActivityStatus;

                    tempCol.Add(dev);
                }
            }
            return new ReadOnlyCollection<Device>(tempCol);
        }

        /// <summary>
        /// ReadDevices
        /// </summary>
        [ComVisible(false)]
        public ReadOnlyCollection<Device> ReadDevices()
        {
            Log("ReadDevices");

            // Read_Devices already logs the state; this wrapper adds one line per device.
            ReadOnlyCollection<Device> tempCol = Read_Devices();

            #region Log

            foreach (Device dev in tempCol)
            {
                Log("*" + dev.ToString());
            }
            #endregion Log

            return tempCol;
        }

        /// <summary>
        /// OpenDevices
        /// </summary>
        public int OpenDevices()
        {
            // A second open without CloseDevices throws, even after ReadNextDevice has reached the
            // end.
            if (deviceList != null)
            {
                throw new InvalidOperationException("OpenDevices: Devices not closed!");
            }

            Log("OpenDevices");

            deviceListIndex = 0;

            deviceList = Read_Devices();

            return deviceList.Count;
        }

        /// <summary>
        /// ReadNextDevice
        /// </summary>
        public Device ReadNextDevice()
        {
            if (deviceList == null)
            {
                throw new InvalidOperationException("ReadNextDevice: Devices not opened!");
            }

            // Returns null at the end, on every further call, until CloseDevices resets the
            // cursor.
            if (deviceListIndex < deviceList.Count)
            {
                // read current object
                Device device = deviceList[deviceListIndex];

                // increment for next read shot
                deviceListIndex++;

                Log("* ReadNextDevice:" + device.ToString());

                return device;
            }
            else
            {
                // no more devices
                Log("* ReadNextDevice: EOF");

                return null;
            }
        }

        /// <summary>
        /// CloseDevices
        /// </summary>
        public void CloseDevices()
        {
            if (deviceList == null)
            {
                throw new InvalidOperationException("CloseDevices: Devices not opened!");
            }

            Log("CloseDevices");

            // Clearing the list is what allows the next OpenDevices.
            deviceList = null;
            deviceListIndex = 0;
        }

        /// <summary>
        /// ReadCurrentDevice
        /// </summary>
        public Device ReadCurrentDevice()
        {
            if (remoting == null) { Initialize(true); }

            // Goes through ReadDevices, so every device is logged, and returns the first one
            // flagged current, or null when none is.
            ReadOnlyCollection<Device> coll = ReadDevices();

            foreach (Device dev in coll)
            {
                if (dev.IsCurrent)
                {
                    Log("ReadCurrentDevice: " + dev.ToString());

                    return dev;
                }
            }

            Log("ReadCurrentDevice: no current");

            return null;
        }

        /// <summary>
        /// ReadSIMs
        /// </summary>
        private void ReadSIMs()
        {
            #region Read

            // Called only from ReadFromServer, after Initialize has set remoting, so no null test
            // is made here.
            List<SimCard> lc = remoting.GetClonedSims();

            if (lc == null)
            {
                Log("ReadSIMs: null");

                return;
            }
            #endregion Read

            #region Parse

            Log("ReadSIMs: Nb=" + lc.Count);

            // Null entries are skipped, and the loop stops at the first SIM flagged current; if
            // none is flagged, currentSim keeps its earlier value.
            foreach (SimCard c in lc)
            {
                if (c != null)
                {
                    Log("SIM: " + c);

                    if (c.IsCurrent)
                    {
                        currentSim = c;

                        Log(currentSim.ToString());

                        break;
                    }
                }
            }

            #endregion Parse
        }

        /// <summary>
        /// ReadSIMs
        /// </summary>
        /// <returns>collection</returns>
        private ReadOnlyCollection<Sim> Read_Sims()
        {
            if (remoting == null) { Initialize(true); }

            // currentSim is cleared here, and this method does not set it again; only ReadSIMs
            // assigns it.
            currentSim = null;

            Log("Read_Sims: state is " + states.ToString());

            #region Read

            List<SimCard> lc = remoting.GetClonedSims();

            #endregion Read

            #region Parse

            List<Sim> tempCol = new List<Sim>();

            if (lc != null)
            {

                foreach (SimCard c in lc)
                {
                    if (c != null)
                    {
                        Log("Read_Sims1: " + c.ToString());

                        // Each non-null SimCard becomes a Sim built from its IMSI, ICCID, home
                        // operator and own number; IsCurrent is copied only when it is true.
                        Sim sim = new Sim(
                            c.IMSI,
                            c.IccId,
                            c.HomeOpId,
                            c.OwnNumber);

                        if (c.IsCurrent)
                        {
                            sim.IsCurrent = true;
                        }
                        tempCol.Add(sim);
                    }
                }
            }

            #endregion Parse

            // Each converted Sim is logged again, so the log shows both the server form and the
            // converted form.
            foreach (Sim sim in tempCol)
            {
                Log("Read_Sims2: " + sim.ToString());
            }

            return new ReadOnlyCollection<Sim>(tempCol);
        }

        /// <summary>
        /// ReadSims
        /// </summary>
        [ComVisible(false)]
        public ReadOnlyCollection<Sim> ReadSims()
        {
            Log("ReadSims");

            // Read_Sims logs each entry twice, and this wrapper adds a third line per SIM.
            ReadOnlyCollection<Sim> tempCol = Read_Sims();

            #region Log

            foreach (Sim sim in tempCol)
            {
                Log("*" + sim.ToString());
            }
            #endregion Log

            return tempCol;
        }

        /// <summary>
        /// OpenSims
        /// </summary>
        public int OpenSims()
        {
            // Opening a second SIM cursor without CloseSims throws.
            if (simList != null)
            {
                throw new InvalidOperationException("OpenSims: Sims not closed!");
            }

            Log("OpenSims");

            simListIndex = 0;

            simList = Read_Sims();

            return simList.Count;
        }
        /// <summary>
        /// ReadNextSim
        /// </summary>
        public Sim ReadNextSim()
        {
            if (simList == null)
            {
                throw new InvalidOperationException("ReadNextSim: Sims not opened!");
            }

            // Returns null at the end, on every further call, until CloseSims resets the cursor.
            if (simListIndex < simList.Count)
            {
                // read current object
                Sim sim = simList[simListIndex];

                // increment for next read shot
                simListIndex++;

                Log("* ReadNextSim:" + sim.ToString());

                return sim;
            }
            else
            {
                // no more SIMs
                Log("* ReadNextSim: EOF");

                return null;
            }
        }

        /// <summary>
        /// CloseSims
        /// </summary>
        public void CloseSims()
        {
            if (simList == null)
            {
                throw new InvalidOperationException("CloseSims: Sims not opened!");
            }

            Log("CloseSims");

            simList = null;
            simListIndex = 0;
        }

        /// <summary>
        /// ReadCurrentSim
        /// </summary>
        public Sim ReadCurrentSim()
        {
            if (remoting == null) { Initialize(true); }

            // Calls Read_Sims rather than ReadSims, so it skips the wrapper's extra log lines; it
            // returns the first current SIM or null.
            ReadOnlyCollection<Sim> list = Read_Sims();

            foreach (Sim sim in list)
            {
                if (sim.IsCurrent)
                {
                    Log("ReadCurrentSim: " + sim.ToString());

                    return sim;
                }
            }

            Log("ReadCurrentSim: no current");

            return null;
        }

        /// <summary>
        /// SetPin
        /// </summary>
        /// <param name="pin">pin</param>
        public void SetPin(string pin)
        {
            if (remoting == null) { Initialize(true); }

            // PIN entry goes to the server unchanged, with no state check here.
            remoting.EnterPin(pin);
        }

        /// <summary>
        /// SetPuk
        /// </summary>
        /// <param name="puk">puk</param>
        /// <param name="pin">pin</param>
        public void SetPuk(string puk, string pin)
        {
            if (remoting == null) { Initialize(true); }

            // puk and the new pin are passed together in one server call.
            remoting.EnterPuk(puk, pin);
        }

        /// <summary>
        /// SetIsPinRequested
        /// </summary>
        /// <param name="pin">pin</param>
        /// <param name="request">request pin?</param>
        public bool SetIsPinRequested(string pin, bool request)
        {
            if (remoting == null) { Initialize(true); }

            // The server's answer is returned unchanged.
            return remoting.SetIsPinRequested(pin, request);
        }

        /// <summary>
        /// ChangePin.
        /// </summary>
        /// <param name="oldPin">pin</param>
        /// <param name="newPin">new pin</param>
        public bool ChangePin(string oldPin, string newPin)
        {
            if (remoting == null) { Initialize(true); }

            // The server's answer is returned unchanged; both PINs are passed as given.
            return remoting.ChangePin(oldPin, newPin);
        }

        /// <summary>
        /// SetSavePin
        /// </summary>
        /// <param name="savePin">save pin?</param>
        public void SetSavePin(bool savePin)
        {
            if (remoting == null) { Initialize(true); }

            remoting.SetSavePin(savePin);
        }

        /// <summary>
        /// GetSupportedRat
        /// </summary>
        public PreferredWanConnection GetSupportedRat()
        {
            if (remoting == null) { Initialize(true); }

            // The supported RAT comes from the server and is not cached here.
            return remoting.GetSupportedRat();
        }

        /// <summary>
        /// SetPreferredRat
        /// </summary>
        /// <param name="preferredWanConnection">preferred RAT</param>
        public void SetPreferredRat(PreferredWanConnection preferredWanConnection)
        {
            if (remoting == null) { Initialize(true); }

            remoting.SetPreferredRat(preferredWanConnection);
        }

        /// <summary>
        /// ReadConnectionPreferences
        /// </summary>
        private void ReadConnectionPreferences()
        {
            // The empty list is replaced at once by the server result, which may be null.
            // A null result is replaced by the empty list again, so cps is never null.
            List<ConnectionPreference> cp = new List<ConnectionPreference>();

            cps = new ReadOnlyCollection<ConnectionPreference>(cp);

            // ReadOnlyCollection is the server's own type here, so no copy is made.
            cps = remoting.ReadConnectionPreferences();

            if (cps == null)
            {
                Log("ReadConnectionPreferences: null");

                cps = new ReadOnlyCollection<ConnectionPreference>(cp);

                return;
            }

            #region Log

            // The count and every preference are logged, one line each.
            Log("ReadConnectionPreferences: Nb=" + cps.Count);

            foreach (ConnectionPreference c in cps)
            {
                Log("ReadConnectionPreferences: " + c);
            }
            #endregion Log
        }

        /// <summary>
        /// ReadNamedWANProfiles
        /// </summary>
        /// <returns>collection</returns>
        private ReadOnlyCollection<WWANProfile> Read_WWANProfiles()
        {
            if (remoting == null) { Initialize(true); }

            Log("Read_WWANProfiles: state is " + states.ToString());

            // The preferences are read again on each call, so the profiles reflect the server, not
            // the cps loaded at connect time.
            ReadConnectionPreferences();

            List<WWANProfile> tempCol = new List<WWANProfile>();

            // cps is not null after the call above, so an empty or null server answer gives an
            // empty collection.
            foreach (ConnectionPreference c in cps)
            {
                // Each preference maps to one profile; some fields are renamed on the way, e.g.
                // ApnName to APN and PrimaryDNS to DNS.
                WWANProfile prof = new WWANProfile();

                prof.Account = c.Account;
                prof.APN = c.ApnName;
                prof.ConnectionBehaviour = c.ConnectionBehaviour;
                prof.HomeOP = c.HomeOpId;
                prof.Name = c.Name;
                prof.Pass = c.Pass;
                prof.DNS = c.PrimaryDNS;
                prof.DNSv6 = c.PrimaryDNSv6;
                prof.WINS = c.PrimaryWINS;
                prof.DNS2 = c.SecondaryDNS;
                prof.DNS2v6 = c.SecondaryDNSv6;
                prof.WINS2 = c.SecondaryWINS;
                prof.Security = c.Security;
                prof.User = c.User;
                prof.IpAddress = c.IpAddress;
                prof.Ipv6Address = c.Ipv6Address;
                
                tempCol.Add(prof);
            }

            return new ReadOnlyCollection<WWANProfile>(tempCol);
        }

        /// <summary>
        /// ReadWWANProfiles
        /// </summary>
        [ComVisible(false)]
        public ReadOnlyCollection<WWANProfile> ReadWWANProfiles()
        {
            Log("ReadWWANProfiles");

            ReadOnlyCollection<WWANProfile> tempCol = Read_WWANProfiles();

            #region Log

            foreach (WWANProfile prof in tempCol)
            {
                Log("*" + prof.ToString());
            }
            #endregion Log

            return tempCol;
        }

        /// <summary>
        /// OpenWWANProfiles
        /// </summary>
        public int OpenWWANProfiles()
        {
            // A second open without CloseWWANProfiles throws.
            if (wwanProfileList != null)
            {
                throw new InvalidOperationException("OpenWWANProfiles: WWANProfiles not closed!");
            }

            Log("OpenWWANProfiles");

            wwanProfileListIndex = 0;

            wwanProfileList = Read_WWANProfiles();

            return wwanProfileList.Count;
        }

        /// <summary>
        /// ReadNextWWANProfile
        /// </summary>
        public WWANProfile ReadNextWWANProfile()
        {
            if (wwanProfileList == null)
            {
                throw new InvalidOperationException("ReadNextWWANProfile: WWANProfiles not opened!");
            }

            // Returns null at the end, on every further call, until CloseWWANProfiles resets the
            // cursor.
            if (wwanProfileListIndex < wwanProfileList.Count)
            {
                // read current object
                WWANProfile wwp = wwanProfileList[wwanProfileListIndex];

                // increment for next read shot
                wwanProfileListIndex++;

                Log("* ReadNextWWANProfile:" + wwp.ToString());

                return wwp;
            }
            else
            {
                // no more profiles
                Log("* ReadNextWWANProfile: EOF");

                return null;
            }
        }

        /// <summary>
        /// CloseWWANProfiles
        /// </summary>
        public void CloseWWANProfiles()
        {
            if (wwanProfileList == null)
            {
                throw new InvalidOperationException("CloseWWANProfiles: WWANProfiles not opened!");
            }

            Log("CloseWWANProfiles");

            wwanProfileList = null;
            wwanProfileListIndex = 0;
        }

        /// <summary>
        /// SetWWANProfile
        /// </summary>
        /// <param name="profile">WWAN profile</param>
        public void SetWWANProfile(WWANProfile profile)
        {
            // Null is rejected before connecting; the profile is then logged and sent unchanged.
            if (profile == null)
            {
                throw new ArgumentNullException("profile");
            }

            if (remoting == null) { Initialize(true); }

            Log("SetWWANProfile: " + profile.ToString());

            remoting.SetWWANProfile(profile);
        }

        #region AT

        /// <summary>
        /// SendAtString (IAtCommands)
        /// </summary>
        /// <param name="command">AT command</param>
        public void SendATCommand(string command)
        {
            // Empty or null commands are rejected before connecting.
            if (string.IsNullOrEmpty(command))
            {
                throw new ArgumentNullException("atCommand");
            }

            if (remoting == null) { Initialize(true); }

            Log("SendAtString: " + command);

            // The command is forwarded without a check of the connection state.
            remoting.SendATCommand(command);
        }

        /// <summary>
        /// ReadAtString
        /// </summary>
        public string ReadATResponses()
        {
            if (remoting == null) { Initialize(true); }

            return string.Empty;
        }

        #endregion AT

        #region ATQUEUE

        /// <summary>
        /// CreateAtQueue (IAtQueue)
        /// </summary>
        public void CreateAtQueue()
        {
            // queueId is static, so a CreateAtQueue from any instance in the process throws until
            // CloseAtQueue clears it.
            if (queueId != Guid.Empty)
            {
                throw new InvalidOperationException("CreateAtQueue: Queue already created!");
            }

            if (remoting == null) { Initialize(true); }

            // A new Guid names the queue; its text form is the key passed to the server by all
            // three queue calls.
            queueId = Guid.NewGuid();

            Log("CreateAtQueue: " + queueId);

            // If the server call throws, queueId stays set, and CreateAtQueue keeps refusing until
            // CloseAtQueue runs.
            remoting.CreateAtQueue(queueId.ToString());
        }

        /// <summary>
        /// ReadAtQueue
        /// </summary>
        /// <returns>strings</returns>
        public string[] ReadAtQueue()
        {
            if (queueId == Guid.Empty)
            {
                throw new InvalidOperationException("ReadATResponses: Queue does not exist!");
            }

            Log("ReadATResponses: " + queueId);

            // The queue is named by the static id, so another instance in the same process reads
            // the same queue.
            string[] ret = remoting.ReadAtQueue(queueId.ToString());

            return ret;
        }

        /// <summary>
        /// CloseAtQueue
        /// </summary>
        public void CloseAtQueue()
        {
            if (queueId == Guid.Empty)
            {
                throw new InvalidOperationException("CloseAtQueue: Queue does not exist!");
            }

            Log("CloseAtQueue: " + queueId);

            remoting.CloseAtQueue(queueId.ToString());

            // Cleared only after the server call returns; if that call throws, the id stays set
            // and the queue still counts as open.
            queueId = Guid.Empty;
        }

        #endregion ATQUEUE

        #region USSD

        /// <summary>
        /// SendUssdCommand
        /// </summary>
        /// <param name="ussdType">USSD type</param>
        /// <param name="param">USSD number/character sequence</param>
        /// <param name="timeout">timeout in seconds (default 24h=86400s)</param>
        public bool SendUssdCommand(USSD ussdType, string param, int timeout)
        {
            if (string.IsNullOrEmpty(param))
            {
                throw new ArgumentNullException("param");
            }

            if (remoting == null) { Initialize(true); }

            // wait max 12 sec until NetworkAvailable

            for (int i = 0; i < 12; i++)
            {
                // Makes up to 12 reads with one-second pauses, about 12 seconds in all; the loop
                // ends early as soon as the network is available.
                states = remoting.ReadStates();

                if (states.NetworkAvailable)
                {
                    break;
                }

                Thread.Sleep(1000);
            }

            // Tested again because the loop also ends after the twelfth read with the network
            // still unavailable.
            if (states.NetworkAvailable)
            {
                // timeout is passed through in seconds, unchanged.
                return remoting.SendUssdCommand(ussdType, param, timeout);
            }

            string caller = StackHandler.GetCaller();

            string s = "Invalid MobileState '" + states.MobileState +
                "' detected calling method '" + caller + "'." + Environment.NewLine +
                "Allowed: <NetworkAvailable>";

            // The exception carries the mobile state from the last read and the allowed-state
            // text.
            throw new QUALALIAInvalidStateException(s,
                null, caller, states.MobileState, "<NetworkAvailable>");
        }

        /// <summary>
        /// CancelUssdSession
        /// </summary>
        public void CancelUssdSession()
        {
            if (remoting == null) { Initialize(true); }

            // Only one state read here, without the wait loop used when sending.
            states = remoting.ReadStates();

            if (states.NetworkAvailable)
            {
                remoting.CancelUssdSession();

                return;
            }

            string caller = StackHandler.GetCaller();

            string s = "Invalid MobileState '" + states.MobileState +
                "' detected calling method '" + caller + "'." + Environment.NewLine +
                "Allowed: <NetworkAvailable>";

            throw new QUALALIAInvalidStateException(s,
                null, caller, states.MobileState, "<NetworkAvailable>");
        }

        public string SendReceiveUssd(USSD ussdType, string param, int timeout)
        {
            UssdResultCode urcc;

            // The COM-visible form always requires network availability and discards the result
            // code.
            return SendReceiveUssd(ussdType, param, timeout, out urcc, true);
        }

        /// <summary>
        /// SendReceiveUssd
        /// </summary>
        /// <param name="ussdType">USSD type</param>
        /// <param name="param">USSD number/character sequence</param>
        /// <param name="timeout">timeout in seconds (default 24h=86400s)</param>
        /// <param name="checkNetworkAttach">require network availability</param>
        [ComVisible(false)]
        public string SendReceiveUssd(USSD ussdType, string param, int timeout, bool checkNetworkAttach = true)
        {
            UssdResultCode uResultCode;

            // Forwards to the full overload and drops the result code.
            return SendReceiveUssd(ussdType, param, timeout, out uResultCode, checkNetworkAttach);
        }

        /// <summary>
        /// SendReceiveUssd
        /// </summary>
        /// <param name="ussdType">USSD type</param>
        /// <param name="param">USSD number/character sequence</param>
        /// <param name="timeout">timeout in seconds (default 24h=86400s)</param>
        /// <param name="ussdResultCode">result code</param>
        /// <param name="checkNetworkAttach">require network availability</param>
        [ComVisible(false)]
        public string SendReceiveUssd(USSD ussdType, string param, int timeout, out UssdResultCode ussdResultCode, bool checkNetworkAttach = true)
        {
            if (string.IsNullOrEmpty(param))
            {
                throw new ArgumentNullException("param");
            }

            if (remoting == null) { Initialize(true); }

            // Stays NA until the server call below assigns it.
            ussdResultCode = UssdResultCode.NA;

            // wait max 12 sec until NetworkAvailable

            for (int i = 0; i < 12; i++)
            {
                states = remoting.ReadStates();

                if (states.NetworkAvailable)
                {
                    break;
                }

                Thread.Sleep(1000);
            }

            // With checkNetworkAttach false the command is sent even without a network, but only
            // after the full wait of about 12 seconds.
            if (!states.NetworkAvailable && checkNetworkAttach)
            {
                string caller = StackHandler.GetCaller();

                string s = "Invalid MobileState '" + states.MobileState +
                    "' detected calling method '" + caller + "'." + Environment.NewLine +
                    "Allowed: <NetworkAvailable>";

                throw new QUALALIAInvalidStateException(s,
                    null, caller, states.MobileState, "<NetworkAvailable>");

            }

            // The result code comes back from the server through the out parameter.
            string ret = remoting.SendReceiveUssd(ussdType, param, timeout, out ussdResultCode);

            // Empty answers are not logged.
            if (!String.IsNullOrEmpty(ret))
            {
                Log("SendReceiveUssd: " + ret);
            }

            return ret;
        }

        /// <summary>
        /// TestUssdCommand (for testing only)
        /// </summary>
        /// <param name="ussdType"></param>
        /// <param name="message"></param>
        /// <param name="dataCodingSchema"></param>
        [ComVisible(false)]
        public void TestUssdCommand(USSD ussdType, UssdResultCode ussdResultCode, string message, string dataCodingSchema)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (remoting == null) { Initialize(true); }

            // Needs the network at this single read; there is no waiting, as in CancelUssdSession.
            states = remoting.ReadStates();

            if (states.NetworkAvailable)
            {
                remoting.TestUssdCommand(ussdType, ussdResultCode, message, dataCodingSchema);

                return;
            }

            string caller = StackHandler.GetCaller();

            string s = "Invalid MobileState '" + states.MobileState +
                "' detected calling method '" + caller + "'." + Environment.NewLine +
                "Allowed: <NetworkAvailable>";

            throw new QUALALIAInvalidStateException(s,
                null, caller, states.MobileState, "<NetworkAvailable>");
        }

        /// <summary>
        /// TestUssdCommand (for testing only)
        /// </summary>
        /// <param name="ussdType"></param>
        /// <param name="message"></param>
        public void TestUssdCommand(USSD ussdType, UssdResultCode ussdResultCode, string message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            // Forwards with the fixed data coding schema string shown, after the same null check.
            TestUssdCommand(ussdType, ussdResultCode, message, "15");
        }

        #endregion USSD

        /// <summary>
        /// ExitQUALALIA
        /// </summary>
        /// <param name="exitMode">exit mode</param>
        public void ExitQUALALIA(QualaliaExitMode exitMode)
        {
            // The mode is validated before connecting, so an unsupported value throws without
            // opening the connection.
            switch (exitMode)
            {
                case QualaliaExitMode.ApplicationExit:
                case QualaliaExitMode.Restart:
                case QualaliaExitMode.InBackground:
                case QualaliaExitMode.DoNotStartNewInstance:
                    break;

                default:
                    #region n.i.

                    throw new QUALALIAParameterErrorException(
                        "Error in method 'ExitQUALALIA'. QualaliaExitMode not supported!" + Environment.NewLine +
                        "Allowed exit modes = ApplicationExit, Restart, InBackground, DoNotStartNewInstance." + Environment.NewLine +
                        "Wrong exit modes=" + exitMode,
                        null, StackHandler.GetCaller(), "exitMode");

                    #endregion n.i.
            }

            if (remoting == null) { Initialize(true); }

            // Forwarded to the server; this instance keeps its proxy afterwards.
            remoting.ExitQUALALIA(exitMode);
        }

        public void SendQualaliaAction(QualaliaAction action)
        {
            if (remoting == null) { Initialize(true); }

            // Forwarded without any check of the action value.
            remoting.SendQualaliaAction(action);
        }

        #region MESSAGES

        /// <summary>
        /// ShowMessage
        /// </summary>
        /// <param name="title">title</param>
        /// <param name="message">message</param>
        /// <param name="icon">icon</param>
        public void ShowMessage(string title, string message, MessageBoxIcon icon)
        {
            if (string.IsNullOrEmpty(title))
            {
                throw new ArgumentNullException("title");
            }

            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException("message");
            }

            if (remoting == null) { Initialize(true); }

            // Title, message and icon are packed into a GenericException, so text messages and
            // ShowException both go through the same server call.
            remoting.ShowMessage(
                new GenericException("ShowMessage", title, message, icon));
        }

        /// <summary>
        /// ShowException
        /// </summary>
        /// <param name="exception">exception</param>
        public void ShowException(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            if (remoting == null) { Initialize(true); }

            remoting.ShowMessage(exception);
        }

        #endregion MESSAGES

        #region APPLICATIONS

        /// <summary>
        /// StartDashboard
        /// </summary>
        /// <param name="waitUntilReady">seconds to wait until ready; >=4</param>
        public void StartDashboard(int waitUntilReady)
        {
            // Values below 4 are rejected; the loop below spends waitUntilReady minus 3 one-second
            // polls.
            if (waitUntilReady < 4)
            {
                throw new QUALALIAParameterErrorException("waitUntilReady > 3 seconds!",
                    null, StackHandler.GetCaller(), "waitUntilReady");
            }

            // A non-null proxy means this instance is already connected, which is taken to mean
            // the dashboard is running.
            if (remoting != null)
            {
                // The exception reports QualaliaBusy as the state whatever the real cached state
                // is.
                throw new QUALALIAInvalidStateException(
                    "Dashboard already started: State=" + states.ToString(),
                    null, StackHandler.GetCaller(), State.QualaliaBusy, string.Empty);
            }

            string s = string.Empty;
            string fn = string.Empty;

            #region Start Dashboard

            // The setup directory is read from the local-machine registry; fn receives the value,
            // and s a text that is only logged.
            RegistryHandler.GetRegistryValue<string>(
                RegistryHive.LocalMachine,
                CommonStrings.RegistryKeyMisalia,
                CommonStrings.RegistryValueSetupDirectory,
                RegistryValueKind.String,
                out fn,
                out s);

            Log("StartDashboard " + s);

            if (!string.IsNullOrEmpty(fn))
            {
                // fn is replaced by the path that GetMainProcessPath derives from the directory,
                // and that file must exist.
                fn = FilenameHandler.GetMainProcessPath(fn);

                if (!File.Exists(fn))
                {
                    throw new OneParamException("StartProgram",
                        MessageID.ERR_MISALIA_START_NOT_EXISTS, fn);
                }

                Process p = new Process();

                p.StartInfo.FileName = fn;

                p.Start();

                // Disposing the Process releases only the handle; the started program keeps
                // running.
                p.Dispose();

                Log("StartDashboard: " + fn);

                // Waits 15 seconds unconditionally before the first connection attempt, on top of
                // waitUntilReady.
                Thread.Sleep(WaitUntilMisaliaIsReady);

                // If the server is not reachable yet, Initialize throws and StartDashboard fails
                // with it, while the process started above keeps running.
                Initialize(false); // do not interpret states

                #region wait till ready

                // With waitUntilReady 10 the loop makes at most 7 reads one second apart, so the
                // whole call can take about 15 + 7 = 22 seconds; waitUntilReady 4 gives a single
                // read.
                for (int i = 0; i < waitUntilReady - 3; i++)
                {
                    Thread.Sleep(1 * 1000);

                    states = remoting.ReadStates();

                    if (states.QualaliaStarted)
                    {
                        break;
                    }
                }

                Log("StartDashboard: " + states);

                // The SIM and preference caches are read even when the wait ran out, before the
                // timeout exception is thrown.
                ReadFromServer(); // interpret states

                if (!states.QualaliaStarted)
                {
                    throw new QUALALIATimeoutException("StartDashboard: Timeout",
                        null, StackHandler.GetCaller());
                }

                Log("StartDashboard: " + states);

                #endregion wait till ready
            }
            else
            {
                // An empty registry value ends here as a parameter error naming fn.
                throw new QUALALIAParameterErrorException("StartDashboard: " + fn,
                    null, StackHandler.GetCaller(), "fn");
            }
            #endregion Start Dashboard
        }

        /// <summary>
        /// StartSms
        /// </summary>
        public void StartSms()
        {
            // An empty argument string starts the SMS program with no arguments.
            StartSms(string.Empty);
        }

        /// <summary>
        /// StartSmsNewSms
        /// </summary>
        public void StartSmsNewSms()
        {
            // Passes *NEW* as the program's command-line argument.
            StartSms("*NEW*");
        }

        /// <summary>
        /// StartSmsReplySms
        /// </summary>
        /// <param name="id">id</param>
        public void StartSmsReplySms(string id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            // The id becomes the program's whole argument string.
            StartSms(id);
        }

        /// <summary>
        /// StartSms
        /// </summary>
        /// <param name="param">start parameter</param>
        private void StartSms(string param)
        {
            if (param == null)
            {
                throw new ArgumentNullException("param");
            }

            string s = string.Empty;
            string fn = string.Empty;

            // Uses the same registry lookup as StartDashboard but builds the executable path
            // itself.
            RegistryHandler.GetRegistryValue<string>(
                RegistryHive.LocalMachine,
                CommonStrings.RegistryKeyMisalia,
                CommonStrings.RegistryValueSetupDirectory,
                RegistryValueKind.String,
                out fn,
                out s);

            Log("StartSms " + s);

            if (!string.IsNullOrEmpty(fn))
            {
                // The path is built by plain concatenation, so the registry value must end with a
                // separator: a setup directory D\ gives D\Bin\ followed by SmsProcessName and
                // .EXE.
                fn += "Bin\\";
                fn += CommonStrings.SmsProcessName + ".EXE";

                if (!File.Exists(fn))
                {
                    throw new OneParamException("StartProgram",
                        MessageID.ERR_MISALIA_START_NOT_EXISTS, fn);
                }

                // Unlike StartDashboard, no wait or connection follows; the method returns once
                // the process has started.
                Process p = new Process();

                p.StartInfo.FileName = fn;
                p.StartInfo.Arguments = param;

                p.Start();

                p.Dispose();

                Log("StartSmsApplication: " + fn + ";P=" + param);
            }
            else
            {
                throw new QUALALIAParameterErrorException("StartSmsApplication: " + fn,
                    null, StackHandler.GetCaller(), "fn");
            }
        }

        #endregion APPLICATIONS

        /// <summary>
        /// ResetUsage
        /// </summary>
        /// <param name="bearer">ST_CS, ST_PS, ST_TE</param>
        public void ResetUsage(ServiceType bearer)
        {
            if (remoting == null) { Initialize(true); }

            Log("Reset " + bearer);

            // The bearer value is passed to the server unchanged.
            remoting.ResetUsage(bearer);
        }

        /// <summary>
        /// LastWWANSession
        /// </summary>
        public UsageMobile LastWWANSession()
        {
            if (remoting == null) { Initialize(true); }

            // The logged state is the cached one and may be older than the server's.
            Log("LastWWANSession: state is " + states);

            return remoting.LastWWANSession();
        }


        /// <summary>
        /// Switching this on also makes the first write emit initMessages at the top of the file.
        /// </summary>
        public bool Logging
        {
            get { return logging; }
            set { logging = value; }
        }

        /// <summary>
        /// Log
        /// </summary>
        /// <param name="s">string</param>
        public void Log(string s)
        {
            bool lockTaken = false;
            // Entering with lockTaken lets the finally block release the lock only when it was
            // actually acquired.
            Monitor.Enter(logLock, ref lockTaken);
            try
            {
                // All work is skipped while logging is off, including writing initMessages.
                if (logging)
                {
                    if (s == null)
                    {
                        s = "*NULL*";
                    }

                    // Any failure inside this block is swallowed, so logging does not make an API
                    // call fail; the line is simply lost.
                    try
                    {
                        // The file is opened and closed for each line, so no writer stays open
                        // between calls.
                        FileInfo fi = new FileInfo(logfileFn);

                        StreamWriter sw;

                        // CreateText for a new file and AppendText otherwise; both write at the
                        // end of the file.
                        if (!fi.Exists)
                        {
                            sw = fi.CreateText();
                        }
                        else
                        {
                            sw = fi.AppendText();
                        }

                        if (!initMessagesWritten)
                        {
                            // Set before the write, so a failure while writing still counts
                            // initMessages as written.
                            initMessagesWritten = true;
                            sw.WriteLine(initMessages);
                        }

                        // Each line starts with the time from Logger.FormatHHmmssfff, then '|' and
                        // the text.
                        sw.WriteLine(Logger.FormatHHmmssfff(DateTime.Now) + "|" + s);

                        sw.Flush();
                        sw.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(logLock);
                }
            }
        }

        /// <summary>
        /// WriteServerLog
        /// </summary>
        /// <param name="s">string</param>
        public void WriteServerLog(string s)
        {
            // Every failure, local or remote, is swallowed.
            try
            {
                if (s == null)
                {
                    s = "*NULL*";
                }

                Log(s);

                // The server copy is sent only while connected; this method does not connect by
                // itself.
                if (remoting != null)
                {
                    Process p = Process.GetCurrentProcess();

                    // PID and thread id are padded to four digits, so PID 812 becomes 0812, and
                    // they are put before the text.
                    remoting.Log(
                        "**PID=" + p.Id.ToString("D4") +
                        ";TID=" + Kernel32Dll.CliGetCurrentThreadId().ToString("D4") +
                        "|" + s);

                    p.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }
       
        /// <summary>
        /// ReadProfileData
        /// </summary>
        /// <param name="query">query; could be "OPCO" or "QUALALIA"</param>
        /// <param name="key">key</param>
        public string ReadProfileData(string query, string key)
        {
            // Both arguments must be non-empty; each empty one is rejected with
            // ArgumentNullException.
            if (string.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException("query");
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            if (remoting == null) { Initialize(true); }

            Log("ReadProfileData: " + query);

            // The lookup is done by the server; no caching happens here.
            return remoting.ReadProfileData(query, key);
        }

        /// <summary>
        /// ReadProfileDataLocal
        /// </summary>
        /// <param name="query">query; could be "OPCO" or "QUALALIA"</param>
        /// <param name="key">key</param>
        public string ReadProfileDataLocal(string query, string key)
        {
            if (string.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException("query");
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            // This placeholder stays when GetData throws, so the method then returns the text of a
            // plain object instead of failing.
            object o = new Object();

            // The lookup runs locally through Reflections.GetData inside a Tracer scope named
            // after the query, without using the server proxy.
            using (Tracer parentTracer = new Tracer(query))
            {
                Log("ReadProfileDataLocal: " + query);

                try
                {
                    o = Reflections.GetData(parentTracer, query, key);
                }
                catch (Exception ex)
                {
                    Log("ReadProfileDataLocal: " + ex.ToString());
                }
            }
            return o.ToString();
        }

        public void Publish(CallbackEventArgs message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            // A message without a Key is rejected before connecting.
            if (string.IsNullOrEmpty(message.Key))
            {
                throw new ArgumentNullException("Key");
            }
            if (remoting == null) { Initialize(true); }

            Log("ReadOpcoData: " + message.ToString());

            // The message is passed on as is after it is logged.
            remoting.Publish(message);
        }


        /// <summary>
        /// AddCallbackHandler
        /// </summary>
        /// <param name="id">id</param>
        public void AddCallbackHandler(Guid id, string caller)
        {
            #region Log

            // caller is logged before the null check below, so a null caller still appears in the
            // log.
            Log("AddCallbackHandler ID= " + id.ToString() + "; Caller=" + caller);

            #endregion Log

            #region Call Server

            // The connection is made first, because the server is told about the handler at the
            // end.
            if (remoting == null) { Initialize(true); }
            
            #endregion Call Server

            #region Create ServerChannel

            
            if (caller == null)
            {
                throw new ArgumentNullException("caller");
            }

            // The Process object is disposed right after its id is read.
            Process p = Process.GetCurrentProcess();
            string p_id = p.Id.ToString("D4");
            p.Dispose();

            uint dw = Kernel32Dll.CliGetCurrentThreadId();
            string t_id = dw.ToString("D4");

            // caller is rewritten as PID|TID|time|caller, e.g. 0812|0044|time|name, before it is
            // sent to the server.
            caller = p_id + "|" + t_id + "|" + Logger.FormatHHmmssfff(DateTime.Now) + "|" + caller;

            // Both names come from id, so each handler gets its own port; the channel name is set
            // to portName, which is how RemoveCallbackHandler finds the channel again.
            string portName = "MISALIA" + id;
            string uri = "VMBURI" + id;

            Log("PID=" + p_id + ";TID=" + t_id + ";CallbackHandlerID=" + id +
                 ";portName=" + portName + ";uri=" + uri);

            #region Port Setting

            // portName, name and exclusiveAddressUse=false are the IpcServerChannel settings; the
            // Hashtable is used through IDictionary for the last two.
            Hashtable ht = new Hashtable();
            ht.Add("portName", portName);

            IDictionary props = ht;

            props.Add("exclusiveAddressUse", false);
            props.Add("name", portName);

            #endregion Port Setting


            #region Create IpcServerChannel

            Log("Create IpcServerChannel " + portName);

            // create server channel
            try
            {
                // The access-controlled channel is tried first; the runtime signals a missing
                // overload with MissingMethodException, and the fallback below handles that case.
                serverChannel = NewSecuredServerChannel(props);
            }
            catch (MissingMethodException)
            {
                // Mono: its IPC channel (a Unix domain socket) takes no security descriptor.
                serverChannel = new IpcServerChannel(props, null);
            }

            // Registered with ensureSecurity false; registering a second channel with the same
            // name throws, so one id can be added only once while its channel is registered.
            ChannelServices.RegisterChannel(serverChannel, false);

            Log("RegisterWellKnownServiceType=" + uri);

            // Publishes CallbackHandler as a singleton at the id-based URI, so one instance serves
            // every call made to that URI.
            RemotingConfiguration.RegisterWellKnownServiceType(
                typeof(Galrotro.Platform.CallbackHandler), uri,
                WellKnownObjectMode.Singleton);

            Log("CreateServerChannel done: Channel=" + serverChannel.ChannelName);

            #endregion Create IpcServerChannel

            #region Call Remoting

            // The server gets the id and the stamped caller only after the local endpoint exists.
            remoting.AddCallbackHandler(id, caller);
            #endregion Call Remoting

            #region Event Handler

            Log("Add Event Handler");

            // The static CallbackHandler event gets one subscription per AddCallbackHandler call;
            // two calls would raise EventHandler twice for each message.
            CallbackHandler.MessageEventHandler += new MessageEventHandler(CallbackHandler_MessageEventHandler);

            #endregion Event Handler

            #endregion Create ServerChannel
        }

        private static IpcServerChannel NewSecuredServerChannel(IDictionary props)
        {
            #region ACE (Access Control Entry)

            // The current Windows user becomes the owner, the group and one of the allowed
            // entries.
            SecurityIdentifier si =  WindowsIdentity.GetCurrent().User;

            // The DACL has room for three entries: deny to the network SID, and allow to
            // LocalSystem and to the current user, each with full control.
            DiscretionaryAcl dacl = new DiscretionaryAcl(false, false, 3);

            #region Add Access Control Entry

            dacl.AddAccess(
                AccessControlType.Deny,
                new SecurityIdentifier(WellKnownSidType.NetworkSid, null),
                (int)FileSystemRights.FullControl,
                InheritanceFlags.None, // There is nothing to inherit
                PropagationFlags.None); // There is nothing to propagate

            dacl.AddAccess(
                AccessControlType.Allow,
                new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                (int)FileSystemRights.FullControl,
                InheritanceFlags.None, // There is nothing to inherit
                PropagationFlags.None); // There is nothing to propagate

            dacl.AddAccess(
               AccessControlType.Allow,
               si,
               (int)FileSystemRights.FullControl,
               InheritanceFlags.None, // There is nothing to inherit
               PropagationFlags.None); // There is nothing to propagate

            #endregion Add Access Control Entry

            // The descriptor is neither a container nor a directory object; the system ACL is
            // null, so only the DACL above applies.
            CommonSecurityDescriptor security = new CommonSecurityDescriptor(
                false,
                false,
                ControlFlags.None,
                si,
                si,
                null,
                dacl);

            #endregion ACE (Access Control Entry)

            // The channel is created with this descriptor as its access control, using the same
            // properties as the fallback path.
            return new IpcServerChannel(props, null, security);
        }


        private void CallbackHandler_MessageEventHandler(object sender, CallbackEventArgs e)
        {
            // The delegate is copied to a local first, so an unsubscribe between the null test and
            // the call cannot cause a NullReferenceException.
            MessageEventHandler dh = EventHandler;
            if (dh != null)
            {
                Log("cbHandler -->" + e.ToString());

                // Subscribers run on the thread that delivered the callback, and the original
                // sender is passed through.
                dh(sender, e);
            }
        }

        /// <summary>
        /// RemoveCallbackHandler
        /// </summary>
        /// <param name="id">id</param>
        public void RemoveCallbackHandler(Guid id)
        {
            #region Log

            Log("RemoveCallbackHandler ID=" + id.ToString());

            #endregion Log

            #region Unregister EventHandler

            // Removing a new delegate for the same instance method detaches the one added in
            // AddCallbackHandler, because delegates with the same target and method compare equal.
            CallbackHandler.MessageEventHandler -= new MessageEventHandler(CallbackHandler_MessageEventHandler);

            #endregion Unregister EventHandler

            #region Remoting

            Log("Call Server: RemoveCallbackHandler");

            // The server is told first; if that call throws, the local channel stays registered.
            remoting.RemoveCallbackHandler(id);

            #endregion Remoting

            #region Server Channel

            // The channel is looked up by the same MISALIA-plus-id name that AddCallbackHandler
            // gave it; without a match, the method logs and returns.
            IChannel channel = ChannelServices.GetChannel("MISALIA" + id);

            if (channel == null)
            {
                Log("GetChannel returns *null*");

                return;
            }

            Log("Unregister server channel: " + channel.ChannelName);

            // Unregister the server channel
            ChannelServices.UnregisterChannel(channel);

            // The static slot is cleared even if it held a channel registered under another id.
            serverChannel = null;

            #endregion Server Channel
        }

        #endregion control

        #region CHECKER

        #region CheckContactsOption

        /// <summary>
        /// CheckContactsOption
        /// </summary>
        /// <param name="option"></param>
        private void CheckContactsOption(ContactsOption option)
        {
            // The caller name is taken once and used only in the exception messages.
            string caller = StackHandler.GetCaller();

            // mobile and simAccessible come from the cached states, which are not refreshed here;
            // they appear only in exception text.
            State mobile = states.MobileState;

            // phonebookData is reloaded on every check, and callers such as Save_Contacts read the
            // new limits afterwards.
            phonebookData = remoting.ReadPhonebookData();

            bool simAccessible = states.SimAccessible;

            // A phonebook that is not ready gives QUALALIAInvalidStateException; a ready one that
            // does not support the storage, or any option other than Sim or Device, gives
            // QUALALIAParameterErrorException.
            if (phonebookData.IsReady == InfoMode.True)
            {
                switch (option)
                {
                    case ContactsOption.Sim:

                        if (phonebookData.SupportsContactsOnSim)
                        {
                            return; // OK
                        }

                        break;

                    case ContactsOption.Device:

                        if (phonebookData.SupportsContactsOnDevice)
                        {
                            return; // OK
                        }

                        break;
                }

                #region Exception

                throw new QUALALIAParameterErrorException(
                    "Error in method '" + caller + "'. ContactsOption not supported!" + Environment.NewLine +
                    phonebookData.ToString() + Environment.NewLine +
                    "MobileState=" + mobile + ";IsSimAccessible=" + simAccessible,
                    null, StackHandler.GetCaller(), "option");

                #endregion Exception
            }
            throw new QUALALIAInvalidStateException(
              "Error in method '" + caller + "'. PhonebookData not ready!" + Environment.NewLine +
              phonebookData.ToString() + Environment.NewLine +
              "State=" + mobile + ";IsSimAccessible=" + simAccessible,
              null, StackHandler.GetCaller(), mobile, string.Empty);
        }

        #endregion CheckContactsOption

        #region CheckState

        /// <summary>
        /// CheckState
        /// </summary>
        /// <param name="id">method</param>
        /// <param name="allowed">Allowed state(s)</param>
        private void CheckState(string id, params object[] allowed)
        {
            // Always reads fresh states, so the check sees the current server state, and the cache
            // is updated as a side effect.
            states = remoting.ReadStates();

            State st = states.State;

            string wrongState = st.ToString() + " Mobile=" + states.MobileState.ToString();
            string allState = string.Empty;

            Log(id + " state is " + st);

            // allowed holds boxed State values, and the first match returns. With no match,
            // allState lists every allowed state followed by a space, e.g. "Ready SelectionDone
            // DisconnectPending ".
            for (int i = 0; i < allowed.Length; i++)
            {
                State s = (State)allowed[i];

                allState += s.ToString() + " ";

                if (s == st)
                {
                    #region OK - go on

                    return;

                    #endregion OK - go on
                }
            }

            #region Wrong State -> Exception

            string message = "Invalid state '" + wrongState + "' detected calling method '" + id + "'." + Environment.NewLine +
                "Allowed: " + allState;

            // The exception carries the actual state and the list of allowed states for the caller
            // to inspect.
            throw new QUALALIAInvalidStateException(message,
                null, id, st, allState);

            #endregion Wrong State -> Exception
        }

        #endregion CheckState

        #endregion CHECKER

        #region Checkers

        /// <summary>
        /// CheckPhoneNumber
        /// </summary>
        /// <param name="phone">phone</param>
        /// <param name="maxlenPhoneNumber">maxlenPhoneNumber</param>
        private static void CheckPhoneNumber(string phone, int maxlenPhoneNumber)
        {
            // Null and empty are both rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(phone))
            {
                throw new ArgumentNullException("phone");
            }

            int phoneLength = phone.Length;

            // Length is checked before content, so a number that is too long gets the length error
            // even if its chars are invalid.
            if (phoneLength > maxlenPhoneNumber)
            {
                #region Too long

                throw new QUALALIAParameterErrorException(
                    "Phone " + phone + " is too long (> " + maxlenPhoneNumber.ToString() + " chars).",
                    null, StackHandler.GetCaller(), "phone");

                #endregion Too long
            }

            // compatibility conditions
            for (short i = 0; i < phoneLength; i++)
            {
                // Only digits are allowed, plus '+' in the first position: "+4930" passes, while
                // "49+30" and "49 30" fail.
                if (phone[i] < '0' || phone[i] > '9') // not '0'...'9'
                {
                    if (phone[i] != '+' || i != 0) // not ('+'&&Position==0)
                    {
                        // not valid
                        #region n.i.

                        throw new QUALALIAParameterErrorException(
                            "Phone " + phone + " is not a valid",
                            null, StackHandler.GetCaller(), "phone");

                        #endregion n.i.
                    }
                }
            }
        }

        /// <summary>
        /// CheckSmsMessage
        /// </summary>
        /// <param name="message">message</param>
        private void CheckSmsMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException("message");
            }

            // Length counts string chars, not bytes or SMS parts.
            int messageLength = message.Length;

            if (messageLength > MaxLenSmsMessage)
            {
                #region Too long

                throw new QUALALIAParameterErrorException(
                    "Message " + message + " is too long (> " +
                    MaxLenSmsMessage.ToString() + " chars).",
                    null, StackHandler.GetCaller(), "message");

                #endregion Too long
            }

            // smsData must be loaded before this call; SendSMS takes care of that.
            if (!smsData.SendSmsSupportsUnicode)
            {
                if (!EncodingHandler.IsAscii(message))
                {
                    #region n.i.

                    throw new QUALALIAParameterErrorException(
                        "Message " + message + " is not ASCII and SMS does not support unicode",
                        null, StackHandler.GetCaller(), "message");

                    #endregion n.i.
                }
            }
        }

        /// <summary>
        /// CheckName
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="len">length</param>
        /// <param name="maxNameLength">maxlenName</param>
        private void CheckName(string name, int len, int maxNameLength)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // len comes from the caller rather than from name; Save_Contacts passes the name
            // length and a limit that may have been widened for Unicode.
            if (len > maxNameLength)
            {
                #region Name Too long

                throw new QUALALIAParameterErrorException(
                    "Name " + name + " is too long (> " + maxNameLength + " chars).",
                    null, StackHandler.GetCaller(), "message");

                #endregion Name Too long
            }

            // Non-ASCII names fail only when the phonebook lacks Unicode support; with support,
            // they were already held to the widened limit in Save_Contacts.
            if (!phonebookData.PhonebookSupportsUnicode)
            {
                if (!EncodingHandler.IsAscii(name))
                {
                    #region not ASCII

                    throw new QUALALIAParameterErrorException(
                        "Name " + name + " is not ASCII & phonebook does not support unicode",
                        null, StackHandler.GetCaller(), "message");

                    #endregion not ASCII
                }
            }
        }

        #endregion Checkers
    }
}
