/*
 * Defines the argument types for a single connection being added, updated, removed, connected or
 * disconnected, each wrapping the affected connection through the WwanConnectionEventArgs base.
 * The connecting and disconnecting variants also record whether the action was requested
 * externally, so handlers can tell outside requests from internal ones.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Connection added event arguments
    /// </summary>
    internal class ConnectionAddedEventArgs : WwanConnectionEventArgs
    {
        internal ConnectionAddedEventArgs(IConnection connection) : base(connection)
        {
        }
    }

    /// <summary>
    /// Connection updated event arguments
    /// </summary>
    internal class ConnectionUpdatedEventArgs : WwanConnectionEventArgs
    {
        internal ConnectionUpdatedEventArgs(IConnection connection) : base(connection)
        {
        }
    }

    /// <summary>
    /// Connectoin removed event argumetns
    /// </summary>
    internal class ConnectionRemovedEventArgs : WwanConnectionEventArgs
    {
        internal ConnectionRemovedEventArgs(IConnection connection) : base(connection)
        {
        }
    }

    /// <summary>
    /// "Connecting" event argument
    /// </summary>
    internal class ActionConnectingEventArgs : WwanConnectionEventArgs
    {
        /// <summary>
        /// The constructor, the only way to create this object, always overwrites this default.
        /// </summary>
        private bool requestedExternally=true;
        
        internal ActionConnectingEventArgs(IConnection connection, bool requestedExternally)
            : base(connection)
        {
            this.requestedExternally = requestedExternally;
        }

        public bool RequestedExternally
        {
            get { return requestedExternally; }
        }
    }

    /// <summary>
    /// "Disconnecting" event argument
    /// </summary>
    internal class ActionDisconnectingEventArgs : WwanConnectionEventArgs
    {
        /// <summary>
        /// As in ActionConnectingEventArgs, the constructor argument always replaces this default.
        /// </summary>
        private bool requestedExternally = true;
        
        internal ActionDisconnectingEventArgs(IConnection connection, bool requestedExternally)
            : base(connection)
        {
            this.requestedExternally = requestedExternally;
        }

        public bool RequestedExternally
        {
            get { return requestedExternally; }
        }
    }
}
