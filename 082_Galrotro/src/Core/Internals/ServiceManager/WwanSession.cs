/*
 * Represents a connection session over a mobile broadband (WWAN) adapter, built on the shared
 * Session base. The constructor sets up an idle watcher from global settings. After connecting,
 * RunPostConnect moves the follow-up work onto a thread-pool thread. That work checks the base
 * conditions and then handles either a web session (anchor point check or browser) or a contract
 * session (VPN and apps, only with ABC on). Disconnect stops the VPN client before dropping the
 * WWAN connection itself.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using AbcMethodType = Galrotro.Core.Interfaces.AbcMethodType;
using IConnection = Galrotro.Core.Interfaces.IConnection;
using IWwanConnection = Galrotro.Core.Interfaces.IWwanConnection;

namespace Galrotro.Core.Internals.ServiceManager
{
    internal class WwanSession : Session
    {
        private IWwanConnection wwanConnection = null;

        /// <summary>
        /// Casts the base Connection to the WWAN interface on first use and caches the result.
        /// While Connection is null or of another type, it logs and returns null, and the cast is
        /// retried on the next access.
        /// </summary>
        private IWwanConnection WWanConnection
        {
            get
            {
                if (wwanConnection == null)
                {
                    if (Connection == null)
                    {
                        logger.Log(TraceLevel.Error, "Connection is null");
                    }
                    else
                    {
                        wwanConnection = Connection as IWwanConnection;

                        if (wwanConnection == null)
                        {
                            logger.Log(TraceLevel.Warning, "connection has a wrong type");
                        }
                    }
                }

                return wwanConnection;
            }
        }

        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Background, "*Ses WWan*");

        internal override void Disconnect(L0DisconnectReason reason)
        {
            if (WWanConnection == null)
            {
                logger.Log(TraceLevel.Error, "Disconnect(): return => error: WWanConnection == null");
                return;
            }

            // The VPN client is stopped before the underlying link drops.
            StopVpnClient();

            WWanConnection.Disconnect(reason);
            logger.Log(TraceLevel.Info, "Disconnect(): return => success: WWanConnection.Disconnect called");
        }

        /// <summary>
        /// Takes the session GUID from the current device's network adapter ID; it returns false
        /// when there is no device or the GUID is empty.
        /// </summary>
        protected override bool UpdateGuid()
        {
            IL2CoreDeviceInfo wwan = parent.mobileCore.CurrentDeviceInfo;

            if (wwan == null)
            {
                logger.Log(TraceLevel.Warning, "UpdateGuid(wwan): return => warning: guid can not be determined; Wans.Current == null");
                return false;
            }

            Guid = wwan.NetAdapterId;

            if (Guid == System.Guid.Empty)
            {
                logger.Log(TraceLevel.Warning, "UpdateGuid(wwan): return => warning: guid is empty");
                return false;
            }

            logger.Log(TraceLevel.Info, "UpdateGuid(wwan): return => success: Guid = " + Guid);
            return true;
        }

        internal override void RunPostConnect()
        {
            logger.Log(TraceLevel.Info, "RunPostConnect(): enter");

            // Post-connect work runs on a thread-pool thread so the caller returns at once;
            // PostConnect catches its own exceptions and logs them.
            ThreadPool.QueueUserWorkItem(delegate { PostConnect(); });

            logger.Log(TraceLevel.Info, "RunPostConnect(): exit");
        }

        private void PostConnect()
        {
            try
            {
                // Nothing further runs when the base post-connect checks fail.
                if (!PostConnectBase())
                {
                    return;
                }

                // A null IsWebSession counts as a contract session.
                if (WWanConnection.IsWebSession.HasValue && WWanConnection.IsWebSession.Value)
                {
                    PostConnectWebSes();
                }
                else
                {
                    PostConnectContractSes();
                }

                logger.Log(TraceLevel.Info, "PostConnect(): return => " + connection);
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Warning, "PostConnect(): return => " + exc);
            }
        }

        private void PostConnectContractSes()
        {
            logger.Log(TraceLevel.Info, "PostConnectContractSes(): enter => AbcMethod = {0}", parent.alwaysBestConnected.AbcMethod);
            // Contract sessions start the VPN and connect-time applications only when the ABC
            // method is not Off.
            bool isAbcOn = parent.alwaysBestConnected.AbcMethod != AbcMethodType.Off;
            if (!isAbcOn)
            {
                logger.Log(TraceLevel.Info, "PostConnectContractSes(): exit => ABC is not ON");
                return;
            }

            PostConnectVPN();
            StartAppsOnConnect();

            logger.Log(TraceLevel.Info, "PostConnectContractSes(): exit => ");
        }

        private void PostConnectWebSes()
        {
            // Without a valid anchor point, the profile's WWAN browser URL is opened instead of
            // starting the VPN and applications.
            bool item = CheckAnchorPoint();
            if (!item)
            {
                QualaliaProcess.StartBrowser(OpcoSettings.Profile.AlwaysBestConnected.WWanOpenBrowserUrl);
            }
            else
            {
                PostConnectVPN();
                StartAppsOnConnect();
            }
        }

        private void PostConnectVPN()
        {
            if (WWanConnection == null)
            {
                logger.Log(TraceLevel.Info, "IsStartVpnNeeded(): return => false (WWanConnection = null)");
                return;
            }

            StartVpnIfNeeded(WWanConnection.Profile);
        }

        internal WwanSession(SessionManager parent, string name, IConnection connection)
            : base(parent, "Wwan", name, connection)
        {
            long minimumIdleSeconds;
            long minimumIdleThroughput;

            // Idle thresholds are read from global settings with the flag set to true, and passed
            // to ThroughputWatcher together with OnGotIdle as its idle callback.
            this.parent.globalSettings.GetMinimumIdleTimeAndMaximumIdleThroughput(true, out minimumIdleSeconds, out minimumIdleThroughput);

            ThroughputWatcher = new ThroughputWatcher(connection, OnGotIdle, minimumIdleSeconds, minimumIdleThroughput);
        }
    }
}
