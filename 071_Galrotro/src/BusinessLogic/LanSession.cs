/*
 * A LAN-bearer Session that adds the interface GUID from the connection profile and resolves it to
 * an OS adapter index through the parent session manager's LAN device access. Both properties fall
 * back to defaults: an empty Guid when the connection has no profile, and 0 when parent, device
 * access or adapter is missing.
 */
using System;
using Galrotro.Core.Interfaces;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Represents a session with a LAN network.
    /// </summary>
    internal class LanSession : Session, ILanSession
    {
        #region Constructor
        internal LanSession(SessionManager parent, string name, Galrotro.Core.Contracts.IConnection connection)
            : base(parent, Galrotro.Core.Contracts.Bearer.Lan, name, connection)
        {
            // Null or empty values are logged as placeholders instead of blank text.
            BusinessLogicLogger.LogMessage(
                System.Diagnostics.TraceLevel.Info,
                "LanSession name=" + ( !String.IsNullOrEmpty(name) ? name : "NullOrEmpty")
                    + " connection=" + ((connection != null) ? connection.ToString() : "null"));
        }
        #endregion

        #region BusinessLogic Properties
        internal Guid UniqueId
        {
            get
            {
                Galrotro.Core.Contracts.IConnectionProfile profile = this.Connection.Profile;
                if (profile == null)
                {
                    return new Guid();
                }
                // The profile's interface must be an ILanInterface, otherwise this cast throws
                // InvalidCastException.
                return ((ILanInterface)profile.Interface).UniqueId;
            }
        }

        internal override uint AdapterIndex
        {
            get
            {
                if (parent == null || parent.lanDeviceAccess == null) 
                { 
                    return 0; 
                }
   
                Galrotro.DeviceAccess.Contracts.IL1NetworkAdapter adapter = parent.lanDeviceAccess.GetAdapter(UniqueId);
                        
                if (adapter == null) 
                { 
                    return 0; 
                }
                // A return value of 0 stands for every case where no adapter was found.
                return (uint)adapter.Index;
             }               
        }
        #endregion

    }
}
