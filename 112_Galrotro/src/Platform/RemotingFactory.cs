using System;
using System.Runtime.Remoting;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.Common;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Runtime.InteropServices;
using System.Threading;

namespace Galrotro.Platform
{
    /// <summary>
    /// Keeps one client channel shared by every caller of this class.
    /// </summary>
    [ComVisible(false)]
    public static class RemotingFactory
    {
        //informace o spojeni jsou udrzovany v tride ClientChannel
        private static IpcClientChannel channel;

        /// <summary>
        /// Logger of the remoting client side; the same base logger the environment writes to.
        /// </summary>
        internal static Logger BsLogger
        {
            get
            {
                return EnvironmentData.BaseLogger;
            }
        }

        public static IConnectionServices InitRemoting(out string msg)
        {
            msg = string.Empty;
            string remoteUrl = "ipc://" + CommonStrings.RemotingPortName + "/" + CommonStrings.RemotingUri;
            // A live mutex means the server is up. Without it, a running main process is only
            // reported and the connection is still attempted.
            if (!IsRemotingServerActive())
            {
                if (!Tools.IsRunning(Galrotro.Base.Contracts.CommonStrings.MainProcessName))
                {
                    msg = "MISALIA is not running.";
                    return null;
                }
                else
                {
                    msg = "MISALIA is running.";
                }
            }
            else
            {
                msg = "MISALIA is running and RemotingServer is active.";
            }

            // Registering a second IpcClientChannel under the same default name would throw, so
            // the channel from an earlier call is removed first.
            if (channel != null)
            {
                msg += Environment.NewLine + "UnregisterChannel";
                // unregister the channel to prevent problems with multiple registrations
                ChannelServices.UnregisterChannel(channel);
            }

            // create channel and register it; named as the .NET Framework names it by default (Mono names client and
            // server channels alike "unix", so a client in the program's own process collided with its server)
            channel = new IpcClientChannel(new System.Collections.Hashtable { { "name", "ipc client" } }, null);
            try
            {
                ChannelServices.RegisterChannel(channel, true);
            }
            catch (RemotingException)
            {
                // Mono: its IPC channel (a Unix domain socket) is not securable.
                ChannelServices.RegisterChannel(channel, false);
            }
            msg += Environment.NewLine + "RegisterChannel done: " + remoteUrl;

            new System.Runtime.Remoting.WellKnownClientTypeEntry(typeof(ConnectionServicesFactoryDef), remoteUrl);
            msg += Environment.NewLine + "new WellKnownClientTypeEntry done";

            ConnectionServicesFactoryDef remoteConn = (ConnectionServicesFactoryDef)
                         Activator.GetObject(typeof(ConnectionServicesFactoryDef),
                                             remoteUrl, channel);
            msg += Environment.NewLine + "Activator.GetObject done";

            // Activator.GetObject only builds a proxy, so this is the first call that reaches the
            // server, and connection failures surface here rather than earlier.
            IConnectionServices conn = remoteConn.CreateConnectionServices();
            msg += Environment.NewLine + "CreateConnectionServices done";

            return conn;
        }

        /// <summary>
        /// vraci informaci ze server na vzdalene pristup je nastartovan
        /// </summary>
        private static bool IsRemotingServerActive()
        {
            Mutex rServerOpenMtx = null;
            try
            {
                // Only Synchronize is requested because the handle just proves the mutex exists
                // and is closed straight away.
                rServerOpenMtx = Mutex.OpenExisting(CommonStrings.RemotingMutexName, System.Security.AccessControl.MutexRights.Synchronize);
                rServerOpenMtx.Close(); rServerOpenMtx = null; return true;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // Mono shares no named mutex between processes: there the server's IPC channel is
                // a Unix socket in the temp folder while it listens.
                return System.IO.File.Exists(System.IO.Path.Combine(System.IO.Path.GetTempPath(), CommonStrings.RemotingPortName));
            }

        }

        /// <summary>
        /// metoda pro odstraneni platformniho kanalu (uvolneni pro pripadnou dalsi platformu v dalsim reportu).
        /// </summary>
        public static string UnregisterChannel()
        {
            string msg=string.Empty;
            if (channel!=null)
            {
                msg = "UnregisterChannel";
                ChannelServices.UnregisterChannel(channel);
                // Cleared so a later InitRemoting does not unregister a channel that is no longer
                // registered.
                channel = null;
            }
            else
            {
                msg="No Channel";
            }
            return msg;
        }
    }
}
