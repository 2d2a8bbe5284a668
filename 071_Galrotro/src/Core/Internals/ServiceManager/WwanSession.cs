/*
 * Session for a mobile broadband (WWAN) connection. The constructor reads the idle time and idle
 * threshold from internal settings and starts a throughput watcher that reports idleness to
 * OnGotIdle. Disconnect stops the VPN client and then disconnects the underlying WWAN connection.
 * RunPostConnect moves the post-connect work to the thread pool, where the base steps run first
 * and then a web-session or contract-session branch follows. UpdateGuid takes the adapter id from
 * the current WAN profile.
 */
using System.Threading;

namespace Galrotro.Core.Internals.ServiceManager
{
    using System;
    using System.Diagnostics;

    using Galrotro.Core.Interfaces;
    using Galrotro.Core.Contracts;
    using Galrotro.Base.Contracts;
    using Galrotro.Platform;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;

    internal class WwanSession : Session
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.AbcWWan, "*Ses WWan*");
        
        private IWwanConnection wwanConnection;

        public WwanSession(SessionManager parent, string name, IConnection connection)
            : base(parent, "Wwan", name, connection)
        {
            long idleTime = SettingsManager.Settings.GetSettings.Intern.WwanIdleTime;
            long idleThreshold = SettingsManager.Settings.GetSettings.Intern.WwanIdleThreshold;

            this.ThroughputWatcher = new ThroughputWatcher(connection, this.OnGotIdle, idleTime, idleThreshold);
        }

        internal override void Disconnect(L0DisconnectReason reason)
        {
            // With no usable WWAN connection nothing is torn down, not even the VPN client; only
            // an error is logged.
            if (this.WWanConnection == null)
            {
                logger.Log(TraceLevel.Error, "Disconnect(): return => error: WWanConnection == null");
                return;
            }

            // The VPN client is stopped before the WWAN link is disconnected.
            StopVpnClient();
            this.WWanConnection.Disconnect(reason);
            logger.Log(TraceLevel.Info, "Disconnect(): return => success: WWanConnection.Disconnect called");
        }

        /// <summary>
        /// Lazily casts the base Connection once and caches the result. If Connection is null or of
        /// another type, it logs and returns null, and because the cache stays null the cast is
        /// retried on the next access.
        /// </summary>
        private IWwanConnection WWanConnection
        {
            get
            {
                if (wwanConnection == null)
                {
                    if (this.Connection == null)
                    {
                        logger.Log(TraceLevel.Error, "Connection is null");
                    }
                    else
                    {
                        wwanConnection = this.Connection as IWwanConnection;
                        if (wwanConnection == null)
                        {
                            logger.Log(TraceLevel.Warning, "connection has a wrong type");
                        }
                    }
                }
                return wwanConnection;
            }
        }

        protected override bool UpdateGuid()
        {
            // Guid keeps its previous value when no current WAN profile exists.
            if (MisaliaSettings.Profile.Wans.Current == null)
            {
                logger.Log(TraceLevel.Warning, "UpdateGuid(wwan): return => warning: guid can not be determined; Wans.Current == null");
                return false;
            }

            Guid = MisaliaSettings.Profile.Wans.Current.NetworkAdapterId;
            
            // The empty id has already been stored in Guid at this point, yet the method still
            // reports failure.
            if (Guid == Guid.Empty)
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
            // PostConnect runs asynchronously, so this method returns at once and its "exit" log
            // can appear before any post-connect work has happened.
            ThreadPool.QueueUserWorkItem(notUsed => PostConnect());
            logger.Log(TraceLevel.Info, "RunPostConnect(): exit");
        }

        private void PostConnect()
        {
            try
            {
                // If the base post-connect steps report failure, neither the web nor the contract
                // branch runs.
                if (!this.PostConnectBase())
                {
                    return;
                }

                // IsWebSession is a nullable bool, and null counts as a contract session. A null
                // connection, or one not implementing IL2WwanConnection, throws here and ends in
                // the warning below.
                if (((IL2WwanConnection)this.WWanConnection).IsWebSession?? false)
                {
                    PostConnectWebSes();
                }
                else
                {
                    PostConnectContractSes();
                }

                logger.Log(TraceLevel.Info, "PostConnect(): return => " + this.connection.ToString());
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Warning, "PostConnect(): return => " + e);
            }
        }

        private void PostConnectContractSes()
        {
            logger.Log(TraceLevel.Info,"PostConnectContractSes(): enter => AbcMethod = {0}",parent.alwaysBestConnected.AbcMethod);
            // Any ABC method other than Manually counts as ABC being on.
            var result = parent.alwaysBestConnected.AbcMethod != AbcMethodType.Manually;

            if (!result)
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
            // When CheckAnchorPoint fails, only the configured browser URL is opened; the VPN and
            // applications are not started.
            var result = CheckAnchorPoint();

            if (!result)
            {
                QualaliaProcess.StartBrowser(OpcoSettings.Profile.AlwaysBestConnected.WWanOpenBrowserUrl);
            }
            else
            {
                PostConnectVPN();
                StartAppsOnConnect();
            }
        }

        /// <summary>
        /// With no WWAN connection the VPN step is skipped; the log text names IsStartVpnNeeded.
        /// </summary>
        private void PostConnectVPN()
        {
            if (this.WWanConnection == null)
            {
                logger.Log(TraceLevel.Info, "IsStartVpnNeeded(): return => false (WWanConnection = null)");
                return;
            }

            this.StartVpnIfNeeded(this.WWanConnection.Profile);
        }
    }
}
