/*
 * Bridges USSD requests from the SDK event handler to the device handler and sends results back
 * through the same handler. A request arrives as an event, is stored in currentUssdCommand and is
 * sent with SendUssd. Later, ProcessUssdResponse or ProcessUssdTimeout each start a background
 * thread that reads the reply or releases the session, then report through tempHandler.
 * currentUssdCommand is shared between the event handler and those threads.
 */
using System;
using System.Diagnostics;
using System.Threading;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    internal class UssdManager
    {
        /// <summary>
        /// One instance per process, guarded by singletonLock.
        /// </summary>
        private static UssdManager singleton = null;
        private static readonly object singletonLock = new object();

        RndisDeviceManager parent = null;
        CommonObjects.Level0.ISdkHandling tempHandler = null;
        private string currentUssdCommand = null;

        /// <summary>
        /// Builds the instance on the first call. Later calls ignore their arguments and return
        /// that first instance.
        /// </summary>
        internal static UssdManager GetObject(RndisDeviceManager parent, CommonObjects.Level0.ISdkHandling tempHandler)
        {
            lock (singletonLock)
            {
                if (singleton == null)
                    singleton = new UssdManager(parent, tempHandler);

                return UssdManager.singleton;
            }
        }

        private UssdManager(RndisDeviceManager parent, CommonObjects.Level0.ISdkHandling tempHandler)
        {
            this.parent = parent;
            this.tempHandler = tempHandler;
            // Subscribed once, in the constructor, which runs only once per process.
            this.tempHandler.UssdCommandsSendUssdCommandCalled += new CommonObjects.Level0.Action<string, object>(OnSendUssdCommandCalled);
            // Starts with the USSD object reported as unavailable until AddJalnetiaObject is called.
            RemoveJalnetiaObject();
        }

        internal void AddJalnetiaObject()
        {
            tempHandler.UssdCommandsSetObject(true);
        }

        internal void RemoveJalnetiaObject()
        {
            tempHandler.UssdCommandsSetObject(false);
        }

        /// <summary>
        /// Starts a new thread on each call and returns right away; the result is delivered through
        /// tempHandler.
        /// </summary>
        internal void ProcessUssdResponse()
        {
            Thread ussdProcessResponseThread = new Thread(ProcessUssdResponseThread);
            // Background threads do not keep the process alive after foreground threads end.
            ussdProcessResponseThread.IsBackground = true;
            ussdProcessResponseThread.Name = "ProcessUssdResponseThread";
            ussdProcessResponseThread.Start();
        }

        internal void ProcessUssdTimeout()
        {
            Thread ussdProcessTimeoutThread = new Thread(ProcessUssdTimeoutThread);
            ussdProcessTimeoutThread.IsBackground = true;
            ussdProcessTimeoutThread.Name = "ProcessUssdTimeoutThread";
            ussdProcessTimeoutThread.Start();
        }

        /// <summary>
        /// Remembers the command so later replies can be compared with it and timeouts can report
        /// it. SendUssd's result is not used here.
        /// </summary>
        private void OnSendUssdCommandCalled(string ussdCommand, object notUsed)
        {
            currentUssdCommand = ussdCommand;

            try
            {
                this.parent.DeviceHandler.SendUssd(currentUssdCommand);
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
            }
        }

        private void ProcessUssdResponseThread()
        {
            try
            {
                string response = parent.DeviceHandler.GetUssdResponse();
                CommonObjects.Level0.Logger.Log(TraceLevel.Info, "JalnetiaUssd.ProcessUssdResponseThread() USSD Response is " + response);

                // A reply is reported only if it is non-empty and differs from the sent command,
                // ignoring case. If the device echoes "*100#" back for "*100#", nothing is
                // reported.
                if (!string.IsNullOrEmpty(response) && !currentUssdCommand.ToLower().Equals(response.ToLower()))
                {
                    // A reply of "Balance 5" becomes 0,"Balance 5",15.
                    string message = string.Format("0,\"{0}\",15", response);
                    tempHandler.UssdCommandsTriggerOnSendUssdCommand(message, null, JalnetiaError.AllGood);
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
                // Any exception, including one from a null currentUssdCommand, is reported as
                // GenericError with the stored command.
                tempHandler.UssdCommandsTriggerOnSendUssdCommand(currentUssdCommand, null, JalnetiaError.GenericError);
            }
        }

        private void ProcessUssdTimeoutThread()
        {
            try
            {
                // Releases the device session first, then raises the Timeout result for the last
                // command sent.
                this.parent.DeviceHandler.ReleaseUssdSession();
                tempHandler.UssdCommandsTriggerOnSendUssdCommand(currentUssdCommand, null, JalnetiaError.Timeout);
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, "JalnetiaUssd.ProcessUssdTimeoutThread(). USSD session timeout.");
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
                tempHandler.UssdCommandsTriggerOnSendUssdCommand(currentUssdCommand, null, JalnetiaError.GenericError);
            }
        }
    }
}
