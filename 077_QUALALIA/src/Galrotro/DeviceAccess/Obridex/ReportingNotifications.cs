using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.ReportingManager;

namespace Galrotro.DeviceAccess.Obridex
{
    /// <summary>
    /// This class is responsible for notifying the events and helps to raise the
    /// events thro' the objects of DelegateHandler.
    /// </summary>
    internal static class ReportingNotifications
    {
        /// <summary>
        /// This delegate handler helps to raise the event that has been occured in
        /// the ObriDex connection service.
        /// </summary>
        private static Action<BearerChangedEventArgs> mBearerChangedHandler;
        /// <summary>
        /// Each field below backs the event of the same name further down. It is replaced only
        /// inside that event's synchronized add and remove accessors.
        /// </summary>
        private static Action<ConnectionBrokenEventArgs> mConnectionBreakingHandler;
        /// <summary>
        /// Breaking and Broken share ConnectionBrokenEventArgs, so listeners tell them apart only
        /// by which event they subscribed to.
        /// </summary>
        private static Action<ConnectionBrokenEventArgs> mConnectionBrokenHandler;
        private static Action<ConnectionEstablishedEventArgs> mConnectionEstablishedHandler;
        private static Action<LocationChangedEventArgs> mLocationChangedHandler;
        /// <summary>
        /// This uses the same args type as ConnectionEstablished, so one handler signature can be
        /// added to both events.
        /// </summary>
        private static Action<ConnectionEstablishedEventArgs> mPppConnectionEstablishedHandler;
        private static Action<RoamingChangedEventArgs> mRoamingChangedHandler;
        private static Action<ThroughputChangedEventArgs> mThroughputChangedHandler;

        /// <summary>
        /// used to add and remove eventHandler for mBearerChangedHandler
        /// </summary>
        internal static event Action<BearerChangedEventArgs> BearerChanged
        {
            // On a static accessor, Synchronized locks the ReportingNotifications type object, so
            // every add and remove of all eight events runs under one shared lock. The lock
            // matters because += builds a new delegate and writes it back, and two unlocked
            // subscribers could lose one of them.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mBearerChangedHandler += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mBearerChangedHandler -= value; }
        }

