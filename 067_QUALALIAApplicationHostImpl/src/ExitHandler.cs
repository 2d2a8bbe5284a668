/*
 * Shuts the application down: core and device subsystems are switched off in a fixed order and
 * ExitAction subscribers run before the mobile core stops. Remoting is then signalled on a
 * thread-pool thread, the exit mode is recorded, and Windows Forms is asked to exit. A SIM swap
 * that changes operator or market segment restarts through the same path. IsWindowsShutdown
 * selects which shutdown opcode is signalled.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.Platform;
using Galrotro.DeviceAccess.Factory;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class ExitHandler
    {
        #region Fields and Events

        internal event Action ExitAction;
        internal event Action<OpCode> SignalRemoting;
        internal bool IsWindowsShutdown
        { get; set; }
        internal bool MisaliaShouldExit
        { get; private set; }

        private readonly QualaliaStatus qualaliaStatus;

        #endregion

        #region Construcor

        /// <summary>
        /// qualaliaStatus is not checked here; a null simSwapHandler throws NullReferenceException
        /// at the subscription.
        /// </summary>
        internal ExitHandler(QualaliaStatus qualaliaStatus, ISimSwapHandler simSwapHandler)
        {
            IsWindowsShutdown = false;
            this.qualaliaStatus = qualaliaStatus;
            MisaliaShouldExit = false;

            simSwapHandler.OpcoOrMarketSegmentChangedRestart += new Action(this.RestartQUALALIA);
        }

        #endregion

        #region Methods
        public void RestartQUALALIA()
        {
            this.DoExitActions(QualaliaExitMode.RestartQUALALIA);
        }

        internal void DoExitActions(QualaliaExitMode exitMode)
        {
            using (Tracer tracer = new Tracer(exitMode))
            {
                try
                {
                    // An exception in any step skips the remaining steps, including recording
                    // ExitMode, but the finally block still requests the exit.
                    CoreConfigurator.ConfigureConflictHandling(false);
                    DeviceAccessConfigurator.TurnOffDialUpManager();
                    DeviceAccessConfigurator.ConfigureMasterDeviceManager(false, 0);
                    CoreConfigurator.ConfigureBusinessLogic(false);
                    CoreConfigurator.ConfigureWwanManagement(false);

                    // Copying the event to a local keeps a subscriber removed between the null
                    // check and the call from causing a NullReferenceException.
                    Action remoteStopper = this.ExitAction;
                    if(remoteStopper != null) { remoteStopper(); }

                    CoreConfigurator.ConfigureMobileCore(false);
                    this.TriggerShutdownOrSystemShutdown();

                    this.qualaliaStatus.ExitMode = exitMode;
                }
                catch(Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
                finally
                {
                    // Application.Exit is attempted and any exception it throws is logged, so the app
                    // always asks to exit even after a failed shutdown step.
                    bool done = false;
                    while(!done)
                    {
                        try
                        {
                            tracer.WriteTraceLine("Application.Exit ...");
                            this.MisaliaShouldExit = true;
                            Application.Exit();
                            done = true;
                        }
                        catch(Exception e)
                        {
                            tracer.WriteErrorLine(e);
                            done = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With no subscriber, nothing is signalled. A Windows shutdown sends IndirectShutdown and
        /// any other exit sends DirectShutdown. The handler runs on the thread pool, so
        /// DoExitActions does not wait for it.
        /// </summary>
        private void TriggerShutdownOrSystemShutdown()
        {
            Action<OpCode> signalHandler = SignalRemoting;
            if(signalHandler == null) { return; }

            OpCode operation;
            if(this.IsWindowsShutdown) { operation = OpCode.IndirectShutdown; }
            else { operation = OpCode.DirectShutdown; }

            ThreadPool.QueueUserWorkItem(delegate { ShutdownInThreadPool(operation, signalHandler); });
        }

        /// <summary>
        /// Exceptions are swallowed because an unhandled exception on a thread-pool thread would
        /// end the process during shutdown.
        /// </summary>
        private void ShutdownInThreadPool(OpCode opcode, Action<OpCode> handler)
        {
            try { handler(opcode); }
            catch { }
        }
        #endregion
    }
}
