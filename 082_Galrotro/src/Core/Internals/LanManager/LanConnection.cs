/*
 * Represents the wired LAN connection created and kept by LanManager. Type, name, status, reasons
 * and IP version are fixed values, while Speed and Throughput are the only state that varies.
 * Setting a throughput with a new sample number raises Changed asynchronously through the parent's
 * delegate handler. IsValidObject is cleared by the manager once the connection is dropped, so
 * holders of a reference can see it is stale.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using IConnection = Galrotro.Core.Interfaces.IConnection;
using ILanConnection = Galrotro.Core.Interfaces.ILanConnection;

namespace Galrotro.Core.Internals.LanManager
{
    internal class LanConnection : ILanConnection
    {
        private readonly Galrotro.Core.Internals.LanManager.LanManager parent;
        private ThroughputSample throughput;

        public RankModuleType ModuleType
        {
            get
            {
                return RankModuleType.LAN;
            }
        }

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
                return ConnectionStatus.Established;
            }
        }

        public ThroughputSample Throughput
        {
            get
            {
                return throughput;
            }
            internal set
            {
                // Only the sample Number is compared. A sample with the same Number but other
                // values is ignored and raises no event.
                if (value.Number != throughput.Number)
                {
                    throughput = value;
                    NotifyAboutChange();
                }
            }
        }
        [CLSCompliant(false)]
        public event Action<IConnection> Changed;

        public bool IsValidObject { get; private set; }
        
        #region internal

        /// <summary>
        /// Copied from the adapter on every LanManager.HandleChanges pass, and read from the first
        /// connection into the manager's current-info snapshot.
        /// </summary>
        internal long Speed{get; set;}

        internal void InvalidateObject()
        {
            IsValidObject = false;
        }

        private void NotifyAboutChange()
        {
            // Relies on the parent's delegateHandler, which LinkToObjects sets. Connections are
            // only created in HandleChanges after its linked check has passed.
            parent.delegateHandler.AsyncInvoke(Changed, this);
        }

        public Galrotro.Core.Interfaces.ConnectReason ConnectReason
        {
            get { return Galrotro.Core.Interfaces.ConnectReason.ByUser; }
        }

        public L0DisconnectReason DisconnectReason
        {
            get { return L0DisconnectReason.User; }
        }

        public IPVersionSupport IPVersionSupport
        {
            get
            {
                return IPVersionSupport.Unknown;
            }
            // The assigned value is discarded, and the getter keeps returning Unknown.
            set
            {
            }
        }

        #endregion

        internal LanConnection (Galrotro.Core.Internals.LanManager.LanManager parent)
        {
            this.parent = parent;
            IsValidObject = true;
            Speed = 0;
        }
    }
}
