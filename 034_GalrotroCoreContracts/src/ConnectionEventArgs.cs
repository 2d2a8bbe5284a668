/*
 * Event payload that carries the ConnectionChange flags for a connection's Changed event, fixed
 * once constructed.
 */
using System;

namespace Galrotro.Core.Contracts
{
    public class ConnectionEventArgs : EventArgs
    {
        public ConnectionChange Change { get; private set; }

        public ConnectionEventArgs(ConnectionChange change)
        {
            Change = change;
        }
    }
}
