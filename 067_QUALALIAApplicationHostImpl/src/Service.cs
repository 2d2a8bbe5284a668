using System;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Base of the connection services (mobile, WLAN, web session, LAN, dial-up): the service's type
    /// and bearer, its last connection data and state, and the view and state notifications.
    /// </summary>
    internal abstract class Service : IService
    {
        protected Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ApplicationHost);
        protected readonly IL2CoreGuiSeparation coreGuiSeparation;
        protected RankModuleType bearerType;
        private ConnectionData data = new ConnectionData();
        protected State lastState;
        protected bool connectCallPending;

        public event Action UpdateView;
        public event Action StateChanged;

        protected Service(ServiceManager serviceManager, IL2CoreGuiSeparation coreGuiSeparation)
        {
            ServiceManager = serviceManager;
            this.coreGuiSeparation = coreGuiSeparation;
            lastState = State.Disconnected;
        }

        internal ServiceManager ServiceManager { get; private set; }

        public EventType LastEventType { get; set; }

        public virtual bool IsEnabled { get { return true; } }

        public ServiceType ServiceType { get; protected set; }

        public RankModuleType BearerType { get { return bearerType; } }

        public string BearerTypeDisplayName { get; protected set; }

        /// <summary>
        /// The last connection data; State reads its connection state.
        /// </summary>
        internal ConnectionData Data
        {
            get { return data; }
            set { data = value; }
        }

        public string Network { get { return Data.Network; } }

        public string NetworkName { get { return Data.NetworkString; } }

        public State LastState
        {
            get { return lastState; }
            internal set { lastState = value; }
        }

        public State State { get { return Data.ConnectionState; } }

        public virtual SignalStrength Strength { get { return Data.SignalBar; } }

        public bool IsActiveState
        {
            get { return IsActive(State); }
        }

        /// <summary>
        /// Connected, or on the way into or out of a connection.
        /// </summary>
        protected static bool IsActive(State state)
        {
            return state == State.Connected || state == State.Connecting || state == State.Disconnecting;
        }

        public long ConnectionDurationInSeconds { get { return Data.Duration; } }

        public long DownlinkSpeed { get { return Data.DownlinkSpeed; } }

        public long UplinkSpeed { get { return Data.UplinkSpeed; } }

        protected abstract void SetBearerDisplayName();

        /// <summary>
        /// Records the new state; returns whether it differs from the last one, and then raises
        /// StateChanged.
        /// </summary>
        protected bool LogStateChanged(State newState)
        {
            if (newState == LastState)
                return false;
            logger.Log(TraceLevel.Info, ServiceType + ": " + LastState + " -> " + newState);
            LastState = newState;
            StateChanged?.Invoke();
            return true;
        }

        internal void UpdateViews()
        {
            SetBearerDisplayName();
            UpdateView?.Invoke();
        }
    }
}
