/*
 * Runs one WLAN connection's session after the connect. A queued post-connect loads the profile
 * and runs the base setup, then subscribes to device-access events. It then either hands control
 * to a global WiFi helper or does a WISPr hotspot login: routing first, then login, then VPN and
 * startup apps. SIM property changes and device-info changes later decide whether to log in again
 * or log off. Disconnect and teardown log off and turn the last WISPr result into a disconnect
 * reason. A static lock serializes post-connect and both event handlers across all instances, and
 * C# locks are reentrant, so the nested locking inside post-connect does not deadlock.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Core.Internals.WlanManager;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.SettingsManager;

namespace Galrotro.Core.Internals.ServiceManager
{
 #region WlanSession

 /// <summary>
 /// A Session for one WLAN connection. It adds WISPr login and logoff, event-driven re-checks and a
 /// choice of disconnect reason to the base session.
 /// </summary>
 class WlanSession : Session, IWlanSession
 {
  /// <summary>
  /// Static, so every WlanSession writes to the same logger.
  /// </summary>
  readonly static Logger          logger      = LoggerProvider.GetKnownLogger(KnownLoggerType.Ses_Wlan, "*Ses Wlan*");
  /// <summary>
  /// Static, so a SIM or device event on one session waits for post-connect on any other session.
  /// The same thread may take it again, for example PostConnect calling WISPrPostConnectCarriedOut.
  /// </summary>
  readonly static Object			    objectLocker = new object();

  //
  // Local Members
  //
  NetworkInterface networkInterface;
  /// <summary>
  /// Cache filled on first read of IPv4Address and cleared by Reset.
  /// </summary>
  IPAddress ip4Address;

  IWlanConnectionProfile wlanProfile;
  /// <summary>
  /// Cache of Connection cast to WlanConnection, filled lazily by the WLanConnection property.
  /// </summary>
  WlanConnection wlanConnection;
  /// <summary>
  /// Non-null only when PostConnect got a global WiFi instance. While it is set, login,
  /// pre-disconnect and cancel go through it instead of the WISPr path.
  /// </summary>
  WlanSessionGlobalWiFi sessionGlobalWiFi;

  /// <summary>
  /// Clears all cached state, so a later read of IPv4Address or WLanConnection resolves afresh.
  /// Deinitialize calls it before base teardown.
  /// </summary>
  void Reset()
  {
   networkInterface   = null;
   ip4Address         = null;
   wlanProfile        = null;
   wlanConnection     = null;
   sessionGlobalWiFi  = null;

   lastSIMPropName = string.Empty;
   wlanLastResult = WlanSessionResult.NotDefined;
  }

  internal IWlanConnectionProfile WlanProfile
  {
   get { return wlanProfile; }
  }

  /// <summary>
  /// Returns the cached address if there is one. With no interface it defers to the base class.
  /// Otherwise it takes the first IPv4 unicast address of the interface and caches it. If the
  /// interface has no IPv4 address, it returns null and nothing is cached, so the next read scans
  /// again.
  /// </summary>
  internal override IPAddress IPv4Address
  {
   get
   {
    if (ip4Address != null)
     return ip4Address;

    if (networkInterface == null)
     return base.IPv4Address;

    UnicastIPAddressInformationCollection unicastIpInfos = networkInterface.GetIPProperties().UnicastAddresses;
    foreach (UnicastIPAddressInformation itAddr in unicastIpInfos)
    {
     if (itAddr.Address.AddressFamily == AddressFamily.InterNetwork)
     {
      ip4Address = itAddr.Address;
      break;
     }
    }
    return ip4Address;
   }
  }

  /// <summary>
  /// A local error from profile or routing steps wins over the roaming result. Example:
  /// wlanLastResult = ErrorRouting gives ErrorRouting; wlanLastResult = Success falls through to
  /// WispRoaming.LastResult.
  /// </summary>
  WlanSessionResult LastResult
  {
   get
   {
    if (wlanLastResult != WlanSessionResult.Success)
     return wlanLastResult;

    return WispRoaming.LastResult;
   }
  }

  /// <summary>
  /// Casts Connection once and caches the result. A null or wrongly typed Connection is logged and
  /// yields null, and because null is not cached, the error is logged on every read.
  /// </summary>
  internal WlanConnection WLanConnection
  {
   get
   {
    if (wlanConnection == null)
    {
     if (Connection == null)
      logger.Log(TraceLevel.Error, "Connection is null");
     else
     {
      wlanConnection = Connection as WlanConnection;

      if (wlanConnection == null)
       logger.Log(TraceLevel.Error, "connection has a wrong type");
     }
    }
    return wlanConnection;
   }
  }

  internal bool IsGlobalWiFi
  {
   get { return WLanConnection.IsGlobalWiFiConnection(); }
  }

  /// <summary>
  /// Does nothing unless a global WiFi helper is active.
  /// </summary>
  internal void CancelLogIn()
  {
   if (sessionGlobalWiFi != null)
    sessionGlobalWiFi.CancelLogIn();
  }

  //
  // WISPr Login
  //

  string lastSIMPropName = string.Empty;
  /// <summary>
  /// Result of this session's own steps (profile, routing). PostConnect, PreDisconnectWISPr and
  /// Deinitialize reset it to Success before they start.
  /// </summary>
  WlanSessionResult wlanLastResult = WlanSessionResult.NotDefined;

  #region ctor

  /// <summary>
  /// Builds the idle watcher from the stored idle time and threshold, with OnGotIdle as its
  /// callback. It subscribes to SIM changes and queues post-connect at once if the connection is
  /// already up.
  /// </summary>
  internal WlanSession(SessionManager parent, string name, IConnection connection)
   : base(parent, "Wlan", name, connection)
  {
   long idle_time = Settings.GetSettings.Intern.WlanIdleTime;
   long idle_threshold = Settings.GetSettings.Intern.WlanIdleThreshold;
   ThroughputWatcher = new ThroughputWatcher(connection, OnGotIdle, idle_time, idle_threshold);

   // Deinitialize removes this handler again.
   MisaliaSettings.Profile.Sims.PropertyChanged += OnSimChange;

   if (this.connection.Status == ConnectionStatus.Connected)
    RunPostConnect();

   logger.Log(TraceLevel.Info, "WlanSession(): return => success: " + name);
  }

  #endregion ctor

  #region WisprLogoffWhenNeeded

  /// <summary>
  /// Does nothing for non-WISPr or non-IWlanConnection connections. Otherwise it maps LastResult to
  /// a disconnect reason. Success and any result not listed leave DisconnectReason unchanged.
  /// </summary>
  void ReportingCheck()
  {
   if (!IsWISPr())
    return;

   IWlanConnection wlanConnection = connection as IWlanConnection;
   if (wlanConnection == null)
    return;

   switch (LastResult)
   {
    case WlanSessionResult.Success:
     break;

    case WlanSessionResult.ErrorLogin:
     connection.DisconnectReason = L0DisconnectReason.DCR_CP;
     break;

    case WlanSessionResult.ErrorUserAuth:
    case WlanSessionResult.ErrorProxyAuth:
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_USERAUTH;
     break;

    case WlanSessionResult.ErrorLoginFailed:
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_LOGINFAILED;
     break;

    case WlanSessionResult.ErrorMessageFormat:
    case WlanSessionResult.ErrorAccessProhibited:
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_MESSAGEFORMAT;
     break;

    case WlanSessionResult.ErrorRouting:
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_ROUTING;
     break;

    case WlanSessionResult.ErrorLogoff:
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_LOGOFF;
     break;

    case WlanSessionResult.ErrorLogoffFailed:
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_LOGOFFFAILED;
     break;

    // Several account and config failures, and also an undefined result, all report the same
    // access-failed reason.
    case WlanSessionResult.ErrorAccessFailed: //13
    case WlanSessionResult.ErrorAccessDenied:
    case WlanSessionResult.ErrorProductNotAllowed: //16
    case WlanSessionResult.ErrorTravelPassExpired: //17
    case WlanSessionResult.ErrorNoCredits: //18
    case WlanSessionResult.ErrorConfigFailed: //34
    case WlanSessionResult.NotDefined: //35
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_ACCESSFAILED;
     break;

    case WlanSessionResult.ErrorLoginAborted:
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_LOGINABORTED;
     break;

    case WlanSessionResult.ErrorLogoffNotAllowed: //20
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_LOGOFF_NOT_ALLOWED;
     break;

    case WlanSessionResult.ErrorGatewayTimeout: //24
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_GATEWAYTIMEOUT;
     break;

    case WlanSessionResult.ErrorTransactionExists: //25
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_TRANSACTIONEXISTS;
     break;

    case WlanSessionResult.ErrorNoWISPrResponse: //26
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_NOWISPRRESPONSE;
     break;

    case WlanSessionResult.ErrorNotAuthenticatedForUsage: //27
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_NOTAUTHENTICATED;
     break;

    case WlanSessionResult.ErrorDoesNotUnderstandSocks: //28
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_UNDERSTANDSOCKS;
     break;

    case WlanSessionResult.ErrorSocksConnectFailed:
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_SOCKSCONNECT;
     break;

    case WlanSessionResult.ErrorCannotResolveServer: //30
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_RESOLVESERVER;
     break;

    case WlanSessionResult.ErrorFailedToOpenSocket: //31
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_OPENSOCKET;
     break;

    case WlanSessionResult.ErrorUnexpectedResultCode: //32
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_RESULTCODE;
     break;

    case WlanSessionResult.ErrorSocksRouteFormatNotSupported: //33
     connection.DisconnectReason = L0DisconnectReason.DCR_CP_ROUTEFORMAT;
     break;
   }
  }

  /// <summary>
  /// Logs off only when the SIM is not valid and no device is present. After logoff it clears the
  /// logged-in flag, opens the browser and records a disconnect reason. Any exception is logged at
  /// Info level and swallowed, so the event handler that called it keeps running.
  /// </summary>
  void WisprLogoffWhenNeeded(string mn)
  {
   try
   {
    if (parent.IsSimValid())
    {
     logger.Log(TraceLevel.Info, mn + "no action: SIM is valid; WISPr logged in");
     return;
    }

    IL1MobileDeviceInfo deviceInfo = parent.mobileCore.DeviceInfoInDeviceAccess;
    if (deviceInfo != null && deviceInfo.Status == L1DeviceStatus.Present)
    {
     logger.Log(TraceLevel.Info, mn + "no action: device is present");
    }
    else
    {
     logger.Log(TraceLevel.Info, mn + "WisprLogoff called; no Device");

     WisprLogoff();

     if (WLanConnection == null)
      logger.Log(TraceLevel.Info, mn + "WisprLogoff called; WLanConnection=null");
     else
     {
      logger.Log(TraceLevel.Info, mn + "WisprLogoff called; WLanConnection.IsLoggedIn");
      WLanConnection.IsLoggedIn = false;
     }

     OpenBrowser();
     ReportingCheck();
    }
   }
   catch (Exception ex)
   {
    logger.Log(TraceLevel.Info, mn + "WisprLogoff ", ex.ToString());
   }
  }

  #endregion WisprLogoffWhenNeeded

  #region WISPrLoginWhenNeeded

  /// <summary>
  /// True when the change value shares any bit with the three-flag mask. Example: a change with
  /// 0x80 set gives true; 0x40 alone gives false.
  /// </summary>
  bool IsTriger4WISPrLogIn(L1MobileDeviceAccessChange change)
  {
   const UInt32 hmDeviceInfos 
    = 0x00000020
    | 0x00000080
    | 0x00000200;

   return 0 != (hmDeviceInfos & (UInt32)change);
  }

  /// <summary>
  /// Retries the full WISPr login path only for the masked device changes.
  /// </summary>
  void WISPrLoginWhenNeeded(L1MobileDeviceAccessChange change)
  {
   if (IsTriger4WISPrLogIn(change))
   {
    logger.Log(TraceLevel.Info, "WISPrLoginWhenNeeded(): return => WISPr-Login called");

    WISPrPostConnectCarriedOut();
   }
   else
    logger.Log(TraceLevel.Info, "WISPrLoginWhenNeeded(): return => no WISPr-Login needed");
  }

  #endregion WISPrLoginWhenNeeded

  #region OnDeviceInfoChanged

  /// <summary>
  /// Compares the whole value, not one bit. Exactly 0x00040000 is ignored, but a value that has
  /// that bit plus other bits still passes.
  /// </summary>
  bool IsTriger4WISPrLogOff(L1MobileDeviceAccessChange change)
  {
   return ((UInt32)0x00040000 != (UInt32)change);
  }

  /// <summary>
  /// Runs under the shared lock. A WISPr connection that is not logged in may be logged in; one
  /// that is logged in may be logged off.
  /// </summary>
  void OnDeviceInfoChanged(L1MobileDeviceAccessChange change)
  {
   if (!IsTriger4WISPrLogOff(change))
    return;

   string mn = "OnDeviceInfoChanged( " + Name + ": " + change + " ): return => ";
   lock (objectLocker)
   {
    if (IsWISPr() == false)
    {
     logger.Log(TraceLevel.Info, mn + "not WISPr connection");
     return;
    }

    if (WLanConnection.IsLoggedIn == false)
    {
     logger.Log(TraceLevel.Info, mn + "WLanConnection.IsLoggedIn = false; check if WISPr-Login needed");
     WISPrLoginWhenNeeded(change);
    }
    else
    {
     logger.Log(TraceLevel.Info, mn + "WLanConnection.IsLoggedIn = true; check if WISPr-Logoff needed");
     WisprLogoffWhenNeeded(mn);
    }
   }
  }

  #endregion OnDeviceInfoChanged

  #region OnSimChange

  /// <summary>
  /// Reacts only to the three SIM property names below. lastSIMPropName holds the last of these it
  /// acted on, so the same name arriving twice in a row is ignored until one of the other two
  /// arrives.
  /// </summary>
  void OnSimChange(object notUsed, PropertyChangedEventArgs e)
  {
   try
   {
    if (e == null || string.IsNullOrEmpty(e.PropertyName))
     return;

    string propertyName = e.PropertyName;

    string mn = "OnSimChange( " + Name + ": " + propertyName + " ): return => ";

    lock (objectLocker)
    {
     if (IsWISPr() == false)
     {
      logger.Log(TraceLevel.Info, mn + "not WISPr connection");

      return;
     }

     logger.Log(TraceLevel.Info, mn + "enter; PropertyName={0};", propertyName);

     if (lastSIMPropName.Equals(propertyName))
     {
      logger.Log(TraceLevel.Info, mn + "property not changed");

      return;
     }

     if (propertyName == "IsCurrent" || propertyName == "CurrentIsVerified" || propertyName == "OwnNumber")
     {
      lastSIMPropName = propertyName;

      // When logged in, this may log off. When not logged in and the SIM is now valid, it queues a
      // full post-connect, which takes the lock only after this handler releases it.
      if (WLanConnection.IsLoggedIn)
      {
       WisprLogoffWhenNeeded(mn);
      }
      else
      {
       if (!parent.IsSimValid())
       {
        logger.Log(TraceLevel.Info, mn + "no action: SIM not valid; WISPr not logged in");

        return;
       }

       logger.Log(TraceLevel.Info, mn + "RunPostConnect called");
       RunPostConnect();
      }
     }
    }
   }
   catch (Exception exc)
   {
    logger.Log(TraceLevel.Error, exc);
   }
  }

  #endregion OnSimChange

  #region RunPostConnect

  /// <summary>
  /// Queues the work on the thread pool and returns at once, so the constructor and OnSimChange do
  /// not block on routing waits or login.
  /// </summary>
  internal override void RunPostConnect()
  {
   System.Threading.ThreadPool.QueueUserWorkItem(delegate
   {
    PostConnect();
   });
  }

  /// <summary>
  /// Each step that fails returns early. The finally block still runs ReportingCheck, so a failed
  /// step still sets a disconnect reason.
  /// </summary>
  void PostConnect()
  {
   lock (objectLocker)
   {
    string mn = "RunPostConnect( " + Name + " ): ";

    // Clears both result sources, so errors from an earlier run do not leak into this run's
    // report.
    wlanLastResult = WlanSessionResult.Success;
    WispRoaming.LastResult = WlanSessionResult.Success;

    try
    {
     logger.Log(TraceLevel.Info, mn + "enter; {0}", this.connection);

     if (!LoadProfile())
     {
      LoggerProvider.LogStatus("Error: Profile not loaded!!!");
      return;
     }
     else
      LoggerProvider.LogStatus("OK: Profile loaded");

     if (!PostConnectBase())
      return;

     if (IPv4AddressDNS == null)
     {
      LoggerProvider.LogStatus("Error: DNS IPAddress not valid!!!");
      return;
     }
     else
      LoggerProvider.LogStatus("OK: DNS IPAddress is valid");

     if (!Register4EventalvoZoDevAccProv())
     {
      LoggerProvider.LogStatus("Error: Start listening to events failed!!!");
      return;
     }

     if (!Register4EventalvoZoCore())
     {
      LoggerProvider.LogStatus("Error: Start listening to events failed!!!");
      return;
     }
     else
      LoggerProvider.LogStatus("OK: Start listening");

     // When a global WiFi instance is returned, it owns the rest of the connect and no VPN or apps
     // are started here.
     sessionGlobalWiFi = WlanSessionGlobalWiFi.GetInstancePostConnect(this, parent);
     if (sessionGlobalWiFi != null)
      return;

     // Returns true for every WISPr connection, even when the login was skipped or failed. So the
     // VPN and apps below start here only for non-WISPr connections; a successful WISPr login
     // starts them inside the call.
     if (WISPrPostConnectCarriedOut())
     {
      MsgWisprReady();
      return;
     }

     PostConnectVPN();
     StartAppsOnConnect();
    }
    catch (Exception exc)
    {
     logger.Log(TraceLevel.Warning, mn + "exit" + exc.ToString());
    }
    finally
    {
     logger.Log(TraceLevel.Info, mn + "{0}", this.connection);
     logger.Log(TraceLevel.Info, mn + "exit; WLanSesResult = {0}", WispRoaming.LastResult);

     ReportingCheck();
    }
   }
  }

  #endregion RunPostConnect

  #region Register4EventalvoZoDevAccProv

  /// <summary>
  /// An empty library name is ignored. A real one drops the device-info subscription and adds it
  /// again.
  /// </summary>
  void OnCurrentLibraryChanged(string library)
  {
   if (!string.IsNullOrEmpty(library))
   {
    parent.mobileCore.InfoChangedInDeviceAccess -= OnDeviceInfoChanged;
    Register4EventalvoZoCore();
   }
  }

  /// <summary>
  /// Polls up to 20 times at 100 ms, about 2 s, for mobileCore to appear. It returns false when
  /// there is no core or the core has no current library name.
  /// </summary>
  bool Register4EventalvoZoDevAccProv()
  {
   int i = 0;
   while (null == parent.mobileCore && i < 20)
   {
    System.Threading.Thread.Sleep(100);
    i++;
   }

   if (null == parent.mobileCore)
   {
    logger.Log(TraceLevel.Info, "Register4EventalvoZoDevAccProv(): return => false: mobileCore == null");
    return false;
   }

   if (string.IsNullOrEmpty(parent.mobileCore.CurrentLibraryName))
   {
    logger.Log(TraceLevel.Info, "Register4EventalvoZoDevAccProv(): return => true: mobDevAccProv.CurrentLibrary is null or empty");
    return false;
   }

   // Removing before adding keeps a single subscription when registration runs more than once.
   parent.mobileCore.CurrentLibraryChanged -= OnCurrentLibraryChanged;
   parent.mobileCore.CurrentLibraryChanged += OnCurrentLibraryChanged;
   logger.Log(TraceLevel.Info, "Register4EventalvoZoDevAccProv(): return => true: OnCurrentLibraryChanged registered");
   return true;
  }

  #endregion Register4EventalvoZoDevAccProv

  #region Register4EventalvoZoCore

  /// <summary>
  /// Uses the same 2 s wait as above, then subscribes OnDeviceInfoChanged once. The loop count is
  /// logged.
  /// </summary>
  bool Register4EventalvoZoCore()
  {
   int i = 0;
   while (null == parent.mobileCore && i < 20)
   {
    System.Threading.Thread.Sleep(100);
    i++;
   }

   if (null == parent.mobileCore)
   {
    logger.Log(TraceLevel.Info, "Register4EventalvoZoCore(): return => false: mobileCore == null");
    return false;
   }

   parent.mobileCore.InfoChangedInDeviceAccess -= OnDeviceInfoChanged;
   parent.mobileCore.InfoChangedInDeviceAccess += OnDeviceInfoChanged;
   logger.Log(TraceLevel.Info, "Register4EventalvoZoCore(): return => true: OnDeviceInfoChanged registered/" + i);
   return true;
  }

  #endregion Register4EventalvoZoCore

  #region WISPrPostConnectCarriedOut

  /// <summary>
  /// Returns false only for non-WISPr connections, which tells PostConnect to run the plain VPN and
  /// apps path. Every WISPr outcome returns true, including an invalid setup or a routing failure.
  /// </summary>
  bool WISPrPostConnectCarriedOut()
  {
   lock (objectLocker)
   {
    if (IsWISPr() == false)
    {
     LoggerProvider.LogStatus("OK: Not WISPr connection");
     return false;
    }

    if (!IsValid4WISPrLogin())
     return true;

    // Allows up to 20 one-second checks for this adapter to become the default route.
    if (!SetWisprRouting(20))
    {
     LoggerProvider.LogStatus("Error: Routing adjustment failed!!!");
     return true;
    }
    else
     LoggerProvider.LogStatus("OK: Routing adjusted!!!");

    // On failure, OnWISPrLoginError may disconnect. On success, the connection is marked logged in
    // and VPN and apps start.
    if (!WISPrLogin())
    {
     OnWISPrLoginError();
    }
    else
    {
     OnWISPrIsLoggedIn();
     PostConnectVPN();
     StartAppsOnConnect();
    }

    return true;
   }
  }

  #endregion WISPrPostConnectCarriedOut

  #region PostConnectVPN

  internal void PostConnectVPN()
  {
   StartVpnIfNeeded(WlanProfile);
  }

  #endregion PostConnectVPN

  #region LoadProfile

  /// <summary>
  /// Copies the connection's profile into wlanProfile. A missing connection or profile sets
  /// ErrorNoProfile, which LastResult reports ahead of the roaming result.
  /// </summary>
  bool LoadProfile()
  {
   string mn = "LoadProfile( " + Name + " ): return => ";

   if (WLanConnection == null)
   {
    logger.Log(TraceLevel.Warning, mn + "WLanConnection == null");
    wlanLastResult = WlanSessionResult.ErrorNoProfile;
    return false;
   }

   wlanProfile = WLanConnection.Profile;

   if (wlanProfile == null)
   {
    logger.Log(TraceLevel.Warning, mn + "wlanProfile == null");
    wlanLastResult = WlanSessionResult.ErrorNoProfile;
    return false;
   }

   logger.Log(TraceLevel.Info, mn + "success;");
   return true;
  }

  #endregion LoadProfile

  #region IsValid4WISPrLogin

  /// <summary>
  /// Login is skipped when this is not a WLAN connection or when the parent already has a LAN
  /// session.
  /// </summary>
  bool IsValid4WISPrLogin()
  {
   string mn = "IsValid4WISPrLogin( " + Name + " ): return => ";

   if (WLanConnection == null)
   {
    logger.Log(TraceLevel.Info, mn + "no: not valid connection");
    LoggerProvider.LogStatus("OK: Not WLan connection");
    return false;
   }

   ILanSession lanSession = parent.GetLanSession();
   if (lanSession != null)
   {
    logger.Log(TraceLevel.Info, mn + "no: LAN connection detected");
    LoggerProvider.LogStatus("OK: LAN connection detected");
    return false;
   }

   logger.Log(TraceLevel.Info, mn + "yes");
   return true;
  }

  #endregion IsValid4WISPrLogin

  #region MsgWisprReady

  void MsgWisprReady()
  {
  }

  #endregion MsgWisprReady

  #region OnWISPrLoginError

  /// <summary>
  /// ReportingCheck must run first, because the reason read on the next line is the one it just
  /// set. Connections the user started are left up; others are disconnected with that reason.
  /// </summary>
  void OnWISPrLoginError()
  {
   ReportingCheck();

   L0DisconnectReason disconnectReason = connection.DisconnectReason;

   if (((IWlanConnection)connection).ConnectReason != ConnectReason.UserStartConnect)
    parent.InternalDisconnect((IWlanConnection)connection, disconnectReason);
  }

  #endregion OnWISPrLoginError

  #region WISPrLogin

  /// <summary>
  /// Sets the roaming result to Success, then loads the WISPr data and requires a valid SIM. The
  /// login is attempted only after both checks pass.
  /// </summary>
  bool WISPrLogin()
  {
   string mn = "WISPrLogin( " + Name + " ): return => ";

   WispRoaming.LastResult = WlanSessionResult.Success;

   if (this == null)
   {
    WispRoaming.LastResult = WlanSessionResult.ErrorConfigFailed;
    logger.Log(TraceLevel.Warning, mn + "this == null");
    return false;
   }

   WISPrData wisprData = LoadWisprData(this);

   if (wisprData == null)
   {
    logger.Log(TraceLevel.Warning, mn + "wisprData == null");
    LoggerProvider.LogStatus("Error: WISPr data not loaded!!!");
    return false;
   }
   else
    LoggerProvider.LogStatus("OK: WISPr data loaded");

   if (!this.parent.IsSimValid())
   {
    // SIM must be set before WISPr is called
    logger.Log(TraceLevel.Warning, mn + "SIM not valid");
    return false;
   }

   // Set before the login so the WISPr exchange uses this adapter's IPv4 address.
   WispRoaming.WlanIPv4Address = IPv4Address;
   bool isLoggedIn = WispRoaming.WisprLogin(wisprData);

   if (!isLoggedIn)
   {
    logger.Log(TraceLevel.Warning, mn + "WISPrLogin error;");
    LoggerProvider.LogStatus("Error: WISPr => NOT logged in");

    return false;
   }
   else
    LoggerProvider.LogStatus("OK: WISPr => logged in");

   logger.Log(TraceLevel.Info, mn + "success;");
   return true;
  }

  #endregion WISPrLogin

  #region LoadWisprData

  /// <summary>
  /// Returns the profile's AuthenticationInfo. It returns null, with ErrorNoProfile or
  /// ErrorNoAuthenticationInfo in the roaming result, when the profile is not a WISPr profile or
  /// has no authentication info.
  /// </summary>
  WISPrData LoadWisprData(WlanSession wlanSes)
  {
   string mn = "LoadWisprData( " + Name + " ): return => ";

   IWisprWlanConnectionProfile wisprWlanProfile = wlanSes.WlanProfile as IWisprWlanConnectionProfile;

   if (null == wisprWlanProfile)
   {
    logger.Log(TraceLevel.Error, mn + "wisprWlanProfile = null");
    WispRoaming.LastResult = WlanSessionResult.ErrorNoProfile;
    return null;
   }

   if (null == wisprWlanProfile.AuthenticationInfo)
   {
    logger.Log(TraceLevel.Error, mn + "AuthenticationInfo = null");
    WispRoaming.LastResult = WlanSessionResult.ErrorNoAuthenticationInfo;
    return null;
   }

   logger.Log(TraceLevel.Info, mn + "success");
   return wisprWlanProfile.AuthenticationInfo;
  }

  #endregion LoadWisprData

  #region SetWisprRouting

  /// <summary>
  /// Does nothing if this adapter is already the default route. Otherwise it asks for a routing
  /// change and polls IsDefault once per second, up to loops times. With loops = 20 it waits at
  /// most about 20 s before setting ErrorRouting.
  /// </summary>
  bool SetWisprRouting(int loops)
  {
   string mn = "SetWisprRouting( " + Name + " ): return => ";

   if (IsDefault())
   {
    logger.Log(TraceLevel.Info, mn + "IsDefault: success");
    return true;
   }

   if (!SetRouting4WISPr())
   {
    logger.Log(TraceLevel.Warning, mn + "SetRouting4WISPr(): error;");
    wlanLastResult = WlanSessionResult.ErrorRouting;
    return false;
   }

   int i = 0;
   bool isRoutingOk = IsDefault();
   while (!isRoutingOk && i < loops)
   {
    System.Threading.Thread.Sleep(1000);
    isRoutingOk = IsDefault();
    i++;
   }

   if (false == isRoutingOk)
   {
    logger.Log(TraceLevel.Warning, mn + "error; WISPr routing not set!");
    wlanLastResult = WlanSessionResult.ErrorRouting;
    return false;
   }

   logger.Log(TraceLevel.Info, mn + "success;");
   return true;
  }

  #endregion SetWisprRouting

  #region SetRouting4WISPr

  /// <summary>
  /// Points the routing manager at this adapter and gives the WLAN metric the value 1 before
  /// calling the service. Any failure sets ErrorRouting.
  /// </summary>
  bool SetRouting4WISPr()
  {
   string mn = "SetRouting4WISPr( " + Name + " ): return => ";

   parent.routingTableManager.WlanAdapterIndex = this.AdapterIndex;
   parent.routingTableManager.SetWLanMetricToBest(1);
   bool isOk = parent.routingTableManager.CallService();

   if (!isOk)
   {
    logger.Log(TraceLevel.Error, mn + "error: routingTableManager.CallService()");
    wlanLastResult = WlanSessionResult.ErrorRouting;
    return false;
   }

   logger.Log(TraceLevel.Info, mn + "success;");
   return true;
  }

  #endregion SetRouting4WISPr

  #region Disconnect

  /// <summary>
  /// Stops the VPN client before the parent disconnects the WLAN connection, so the tunnel goes
  /// down ahead of its carrier.
  /// </summary>
  internal override void Disconnect(L0DisconnectReason reason)
  {
   string mn = "Disconnect( " + Name + " ): return => ";

   if (WLanConnection == null)
   {
    logger.Log(TraceLevel.Error, mn + "error: WLanConnection == null");
    return;
   }

   StopVpnClient();
   parent.Disconnect(WLanConnection, reason);

   logger.Log(TraceLevel.Info, mn + "success: WLanConnection.Disconnect called");
  }

  #endregion Disconnect

  #region PreDisconnect

  /// <summary>
  /// With a global WiFi helper, only the helper's pre-disconnect runs and the WISPr logoff is
  /// skipped.
  /// </summary>
  internal override void RunPreDisconnect()
  {
   if (null != sessionGlobalWiFi)
   {
    sessionGlobalWiFi.PreDisconnect();
    return;
   }

   PreDisconnectWISPr();
  }

  /// <summary>
  /// Clears the logged-in flag whether or not the logoff worked. A disconnect reason is recorded
  /// only when the logoff failed.
  /// </summary>
  private void PreDisconnectWISPr()
  {
   string mn = "PreDisconnectWISPr( " + Name + " ): return => ";

   wlanLastResult = WlanSessionResult.Success;

   if (IsWISPr() == false)
   {
    logger.Log(TraceLevel.Info, mn + "success: not WISPr connection");
    return;
   }

   bool isLoggedOff = WisprLogoff();

   if (null != WLanConnection)
    WLanConnection.IsLoggedIn = false;

   if (!isLoggedOff)
   {
    logger.Log(TraceLevel.Info, mn + "error: !isLoggedOff");
    ReportingCheck();
   }
   else
    logger.Log(TraceLevel.Info, "success: WISPr logged off");
  }

  #endregion PreDisconnect

  #region Deinitialize

  /// <summary>
  /// Order matters here. It logs off while the connection state is still present, disposes the
  /// helper, removes all three event subscriptions, and clears cached state with Reset before base
  /// teardown.
  /// </summary>
  internal override void Deinitialize()
  {
   string mn = "Deinitialize( " + Name + " ): ";

   wlanLastResult = WlanSessionResult.Success;

   if (IsWISPr())
   {
    logger.Log(TraceLevel.Info, mn + "run WisprLogoff()");
    WisprLogoff();
    ReportingCheck();
   }

   if (sessionGlobalWiFi != null)
   {
    sessionGlobalWiFi.Dispose();
    sessionGlobalWiFi = null;
   }

   MisaliaSettings.Profile.Sims.PropertyChanged -= OnSimChange;

   parent.mobileCore.InfoChangedInDeviceAccess -= OnDeviceInfoChanged;

   parent.mobileCore.CurrentLibraryChanged -= OnCurrentLibraryChanged;

   Reset();

   base.Deinitialize();

   logger.Log(TraceLevel.Info, mn + "exit;");
  }

  #endregion Deinitialize

  #region WISPr

  /// <summary>
  /// True only when the cast connection exists and reports itself as a WISPr connection. Each call
  /// writes a log line.
  /// </summary>
  bool IsWISPr()
  {
   if (WLanConnection == null || WLanConnection.IsWisprConnection()==false)
   {
    logger.Log(TraceLevel.Info, "IsWISPr(): return => false");
    return false;
   }

   logger.Log(TraceLevel.Info, "IsWISPr(): return => true");

   return true;
  }

  /// <summary>
  /// Gives false for non-WISPr connections. When a LAN session exists it reports success without
  /// calling the roaming logoff, which matches how IsValid4WISPrLogin skips login in that case.
  /// </summary>
  bool WisprLogoff()
  {
   if (IsWISPr() == false)
    return false;

   ILanSession lanSession = parent.GetLanSession();
   if (lanSession != null)
    return true;

   return WispRoaming.WisprLogoff();
  }

  #endregion WISPr

  /// <summary>
  /// Takes the GUID from the WLAN manager's current interface. Guid is assigned before the empty
  /// check, so on that failure it stays Guid.Empty.
  /// </summary>
  protected override bool UpdateGuid()
  {
   string mn = "UpdateGuid( " + Name + " ): return => ";

   if (WLanConnection == null)
   {
    logger.Log(TraceLevel.Warning, mn + "warning: wlanConnection == null");
    return false;
   }

   IWlanInterface wlanInterface = parent.wlanManager.GetCurrentInterface();
   if (wlanInterface == null)
   {
    logger.Log(TraceLevel.Warning, mn + "warning: wlanInterface == null");
    return false;
   }

   Guid = wlanInterface.UniqueId;
   if (Guid.Equals(Guid.Empty))
   {
    logger.Log(TraceLevel.Warning, mn + "warning: guid == Guid.Empty");
    return false;
   }

   logger.Log(TraceLevel.Info, mn + "success: Guid = " + Guid);
   return true;
  }

  /// <summary>
  /// Reading IPv4Address here may scan the interface and fill the address cache.
  /// </summary>
  public override string ToString()
  {
   StringBuilder sb = new StringBuilder(400);

   sb.AppendFormat("WLan-Session => {0}", Name);
   sb.AppendFormat("; State:{0}", State);
   sb.AppendFormat("; Routing:{0}", Routing);
   sb.AppendFormat("; AdapterIndex:{0}", AdapterIndex);
   sb.AppendFormat("; IP4Address:{0}", IPv4Address);

   return sb.ToString();
  }
 }

 #endregion WlanSession
}
