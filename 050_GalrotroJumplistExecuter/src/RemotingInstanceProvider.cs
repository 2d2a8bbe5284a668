namespace Galrotro.JumplistExecuter
{
    using System;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Security.Permissions;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Model.TaskBar;

    /// <summary>
    /// IRemotingInstanceProvider access class
    /// </summary>
    [SecurityPermission(SecurityAction.Demand)]
    public class RemotingInstanceProvider : IRemotingInstanceProvider
    {
        private static readonly object instanceLock = new object();

        private static RemotingInstanceProvider instance = null;
        /// <summary>
        /// The proxy is created once, when the type is first used; it stays null if channel setup
        /// or proxy creation fails.
        /// </summary>
        private static ITaskBarRemoteAccess remotingInstance = InitAccess();

        public static RemotingInstanceProvider Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new RemotingInstanceProvider();
                    }

                    return instance;
                }
            }
        }

        private RemotingInstanceProvider()
        {
        }

        /// <summary>
        /// Inits the remoting provider for access by sending clients.
        /// </summary>
        /// <returns>An ITaskBarRemoteAccess which can be used to access the provider</returns>
        private static ITaskBarRemoteAccess InitAccess()
        {
            ITaskBarRemoteAccess remotingAccess = null;
            try
            {
                IpcChannel channel = new IpcChannel();
                // Registering a channel is process-wide; a second registration of an unnamed IPC
                // channel can throw, and that exception is swallowed below.
                System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(channel, false);

                Type tType = typeof(TaskBarRemoteAccess);
                // Activator.GetObject only builds a proxy to the client's URL; no connection is
                // made until a member is called, so a missing client shows up later as an
                // exception on the call.
                remotingAccess = (ITaskBarRemoteAccess)Activator.GetObject(tType, TaskBarRemoteAccess.Channel + TaskBarRemoteAccess.Interface);
            }
            catch (Exception ex)
            {
                // remotingAccess is still null whenever an exception reaches here, so the
                // exception is dropped and null is returned.
                if (remotingAccess != null)
                {
                       remotingAccess.LogException(ex);
                }
            }

            return remotingAccess;
        }

        /// <summary>
        /// Gets the the remoting access interface.
        /// </summary>
        /// <typeparam name="T">Type of the interface to get</typeparam>
        /// <returns>The instance stored</returns>
        public T GetAnInstanceOf<T>()
        {
            if (typeof(T) == typeof(ITaskBarRemoteAccess))
            {
                // The returned proxy is discarded; the cached remotingInstance is what is
                // returned.
                InitAccess();
                if (remotingInstance != null)
                {
                    return (T)remotingInstance;
                }
            }

            // Any other requested type, or a failed setup, yields null or the default value.
            return default(T);
        }

        /// <summary>
        /// Logs the specified exception using the logger as per config
        /// </summary>
        public void LogException(Exception ex)
        {
            if (remotingInstance == null)
            {
                return;
            }

            // This remote call is not guarded; if the client is unreachable the exception
            // propagates to the caller.
            remotingInstance.LogException(ex);
        }

        /// <summary>
        /// calls the remoting access.
        /// </summary>
        /// <param name="functionName">Name of the function to be executed.</param>
        public void CallRemotingAccess(string functionName)
        {
            try
            {
                if (remotingInstance == null)
                {
                    // we cannot call the taskbar.
                    return;
                }

                remotingInstance.SetFunction(functionName);
            }
            catch (Exception ex)
            {
                // A failed SetFunction is logged through the same remote object, so that log call
                // can itself throw.
                this.LogException(ex);
            }
        }
    }
}
