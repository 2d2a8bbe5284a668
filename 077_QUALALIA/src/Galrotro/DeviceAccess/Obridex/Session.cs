using System;
using System.Diagnostics;

using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using Galrotro.DeviceAccess.Interfaces;

namespace Galrotro.DeviceAccess.Obridex
{
	/// <summary>
	/// A call is initiated by the user, that may generate one or more sessions. Because of logins due to service update, for example.
	/// </summary>
	class Session
	{
		SessionState sState;			//!< State of the session											
		readonly Guid sessionID;			  //!< Identify this session instance								
		ConnectionCall call;			//!< Log the call this session is part of	
		AuthenticationType aucType;
		/// <summary>
		/// This tracks whether the login prompt is currently shown, separately from aucType, which
		/// records the kind of login that was requested.
		/// </summary>
		AuthenticationType aucState;		//!< Visibility of the login prompt flag.

		private static DeviceManager DM { get { return ObraTo.DM; } }
		private static ResourceManager RM { get { return ObraTo.RM; } }
		private static Logger LG { get { return ObraTo.logger; } }
		private static MWan MWan { get { return ObraTo.MWan; } }

		/// <summary>
		/// Constructor.
		/// </summary>
		internal Session()
		{
			sState = SessionState.Idle;
			// Guid.Empty marks a session created without an identifier.
			sessionID = Guid.Empty;
			call = new ConnectionCall();
			aucType = AuthenticationType.NotNecessary;
			aucState = AuthenticationType.NotNecessary;
		}

		/// <summary>
		/// Constructor with parameter.
		/// </summary>
		/// <param name="sesId">Session identificator</param>
		internal Session(Guid sesId)
			: this()
		{
			sessionID = sesId;
		}

		/// <summary>
		/// Returns session id
		/// </summary>
		internal Guid SessionID
		{ 
			get { return sessionID; } 
		}

		/// <summary>
		/// Gets or sets session state.
		/// </summary>
		internal SessionState SState
		{
			get { return sState; }
			set { sState = value; }
		}

		/// <summary>
		/// Gets or sets session call
		/// </summary>
		internal ConnectionCall Call
		{
			get { return call; }
			set { call = value; }
		}

		/// <summary>
		/// Gets or sets AucState
		/// </summary>
		internal AuthenticationType AucState
		{
			get { return aucState; }
			set { aucState = value; }
		}

		/// <summary>
		///  Enable usage of WAN Services
		/// </summary>
		internal void OpenWan()
		{
			using (Tracer LT = new Tracer())
			{
				try
				{
					//faked connection:

					if (String.IsNullOrEmpty(DM.CurDev.Name))
					{
						MWan.FakeDisconnected(true);
						return;
					}

					//reset static vars used for accounting:
					RM.WanServData.DataTransfer = 0;

					//request for username and password?
					ConnectionPreference cp = ProfilesData.GetConnectionPreference();

					// A null preference is treated as not requiring credentials.
					if (cp != null && cp.RequestAuthentDetails)
					{
						aucType = AuthenticationType.Interactive;
						aucState = AuthenticationType.Interactive;
						RM.AddWanEventType(EventType.AllowCredentials);
					}

					// The camp lookup counter is reset before any connect attempt is made.
					DM.LookIfCamped = 0;
					// Interactive username/password process
					if (cp != null && cp.RequestAuthentDetails)
					{
						LT.WriteTraceLine("Interactive Username and Password needed");
						RM.AddWanEventType(EventType.AllowCredentials);
					}
					else
					{
						LT.WriteTraceLine("Interactive Username and Password is not needed");
						// Without interactive credentials, the connection is started immediately
						// if the device is camped.
						DM.Sync_ConnectIfCamped(false);
					}
						
					// The session is marked Active even when it is waiting for credentials. If an
					// exception is thrown before this point, the state is left unchanged.
					SState = SessionState.Active;
				}
				catch (Exception ex)
				{
					LG.Log (TraceLevel.Error, ex);
				}			
			}			
		}

		/// <summary>
		/// Marking the session Inactive before removal means any remaining references see it as
		/// closed.
		/// </summary>
		internal void Close()
		{
			LG.Log(TraceLevel.Verbose, "SessionManager: Close");

			SState = SessionState.Inactive;
			ObraTo.SM.Remove();
		}


		public override string ToString()
		{
			return
				"SessionID=" + sessionID + ";" +
				"SessionState=" + SState + ";" +
				"AucState=" + aucState + ";" +
				"AucType=" + aucType + System.Environment.NewLine +
				call.ToString();
		}
	}
}
