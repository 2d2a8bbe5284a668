/*
 * Acts as one MarshalByRefObject facade that passes AT command, AT queue, USSD, SMS, phonebook,
 * GPS and mobile connection calls to implementations taken from the core instance provider, and
 * adds profile, market segment, usage, string and culture operations of its own. Several pieces of
 * static state are shared by every instance: the client callback list guarded by padLock, the
 * lazily created connection state cache, the startup flag and the named remoting mutex. A
 * published API event reaches clients in two ways. A static handler pushes it to each client
 * registered through AddCallbackHandler, and a per-instance handler wakes a waiting LongPolling
 * call. Signal(Startup) takes the mutex, and Shutdown releases it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using Galrotro.Api;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Resources;
using Galrotro.SmsContactManager;
using Galrotro.Base.Contracts;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Security.Principal;
using System.Security.AccessControl;
using AccountType = Galrotro.Data.AccountType;

namespace Galrotro.Core.Remoting
{
    //
    // Sample code
    // http://www.csharphelp.com/archives2/archive596.html
    // http://www.codeproject.com/Articles/16108/IPC-by-Remoting-under-C
    //
    public sealed class ConnectionServices : MarshalByRefObject, IConnectionServices, IMobileConnectionServices, IAtCommands, IAtQueue, IPhonebookHandler, ISmsHandler, IUssdCommands, IGpsHandler, IConnectionStateCache
    {
        /// <summary>
        /// Static, so the static mutex helpers and every instance write through the same logger.
        /// </summary>
        static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.C, "Con Srv");

        /// <summary>
        /// Taken by AddCallbackHandler, RemoveCallbackHandler and the publish fan-out, so the
        /// callback list is never changed while a publish walks it. A slow client Publish call
        /// therefore also delays registration and removal.
        /// </summary>
        static readonly object padLock = new object();

        /// <summary>
        /// Holds the named mutex from Signal(Startup) until Shutdown or SystemShutdown. Null means
        /// it is not currently held by this class.
        /// </summary>
        static Mutex mutex = null;

        /// <summary>
        /// Per instance and initially unsignaled. Each Set releases one waiting LongPolling call
        /// and resets itself. A Set with no waiter stays pending, so the next LongPolling returns
        /// true at once.
        /// </summary>
        private readonly AutoResetEvent longPolling = new AutoResetEvent(false);

        /// <summary>
        /// Static and null until a ConnectToCached or DisconnectToCached accessor first runs. While
        /// it is null, ReadStates, ReadCurrentConnectionData and Signal fall back to the mobile
        /// manager, and CacheData does nothing.
        /// </summary>
        static ConnectionStateCache statesCache = null;
        /// <summary>
        /// Returns the static field, so every instance sees the same cache.
        /// </summary>
        public ConnectionStateCache StatesCache
        {
            get
            {
                return statesCache;
            }
        }

        static bool startupDone = false;
        /// <summary>
        /// Only Signal changes it: true after Startup, false after Shutdown or SystemShutdown.
        /// Being static, it reflects the last such opcode sent to any instance.
        /// </summary>
        public static bool StartupDone
        {
            get
            {
                return startupDone;
            }

            private set
            {
                startupDone = value;
            }
        }

        /// <summary>
        /// Created on the first AddCallbackHandler call. It holds one entry per registration, and
        /// the Add path does not check for an existing id.
        /// </summary>
        static List<CallbackId> callbackIDs = null;

        #region Service Locator
        /// <summary>
        /// Filled once in the constructor. The phonebook, SMS (in its later region) and GPS methods
        /// check their handler for null and return empty or default results. The other handlers are
        /// called without such a check.
        /// </summary>
        private readonly IAtCommands atCommands;
        private readonly IAtQueue atQueue;
        private readonly IUssdCommands ussdCommands;
        private readonly IMobileConnectionServices mobileManager;
        private readonly IPhonebookHandler phonebookHandler;
        private readonly ISmsHandler smsCore;
        private readonly IGpsHandler gpsHandler;
        private readonly IL2MobileCore mobileCore;
        #endregion

        /// <summary>
        /// Raised by UssdCommandCanceled, with this facade as sender, each time the USSD
        /// implementation reports a cancel.
        /// </summary>
        public event EventHandler<UssdCanceledEventArgs> OnUssdCanceled;


        /// <summary>
        /// Each instance resolves its services from the singleton provider and subscribes two
        /// handlers. Nothing in the class unsubscribes them, so every instance created keeps
        /// receiving publish and cancel events.
        /// </summary>
        public ConnectionServices()
        {
            ICoreInstanceProvider instanceProvider = CoreInstanceProvider.CoreInstanceProvider.Instance;

            this.atCommands = instanceProvider.GetInstanceOf<IAtCommands>();
            this.atQueue = instanceProvider.GetInstanceOf<IAtQueue>();
            this.ussdCommands = instanceProvider.GetInstanceOf<IUssdCommands>();
            this.phonebookHandler = instanceProvider.GetInstanceOf<IPhonebookHandler>();
            this.smsCore = instanceProvider.GetInstanceOf<ISmsHandler>();
            this.mobileManager = instanceProvider.GetInstanceOf<IMobileConnectionServices>();
            this.gpsHandler = instanceProvider.GetInstanceOf<IGpsHandler>();
            this.mobileCore = instanceProvider.GetInstanceOf<IL2MobileCore>();

            // This instance handler only wakes LongPolling. Pushing events to registered clients
            // is the job of the static ConnectionServices_OnPublishApi.
            Customization.OnPublishApi += Customization_OnPublishApi;
            // Runs after ussdCommands is assigned above. The subscription needs the resolved
            // instance.
            ussdCommands.OnUssdCanceled += UssdCommandCanceled;
        }

        /// <summary>
        /// Does not look at e beyond logging it. Any publish, whatever its content, wakes one
        /// LongPolling waiter of this instance.
        /// </summary>
        void Customization_OnPublishApi(object sender, CallbackEventArgs e)
        {
            logger.Log(TraceLevel.Verbose, "LongPolling set " + e);
            this.longPolling.Set();
        }

        /// <summary>
        /// Static events, so a subscriber sees exits and actions requested through any instance.
        /// ExitQUALALIA and SendQualaliaAction raise them.
        /// </summary>
        public static event EventHandler<QualaliaApiActionEventArgs> OnQualaliaAction;
        public static event EventHandler<QualaliaApiExitModeEventArgs> OnQualaliaExitMode;

        /// <summary>
        /// Static fan-out handler that AddCallbackHandler subscribes exactly once. Under padLock it
        /// calls Publish on each client proxy. It skips an entry whose CBH is null or whose
        /// IpcChannelStatus is false, and records a trace for it instead.
        /// </summary>
        static void ConnectionServices_OnPublishApi(object sender, CallbackEventArgs e)
        {
            using (Tracer scope = new Tracer(e))
            {
                try
                {
                    lock (padLock)
                    {
                        // A null or empty list only records "No Listener!". The handler stays
                        // subscribed after the last client is removed.
                        if (callbackIDs != null && callbackIDs.Count > 0)
                        {
                            foreach (CallbackId cbid in callbackIDs)
                            {
                                if (cbid.CBH != null)
                                {
                                    if (cbid.IpcChannelStatus)
                                    {
                                        scope.WriteTraceLine(cbid);
                                        // Publish is a remoting call into the client process. An
                                        // exception from one client is logged, and the clients
                                        // after it still get the event.
                                        try
                                        {
                                            cbid.CBH.Publish(e);
                                        }
                                        catch (Exception ex)
                                        {
                                            scope.WriteErrorLine(ex);
                                        }
                                    }
                                    else
                                    {
                                        scope.WriteTraceLine("CallbackHandler not ready", null);
                                    }
                                }
                                else
                                {
                                    scope.WriteTraceLine("No CallbackHandler for " + cbid, null);
                                }
                            }
                        }
                        else
                        {
                            scope.WriteTraceLine("No Listener!", null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    scope.WriteErrorLine(ex);
                }
            }
        }

     

        #region Data
        /// <summary>
        /// Prefers the cache once it exists and otherwise asks the mobile manager directly.
        /// Example: before any ConnectToCached subscription, the live mobile data is returned.
        /// After one, the cache's CurrentConnectionData is returned, which may be null.
        /// </summary>
        public ConnectionData ReadCurrentConnectionData()
        {
            
            ConnectionData cd = null;
            if (this.StatesCache != null)
            {
                cd = StatesCache.CurrentConnectionData;
            }
            else
            {
                cd = this.mobileManager.ReadMobileConnectionData();
            }
            return cd;
        }

        /// <summary>
        /// Always reads live mobile data and ignores the cache, unlike ReadCurrentConnectionData.
        /// </summary>
        public ConnectionData ReadMobileConnectionData()
        {
            return this.mobileManager.ReadMobileConnectionData();
        } 
        #endregion

        #region Ussd
        /// <summary>
        /// Send and read ussd command sync
        /// 
        /// Changelog:
        /// L2V1_20130122-001
        /// </summary>
        /// <param name="ussdType"></param>
        /// <param name="param"></param>
        /// <param name="timeout"></param>
        /// <param name="ussdResultCode"></param>
        /// <returns></returns>
        public string SendReceiveUssd(USSD ussdType, string param, int timeout, out UssdResultCode ussdResultCode)
        {
            // Blocks until the USSD implementation answers or times out. ussdResultCode is
            // whatever that implementation sets.
            return this.ussdCommands.SendReceiveUssd(ussdType, param, timeout, out ussdResultCode);
        }

        /// <summary>
        /// Send ussd command async 
        /// </summary>
        /// <param name="ussdType"></param>
        /// <param name="param"></param>
        /// <param name="timeout"></param>
        public bool SendUssdCommand(USSD ussdType, string param, int timeout)
        {
            return this.ussdCommands.SendUssdCommand(ussdType, param, timeout);
        }

        public void CancelUssdSession()
        {
            ussdCommands.CancelUssdSession();
        }

        void UssdCommandCanceled(object sender, UssdCanceledEventArgs ussdEvent)
        {
            // Copies the delegate to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null to invoke. With no subscriber, the cancel is dropped.
            EventHandler<UssdCanceledEventArgs> handler = OnUssdCanceled;
            if (handler != null)
            {
                USSD ussdType = ussdEvent.UssdType;
                UssdResultCode rescode = ussdEvent.ResultCode;
                // Builds new event args from the type and result code, so subscribers receive this
                // facade as sender, not the USSD implementation.
                handler(this, new UssdCanceledEventArgs(ussdType, rescode));
            }
        }

        public void TestUssdCommand(USSD ussdType, UssdResultCode ussdResultCode, string message, string dataCodingSchema)
        {
            this.ussdCommands.TestUssdCommand(ussdType, ussdResultCode, message, dataCodingSchema);
        }


        #endregion

        #region GetClonedDevices
        public List<SimCard> GetClonedSims()
        {
            return mobileManager.GetClonedSims();
        }

        public List<WanDevice> GetClonedDevices()
        {
            return mobileManager.GetClonedDevices();
        }
        #endregion

        #region ReadConnectionPreferences
        /// <summary>
        /// The profile that is currently active will be added 
        /// to the list if it does not exist in the profiles list.
        /// </summary>
        /// <returns></returns>
        public ReadOnlyCollection<ConnectionPreference> ReadConnectionPreferences()
        {
            bool found = false;
            try
            {
                // Reads the custom profiles for the normalized account type and the opco profile.
                // ConvertAll returns a new list of ReadCloned results, so the Insert below does
                // not change the list GetCustomProfiles returned.
                List<ConnectionPreference> resulting = ProfilesData.GetCustomProfiles(MisaliaSettings.GetNormalizedAccountType(), OpcoSettings.Profile);
                resulting = resulting.ConvertAll<ConnectionPreference>(delegate(ConnectionPreference cp)
                {
                    return cp.ReadCloned();
                });
                ConnectionPreference current = ProfilesData.Current;
                // Matches on Name only. Example: profiles "A","B" and current "C" give
                // "C","A","B". Current "A" leaves "A","B". A null current returns the list as
                // read.
                if (current != null)
                {
                    foreach (ConnectionPreference cp in resulting)
                    {
                        if (cp.Name == current.Name)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        resulting.Insert(0, current.ReadCloned());
                    }
                }
                // The wrapper stops callers from adding or removing entries. The items themselves
                // are still the objects built above.
                return new ReadOnlyCollection<ConnectionPreference>(resulting);
            }
            catch (Exception ex)
            {
                // Logs and rethrows with the original stack, so callers still receive the failure.
                logger.Log(TraceLevel.Error, ex);
                throw;
            }
        }
        #endregion

        #region AddMobileProfiles
        public void AddMobileProfiles(List<WWANProfile> profiles, bool clear)
        {
            // With clear true the settings list is emptied before the loop. An empty profile list
            // then leaves no profiles at all. With clear false each profile goes through
            // SetConnectionPreference on top of the existing entries.
            using (Tracer scope = new Tracer(profiles))
            {
                try
                {
                    if (clear)
                    {
                        MisaliaSettings.Profile.ConnectionData.ConnectionSettingsList.Clear();
                        scope.WriteTraceLine("Profiles cleared.", null);
                    }
                    foreach (WWANProfile workingProfile in profiles)
                    {
                        // Sets the flag to true for each profile, but only when the property
                        // already exists. It is not created here.
                        if (MisaliaSettings.Profile.Notification.Properties.Exists("AskBeforeStartingApnChecker"))
                        {
                            MisaliaSettings.Profile.Notification.WriteProperty("AskBeforeStartingApnChecker", true);
                        }
                        // Each profile is converted using its own Account, so one call may add
                        // preferences for several account types.
                        ConnectionPreference newProfile = MisaliaSettings.CreateConnectionPreference(workingProfile.Account, workingProfile);
                        MisaliaSettings.Profile.ConnectionData.SetConnectionPreference(newProfile);
                    }
                    scope.WriteTraceLine(MisaliaSettings.Profile.ConnectionData.ToString(), null);
                }
                catch (Exception ex)
                {
                    scope.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }
        #endregion

        #region Opco

        public void ChangeMarketSegment(String displayName, Boolean force)
        {
            // The Tracer scope records the display name and force flag for the whole operation.
            using (Tracer scope = new Tracer(String.Format("DisplayName={0} Force={1}", displayName, force.ToString())))
            {
                try
                {
                    IOpcoData opcoData = EnvironmentData.GetInstance().Opco;
                    string oldMarketSegment = opcoData.MarketSegment;

                    scope.WriteTraceLine(MarketSegments.Print(), null);
                    // Looks the segment up by display name. A null result turns into an
                    // ApplicationException naming that display name, before any state is touched.
                    MarketSegmentDef ms = OpcoSettings.Profile.MarketSegmentList[displayName];
                    if (ms == null)
                    {
                        throw new ApplicationException(String.Format("'{0}' not found!", displayName));
                    }
                    scope.WriteTraceLine("Old='{0}' New={1}", new object[] { oldMarketSegment, ms });
                    string newMarketSegment = ms.MS;
                    // Compares the MS code, not the display name. Example: old "X" and the chosen
                    // segment's MS "X" with force false only trace "Do not change.". Force true
                    // runs the full change and restart anyway.
                    if (oldMarketSegment != newMarketSegment || force)
                    {
                        // The steps run in this order: profile data, removal of opco programs, the
                        // mobile core, and then a restart request to the QUALALIA. The exit request
                        // goes last so that all state is already written when the restart happens.
                        ProfilesData.ChangeMarketSegment(scope, newMarketSegment, opcoData);
                        MisaliaSettings.RemoveOpcoPrograms();
                        ChangeMarketSegmentInMobileCore(newMarketSegment);
                        this.ExitQUALALIA(QualaliaExitMode.Restart);
                    }
                    else
                    {
                        scope.WriteTraceLine("Do not change.", null);
                    }
                }
                catch (Exception ex)
                {
                    scope.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Thin wrapper, so the mobile core step has a name inside the ordered sequence of
        /// ChangeMarketSegment.
        /// </summary>
        private void ChangeMarketSegmentInMobileCore(string newMarketSegment)
        {
            this.mobileCore.ChangeMarketSegment(newMarketSegment);
        }

        #endregion

        #region Account
        /// <summary>
        /// Set Account and Mobile profile and sets it as Normal mode.
        /// </summary>
        /// <param name="p"></param>
        public void SetWWANProfile(WWANProfile p)
        {
            using (Tracer scope = new Tracer(p))
            {
                try
                {
                    // Changes the profile passed in by the caller: it is forced to Automatic with
                    // sort order 0.
                    p.ConnectionBehaviour = ConnectionBehaviour.Automatic;
                    p.SortOrder = 0;
                    // Built before the account is checked, so the preference is also created for
                    // an invalid account that the switch then rejects.
                    ConnectionPreference gpd = MisaliaSettings.CreateConnectionPreference(p.Account, p);
                    // Only Contract and Prepaid are accepted. Any other account throws
                    // before the settings list is cleared, so the existing profiles survive.
                    switch (p.Account)
                    {
                        case AccountType.Contract:
                        case AccountType.Prepaid:
                            // Casts between two AccountType enums by underlying value, so Contract
                            // and Prepaid must keep the same numbers in both enums.
                            EnvironmentData.GetInstance().Opco.UserAccount = (Galrotro.Base.Contracts.AccountType)p.Account;
                            MisaliaSettings.Profile.Gui.CurrentAccount = p.Account;
                            // Sets the account again on the created preference, so it carries the
                            // accepted account whatever CreateConnectionPreference stored.
                            gpd.Account = p.Account;
                            break;

                        default:
                            throw new ApplicationException("Invalid account=" + p.Account);
                    }

                    // After this clear and the SetConnectionPreference below, the settings list
                    // holds only the new preference.
                    MisaliaSettings.Profile.ConnectionData.ConnectionSettingsList.Clear();
                    if (MisaliaSettings.Profile.Notification.Properties.Exists("AskBeforeStartingApnChecker"))
                    {
                        MisaliaSettings.Profile.Notification.WriteProperty("AskBeforeStartingApnChecker", true);
                    }

                    MisaliaSettings.Profile.ConnectionData.SetConnectionPreference(gpd);
                    scope.WriteTraceLine(MisaliaSettings.Profile.ConnectionData.ToString(), null);
                    // Reads the preference back by account, so the trace shows what ProfilesData
                    // now resolves for it.
                    ConnectionPreference conPref = ProfilesData.GetConnectionPreference(p.Account);
                    scope.WriteTraceLine(conPref.ToString(), null);
                }
                catch (Exception ex)
                {
                    scope.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }
        #endregion

        #region SMS
        public void DeleteSms(Guid id)
        {
            smsCore.DeleteSms(id);
        }

        public void SmsIsRead(Guid id, bool isRead)
        {
            smsCore.SmsIsRead(id, isRead);
        }

        /// <summary>
        /// Throws an ApplicationException with the text built in strScopeData. Example: phone "123"
        /// with no contact list gives "ContactName Phone=123 Connection not yet opened".
        /// </summary>
        public String ContactName(String phone)
        {
            String strScopeData = String.Format("ContactName Phone={0} ", phone);

            if (SmsContactAccessor.ListContact == null)
            {
                strScopeData = strScopeData + "Connection not yet opened";
                logger.Log(TraceLevel.Error, strScopeData);
                throw new ApplicationException(strScopeData);
            }

            try
            {
                String name = SmsContactAccessor.ListContact.GetNameOfPhone(phone);
                logger.Log(TraceLevel.Verbose, strScopeData + name);
                return name;
            }
            catch (Exception e)
            {
                strScopeData = strScopeData + "Error:" + e.Message;
                logger.Log(TraceLevel.Error, strScopeData);
                throw new ApplicationException(strScopeData);
            }
        }

        public ReadOnlyCollection<SMS> ReadInbox(DateTime arrivedAfter, SmsReadStatus read)
        {
            return smsCore.ReadInbox(arrivedAfter, read);
        }
        #endregion

        #region Logging
        /// <summary>
        /// Writes straight to the default log file through LoggerProvider, not through this class's
        /// "Con Srv" logger.
        /// </summary>
        public void Log(String message)
        {
            LoggerProvider.WriteApiMessageToDefaultLogFile(message);
        }
        #endregion

        #region QUALALIA
        public void ExitQUALALIA(QualaliaExitMode exitMode)
        {
            // Takes a local copy before the null check. With no subscriber, the exit request,
            // including the restart sent by ChangeMarketSegment, has no effect.
            EventHandler<QualaliaApiExitModeEventArgs> handler = OnQualaliaExitMode;
            if (handler != null)
            {
                handler(this, new QualaliaApiExitModeEventArgs { Exit = exitMode });
            }
        }

        public void SendQualaliaAction(QualaliaAction action)
        {
            // Same pattern as ExitQUALALIA. An action sent without subscribers is silently
            // dropped.
            EventHandler<QualaliaApiActionEventArgs> handler = OnQualaliaAction;
            if (handler != null)
            {
                QualaliaApiActionEventArgs args = new QualaliaApiActionEventArgs();
                args.Action = action;
                handler(this, args);
            }
        }
        #endregion

        #region ShowMessage
        public void ShowMessage(Exception genericEx)
        {
            mobileManager.ShowMessage(genericEx);
        }
        #endregion

        #region Usage
        public void ResetUsage(ServiceType bearer)
        {
            // Resets the usage counters for the given bearer only. Other bearers keep their data.
            MisaliaSettings.Profile.UsageData.Reset(bearer);
        }

        public UsageMobile LastWWANSession()
        {
            return MisaliaSettings.Profile.UsageData.LastWWANSession();
        }

        #endregion

        #region ReadProfileData
        public String ReadProfileData(String query, String key)
        {
            using (Tracer scope = new Tracer(query))
            {
                try
                {
                    // The query and key are resolved through Reflections.GetData. A null result
                    // returns null, anything else returns its ToString(). Exceptions are logged
                    // and rethrown.
                    object value = Reflections.GetData(scope, query, key);
                    if (value == null)
                    {
                        scope.WriteTraceLine("Result=*null*", null);
                        return null;
                    }
                    else
                    {
                        scope.WriteTraceLine("Result=" + value.ToString(), null);
                        return value.ToString();
                    }
                }
                catch (Exception ex)
                {
                    scope.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }
        #endregion

        #region Publish
        public void Publish(CallbackEventArgs message)
        {
            // Hands the message to Customization.Publisher and returns. This method does not
            // itself call any client.
            Customization.Publisher.Publish(message);
        }
        #endregion

        #region Callback Handling
        public string GetString(string stringId)
        {
            string retString = String.Empty;
            try
            {
                // A missing stringId makes ResourceManager.GetString return null, and that null is
                // passed on to the resolver proxy.
                retString = Strings.ResourceManager.GetString(stringId, EnvironmentData.GetInstance().Languages.LocalizedCulture);

                // The resource text is passed through StringsResolverProxy before it is returned.
                // The String.Empty start value is never returned on failure, because the catch
                // rethrows.
                retString = StringsResolverProxy.GetString(retString);
            }
            catch (Exception ec)
            {
                logger.Log(TraceLevel.Error, ec, "GetString");
                throw;
            }
            return retString;
        }

        public string GetCurrentCulture()
        {
            using (Tracer scope = new Tracer())
            {
                string retString = String.Empty;
                try
                {
                    // The culture's ToString() gives its name, for example "en-US".
                    retString = EnvironmentData.GetInstance().Languages.LocalizedCulture.ToString();
                }
                catch (Exception ex)
                {
                    scope.WriteErrorLine(ex.ToString());
                    throw;
                }

                return retString;
            }
        }

        public void AddCallbackHandler(Guid id, string caller)
        {
            using (Tracer scope = new Tracer(id + ";Caller=" + caller))
            {
                try
                {
                    lock (padLock)
                    {
                        if (callbackIDs == null)
                        {
                            scope.WriteTraceLine("Create CallbackHandler List", null);
                            callbackIDs = new List<CallbackId>();
                        }

                        string uri = "ipc://MISALIA" + id 
                            + "/VMBURI" + id;
                        string objectnameClass = "Galrotro.Platform.CallbackHandler, Galrotro.Platform";
                        // The name goes in the properties: Mono fails on the (name, sink provider) form.
                        IpcClientChannel ClientChannel = new IpcClientChannel(new System.Collections.Hashtable { { "name", "N" + id } }, null);

                        scope.WriteTraceLine("Register ClientChannel for " + uri + Environment.NewLine + ";Name=" + ClientChannel.ChannelName, null);
                        try
                        {
                            ChannelServices.RegisterChannel(ClientChannel, true);
                        }
                        catch (System.Runtime.Remoting.RemotingException)
                        {
                            // Mono: its IPC channel (a Unix domain socket) is not securable.
                            ChannelServices.RegisterChannel(ClientChannel, false);
                        }
                        // If the type cannot be resolved, only a trace is written and execution
                        // goes on with a null type.
                        Type cbh_Class = Type.GetType(objectnameClass);
                        if (cbh_Class == null)
                        {
                            scope.WriteTraceLine("GetType is null for " + objectnameClass, null);
                        }
                        scope.WriteTraceLine("GetType OK for " + objectnameClass, null);

                        // Activator.GetObject only builds a remoting proxy and does not contact
                        // the client. An unreachable client first shows up when Publish is called,
                        // where the error is caught per client.
                        CallbackHandler cbh = (CallbackHandler)Activator.GetObject(cbh_Class, uri);

                        CallbackId cbid = new CallbackId(id, caller);
                        cbid.CBH = cbh;
                        cbid.ClientChannel = ClientChannel;
                        scope.WriteTraceLine(cbid);

                        callbackIDs.Add(cbid);

                        scope.WriteTraceLine("Add OnPublishApi event handler", null);
                        // Removing and then adding the same static method delegate keeps exactly
                        // one subscription, however many clients register.
                        Customization.OnPublishApi -= new EventHandler<CallbackEventArgs>(ConnectionServices_OnPublishApi);
                        Customization.OnPublishApi += new EventHandler<CallbackEventArgs>(ConnectionServices_OnPublishApi);
                    }
                }
                catch (Exception ex)
                {
                    scope.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        public void RemoveCallbackHandler(Guid id)
        {
            // Removes only the first entry with this id. An unknown id or an empty list changes
            // nothing and does not throw.
            using (Tracer scope = new Tracer(id))
            {
                try
                {
                    lock (padLock)
                    {
                        if (callbackIDs != null && callbackIDs.Count > 0)
                        {
                            foreach (CallbackId cbid in callbackIDs)
                            {
                                if (cbid.ID == id)
                                {
                                    scope.WriteTraceLine("Remove " + cbid, null);
                                    if (cbid.CBH != null)
                                    {
                                        scope.WriteTraceLine("Dispose " + cbid.CBH, null);
                                        // Dispose is a call on the client proxy. If it throws, the
                                        // outer catch rethrows before the channel is unregistered,
                                        // and the entry stays in the list.
                                        cbid.CBH.Dispose();
                                        cbid.CBH = null;
                                    }
                                    else
                                    {
                                        scope.WriteTraceLine("CallbackHandler is *null*", null);
                                    }
                                    scope.WriteTraceLine("Unregister client channel " + cbid.ClientChannel.ChannelName, null);
                                    ChannelServices.UnregisterChannel(cbid.ClientChannel);
                                    cbid.ClientChannel = null;
                                    callbackIDs.Remove(cbid);
                                    // The break is needed because the list was just changed. Going
                                    // on with the foreach would throw on its next step.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            scope.WriteTraceLine("No CallBack Listener!", null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    scope.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        #endregion

        #region Tasks
        #region Signal
        /// <summary>
        /// Startup takes the mutex before StartupDone becomes true. Shutdown and SystemShutdown release it
        /// before StartupDone becomes false. Every operation except the Connect and Disconnect
        /// short-cuts below is then passed on to the mobile manager as well.
        /// </summary>
        public void Signal(OpCode operation)
        {
            switch (operation)
            {
                case OpCode.Startup:
                    // If CreateMutex throws, StartupDone stays false and the mobile manager is
                    // never signaled.
                    CreateMutex();
                    StartupDone = true;
                    break;
                case OpCode.Shutdown:
                case OpCode.SystemShutdown:
                    // ReleaseMutex does not throw on a missing or foreign mutex, so StartupDone is
                    // always cleared here.
                    ReleaseMutex();
                    StartupDone = false;
                    break;
                case OpCode.ConnectViaAPI:
                    // StatesCache exists only after a ConnectToCached or DisconnectToCached accessor
                    // has run; without it the mobile manager takes the opcode.
                    logger.Log(TraceLevel.Info, "Signal:ConnectViaAPI: " + StatesCache?.CurrentStates.ServiceType);
                    // When the current service type is not Mobile, the cache handles the connect
                    // itself and the method returns, so the mobile manager never sees this opcode.
                    // Mobile falls through to mobileManager.Signal.
                    if (StatesCache != null && StatesCache.CurrentStates.ServiceType != ServiceType.Mobile)
                    {
                        StatesCache.Connect();
                        return;
                    }
                    // A Mobile service type, or no cache yet, falls out of the switch, so
                    // mobileManager.Signal handles the connect.
                    break;
                case OpCode.DisconnectViaAPI:
                    logger.Log(TraceLevel.Info, "Signal:DisconnectViaAPI: " + StatesCache?.CurrentStates.ServiceType);
                    if (StatesCache != null && StatesCache.CurrentStates.ServiceType != ServiceType.Mobile)
                    {
                        StatesCache.Disconnect();
                        return;
                    }
                    break;
            }
            // Reached by every opcode except a cached connect or disconnect, including Startup and
            // Shutdown after their local steps.
            mobileManager.Signal(operation);
        }
        #endregion

        #region SelectWAN
        public void SelectWan(int operatorID, ConnectionType connectionType)
        {
            mobileManager.SelectWan(operatorID, connectionType);
        }
        #endregion

        #region EnterPin

        public void EnterPin(String pin)
        {
            // The PIN passes straight through. This facade neither checks nor logs it.
            mobileManager.EnterPin(pin);
        }
        #endregion

        #region EnterPuk
        public void EnterPuk(String puk, String pin)
        {
            mobileManager.EnterPuk(puk, pin);
        }
        #endregion

        #region ChangePin
        public bool ChangePin(String oldPin, String newPin)
        {
            return mobileManager.ChangePin(oldPin, newPin);
        }
        #endregion

        #region SetIsPinRequested
        public bool SetIsPinRequested(String pin, bool request)
        {
            return mobileManager.SetIsPinRequested(pin, request);
        }
        #endregion
        
        #region SetSavePin
        public void SetSavePin(bool savePin)
        {
            mobileManager.SetSavePin(savePin);
        }
        #endregion

        #region GetSupportedRat
        /// <summary>
        /// This function is called from the controller and GUI controller to get the RAT supported for perticular device
        /// </summary>
        /// <returns>Returns enum mobileNW8GRAT or mobileNW6GRAT or mobile3GRAT or mobile2GRAT according to the mode supported.</returns>
        public PreferredWanConnection GetSupportedRat()
        {
            // Whatever value the mobile manager reports is returned unchanged.
            return mobileManager.GetSupportedRat();
        } 
        #endregion
        
        #region SetPreferredRat
        /// <summary>
        /// This function is called from the controller and GUI controller to set the preferred RAT.
        /// </summary>
        /// <param name="preferredWanConnection">Opcode which has to be reflected in the device according to the preference selected.</param>
        public void SetPreferredRat(PreferredWanConnection preferredWanConnection)
        {
            mobileManager.SetPreferredRat(preferredWanConnection);
        }
        #endregion
        #endregion
        public States ReadStates()
        {
            // Uses the cache only when both the cache and its CurrentStates exist. Otherwise it
            // builds a fresh object.
            if (StatesCache != null && StatesCache.CurrentStates != null)
            {
                return StatesCache.CurrentStates;
            }

            ConnectionData cd = mobileManager.ReadMobileConnectionData();
            State mss = cd.ConnectionState;
            // A built object always reports Mobile as service type and the live connection state,
            // with Created set to now. Example: live state S gives States(S) with State S and
            // ServiceType Mobile.
            States states = new States(mss);
            try
            {
                states.Created = DateTime.Now;
                states.QualaliaStarted = true;
                states.State = mss;
                states.ServiceType = ServiceType.Mobile;
                states.SwitchingBehaviour = MisaliaSettings.Profile.SwitchingBehaviour.SwitchingMode;
            }
            catch (Exception ex)
            {
                // This is not good, but returns a valid States object in any case.
                states.Reset("ReadStates(3): " + ex.ToString());
            }
            return states;
        }

        public Boolean LongPolling(int timeout)
        {
            try
            {
                // Timeout less than 10 sec are not accepted.
                if (timeout < 10)
                {
                    timeout = 10;
                }

                // True means a publish arrived during the wait, or a Set was pending from before.
                // A timeout, or an exception that is logged and swallowed, ends in the false
                // return below.
                if (longPolling.WaitOne(timeout * 1000, false) == true)
                {
                    logger.Log(TraceLevel.Verbose, "LongPolling exit true");
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }

            logger.Log(TraceLevel.Verbose, "LongPolling exit false");
            return false;
        }

        #region ReadEventData
        public EventData ReadEventData()
        {
            return mobileManager.ReadEventData();
        }
        #endregion

        #region AT Commands
        public void SendATCommand(string atCommand)
        {
            // Sent through the IAtCommands implementation. Its replies are read through the queue
            // methods below, keyed by a caller-chosen id.
            atCommands.SendATCommand(atCommand);
        }

        /// <summary>
        /// The same id must be used for the create, read and close calls of one queue.
        /// </summary>
        public void CreateAtQueue(string id)
        {
            atQueue.CreateAtQueue(id);
        }

        public string[] ReadAtQueue(string id)
        {
            return atQueue.ReadAtQueue(id);
        }

        public void CloseAtQueue(string id)
        {
            atQueue.CloseAtQueue(id);
        }
        #endregion

        #region Phonebook
        public List<PhonebookEntry> ReadContacts(ContactsOption option)
        {
            // Without a phonebook handler, reads return an empty list or empty data and writes are
            // skipped, so callers get empty results, not exceptions.
            if (phonebookHandler == null)
            {
                return (new List<PhonebookEntry>());
            }

            return phonebookHandler.ReadContacts(option);
        }

        public void SaveContacts(ContactsOption option, List<PhonebookEntry> phonebookEntries)
        {
            if (phonebookHandler == null)
            {
                return;
            }

            phonebookHandler.SaveContacts(option, phonebookEntries);
        }

        public PhonebookData ReadPhonebookData()
        {
            if (phonebookHandler == null)
            {
                return(new PhonebookData());
            }

            return phonebookHandler.ReadPhonebookData();
        }

        public void RemoveContacts(ContactsOption option)
        {
            if (phonebookHandler == null)
            {
                return;
            }
            phonebookHandler.RemoveContacts(option);
        }
        #endregion

        #region Gps
        /// <summary>
        /// Gps control is done by EnvironmentData.IsGpsEnabled.
        /// </summary>
        public void EnableGps()
        {
            // Without a GPS handler, every GPS call returns at once and does nothing.
            if (gpsHandler == null)
            {
                return;
            }

            gpsHandler.EnableGps();
        }

        public void DisableGps(bool force)
        {
            if (gpsHandler == null)
            {
                return;
            }
            gpsHandler.DisableGps(force);
        }

        public void StartPositioning(bool useGps)
        {
            if (gpsHandler == null)
            {
                return;
            }

            gpsHandler.StartPositioning(useGps);
        }

        public void StopPositioning()
        {
            if (gpsHandler == null)
            {
                return;
            }

            gpsHandler.StopPositioning();
        }

        public GpsPosition GetPositionData()
        {
            if (gpsHandler == null)
            {
                // Callers must expect null here, both when no handler exists and whenever the
                // handler returns null.
                return null;
            }
            GpsPosition retVal = gpsHandler.GetPositionData();
            return retVal;
        }
        #endregion

        #region SMS

        /// <summary>
        /// Description:    Send an SMS.
        /// Return:         None
        /// </summary>
        /// <param name="id">Guid ID - SMS ID.</param>        
        /// <param name="to">String to - Destination SMSC Address.</param>
        /// <param name="message">String message - SMS Message.</param>
        /// <param name="time">DateTime time - Time required for outgoing SMS.</param>
        /// <param name="outbox">SendSmsMode outbox - Denotes whether to send SMS or just put in outbox.</param>
        public void SendSms(System.Guid id, string to, string message, System.DateTime time, SendSmsMode outbox)
        {
            // Without an SMS handler, the message is neither sent nor stored in the outbox, and
            // the caller is not told.
            if (smsCore == null)
            {
                return;
            }
            smsCore.SendSms(id, to, message, time, outbox);
        }

        public SmsData ReadSmsData()
        {
            if (smsCore == null)
            {
                // Returns a new, default SmsData when no SMS handler exists.
                return new SmsData();
            }

            return smsCore.ReadSmsData();
        }

        public void RemoveSmsMessages(RemoveSmsOption remove)
        {
            if (smsCore == null)
            {
                return;
            }

            smsCore.RemoveSmsMessages(remove);
        }
        #endregion

        #region CacheData
        // performance
        public void CacheData(ServiceType type, ConnectionData data, State mobileServiceState)
        {            
            // Does nothing until the cache exists, so data passed in before the first
            // ConnectToCached or DisconnectToCached subscription is not kept.
            if (StatesCache != null)
            {
                this.StatesCache.CacheData(type, data, mobileServiceState);
            }            
        }

        /// <summary>
        /// Either accessor creates the static cache on first use and forwards the subscription to
        /// it. Because the cache is static, subscriptions made through any instance land on the
        /// same cache. From then on ReadStates, ReadCurrentConnectionData and Signal use it.
        /// </summary>
        public event EventHandler ConnectToCached
        {
            add
            {
                if (statesCache == null)
                {
                    statesCache = new ConnectionStateCache();
                }
                this.StatesCache.ConnectToCached += value;
            }
            remove
            {
                if (statesCache == null)
                {
                    statesCache = new ConnectionStateCache();
                }
                this.StatesCache.ConnectToCached -= value;
            }
        }
        /// <summary>
        /// Same lazy creation as ConnectToCached. Subscribing to either event is enough to bring
        /// the cache into being.
        /// </summary>
        public event EventHandler DisconnectToCached
        {
            add
            {
                if (statesCache == null)
                {
                    statesCache = new ConnectionStateCache();
                }
                this.StatesCache.DisconnectToCached += value;
            }
            remove
            {
                if (statesCache == null)
                {
                    statesCache = new ConnectionStateCache();
                }
                this.StatesCache.DisconnectToCached -= value;
            }
        }


        #endregion

        internal void CreateMutex()
        {
            // https://msdn.microsoft.com/en-us/library/system.threading.mutex.mutex(v=vs.110).aspx
            bool createdNew;
            // Grants only Synchronize, to LocalSystem and, on Windows, to the current user. The
            // mutex can then be opened and waited on across processes but not modified.
            MutexSecurity mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(
                new MutexAccessRule(
                    new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                    MutexRights.Synchronize,
                    AccessControlType.Allow));
            try
            {
                mutexSecurity.AddAccessRule(
                    new MutexAccessRule(
                        WindowsIdentity.GetCurrent().User,
                        MutexRights.Synchronize,
                        AccessControlType.Allow));
            }
            catch (NotImplementedException)
            {
                // Mono gives no Windows user SID and no mutex access rules: a plain named mutex.
                mutex = new Mutex(true, CommonStrings.RemotingMutexName, out createdNew);
                logger.Log(TraceLevel.Info, "RemotingMutex created:" + createdNew);
                return;
            }
            // With initiallyOwned true, the calling thread owns the mutex only when createdNew is
            // true. If another process already holds the name, this thread does not own it and a
            // later ReleaseMutex throws.
            mutex = new Mutex(true, CommonStrings.RemotingMutexName, out createdNew, mutexSecurity);
            mutexSecurity = mutex.GetAccessControl();
            string ruleinfo = string.Empty;
            // Reads the applied rules back, including inherited ones, with SIDs translated to
            // account names, to log the access the mutex really has.
            foreach (MutexAccessRule rule in mutexSecurity.GetAccessRules(true, true, typeof(NTAccount)))
            {
                ruleinfo += "User=" + rule.IdentityReference.ToString() + ";Type=" + rule.AccessControlType.ToString() + ";Rights=" + rule.MutexRights.ToString() + Environment.NewLine;
            }
            logger.Log(TraceLevel.Info, "RemotingMutex created:" + createdNew + Environment.NewLine + ruleinfo);
        }

        internal void ReleaseMutex()
        {
            // Null when Startup never ran or an earlier Shutdown already released it.
            if (mutex != null)
            {
                try
                {
                    // ReleaseMutex throws if the calling thread does not own the mutex, for
                    // example when Shutdown arrives on a different remoting thread than Startup.
                    // The failure is logged only, so Close and the null reset below still run.
                    mutex.ReleaseMutex();
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Warning, "ReleaseMutex:" + ex.Message);
                }
                // The handle is closed and cleared whether or not the release succeeded, so a
                // second Shutdown or SystemShutdown takes the "already released" branch.
                mutex.Close();
                mutex = null;
                logger.Log(TraceLevel.Info, "RemotingMutex released!");
            }
            else
            {
                logger.Log(TraceLevel.Info, "RemotingMutex already released!");
            }
        }
    }
}
