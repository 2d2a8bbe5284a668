/*
 * One connection as the GUI shows it. It combines connection data (service mode, bearer, state,
 * signal, speeds, transferred data, VPN indicator, connected time) with display texts and flags
 * the view binds to. MainConnectionChanged and StateChanged carry the connection in
 * ConnectionEventArgs. CanConnect, CanDisconnect and IsInConnectedTransition tell the view which
 * action DoChangeServiceState can currently take.
 */
using System;
using System.Windows.Forms;

using Galrotro.Base.Contracts;
using Galrotro.Contracts.Common;
using Galrotro.Data;



namespace Galrotro.Contracts.Model
{
  public interface IMainConnection
  {
    event EventHandler<ConnectionEventArgs> MainConnectionChanged;
    event EventHandler<ConnectionEventArgs> StateChanged;

    // model properties
    ServiceType ServiceMode { get; }
    string ConnectionName { get; }
    RankModuleType BearerType { get; }
    State State { get; }
    bool IsActivated { get; }
    bool IsConnected { get; }
    ExtendedInformation ExtendedInformation { get; }
    bool IsPreferred { get; }
    /// <summary>
    /// The only settable property in this interface.
    /// </summary>
    bool IsSelected { get; set; }

    SignalStrength ConnectionStrength { get; }

    int Signal { get; }
    string UplinkSpeed { get; }
    string CurrentDataTransfer { get; }
    string DownlinkSpeed { get; }

    bool HasData { get; }

    VpnIndicator VPNIndicator { get; }

    TimeSpan ConnectionTime { get; }

    /// <summary>
    /// Do Connect/Disconnect
    /// </summary>
    void DoChangeServiceState();

    // view properties (from Service)
    IService Service { get; }
    string StateDescription { get; }
    string ServiceTypeName { get; }
    bool IsVisible { get; }
    string SignalStrengthDescription { get; }
    string BearerTypeDescription { get; }
    string BearerTypeDescriptionEx { get; }
    BriefConnectionState BriefState { get; }
    ConnectionStatusDisplay StatusToDisplay { get; }

    bool CanConnect { get; }
    bool CanDisconnect { get; }
    bool IsInConnectedTransition { get; }
    bool IsEnableToolProhibited { get; }
  }
}
