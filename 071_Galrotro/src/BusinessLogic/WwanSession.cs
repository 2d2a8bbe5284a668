/*
 * Carries a wide-area session from connection to post-connect setup. The constructor builds a
 * throughput watcher from settings. Once the connection is up, RunPostConnect hands the rest of
 * the work to a background thread. That thread waits for the link to report Connected and for
 * network data to load, then takes either the web path or the contract path. Those paths can check
 * the anchor point, check the licence and start a VPN through the parent's VPN handler. Most
 * members reach the typed connection through the WWanConnection property, which caches the cast.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Threading;

using Galrotro.BusinessLogic.Pal.Lan;

using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;

using Galrotro.Data;

using Galrotro.DeviceAccess.Contracts;

using Galrotro.LogEngine;

using Galrotro.SettingsManager;

using Galrotro.DataAccessor;

namespace Galrotro.BusinessLogic
{
	#region WwanSession

	/// <summary>
	/// Represents a wide area network session.
	/// </summary>
	internal class WwanSession: Session
	{
		#region Private

		/// <summary>
		/// A single static logger is shared by every instance, and all entries are tagged with the
		/// same label.
		/// </summary>
		static readonly private Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Engine, "*Ses WWan*");

		/// <summary>
		/// Filled by the WWanConnection property on the first successful cast. If the connection is
		/// not a WwanConnection, this stays null and the cast is retried on each access.
		/// </summary>
		WwanConnection wwanConnection;

		#endregion

		#region Construction


		/// <summary>
		/// Creates an instance of <c>WwanSession</c> and initializes it with a session manager, a name, and an object with a <c>IConnection</c> interface.
		/// </summary>
		/// <param name="parent">The session manager that the session belongs to.</param>
		/// <param name="name">The session's name.</param>
		/// <param name="connection">An object with a <c>IConnection</c> interface.</param>
		public WwanSession(SessionManager parent, string name, IConnection connection)
			: base(parent, Bearer.Wwan, name, connection)
		{
			// Idle time and threshold are read once at construction, so changes to these settings
			// made later do not reach an existing session.
			long idleTime = Galrotro.SettingsManager.Settings.GetSettings.Intern.WwanIdleTime;
			ulong idleThreshold = (ulong)Galrotro.SettingsManager.Settings.GetSettings.Intern.WwanIdleThreshold;

			// The watcher is given OnGotIdle as its callback.
			ThroughputWatcher = new ThroughputWatcher(connection, new ThroughputWatcher.Action(OnGotIdle), idleTime, idleThreshold);
		}

		#endregion

		#region Operations

		/// <summary>
		/// Disconnects a WAN connection.
		/// </summary>
		/// <param name="reason">The reason for disconnecting.</param>
		internal override void Disconnect(DisconnectReason reason)
		{
			// This is null when the connection is not a WwanConnection. In that case the error is
			// logged and no disconnect is attempted.
			if (WWanConnection == null)
			{
				logger.Log(TraceLevel.Error, "Disconnect(): return => error: WWanConnection == null");
				return;
			}

			WWanConnection.Disconnect(reason);
			logger.Log(TraceLevel.Info, "Disconnect(): return => success: WWanConnection.Disconnect called");
		}

		#endregion

		#region Public Properties

		internal override uint AdapterIndex
		{
			get
			{
				// Casts directly rather than using the cached property. A connection of another
				// type yields index 0.
				WwanConnection connection = Connection as WwanConnection;
				if (connection == null)
				{
					logger.Log(TraceLevel.Warning, "no Interface-Index!!!");
					return 0;
				}
					
				return (uint)connection.NetworkAdapterIndex;
			}
		}

		internal override IPAddress IP4Address
		{
			get
			{
				// When the cast fails, the base class's address is returned rather than null or an
				// exception.
				if (WWanConnection == null)
				{
					logger.Log(TraceLevel.Warning, "no IP4Address!!!");
					return base.IP4Address;
				}

				return WWanConnection.IP4Address;
			}
		}

		#endregion
		#region Private Properties
		
		private WwanConnection WWanConnection
		{
			get
			{
				if (wwanConnection != null)
				{
					return wwanConnection;
				}

				// A failed cast leaves the cache null, so the error is logged again on each later
				// access.
				wwanConnection = Connection as WwanConnection;
				if (wwanConnection == null)
				{
					logger.Log(TraceLevel.Error, "connection has a wrong type");
				}

				return wwanConnection;
			}
		}

		#endregion
		#region WLAN Vpn

		internal override void RunPostConnect()
		{
			const string _cptf = "RunPostConnect(): ";
			logger.Log(TraceLevel.Info, _cptf + "enter");

			// A background thread does not keep the process alive, and RunPostConnect returns
			// right away while PostConnect polls with sleeps.
			Thread thread = new Thread(new ThreadStart(PostConnect));
			thread.IsBackground = true;
			thread.Name = "SesWWan";
            thread.Start();

			logger.Log(TraceLevel.Info, _cptf + "exit");
		}

		#endregion
		#region PostConnect

		private void PostConnect()
		{
			// The finally block disposes the tracer on every path, including the early returns
			// below.
			Tracer tracer = new Tracer(connection);

            try
            {
                tracer.WriteTraceLine(connection.ToString());

                // With 10 loops, IsEstablished reads the status up to 10 times with 9 sleeps of
                // 500 ms in between, about 4.5 seconds at most.
                if (!IsEstablished(10))
                {
                    //reject by Dial process
                    return;
                }

                // This call reports false once its polls run out, so the later steps do not
                // run without network data.
                if (!AreNetworkDataLoded(10))
                {
                    //reject by Dial process
                    return;
                }
                
                if (parent.IsGlobalWiFiRegistationNeeded())
                {
                    return; //StartUpdatePage, handing over to SessionManager
                }

                // Only a true value selects the web path. Both null and false fall through to the
                // contract path.
                if ((WWanConnection.IsWebSession == true) && (WWanConnection.IsWebSession != null))
                {
                    PostConnectWebSes();
                }
                else
                { 
                    PostConnectContractSes();
                }

                tracer.WriteTraceLine(connection.ToString());
			
            }
            catch (Exception ex)
			{
				// Failures are written to the trace and not rethrown. An unhandled exception on
				// this thread would end the process.
				tracer.WriteTraceLine(ex);
			}
            finally
            {
                tracer.Dispose();
            }
        }

	    private void PostConnectVPN()
		{
			const string _cptf = "PostConnectVPN(): ";
			logger.Log(TraceLevel.Info, _cptf + "enter =>");

			// An existing VPN session stops any further VPN start attempts.
			if (IsVpnSession)
			{
				logger.Log(TraceLevel.Info, _cptf + "exit => VPN connection already esteblished");
				return;
			}

            // VPN AutoCheckConnect ?           
			if ((WWanConnection.AutoVpn == true) && (WWanConnection.AutoVpn != null))
			{
				    ((IVpnHandler)parent.vpnHandler).ConnectVpn();
				    logger.Log(TraceLevel.Info, _cptf + "exit => VPN auto connect");
				return;
			}
			
            // In the corporate scenario, a VPN is started only when the intranet is not reachable,
            // and the method returns in both cases.
            if ((MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint == true) &&   
                (MisaliaSettings.Profile.ABC.InCorporateScenario == true))
			{
				if (IsIntranetAccessible() == false)
				{
					((IVpnHandler)parent.vpnHandler).ConnectVpn();
				}
				logger.Log(TraceLevel.Info, _cptf + "exit => VPN auto connect: InCorporateScenario = true");
				return;
			}

			logger.Log(TraceLevel.Info, _cptf + "exit => No VPN auto connect");
		}

		private void PostConnectContractSes()
		{
			const string _cptf = "PostConnectContractSes(): ";
			logger.Log(TraceLevel.Info, _cptf + "enter => AbcMethod = {0}", parent.alwaysBestConnected.AbcMethod);
                       
			// When ABC is off, the anchor point check, the licence check and the VPN step are all
			// skipped.
			if (parent.alwaysBestConnected.AbcMethod == AbcMethodType.Off)
			{
				logger.Log(TraceLevel.Info, _cptf + "exit => ABC is not ON");
				return;
			}

            //set AnchorPoint sign to global ApbcHelper Object
		    bool err = CheckAnchorPoint();
            // The licence check runs only when CheckAnchorPoint returns true. PostConnectVPN runs
            // whatever that result is.
            if (err) 
            { //check and modify MisaliaSettings.Profile.ABC
                CheckLicence();
            }

            // VPN Services needed
            PostConnectVPN();

			logger.Log(TraceLevel.Info, _cptf + "exit => ");
		}

        private void CheckLicence() 
        {
            const string _cptf = "CheckLicence(): ";
            try
            {
                logger.Log(TraceLevel.Info, _cptf + "enter =>");

                // A null SIM is only logged, and CheckLicence is still called with it.
                if (MisaliaSettings.Profile.Sims.Current == null)
                    logger.Log(TraceLevel.Info, _cptf + "sim = null");

                MisaliaSettings.Profile.ABC.CheckLicence(OpcoSettings.Profile, MisaliaSettings.Profile.Sims.Current);
                //Set StateMachine from MisaliaSettings to global ApbcHelper Object
                parent.alwaysBestConnected.SetAbcMethod();

                logger.Log(TraceLevel.Info, _cptf + "exit => performd");
            }
            catch (Exception ex)
            {
                // Exceptions are logged as warnings and swallowed, so PostConnectContractSes still
                // goes on to PostConnectVPN.
                logger.Log(TraceLevel.Warning, _cptf + "exit => error;" + ex.ToString());
            }
        }

		private void PostConnectWebSes()
		{
            // set AnchorPoint sign to global ApbcHelper Object
			var err = CheckAnchorPoint();
			// A false result opens the browser at the configured URL and skips the VPN step
			// entirely.
			if (!err)
			{
                QualaliaProcess.StartBrowser(OpcoSettings.Profile.AlwaysBestConnected.WWanOpenBrowserUrl);
				return;
			}
			
            // VPN Services needed
			PostConnectVPN();
		}

		#endregion

		#region Connect

		private bool IsEstablished(int loops)
		{
			const string _cptf = "IsEstablished(): ";
			logger.Log(TraceLevel.Info, _cptf + "enter");

			int i = 1;
			ConnectionStatus connectionStatus = connection.Status;
	
			// Starting at 1 with the condition i < loops makes the loop sleep at most loops - 1
			// times. The check after the loop decides the result from the last status read.
			while ((connectionStatus != ConnectionStatus.Connected) && (i < loops))
			{
				logger.Log(TraceLevel.Verbose, _cptf + "not established! {0}", i);

				Thread.Sleep(500);
				connectionStatus = connection.Status;

				i++;
			};

			if (connectionStatus != ConnectionStatus.Connected)
			{
				logger.Log(TraceLevel.Warning, _cptf + "exit => warning: ConnectionStatus = {0}", connectionStatus);
				return false;
			}

			// ConnectionAdded is sent only on the first move into Connected. Established is reset
			// on every successful call.
			if (State != SessionState.Connected)
			{
				State = SessionState.Connected;
				parent.ConnectionAdded(Connection);
			}

			Established = DateTime.Now;

			logger.Log(TraceLevel.Info, _cptf + "exit => success: ConnectionStatus = {0}", connectionStatus);
			return true;
		}

		private bool AreNetworkDataLoded(int loops)
		{
			const string _cptf = "AreNetworkDataLoded(): ";
			logger.Log(TraceLevel.Info, _cptf + "enter");

			int i = 1;

			while (true)
			{
				// Success needs both a true refresh and an IPv4 address. A refresh that returns
				// true with no address still counts as a failed attempt.
				if (WWanConnection.RefreshNetworkInfo() && WWanConnection.IP4Address != null)
				{
					logger.Log(TraceLevel.Info, _cptf + "exit => success: yes");
					return true;
				}

				logger.Log(TraceLevel.Verbose, _cptf + "no! {0}", i);
				i++;

				// i is checked after the increment, so with 10 loops there are exactly 10 attempts
				// and 9 sleeps of 500 ms before false is returned.
				if (i > loops)
				{
					logger.Log(TraceLevel.Error, _cptf + "exit => error: not loaded");
					return false;
				}

				Thread.Sleep(500);
			}

			}

		#endregion
	}

	#endregion
}
