using System;
using System.Text;
using System.Diagnostics;
using Galrotro.Data;
using System.Collections.Generic;

using Galrotro.LogEngine;


namespace Galrotro.DeviceAccess.Obridex
{
    /// <summary>
    /// Singleton holding the current connection session. The list never holds more than one entry
    /// through Add, because Add clears it first.
    /// </summary>
    class SessionManager
    {
        static SessionManager sessionManager;

        SMState state;

        readonly List<Session> sessionList;
        internal int failedConnectionAttempts;

        private static ObraTo CS { get { return ObraTo.CS; } }
        private static DeviceManager DM { get { return ObraTo.DM; } }
        private static Logger LG { get { return ObraTo.logger; } }

        /// <module>SessionManager</module>
        /// <function>GetConnectionCall</function>
        /// <description>Returns the current session's connection call information</description>
        internal ConnectionCall GetConnectionCall()
        {
            // When there is no session, this reads from a throwaway empty session, so values set
            // through DisconPhase or DisconReason are lost.
            return this.GetSession().Call;
        }

        /// <module>SessionManager</module>
        /// <function>DisconPhase</function>
        /// <description>Gets or updates the disconnect phase in the current session</description>
        internal DisconnectReason DisconPhase
        {
            get { return GetConnectionCall().GetDisconPhase(); }
            set { GetConnectionCall().UpdateDisconPhase(value); }
        }

        /// <module>SessionManager</module>
        /// <function>DisconReason</function>
        /// <description>Gets or updates the disconnect reason in the current session</description>
        internal DisconnectReason DisconReason
        {
            get { return GetConnectionCall().GetDisconReason(); }
            set { GetConnectionCall().UpdateDisconReason(value); }
        }

        /// <module>SessionManager</module>
        /// <function>SessionManager</function>
        /// <description>Creates the session manager in startup state with an empty session list</description>
        SessionManager()
        {
            state = SMState.SMStartup;
            sessionList = new List<Session>();
        }

        /// <module>SessionManager</module>
        /// <function>GetSessionManager</function>
        /// <description>Gets the session manager, creates one if it doesn't exist</description>
        internal static SessionManager GetSessionManager()
        {
            // Locking on the type object means any other code that locks on the same type shares
            // this lock.
            lock (typeof(SessionManager))
            {
                if (sessionManager == null)
                {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Info, "GetSessionManager, new");
                    sessionManager = new SessionManager();
                }
            }
            return sessionManager;
        }

        /// <module>SessionManager</module>
        /// <function>ToString override</function>
        /// <description>Assembles a detailed string of the session session manager stats and lists all sessions</description>
        /// <return value="System.String">A string containing status information</return>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(300);
            builder.AppendLine("State=" + state);
            foreach (Session session in sessionList)
            {
                builder.AppendLine(session.ToString());
            }
            return builder.ToString();
        }

        /// <module>SessionManager</module>
        /// <function>Add</function>
        /// <description>Adds a new session to the session list</description>
        internal Session Add(Guid sessionID)
        {
            LG.Log(TraceLevel.Verbose, "Add Session: " + sessionID);
            Session session = new Session(sessionID);
            // Clearing before adding keeps a single session, so GetSession never sees more than
            // one when sessions come only from Add.
            CleanSessionList();
            sessionList.Add(session);
            return session;
        }

        /// <module>SeesionManager</module>
        /// <function>Remove</function>
        /// <description>Removes all sessions from the list</description>
        internal void Remove()
        {
            LG.Log(TraceLevel.Verbose, "Remove Session: " + sessionList.Count);
            sessionList.Clear();
        }

        /// <module>SessionManager</module>
        /// <function>GetSession</function>
        /// <description>Returns the current session</description>
        /// <return value="Sessions.Session">the session, or an empty session if none is present</return>
        internal Session GetSession()
        {
            // Exactly one session is the normal case.
            if (sessionList.Count == 1)
            {
                return sessionList[0];
            }

            if (sessionList.Count == 0)
            {
                LG.Log(TraceLevel.Warning, "GetSession: not found, return empty Session." + Common.StackHandler.GetCaller());
                // A new empty-Guid session is made on every call and is not stored in the list.
                return new Session(new Guid());
            }
            // More than one session breaks the single-session rule and is treated as an error.
            throw new InvalidOperationException("GetSession");

        }

        /// <module>SessionManager</module>
        /// <function>CleanSessionList</function>
        /// <define>Clean up the session list</define>
        internal void CleanSessionList()
        {
            LG.Log(TraceLevel.Verbose, "CleanSessionList: state: " + state);
            sessionList.Clear();
        }

        internal SMState State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }
    }
}
