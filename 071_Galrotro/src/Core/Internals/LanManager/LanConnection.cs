/*
 * Models the LAN link as a connection object whose values are mostly fixed. Name, status, IP
 * support and connect permission are constants, and the reason and permission setters discard what
 * they are given. Only the throughput sample, the validity flag and Speed hold state. A throughput
 * sample with a new Number is stored and reported to Changed subscribers through the owning
 * LanManager's delegateHandler.
 */
using System;
using System.Net.NetworkInformation;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;

namespace Galrotro.Core.Internals.LanManager
{
    /// <summary>
    /// Represents LAN connection object.
    /// </summary>
    internal class LanConnection : ILanConnection
    {
        /// <summary>
        /// Owning manager; NotifyAboutChange sends Changed events through its delegateHandler.
        /// </summary>
        private readonly LanManager parent;

        #region IL2Connection Members

        public string Name
        {
            get
            {
                return "LAN";
            }
        }

        public ConnectionStatus Status
        {
            get
            {
                return ConnectionStatus.LanConnection;
            }
        }

        private ThroughputSample throughput;
        public ThroughputSample Throughput
        {
            get
            {
                return throughput;
            }
            internal set
            {
                // A sample whose Number equals the stored one is dropped without notification,
                // even if its other fields differ; e.g. going from Number 5 to 5 raises nothing,
                // while 5 to 6 stores the sample and notifies.
                if(value.Number != throughput.Number)
                {
                    throughput = value;
                    NotifyAboutChange(ConnectionChange.Throughput);
                }
            }
        }

        public bool IsValidObject
        {
            get;
            private set;
        }

        public ConnectReason ConnectReason
        {
            get
            {
                return default(ConnectReason);
            }
            // Assigned values are discarded; the getter always returns the default.
            set
            {
            }
        }

        public L0DisconnectReason DisconnectReason
        {
            get
            {
                return default(L0DisconnectReason);
            }
            set
            {
            }
        }

        public bool IsConnectAllowed
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public IPVersionSupport IPVersionSupport
        {
            get
            {
                return IPVersionSupport.IPv4;
            }
            set
            {
            }
        }

        public event EventHandler<ConnectionEventArgs> Changed;

        #endregion

        #region IL2LanConnection Members

        internal long Speed
        {
            get; 
            set;
        }

        #endregion

        /// <summary>
        /// Only clears the flag; nothing here sets it back to true.
        /// </summary>
        internal void InvalidateObject()
        {
            IsValidObject = false;
        }

        private void NotifyAboutChange(ConnectionChange change)
        {
            ConnectionEventArgs changeInfo = new ConnectionEventArgs(change);
            parent.delegateHandler.AsyncInvoke(Changed, this, changeInfo);
        }

        internal LanConnection(LanManager parent)
        {
            this.parent = parent;
            this.IsValidObject = true;
            this.Speed = 0;
        }
    }
}
