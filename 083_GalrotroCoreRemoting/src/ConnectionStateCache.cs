/*
 * Keeps a snapshot of the latest connection data and a States record built from it, and lets
 * internal callers raise connect and disconnect notifications. Both properties stay null until
 * CacheData runs.
 */
using System;
using Galrotro.Data;
using Galrotro.DataAccessor;

namespace Galrotro.Core.Remoting
{
    public class ConnectionStateCache
    {
        public ConnectionData CurrentConnectionData { get; private set; }
        public States CurrentStates { get; private set; }

        public event EventHandler ConnectToCached;
        public event EventHandler DisconnectToCached;

        internal void CacheData(ServiceType type, ConnectionData data, State mobileState)
        {
            // Cloned so later changes to the caller's object leave the snapshot alone; this must
            // come before WriteStates, which reads it.
            this.CurrentConnectionData = data.Clone();
            this.WriteStates(type, mobileState);
        }

        internal void Connect()
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot
            // invoke null.
            EventHandler handler = this.ConnectToCached;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        internal void Disconnect()
        {
            EventHandler handler = this.DisconnectToCached;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void WriteStates(ServiceType type, State mobileState)
        {
            this.CurrentStates = new States(mobileState);
            try
            {
                this.CurrentStates.Created = DateTime.Now;
                this.CurrentStates.QualaliaStarted = true;
                this.CurrentStates.State = this.CurrentConnectionData.ConnectionState;
                this.CurrentStates.ServiceType = type;
                this.CurrentStates.SwitchingBehaviour = MisaliaSettings.Profile.SwitchingBehaviour.SwitchingMode;
            }
            catch (Exception ex)
            {
                // If any assignment throws, the record is reset with the error text instead of
                // being left half filled.
                this.CurrentStates.Reset("WriteStates(): " + ex.ToString());
            }
        }
    }
}
