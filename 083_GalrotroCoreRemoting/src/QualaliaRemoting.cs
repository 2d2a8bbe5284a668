/*
 * Sets up the process's IPC remoting endpoint. One shared instance registers a named IPC server
 * channel restricted by an access descriptor, registers a well-known SingleCall service type on
 * it, and creates the local connection services object. If setup fails, Initialize retries it and
 * calls Exit between attempts to stop and unregister the channel. It then publishes the services
 * object to Utilities.RemotingInterface.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Core.Remoting
{
    public class QualaliaRemoting
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.QUALALIA);

        private static QualaliaRemoting singleton = null;
        private static readonly Object singletonLock = new Object();

        public static QualaliaRemoting GetQualaliaRemoting()
        {
            // The lock makes concurrent first calls share one instance.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new QualaliaRemoting();
                }
                return singleton;
            }
        }

        public IConnectionServices Server { get; private set; }
        public IpcServerChannel ServerChannel { get; private set; }

        public void Initialize()
        {
            try
            {
                Initialize(true);
            }
            catch (Exception)
            {
                //Cleanup any resources
                for (int i = 0; i < 3; i++)
                {
                    // Each retry waits 5 s, tears down, waits 1 s, then tries without throwing.
                    // Three failures cost about 18 s of sleep before the final attempt, which
                    // throws if it fails.
                    Thread.Sleep(5 * 1000);
                    Exit();
                    Thread.Sleep(1000);
                    if (Initialize(false)) return;
                }

                Initialize(true);
            }
            finally
            {
                // Runs even when setup failed, publishing whatever Server holds at that point.
                Utilities.RemotingInterface = this.Server;
            }
        }

        private bool Initialize(bool lastChance)
        {
            // Records each completed step so the warning written on failure shows how far setup
            // got.
            StringBuilder sb = new StringBuilder("new Hashtable(); ", 160);
            try
            {
                IDictionary d = new Hashtable();
                d.Add("portName", CommonStrings.RemotingPortName);
                d.Add("exclusiveAddressUse", false);

                try
                {
                    this.ServerChannel = NewSecuredServerChannel(d);
                }
                catch (MissingMethodException)
                {
                    // Mono: its IPC channel (a Unix domain socket) takes no security descriptor.
                    this.ServerChannel = new IpcServerChannel(d, null);
                }
                sb.Append("new IpcServerChannel; ");
                // Passing false leaves the channel's own ensureSecurity handling off.
                // RegisterChannel rejects a second channel with the same name, which is why Exit
                // unregisters the channel before a retry.
                ChannelServices.RegisterChannel(this.ServerChannel, false);
                sb.Append("RegisterChannel; ");
                // SingleCall makes remoting build a fresh object for every client call, so those
                // objects are not the Server instance created below.
                RemotingConfiguration.RegisterWellKnownServiceType(
                    Type.GetType(CommonStrings.RemotingTypeName),
                    CommonStrings.RemotingUri,
                    WellKnownObjectMode.SingleCall);
                sb.Append("RegisterWellKnownServiceType; ");
                ConnectionServicesFactory f = new ConnectionServicesFactory();

                sb.Append("new ConnectionServicesFactory(); ");
                this.Server = f.CreateConnectionServices();
                sb.Append("CreateConnectionServices(); ");

                logger.Log(TraceLevel.Info, "Initialize Remoting: " + sb.ToString());
                return true;
            }
            catch (Exception ex)
            {
                EventLogHandler.Write(
                    sb.ToString() + " Error=" + ex.Message,
                    true, EventLogEntryType.Warning);
                // Rethrowing on the last chance lets the public Initialize fail; otherwise
                // returning false keeps the retry loop going.
                if (lastChance)
                    throw;
                else
                    return false;
            }
        }

        private static IpcServerChannel NewSecuredServerChannel(IDictionary d)
        {
            // The current user becomes owner, group and one of the two allowed principals. The
            // Network deny entry refuses remote callers even when they run as that user.
            SecurityIdentifier sid = System.Security.Principal.WindowsIdentity.GetCurrent().User;
            DiscretionaryAcl dacl = new DiscretionaryAcl(false, false, 3); //// An empty Discretionary ACL.
            dacl.AddAccess(AccessControlType.Deny, new SecurityIdentifier(WellKnownSidType.NetworkSid, null), (int)FileSystemRights.FullControl, InheritanceFlags.None, PropagationFlags.None);  //// Block network access
            dacl.AddAccess(AccessControlType.Allow, new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null), (int)FileSystemRights.FullControl, InheritanceFlags.None, PropagationFlags.None);
            dacl.AddAccess(AccessControlType.Allow, sid, (int)FileSystemRights.FullControl, InheritanceFlags.None, PropagationFlags.None);
            //Create a security descriptor
            CommonSecurityDescriptor securityDescriptor = new CommonSecurityDescriptor(false, false, ControlFlags.None, sid, sid, null, dacl);

            return new IpcServerChannel(d, null, securityDescriptor);
        }

        public void Exit()
        {
            try
            {
                if (this.ServerChannel != null)
                {
                    logger.Log(TraceLevel.Info, "StopListening");
                    // Stopping first means no new calls are accepted while the channel is being
                    // unregistered.
                    this.ServerChannel.StopListening(null);
                }
            }
            catch (Exception ex)
            {
                // Each step has its own catch, so a failure to stop listening still lets the
                // unregistration run.
                logger.Log(TraceLevel.Error, ex, "StopListening");
            }
            try
            {
                // Looks the channel up by the channel name it was registered under, so it
                // also finds a channel registered by an earlier attempt.
                IChannel c = ChannelServices.GetChannel(this.ServerChannel.ChannelName);
                logger.Log(TraceLevel.Info, "UnregisterChannel");
                ChannelServices.UnregisterChannel(c);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "UnregisterChannel");
            }
        }
    }
}
