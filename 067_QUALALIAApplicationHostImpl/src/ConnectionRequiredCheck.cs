using System;
using System.Net.NetworkInformation;
using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Common;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Checks connectivity and reports the outcome only through the Connected and
    /// ConnectionNotPossible events.
    /// </summary>
    public sealed class ConnectionRequiredCheck
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger( KnownLoggerType.Program );

        /// <summary>
        /// Empty delegates let the events be raised without a null check.
        /// </summary>
        public event EventHandler ConnectionNotPossible = delegate { };
        public event EventHandler Connected = delegate { };

        private IServiceManager serviceManager;

        /// <summary>
        /// Falls back to the singleton again in case it was null when the constructor ran.
        /// </summary>
        private IServiceManager ServiceManager
        {
            get
            {
                if ( serviceManager == null )
                {
                    serviceManager = QUALALIA.ApplicationHost.Impl.ServiceManager.Instance;
                }

                return serviceManager;
            }
        }

        public ConnectionRequiredCheck()
        {
            serviceManager = QUALALIA.ApplicationHost.Impl.ServiceManager.Instance;
        }

        /// <summary>
        /// Checks if an internet connection is available.
        /// </summary>
        /// <remarks>
        /// 		<list type="table">
        ///		<listheader>
        ///		    <item>Scenario</item>
        ///			<item>Expected behaviour</item>
        ///		</listheader>
        ///		<item>
        ///		    <term>No connection and no preferred connection</term>
        ///			<description>Error dialog "No internet connection check Network Monitor"</description>
        ///		</item>
        ///		<item>
        ///			<term>No connection and connection state not idle</term>
        ///			<description>Error dialog "No internet connection check Network Monitor"</description>
        ///		</item>
        ///		<item>
        ///			<term>No connection and connection state idle</term>
        ///			<description>Question to connect: <p><b>Yes:</b> Build a connection</p><p><b>No:</b> No connection established<br/></p><p><b>Connect:</b> Connection established<br/><br/><b>Fails:</b> No internet connection check Network Monitor<br/></p></description>
        ///		</item>
        ///	</list>
        /// </remarks>
        public void EnsureConnectionAvailable()
        {
            using ( Tracer tracer = new Tracer() )
            {
                bool isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
                if ( isNetworkAvailable == false )
                {
                    IService service = ServiceManager.GetPreferredService();
                    RadioService radioService = service as RadioService;
                    tracer.WriteTraceLine( "PreferredService = {0}", radioService );

                    if ( radioService == null )
                    {
                        tracer.WriteTraceLine( "No preferred service" );
                        DisplayMessages.DisplayMessage( MessageID.IDS_NO_INTERNET_CONNECTION_CHECK_NETWORK_MONITOR );
                        ConnectionNotPossible( this, EventArgs.Empty );
                        return;
                    }
                    else if ( radioService.State != State.Idle )
                    {
                        tracer.WriteTraceLine( "Connection not possible: State = {0}", radioService.State );
                        DisplayMessages.DisplayMessage( MessageID.IDS_NO_INTERNET_CONNECTION_CHECK_NETWORK_MONITOR );
                        // No return is needed because the remaining branches are else clauses.
                        ConnectionNotPossible( this, EventArgs.Empty );
                    }
                    else
                    {
                        bool connectToNetwork = DisplayMessages.AskUser( MessageID.IDS_DO_YOU_WANT_TO_CONNECT_TO_NETWORK_FIRST );

                        if ( connectToNetwork == false )
                        {
                            ConnectionNotPossible( this, EventArgs.Empty );
                        }
                        else
                        {
                            // Subscribe before DoManualConnect so a result raised during the call
                            // is not missed.
                            radioService.ConnectionOk += SetConnectionOkEvent;
                            radioService.ConnectionNok += SetConnectionNokEvent;

                            tracer.WriteTraceLine( "Start manual connect" );
                            radioService.DoManualConnect();

                            // Runs right after the connect starts, so it reflects the state at
                            // that moment, not the final result.
                            ServiceManager.UpdateNfMenu( radioService.State );
                        }
                    }
                }
                else
                {
                    tracer.WriteTraceLine( "Already connected" );
                    Connected( this, EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Ensures that the mobile attachement is online.
        /// </summary>
        /// <remarks>
        /// 		<list type="table">
        ///		<listheader>
        ///		    <item>Scenario</item>
        ///			<item>Expected behaviour</item>
        ///		</listheader>
        ///		<item>
        ///       <term>Mobile online</term>
        ///       <description>True</description>
        ///		</item>
        ///		<item>
        ///		    <term>Mobile offline</term>
        ///			<description>Show error dialog and return false</description>
        ///		</item>
        ///	</list>
        /// </remarks>
        /// <returns>
        /// <list type="table">
        ///		<listheader>
        ///		    <item>Return value</item>
        ///			<item>Meaning</item>
        ///		</listheader>
        ///		<item>
        ///			<term><c>true</c></term>
        ///			<description>the mobile attachement is ok</description>
        ///		</item>
        ///		<item>
        ///			<term><c>false</c></term>
        ///			<description>the mobile attachement is NOK</description>
        ///		</item>
        ///	</list>
        /// </returns>
        public bool EnsureMobileAttachment()
        {
            using ( Tracer tracer = new Tracer() )
            {
                // Checks mobile network attachment, which differs from the general network check
                // used by EnsureConnectionAvailable.
                bool isAttachementAvailable = Utilities.IsNetworkAvailable( tracer );

                if ( isAttachementAvailable == false )
                {
                    tracer.WriteTraceLine( "No mobile network available" );
                    DisplayMessages.DisplayMessage( MessageID.IDS_SMS_NO_NETWORK_AVAILABLE );
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Both handlers are detached together so a later connect attempt cannot raise a stale
        /// event on this object.
        /// </summary>
        private void SetConnectionOkEvent( object sender, EventArgs e )
        {
            Connected( this, EventArgs.Empty );

            // Detaches from whatever is preferred now; if the preferred service changed meanwhile,
            // the original subscription stays.
            IService service = ServiceManager.GetPreferredService();
            RadioService radioService = service as RadioService;
            radioService.ConnectionOk -= SetConnectionOkEvent;
            radioService.ConnectionNok -= SetConnectionNokEvent;
        }

        private void SetConnectionNokEvent( object sender, EventArgs e )
        {
            IService service = ServiceManager.GetPreferredService();
            RadioService radioService = service as RadioService;
            radioService.ConnectionOk -= SetConnectionOkEvent;
            radioService.ConnectionNok -= SetConnectionNokEvent;

            using ( Tracer tracer = new Tracer() )
            {
                ConnectionNotPossible( this, EventArgs.Empty );
                tracer.WriteTraceLine( "connect failed" );
            }
        }
    }
}
