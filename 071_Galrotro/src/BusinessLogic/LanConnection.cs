/*
 * Represents a wired connection as an always-connected object. Type, status, both reasons and the
 * connect permission are fixed values whose setters discard writes, and Connect and Disconnect
 * throw NotSupportedException. Only throughput changes are published, through a Changed event
 * whose handler list is updated lock-free and which is raised through the owning SessionManager's
 * delegate handler. RoutingTableCommand, in the same file, pairs a routing command type with a
 * route row for RoutingTableManager's service file.
 */
using System;
using Galrotro.Core.Interfaces;
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    internal class LanConnection : ILanConnection
    {
        #region enclosed objects and events

        private readonly SessionManager parent;

        public Bearer Type { get { return Bearer.Lan; } }

        public string Name { get; private set; }

        public Galrotro.DeviceAccess.Contracts.ConnectionStatus Status { get { return Galrotro.DeviceAccess.Contracts.ConnectionStatus.Connected; } }

        private Galrotro.DeviceAccess.Contracts.ThroughputSample throughput;

        public Galrotro.DeviceAccess.Contracts.ThroughputSample Throughput
        {
            get { return throughput; }
            internal set
            {
                // A sample is stored and announced only when its Number differs from the current
                // one. A repeated sample with the same Number is dropped without raising Changed.
                if (value.Number != throughput.Number)
                {
                    throughput = value;
                    NotifyAboutChange(ConnectionChange.Throughput);
                }
            }
        }

        public IConnectionProfile Profile { get; private set; }

        public bool IsValidObject { get; private set; }

        public uint Speed { get; private set; }

        private EventHandler<ConnectionEventArgs> changed;
        public event EventHandler<ConnectionEventArgs> Changed
        {
            add
            {
                // Lock-free subscribe: read the current delegate, build the combined one, and
                // publish it only if the field still holds what was read. If another thread
                // changed the field meanwhile, CompareExchange returns that newer value and the
                // loop retries with it.
                EventHandler<ConnectionEventArgs> handler = changed, tmp;
                do
                {
                    tmp = handler;
                    EventHandler<ConnectionEventArgs> newHandler = (EventHandler<ConnectionEventArgs>)Delegate.Combine(tmp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref changed, newHandler, tmp);
                } while (tmp != handler);
            }
            remove
            {
                // Uses the same compare-and-retry pattern as add, but removes the handler instead.
                EventHandler<ConnectionEventArgs> handler = changed, tmp;
                do
                {
                    tmp = handler;
                    EventHandler<ConnectionEventArgs> newHandler = (EventHandler<ConnectionEventArgs>)Delegate.Remove(tmp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref changed, newHandler, tmp);
                } while (tmp != handler);
            }
        }

        public ConnectReason ConnectReason { get { return ConnectReason.Undefined; } set { } }
        public Data.DisconnectReason DisconnectReason { get { return Galrotro.Data.DisconnectReason.Undefined; } set { } }

        public bool IsConnectAllowed { get { return true; } set { } }
   
        #endregion

        #region methods implementation of IConnection
        /// <summary>
        /// Throws on null. Otherwise base.Equals is the object implementation, so only the very
        /// same instance compares equal.
        /// </summary>
        public bool Equals(IConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException();
            }

            if (base.Equals(connection))
            {
                return true;
            }

            return false;
        }
        #region NotImplementedMethods

        public object Connect(object parameter)
        {
            throw new NotSupportedException();
        }

        public object Disconnect(object parameter)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion

        #region methods implementation of IConnectionProfile

        /// <summary>
        /// Marks the object as stale. The flag starts true in the constructor and nothing here sets
        /// it back.
        /// </summary>
        public void InvalidateObject()
        {
            IsValidObject = false;
        }

        #endregion

        #region internal methods

        internal void SetSpeed(uint speed)
        {
            Speed = speed;
        }

        #endregion

        #region code

        /// <summary>
        /// Hands the current handler chain, this connection and the change kind to the parent's
        /// delegateHandler.AsyncInvoke instead of calling subscribers directly.
        /// </summary>
        void NotifyAboutChange(ConnectionChange change)
        {
            var eventArgs = new ConnectionEventArgs(change);
            parent.delegateHandler.AsyncInvoke(changed, this, eventArgs);
        }

        /// <summary>
        /// parent is dereferenced only when a Throughput change triggers a notification.
        /// </summary>
        internal LanConnection(SessionManager parent, String name, ILanConnectionProfile profile, uint speed)
        {
            this.parent = parent;
            Name = name;
            Profile = profile;
            IsValidObject = true;
            Speed = speed;
        }

        #endregion
    }

    internal class RoutingTableCommand : Galrotro.Base.Contracts.IL0RoutingTableCommand
    {
        public Galrotro.Base.Contracts.L0RoutingTableCommandType Type { get; private set; }
        public Galrotro.Base.Contracts.IWin32MibIpforwardrow IpNetworkRoute { get; private set; }

        /// <summary>
        /// Both values are fixed at construction. RoutingTableManager creates one of these for each
        /// queued route and each command it writes.
        /// </summary>
        internal RoutingTableCommand(Galrotro.Base.Contracts.L0RoutingTableCommandType type, Galrotro.Base.Contracts.IWin32MibIpforwardrow ipNetworkRoute)
        {
            Type = type;
            IpNetworkRoute = ipNetworkRoute;
        }
    }

}