        /// <summary>
        /// used to add and remove eventHandler for mConnectionBreakingHandler
        /// </summary>
        internal static event Action<ConnectionBrokenEventArgs> ConnectionBreaking
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mConnectionBreakingHandler += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mConnectionBreakingHandler -= value; }
        }

        /// <summary>
        /// used to add and remove eventHandler for mConnectionBrokenHandler
        /// </summary>
        internal static event Action<ConnectionBrokenEventArgs> ConnectionBroken
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mConnectionBrokenHandler += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mConnectionBrokenHandler -= value; }
        }

        /// <summary>
        /// used to add and remove eventHandler for mConnectionEstablishedHandler
        /// </summary>
        internal static event Action<ConnectionEstablishedEventArgs> ConnectionEstablished
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mConnectionEstablishedHandler += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mConnectionEstablishedHandler -= value; }
        }

        /// <summary>
        /// used to add and remove eventHandler for mLocationChangedHandler
        /// </summary>
        internal static event Action<LocationChangedEventArgs> LocationChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mLocationChangedHandler += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mLocationChangedHandler -= value; }
        }

        /// <summary>
        /// used to add and remove eventHandler for mPppConnectionEstablishedHandler
        /// </summary>
        internal static event Action<ConnectionEstablishedEventArgs> PppConnectionEstablished
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mPppConnectionEstablishedHandler += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mPppConnectionEstablishedHandler -= value; }
        }

        /// <summary>
        /// used to add and remove eventHandler for mRoamingChangedHandler
        /// </summary>
        internal static event Action<RoamingChangedEventArgs> RoamingChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mRoamingChangedHandler += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mRoamingChangedHandler -= value; }
        }

        /// <summary>
        /// used to add and remove eventHandler for mThroughputChangedHandler
        /// </summary>
        internal static event Action<ThroughputChangedEventArgs> ThroughputChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mThroughputChangedHandler += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mThroughputChangedHandler -= value; }
        }

        /// <summary>
        /// Used to notify the bearer changed event
        /// </summary>
        /// <param name="args">BearerChangedEventArgs object having
        /// event related data.</param>
        internal static void NotifyAboutBearerChanged( BearerChangedEventArgs args )
        {
            // Logging runs before dispatch, so the trace shows the notification even when no
            // handler is subscribed.
            ObraTo.logger.Log( TraceLevel.Info, "NotifyAboutBearerChanged" );
            // The field is read here without the lock. Delegates are immutable, so the value
            // passed is a snapshot, and handlers added or removed after this read do not affect
            // this dispatch. The same holds for every Notify method in this class.
            DelegateHandler.AsyncInvoke( mBearerChangedHandler, args );
        }

        /// <summary>
        /// Used to notify the roaming changed event
        /// </summary>
        /// <param name="args">RoamingChangedEventArgs object having
        /// event related data.</param>
        internal static void NotifyAboutRoamingChanged( RoamingChangedEventArgs args )
        {
            ObraTo.logger.Log( TraceLevel.Info, "NotifyAboutRoamingChanged" );
            DelegateHandler.AsyncInvoke( mRoamingChangedHandler, args );
        }

        /// <summary>
        /// Used to notify the location changed event
        /// </summary>
        /// <param name="args">LocationChangedEventArgs object having
        /// event related data.</param>
        internal static void NotifyAboutLocationChanged( LocationChangedEventArgs args )
        {
            ObraTo.logger.Log( TraceLevel.Info, "NotifyAboutLocationChanged" );
            DelegateHandler.AsyncInvoke( mLocationChangedHandler, args );
        }

        /// <summary>
        /// Used to notify the connection established event
        /// </summary>
        /// <param name="args">ConnectionEstablishedEventArgs object having
        /// event related data.</param>
        internal static void NotifyAboutConnectionEstablished( ConnectionEstablishedEventArgs args )
        {
            ObraTo.logger.Log( TraceLevel.Info, "NotifyAboutConnectionEstablished" );
            DelegateHandler.AsyncInvoke( mConnectionEstablishedHandler, args );
        }

        /// <summary>
        /// Used to notify the connection breaking event
        /// </summary>
        /// <param name="args">ConnectionBrokenEventArgs object having
        /// event related data.</param>
        internal static void NotifyAboutConnectionBreaking( ConnectionBrokenEventArgs args )
        {
            ObraTo.logger.Log( TraceLevel.Info, "NotifyAboutConnectionBreaking" );
            DelegateHandler.AsyncInvoke( mConnectionBreakingHandler, args );
        }

        /// <summary>
        /// Used to notify the connection broken event
        /// </summary>
        /// <param name="args">ConnectionBrokenEventArgs object having
        /// event related data.</param>
        internal static void NotifyAboutConnectionBroken( ConnectionBrokenEventArgs args )
        {
            ObraTo.logger.Log( TraceLevel.Info, "NotifyAboutConnectionBroken" );
            DelegateHandler.AsyncInvoke( mConnectionBrokenHandler, args );
        }

        /// <summary>
        /// Used to notify the ppp connection established event
        /// </summary>
        /// <param name="args">ConnectionEstablishedEventArgs object having
        /// event related data.</param>
        internal static void NotifyAboutPppConnectionEstablished( ConnectionEstablishedEventArgs args )
        {
            ObraTo.logger.Log( TraceLevel.Info, "NotifyAboutPppConnectionEstablished" );
            DelegateHandler.AsyncInvoke( mPppConnectionEstablishedHandler, args );
        }

        /// <summary>
        /// Used to notify the throughput changed event
        /// </summary>
        /// <param name="args">ThroughputChangedEventArgs object having
        /// event related data.</param>
        internal static void NotifyAboutThroughputChanged( ThroughputChangedEventArgs args )
        {
            ObraTo.logger.Log( TraceLevel.Info, "NotifyAboutThroughputChanged" );
            DelegateHandler.AsyncInvoke( mThroughputChangedHandler, args );
        }


        /// <summary>
        /// The reporting calls from here on go straight to ReportingManager on the caller's thread.
        /// Unlike the Notify methods, they do no logging and do not go through DelegateHandler.
        /// </summary>
        internal static void AddNetworkAvailable( DateTime start, long duration )
        {
            // start and duration are stored unchanged as one NetworkAvailables entry, with no
            // range or unit check here.
            ReportingManager.ReportingManager.ReportingSettings.ReportingUsage.NetworkAvailables.Add( start, duration );
        }

        /// <summary>
        /// All arguments are passed through in the same order, and null strings reach
        /// ReportingManager.ConnectFailed as they are.
        /// </summary>
        internal static void ConnectFailed( DisconnectReason reason, string errorCode, ConnectionType bearer, bool roaming, string networkId, string lac, string cell )
        {
            ReportingManager.ReportingManager.ConnectFailed( reason, errorCode, bearer, roaming, networkId, lac, cell );
        }

        /// <summary>
        /// started and tickCount are passed on unchanged, and nothing is derived from either here.
        /// </summary>
        internal static void UI_ConnectingWWAN( DateTime started, long tickCount, bool startQualaliaPrograms )
        {
            ReportingManager.ReportingManager.UI_ConnectingWWAN( started, tickCount, startQualaliaPrograms );
        }

        internal static void UI_Disconnecting( bool startQualaliaPrograms )
        {
            ReportingManager.ReportingManager.UI_Disconnecting( startQualaliaPrograms );
        }
    }
}
