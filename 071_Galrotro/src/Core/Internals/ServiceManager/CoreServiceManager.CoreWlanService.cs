/*
 * Carries out WLAN connection work for the owning MainCoreServiceManager. It reads and changes the
 * current connection through the owner's wlanManager and sends connect and disconnect requests
 * through its SessionManager. The user connect and disconnect calls act on whatever connection is
 * current, so UpdateCurrentWlanConnection decides their target. DisconnectUsage picks the reason
 * recorded when WLAN usage tracking is closed. It checks, in order, Windows shutdown, standby,
 * application exit, the connection's own reason and the core state.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Core.Internals.WwanManager;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.ReportingManager;

namespace Galrotro.Core.Internals.ServiceManager
{
    internal class CoreWlanService
    {
        /// <summary>
        /// Owner whose wlanManager and SessionManager every method goes through; the constructor
        /// rejects null.
        /// </summary>
        private readonly MainCoreServiceManager parent;

        internal bool UpdateCurrentWlanConnection(string connectionName)
        {
            // A null lookup result leaves the current connection unchanged and returns false.
            IL2WlanConnection newConnection = this.parent.wlanManager.GetConnection(connectionName);

            // Both operands are interface-typed, so this is a reference comparison: true means a
            // different object was selected, and false covers both a null lookup and the
            // already-current connection.
            if (newConnection != null && newConnection != this.parent.wlanManager.CurrentWlanConnection)
            {
                this.parent.wlanManager.CurrentWlanConnection = newConnection;
                return true;
            }
            else
            {
                return false;
            }
        }

        internal void ConnectToCurrentWlanConnection()
        {
            IWlanConnection wlanConnection = GetCurrentWlanConnection();
            ConnectWlanConnection(wlanConnection, ConnectReason.UserConnect);
        }

        internal void DisconnectFromCurrentWlanConnection()
        {
            IWlanConnection wlanConnection = GetCurrentWlanConnection();
            DisconnectWlanConnection(wlanConnection, L0DisconnectReason.UserDisconnect);
        }

        internal void DisconnectUsage(bool standbyMode, State state)
        {
            using (Tracer tracer = new Tracer())
            {
                L0DisconnectReason disconnectReason = L0DisconnectReason.None;
                // Acts only while WlanUsage reports a connected session; otherwise nothing is
                // recorded.
                if (WlanUsage.WlanUsageConnected)
                {
                    // Windows shutdown outranks every other reason and returns before the common
                    // call at the end.
                    if (ReportingManager.ReportingManager.WindowsShutDown)
                    {
                        WlanUsage.SetWlanUsageToDisconnectedState(L0DisconnectReason.WindowsShutDown | L0DisconnectReason.VeryBasicReasonType3);
                        tracer.WriteTraceLine("Disconnect WLAN Usage. Reason - Windows shutdown");
                        return;
                    }
                    else if (this.parent.wlanManager.CurrentWlanConnection != null)
                    {
                        // standbyMode comes from the caller and outranks the exit check and the
                        // connection's reason.
                        if (standbyMode)
                        {
                            disconnectReason = L0DisconnectReason.StandbyTimer | L0DisconnectReason.VeryBasicReasonType3;
                            tracer.WriteTraceLine("Disconnect WLAN Usage. Reason - " + L0DisconnectReason.StandbyTimer);
                        }
                        else
                        {
                            QualaliaStatus qualaliaStatus = QualaliaStatus.GetQualaliaStatus();
                            // Only these two exit modes count as application exit; any other mode
                            // falls through to the connection's own reason.
                            if (qualaliaStatus.ExitMode == QualaliaExitMode.ActiveXExit || qualaliaStatus.ExitMode == QualaliaExitMode.ExeExit)
                            {
                                disconnectReason = L0DisconnectReason.ApplicationExit | L0DisconnectReason.VeryBasicReasonType3;
                                tracer.WriteTraceLine("Disconnect WLAN Usage. Reason - " + L0DisconnectReason.ApplicationExit);
                            }
                            else
                            {
                                IWlanConnection wlanConnection = GetCurrentWlanConnection();
                                // WISPr reasons are marked with VeryBasicReasonType2 and all
                                // others with VeryBasicReasonType3; for example,
                                // FromCmWisprProcessTimeout is sent with Type2.
                                if (IsWisprReason(wlanConnection.DisconnectReason))
                                {
                                    disconnectReason = wlanConnection.DisconnectReason | L0DisconnectReason.VeryBasicReasonType2;
                                }
                                else
                                {
                                    disconnectReason = wlanConnection.DisconnectReason | L0DisconnectReason.VeryBasicReasonType3;
                                }
                                tracer.WriteTraceLine("Disconnect WLAN Usage. Reason - " + disconnectReason);
                            }
                        }
                    }
                    else
                    {
                        // With no current connection, the listed states map to BasicReasonType6;
                        // any other state leaves the reason at None, which is still passed on
                        // below.
                        switch (state)
                        {
                            case State.SoftRebootState:
                            case State.SoftRebootStateM3:
                            case State.Disconnected:
                            case State.ObtainingIpState:
                            case State.HardRebootState:
                            case State.Starting:
                            case State.Uninitialized:
                            case State.VerifyingDataConnectionState:
                                {
                                    disconnectReason = L0DisconnectReason.BasicReasonType6 | L0DisconnectReason.VeryBasicReasonType3;
                                    tracer.WriteTraceLine("Disconnect WLAN Usage. Reason - " + L0DisconnectReason.BasicReasonType6);
                                    break;
                                }
                        }
                    }
                    // Every path reaches this call except the Windows shutdown branch, which
                    // records its own reason.
                    WlanUsage.SetWlanUsageToDisconnectedState(disconnectReason);
                }
            }
        }

        /// <summary>
        /// Hands the connection and reason straight to the session manager; a null connection, as
        /// GetCurrentWlanConnection can give, is passed on as is.
        /// </summary>
        internal void ConnectWlanConnection(IWlanConnection wlanConnection, ConnectReason reason)
        {
            parent.SessionManager.Connect(wlanConnection, reason);
        }
 
        internal void DisconnectWlanConnection(IWlanConnection wlanConnection, L0DisconnectReason reason)
        {
            parent.SessionManager.Disconnect(wlanConnection, reason);
        }

        private IWlanConnection GetCurrentWlanConnection()
        {
            // The as cast gives null when there is no current connection or it does not implement
            // IWlanConnection.
            return this.parent.wlanManager.CurrentWlanConnection as IWlanConnection;
        }

        /// <summary>
        /// Tests the reason value for exact equality with the WISPr failure reasons, so a value
        /// with extra flags OR-ed in is not recognized.
        /// </summary>
        private bool IsWisprReason(L0DisconnectReason reason)
        {
            switch (reason)
            {
                case L0DisconnectReason.FromBsmWisprChallengeFailure:
                case L0DisconnectReason.FromBsmWisprConnectFailure:
                case L0DisconnectReason.FromBsmWisprConnectFailureNotAuthorized:
                case L0DisconnectReason.FromBsmWisprConnectFailureRetriesExhausted:
                case L0DisconnectReason.FromBsmWisprLogoffFailure:
                case L0DisconnectReason.FromBsmWisprProcessTimeout:
                case L0DisconnectReason.FromBsmWisprUnknownError:
                case L0DisconnectReason.FromBwmWispr:
                case L0DisconnectReason.FromBwmWisprAccountExpired:
                case L0DisconnectReason.FromBwmWisprEapChallengeFailure:
                case L0DisconnectReason.FromCmWisprChallengeFailure:
                case L0DisconnectReason.FromCmWisprConnectFailure:
                case L0DisconnectReason.FromCmWisprConnectFailureNotAuthorized:
                case L0DisconnectReason.FromCmWisprConnectFailureRetriesExhausted:
                case L0DisconnectReason.FromCmWisprLogoffFailure:
                case L0DisconnectReason.FromCmWisprProcessTimeout:
                case L0DisconnectReason.FromCmWisprUnknownError:
                case L0DisconnectReason.FromNamWispr:
                case L0DisconnectReason.FromNamWisprAccountExpired:
                case L0DisconnectReason.FromNamWisprEapChallengeFailure:
                case L0DisconnectReason.FromSmWisprAuthenticationFailure:
                    return true;
                default:
                    return false;
            }
        }

        internal CoreWlanService(MainCoreServiceManager parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            this.parent = parent;
        }
    }
}
