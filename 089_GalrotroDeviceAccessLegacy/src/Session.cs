using System;
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.DeviceAccess.LegacyWrapper;

using Galrotro.DeviceAccess.Interfaces;

namespace Galrotro.DeviceAccess.Legacy
{
    #region Session
    /// <summary>
    /// Holds one modem data session: its id, its state and the connection call it owns. Close hands
    /// removal to the session manager.
    /// </summary>
    class Session
    {
        private SessionState sState;            // session state
        private Guid sessionID;         // session ID
        ConnectionCall call;

        static DeviceManager DM { get { return ObraTo.DM; } }
        static ResourceManager RM { get { return ObraTo.RM; } }
        static LogEngine.Logger LG { get { return ObraTo.logger; } }
        static MWan MWan { get { return ObraTo.MWan; } }


        /// <summary>
        /// Constructor
        /// </summary>
        internal Session()
        {
            this.sState = SessionState.Idle;
            // new Guid() is the all-zero Guid, so a session built without an id compares equal to
            // every other id-less one.
            this.sessionID = new Guid();
            call = new ConnectionCall();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sesId">session ID</param>
        internal Session(Guid sesId)
            : this()
        {
            // Runs after the parameterless constructor, so state and call are already set and only
            // the id is replaced.
            this.sessionID = sesId;
        }

        #region internal members

        internal Guid SessionID
        {
            get { return this.sessionID; }
        }

        // session state
        internal SessionState SState
        {
            get { return this.sState; }
            set { this.sState = value; }
        }

        // connection call properties
        internal ConnectionCall Call
        {
            get { return this.call; }
            set { this.call = value; }
        }

        /// <summary>
        /// <para>Let the SDK know the new WAN connection data.</para>
        /// </summary>
        internal void OpenWan()
        {
            using (LogEngine.Tracer tc = new LogEngine.Tracer())
            {
                try
                {
                    // With no current device name there is nothing to connect; the WAN is reported
                    // as disconnected and the state stays unchanged.
                    if (string.IsNullOrEmpty(DM.CurDev.Name))
                    {
                        //the web UI has gone, no 3G card on PC
                        //this is because we disconnect the WAN automatically if no 3G card has been detected
                        MWan.FakeDisconnected(true);
                        return;
                    }

                    // Resetting this before the sync call makes the connect act on this session's
                    // request.
                    DM.LookIfCamped = 0;                // work on this connection

                    DM.Sync_ConnectIfCamped(false);

                    // Only reached when the connect call returned without throwing; on an
                    // exception the state keeps its previous value.
                    this.SState = SessionState.Active;

                }
                catch (Exception ex)
                {
                    LG.Log(TraceLevel.Error, ex);
                }
            }
        }

        /// <summary>
        /// Let the SDK know to close the connection.
        /// </summary>
        internal void Close()
        {
            LG.Log(TraceLevel.Verbose, "SessionManager: Close");

            // Marked inactive before removal so the state already reads Inactive while the manager
            // drops the session.
            this.SState = SessionState.Inactive;

            // Tell SessionManager to remove me
            ObraTo.SM.Remove();
        }

        #endregion

        public override string ToString()
        {
            return
                "SessionID=" + this.sessionID + ";" +
                "SessionState=" + this.SState + Environment.NewLine +
                this.call.ToString();
        }

    }
    #endregion
}
