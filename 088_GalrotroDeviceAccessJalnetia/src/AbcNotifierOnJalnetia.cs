/*
 * Keeps one shared record of the mobile network's state (availability, name, status, connection
 * phase, throughput, roaming) and raises ChangedABC with flags naming what changed. GetObject
 * creates the single instance under a lock, and its constructor subscribes private handlers to the
 * device-access events. Later calls return that instance and ignore their argument. A device
 * status report is mapped twice, once to a ConnectionStatus and once to a connection-phase flag,
 * and both flags go out in one event. Events are raised through
 * DelegateHandlerProvider.AsyncInvoke, and Reset clears the cached values without raising any.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
  internal class AbcNotifierOnJalnetia : IAbcNotifier
  {
    #region Constructors

    /// <summary>
    /// The device-access object is null-checked before anything is stored or subscribed. Once
    /// subscribed, that object holds delegates to this instance for as long as it raises its
    /// events.
    /// </summary>
    private AbcNotifierOnJalnetia (MobileDeviceAccessOnJalnetia mobileDeviceAccess)
    {
      roaming = null;

      if (mobileDeviceAccess == null)
      {
        throw new ArgumentNullException("mobileDeviceAccess");
      }

      logger = LoggerProvider.GetKnownLogger((KnownLoggerType)1, "*ABC NOD*");
      NetworkAvailability = null;
      this.mobileDeviceAccess = mobileDeviceAccess;
      networkThroughput = new ThroughputSample();

      this.mobileDeviceAccess.NetworkAvailabilityChanged += new Action<bool>(SetNetworkAvailability);
      this.mobileDeviceAccess.NetworkNameChanged += new Action<string>(SetNetworkName);
      this.mobileDeviceAccess.NetworkStatusChanged += new Action<State>(SetNetworkStatus);
      this.mobileDeviceAccess.ConnectionError += new Galrotro.Base.Contracts.Action(ErrorOnConnect);
      this.mobileDeviceAccess.NetworkThroughputChanged += new Action<ThroughputSample>(SetNetworkThroughput);
      this.mobileDeviceAccess.RoamingChanged += new Action<bool>(SetRoaming);
    }

    #endregion Constructors

    #region Static Members

    /// <summary>
    /// Only the first call's argument is used. If that argument is null, the constructor throws
    /// before singleton is assigned, so singleton stays null and a later call can try again.
    /// </summary>
    public static AbcNotifierOnJalnetia GetObject (MobileDeviceAccessOnJalnetia mobileDeviceAccess)
    {
      lock (AbcNotifierOnJalnetia.singletonLock)
      {
        if (singleton == null)
        {
          singleton = new AbcNotifierOnJalnetia(mobileDeviceAccess);
        }
        return singleton;
      }

    }

    private static readonly object singletonLock = new object();
    private static AbcNotifierOnJalnetia singleton;

    #endregion Static Members

    #region ABC Changed

    /// <summary>
    /// None is dropped here, so callers can always pass their accumulated flags without checking
    /// whether any were set. The cb field is read at the moment of the call, so handlers added
    /// after that point miss this change.
    /// </summary>
    private void FireOnChangedAbd (AbcNotifierChange change)
    {
      if (change == AbcNotifierChange.None)
      {
        return;
      }
      AbcNotifierEventArgs args = new AbcNotifierEventArgs(change);
      DelegateHandlerProvider.AsyncInvoke(cb, this, args);
    }

    /// <summary>
    /// NetworkAvailability is nullable and starts as null, so the first report always raises an
    /// event, even when that report is false.
    /// </summary>
    private void SetNetworkAvailability (bool value)
    {
      if (NetworkAvailability != value)
      {
        NetworkAvailability = value;
        FireOnChangedAbd(AbcNotifierChange.NetworkAvailability);
      }
    }

    /// <summary>
    /// A new name is stored but raises no ChangedABC event.
    /// </summary>
    private void SetNetworkName (string name)
    {
      if (NetworkName != name)
      {
        NetworkName = name;
      }
    }

    /// <summary>
    /// Both helpers OR their flags into one value, so a single event can carry a status change and
    /// a connection change together. If neither helper changed anything, the value stays None and
    /// no event is raised.
    /// </summary>
    private void SetNetworkStatus (State currentState)
    {
      AbcNotifierChange change = AbcNotifierChange.None;

      SetUpChange4NetworkStatus(ref change, currentState);
      SetUpChange4Connection(ref change, currentState);

      FireOnChangedAbd(change);
    }

    private void SetUpChange4NetworkStatus (ref AbcNotifierChange change, State currentState)
    {
      logger.Log(TraceLevel.Verbose, "SetUpChange4NetworkStatus(): enter => currentState = {0}", new object[]
        {
          currentState
        });
      ConnectionStatus newNetworkStatus;
      switch (currentState)
      {
        case State.Activated:
          newNetworkStatus = ConnectionStatus.Activated;
          break;

        case State.Activating:
        case State.Activation_Deferred:
        case State.Data_Retry:
        case State.Password_Required:
          newNetworkStatus = ConnectionStatus.Deactivated;
          break;

        // Availability is set directly here rather than through SetNetworkAvailability, so turning
        // the radio off adds no NetworkAvailability flag to the event.
        case State.Radio_Off:
          NetworkAvailability = false;
          newNetworkStatus = ConnectionStatus.None;
          break;

        default:
          newNetworkStatus = ConnectionStatus.None;
          break;

      } // switch

      if (NetworkStatus != newNetworkStatus)
      {
        logger.Log(TraceLevel.Info, "NetworkStatus.set: {0} -> {1}", new object[]
          {
            NetworkStatus, newNetworkStatus
          });
        NetworkStatus = newNetworkStatus;
        change |= AbcNotifierChange.NetworkStatus;
      }
      logger.Log(TraceLevel.Verbose, "SetUpChange4NetworkStatus(): exit");
    }

    private void SetUpChange4Connection (ref AbcNotifierChange change, State currentState)
    {
      logger.Log(TraceLevel.Verbose, "SetUpChange4Connection(): enter => currentState = {0}", new object[]
        {
          currentState
        });
      // The connection phase is tracked with the change-flag values themselves. States that match
      // no case leave it at None.
      AbcNotifierChange newConnectionState = AbcNotifierChange.None;
      switch (currentState)
      {
        case State.Activated:
          newConnectionState = AbcNotifierChange.ConnectionGprsConnected;
          break;

        // While connectionState is still None, an Activating report records NetworkAvailability.
        // After any earlier phase it records GprsDisconnected instead, for example after
        // Activated.
        case State.Activating:
          if (connectionState == AbcNotifierChange.None)
          {
            newConnectionState = AbcNotifierChange.NetworkAvailability;
          }
          else
          {
            newConnectionState = AbcNotifierChange.ConnectionGprsDisconnected;
          }
          break;

        case State.Activation_Deferred:
        case State.Password_Required:
          newConnectionState = AbcNotifierChange.ConnectionGprsPending;
          break;

        case State.Data_Retry:
          newConnectionState = AbcNotifierChange.ConnectionGprsFailed;
          break;

        case State.Radio_Off:
          newConnectionState = AbcNotifierChange.NetworkStatus;
          break;
      } // switch

      if (connectionState != newConnectionState)
      {
        logger.Log(TraceLevel.Info, "ConnectionState.set: {0} -> {1}", new object[]
        {
          connectionState, newConnectionState
        });
        connectionState = newConnectionState;
        // The newly stored flag is added to the event. For example, going from Activated to
        // Data_Retry adds NetworkStatus, because the status moves from Activated to Deactivated,
        // and also adds ConnectionGprsFailed.
        change |= connectionState;
      }
      logger.Log(TraceLevel.Verbose, "SetUpChange4Connection(): exit");
    }

    /// <summary>
    /// The counters are copied into the one shared sample rather than replacing it, so
    /// NetworkThroughput always returns the same object. Number counts the samples received since
    /// construction. An event is raised for every sample, even when the byte counts have not
    /// changed.
    /// </summary>
    private void SetNetworkThroughput (ThroughputSample sample)
    {
      networkThroughput.BytesReceived = sample.BytesReceived;
      networkThroughput.BytesTransmitted = sample.BytesTransmitted;
      networkThroughput.Number++;

      networkThroughput.Timestamp = TickProvider.GetTickCount();

      FireOnChangedAbd(AbcNotifierChange.NetworkThroughput);
    }

    private void SetRoaming (bool roaming)
    {
      Roaming = roaming;
    }

    #endregion ABC Changed

    /// <summary>
    /// This raises the disconnect flags no matter what state is cached, and it leaves
    /// connectionState as it is.
    /// </summary>
    public void ErrorOnConnect ()
    {
      AbcNotifierChange change = AbcNotifierChange.ConnectionDisconnect | AbcNotifierChange.ConnectionGprsDisconnected;
      FireOnChangedAbd(change);
    }

    #region IL1 Members

    /// <summary>
    /// The adapter is the first interface whose description contains the current device's friendly
    /// name, and its IPv4 index is returned. The result is 0 when the device, the interface or its
    /// IP properties are missing. An exception is logged and also gives 0, which includes a null
    /// friendly name making Contains throw.
    /// </summary>
    public long NetworkAdapterIndex
    {
      get
      {
        if (mobileDeviceAccess == null)
        {
          return 0;
        }
        if (mobileDeviceAccess.CurrentDevice == null)
        {
          return 0;
        }
        try
        {
          string friendlyName = mobileDeviceAccess.CurrentDevice.FriendlyName;

          NetworkInterface[] infos = NetworkInterface.GetAllNetworkInterfaces();
          if (infos == null)
          {
            return 0;
          }
          foreach (NetworkInterface networkInfo in infos)
          {
            if (networkInfo != null && networkInfo.Description != null &&
                networkInfo.Description.Contains(friendlyName))
            {
              IPInterfaceProperties iProperties = networkInfo.GetIPProperties();
              if (iProperties == null)
              {
                return 0;
              }
              IPv4InterfaceProperties ip4Properties = iProperties.GetIPv4Properties();
              if (ip4Properties == null)
              {
                return 0;
              }
              return ip4Properties.Index;
            }
          }
        }
        catch (Exception ex)
        {
          logger.Log(TraceLevel.Error, ex, "NetworkAdapterIndex");
        }
        return 0;
      }
    }

    /// <summary>
    /// This property always returns IPAddress.None and never an actual address.
    /// </summary>
    public IPAddress Ip4Address { get { return IPAddress.None; } }

    public bool? NetworkAvailability { get; private set; }

    public string NetworkName { get; private set; }

    public ConnectionStatus NetworkStatus { get; private set; }

    public ThroughputSample NetworkThroughput { get { return networkThroughput; } }

    public bool Roaming
    {
      get
      {
        // An unknown roaming state, meaning null, reads as false.
        if (roaming != null && roaming.Value)
        {
          return true;
        }
        return false;
      }

      private set
      {
        // The first value set after null always logs and raises Roaming, even when that value is
        // false.
        if (roaming == null || roaming.Value != value)
        {
          string old = "null";
          if (roaming != null)
          {
            old = roaming.ToString();
          }
          logger.Log(TraceLevel.Info, "Roaming.set: {0} -> {1}", new object[]
          {
            old, value
          });
          roaming = value;
          FireOnChangedAbd(AbcNotifierChange.Roaming);
        }
      }
    }

    public void Start ()
    {
      // nothing to do
    }

    public void UpdateState ()
    {
      // nothing to do
    }

    /// <summary>
    /// Cached values are cleared without raising ChangedABC. NetworkName becomes empty rather than
    /// null. connectionState and the throughput sample keep their values.
    /// </summary>
    public void Reset ()
    {
      NetworkAvailability = null;
      NetworkName = string.Empty;
      if (roaming != null)
      {
        logger.Log(TraceLevel.Info, "Roaming.set: {0} -> {1}", new object[]
          {
            ToString(roaming), "null"
          });
        roaming = null;
      }
      NetworkStatus = ConnectionStatus.None;
    }

    /// <summary>
    /// This helper formats the nullable roaming value for the log, writing null as the text "null".
    /// </summary>
    private string ToString (bool? nullBool)
    {
      if (nullBool == null)
      {
        return "null";
      }
      return nullBool.ToString();
    }

    /// <summary>
    /// The add and remove accessors are lock-free. Each builds a new delegate from a snapshot of cb
    /// and swaps it in only if cb has not changed in the meantime. Otherwise it retries with the
    /// current value, so concurrent subscribers cannot overwrite each other.
    /// </summary>
    public event EventHandler<AbcNotifierEventArgs> ChangedABC
    {
      add
      {
        EventHandler<AbcNotifierEventArgs> current = cb;
        EventHandler<AbcNotifierEventArgs> previous;
        do
        {
          previous = current;
          EventHandler<AbcNotifierEventArgs> combined = (EventHandler<AbcNotifierEventArgs>)Delegate.Combine(previous, value);
          current = Interlocked.CompareExchange(ref cb, combined, previous);
        } while (current != previous);
      }
      remove
      {
        EventHandler<AbcNotifierEventArgs> current = cb;
        EventHandler<AbcNotifierEventArgs> previous;
        do
        {
          previous = current;
          EventHandler<AbcNotifierEventArgs> reduced = (EventHandler<AbcNotifierEventArgs>)Delegate.Remove(previous, value);
          current = Interlocked.CompareExchange(ref cb, reduced, previous);
        } while (current != previous);
      }
    }
    #endregion IL1 Members

    #region Privates

    Logger logger;
    private readonly MobileDeviceAccessOnJalnetia mobileDeviceAccess;
    /// <summary>
    /// This single sample object is created in the constructor and updated in place for the life of
    /// the instance.
    /// </summary>
    private ThroughputSample networkThroughput;
    /// <summary>
    /// This holds the last connection-phase flag reported, and it is None until the first status
    /// report arrives.
    /// </summary>
    private AbcNotifierChange connectionState;
    private bool? roaming;

    EventHandler<AbcNotifierEventArgs> cb;

    #endregion Privates
  }
}
