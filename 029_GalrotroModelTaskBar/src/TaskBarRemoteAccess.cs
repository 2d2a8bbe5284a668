/*
 * Holds the fixed names, channel, port and file names used for taskbar remoting, and exposes two
 * instance methods that relay into static events. Because the class derives from
 * MarshalByRefObject, a caller in another process or application domain can invoke SetFunction or
 * LogException through a proxy. The events then fire in the process that hosts the object.
 */
using System;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.TaskBar
{
    public class TaskBarRemoteAccess : MarshalByRefObject, ITaskBarRemoteAccess
    {
        private const string className = "RemoteAccessViewAdapter";
        private const int port = 9998;
        private const string application = "JumplistListener";
        private const string remotingName = "TaskbarRemote";
        private const string communicationChannel = "ipc://TaskbarRemote/";
        private const string jumpListExecuter = "Galrotro.JumplistExecuter.Exe";
        private const string assemblyName = "Galrotro.View.Taskbar.Dll";

        public static string Interface
        {
            get { return className; }
        }

        public static string Channel
        {
            get { return communicationChannel; }
        }

        public static string RemotingName
        {
            get { return remotingName; }
        }

        public static int Port
        {
            get { return port; }
        }

        public static string Application
        {
            get { return application; }
        }

        public static string JumpListExecuter
        {
            get { return jumpListExecuter; }
        }

        public static string TaskBarAssemblyName
        {
            get { return assemblyName; }
        }


        /// <summary>
        /// Static, so handlers subscribe without holding the remoted instance, and every instance
        /// raises to the same subscriber list.
        /// </summary>
        public static event Action<string> SwitchToFunctionalTab;
        public static event Action<Exception> LogMessage;

        public void SetFunction(string functionalTab)
        {
            // The local copy guards against the last handler unsubscribing after the null check.
            // With no subscribers the call does nothing.
            Action<string> handler = SwitchToFunctionalTab;
            if (handler != null)
                handler(functionalTab);
        }

        public void LogException(Exception ex)
        {
            // Same pattern as SetFunction: the exception is handed to subscribers and is dropped
            // when none are attached.
            Action<Exception> handler = LogMessage;
            if (handler != null)
                handler(ex);
        }
    }
}
