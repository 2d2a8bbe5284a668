/*
 * Event data that carries a ServiceType and a connect flag. Both are fixed in the constructor and
 * are exposed through getters only.
 */
using System;
using Galrotro.Data;

namespace Galrotro.Contracts.Common
{
    public class ConnectClickEventArgs : EventArgs
    {
        private readonly ServiceType mode;
        private readonly bool connect;

        public ServiceType Mode
        {
            get { return mode; }
        }

        public bool Connect
        {
            get { return connect; }
        }

        /// <summary>
        /// Both values go into readonly fields, so no handler can change them after the event has
        /// been raised.
        /// </summary>
        public ConnectClickEventArgs(ServiceType mode, bool connect)
        {
            this.mode = mode;
            this.connect = connect;
        }
    }
}
