/*
 * Read model of one connection as the GUI shows it: identity, state, signal, speeds, VPN
 * indicator, connection time and display descriptions. DoChangeServiceState is its only method.
 * Both events pass the connection itself, so one handler can serve several connections. Service
 * exposes the underlying IService, and BriefState and StatusToDisplay map the connection onto the
 * shared view enums.
 */
using System;
using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface IMainConnection
    {
        event Action<IMainConnection> MainConnectionChanged;
        event Action<IMainConnection> StateChanged;

        ServiceType ServiceMode { get; }
        string ConnectionName { get; }
        RankModuleType BearerType { get; }
        State State { get; }
        bool IsActivated { get; }
        bool IsConnected { get; }
        ExtendedInformation ExtendedInformation { get; }
        bool IsPacketSwitching { get; }
        bool IsPreferred { get; }
        bool IsRouter { get; }
        bool UseDuImage4Router { get; }
        bool IsSelected { get; set; }
        SignalStrength ConnectionStrength { get; }
        /// <summary>
        /// Speeds and current transfer are strings here, whereas IService gives the speeds as long
        /// values.
        /// </summary>
        string UplinkSpeed { get; }
        string CurrentDataTransfer { get; }
        string DownlinkSpeed { get; }
        bool HasData { get; }
        Galrotro.Data.VpnIndicator VPNIndicator { get; }
        TimeSpan ConnectionTime { get; }
        void DoChangeServiceState();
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
