/*
 * Keeps one process-wide SessionManager, created lazily under a lock, that holds a manager state
 * and the current connection session. Add clears the list before inserting, so sessions added
 * through it never accumulate. GetSession and the disconnect properties all read that single
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Legacy
{
	internal class SessionManager
	{
		private static SessionManager sessionManager;

		private SessionManagerState state;

		/// <summary>
		/// Expected to hold zero or one session, because GetSession throws when it holds more.
		/// </summary>
		private readonly List<Session> sessionList;

		internal Int32 failedConnectionAttempts;

		private static ObraTo CS
		{
			get
			{
				return ObraTo.CS;
			}
		}

		private static DeviceManager DM
		{
			get
			{
				return ObraTo.DM;
			}
		}

		private static Logger LG
		{
			get
			{
				return ObraTo.logger;
			}
		}

		internal ConnectionCall GetConnectionCall()
		{
			ConnectionCall connectionCall = this.GetSession().Call;
			return connectionCall;
		}

		/// <summary>
		/// Reads and writes go to the current session's ConnectionCall. When no session exists they
		/// act on a temporary Session that is not stored, so a value set at that time is not kept.
		/// </summary>
		internal DisconnectReason DisconPhase
		{
			set
			{
				this.GetConnectionCall().UpdateDisconPhase(value);
			}
			get
			{
				DisconnectReason disconnectReason = this.GetConnectionCall().GetDisconPhase();
				return disconnectReason;
			}
		}

		internal DisconnectReason DisconReason
		{
			set
			{
				this.GetConnectionCall().UpdateDisconReason(value);
			}
			get
			{
				DisconnectReason disconnectReason = this.GetConnectionCall().GetDisconReason();
				return disconnectReason;
			}
		}

		private SessionManager()
		{
			this.state = SessionManagerState.Startup;
			this.sessionList = new List<Session>();
		}

		internal static SessionManager GetSessionManager()
		{
			SessionManager value;
			// The lock ensures the instance is created only once, even when several threads ask
			// for it at the same time.
			lock (typeof(SessionManager))
			{
				if (SessionManager.sessionManager == null)
				{
					EnvironmentData.BaseLogger.Log(TraceLevel.Info, "GetSessionManager, new");
					SessionManager.sessionManager = new SessionManager();
				}
				value = SessionManager.sessionManager;
			}
			return value;
		}

		public override String ToString()
		{
			StringBuilder dbgMessage = new StringBuilder(300);
			dbgMessage.AppendLine("State=" + this.state);
			foreach (Session session in this.sessionList)
			{
				dbgMessage.AppendLine(session.ToString());
			}
			return dbgMessage.ToString();
		}

		internal Session Add(Guid sessionID)
		{
			LG.Log(TraceLevel.Verbose, "Add Session: " + sessionID);
			Session session = new Session(sessionID);
			// Clearing first means the new session replaces any previous one rather than becoming
			// a second entry.
			this.CleanSessionList();
			this.sessionList.Add(session);
			return session;
		}

		internal void Remove()
		{
			LG.Log(TraceLevel.Verbose, "Remove Session: " + this.sessionList.Count);
			this.sessionList.Clear();
		}

		internal Session GetSession()
		{
			if (this.sessionList.Count == 1)
			{
				return this.sessionList[0];
			}
			if (this.sessionList.Count == 0)
			{
				LG.Log(TraceLevel.Warning, "GetSession: not found, return empty Session." + StackHandler.GetCaller());
				// A fresh Session with a default Guid is returned instead of null, so callers can
				// use the result without a null check.
				return new Session(default(Guid));
			}
			throw new InvalidOperationException("GetSession");
		}

		internal void CleanSessionList()
		{
			LG.Log(TraceLevel.Verbose, "CleanSessionList: state: " + this.state);
			this.sessionList.Clear();
		}

		internal SessionManagerState State
		{
			get
			{
				return this.state;
			}
			set
			{
				this.state = value;
			}
		}
	}
}
