using System;
using Galrotro.Core.Contracts;
using Galrotro.Platform;
using Galrotro.Base;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// WLAN connection interface
    /// </summary>
    [CLSCompliant(false)]
    public interface IWlanConnection : IConnection
    {
        /// <summary>
        /// Get the current speed
        /// </summary>
        /// <remarks>
        /// The speed is returned in kilobytes
        /// </remarks>
        uint Speed { get; }
        /// <summary>
        /// Get the current signal quality
        /// </summary>
        /// <remarks>
        /// The quality is returned as a percent
        /// </remarks>
        uint SignalQuality { get; }
        /// <summary>
        /// Get if security is enabled on this Wifi
        /// </summary>
        bool SecurityEnabled { get; }
        /// <summary>
        /// Get the authentication type
        /// </summary>
        L2WlanAuthenticationType AuthenticationType { get; }
        /// <summary>
        /// Get the encryption type
        /// </summary>
        L2WlanEncryptionType EncryptionType { get; }
        /// <summary>
        /// Get the type for this connection
        /// </summary>
        L2WlanConnectionType ConnectionType { get; }
        /// <summary>
        /// Read-only like the other state members; implementations decide when it changes, and
        /// callers of this interface cannot reset it.
        /// </summary>
        bool IsInitialStateChanged { get; }
        /// <summary>
        /// The only settable member here besides none other, so code outside the device layer can
        /// record the login result. Unlike NetworkGroup, no rule shown says a refresh must keep
        /// this value, so an implementation may overwrite it when state is refreshed.
        /// </summary>
        bool IsLoggedIn { get; set; }
        /// <summary>
        /// Network type: Galrotro / Global WiFi / Spectrum / Other.
        /// </summary>
        /// <remarks>
        /// This value is calculated by the Policy Manager module, and not the
        /// device access layer. When the object's state has to be updated or
        /// refreshed, the object MUST NOT overwrite this property. If this
        /// value has to be altered, this module is responsible for updating
        /// the value only when it is needed to be.
        /// </remarks>
        WlanNetworkGroup NetworkGroup { get; }

        /// <summary>
        /// The UI needs to know when the Galrotro object is invalid.
        /// Some security situtions will set the object invalid, like the user 
        /// disconnecting form the Galrotro profile, device hotspot or server 
        /// making TDB.  
        /// </summary>
        void InvalidateObject();
        
        /// <summary>
        /// Deternmine the default profile for connection
        /// 
        /// Only applicable for the Galrotro Hotspot connection
        /// </summary>
        WlanSystemProfile GetDefaultProfile();
        /// <summary>
        /// Get the connection is related with a WISPr sessiion
        /// </summary>
        bool IsWISPrConnection();
        /// <summary>
        /// Get the connection represents a global wifi SSID
        /// </summary>
        bool IsGlobalWiFiConnection();
        /// <summary>
        /// Gets whether the connection is # on a Galrotro Hotspot without 
        /// the device connected.
        /// Uses a 93 WISPr request
        /// </summary>
		bool IsDisconnectedOutSiteMISALIA();
        /// <summary>
        /// Determine if the connection is a galrotro hotspot while connected
        /// to it
        /// Uses a 93 WISPr request
        /// </summary>
        bool IsConnectedOutSiteMISALIA();
     }
}
