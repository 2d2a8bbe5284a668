namespace QUALALIA.ApplicationHost.Impl
{
    using System;
    using System.Threading;
    using System.Windows.Forms;

    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Adapter;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.LogEngine;
    using IGuiAdapter = Galrotro.Gui.Interfaces.Adapter.IGuiAdapter;
    using EventState = Galrotro.Data.EventType;

    /// <summary>
    /// Device state class
    /// </summary>
    internal class DeviceStateChecker
    {
        /// <summary>
        /// Sleep time in ms
        /// </summary>
        private const int WaitSimReadySleepTimeInMs = 1000;
        
        /// <summary>
        /// The GuiAdapter
        /// </summary>
        private readonly IGuiAdapter guiAdapter;

        /// <summary>
        /// The mobile core
        /// </summary>
        private readonly IL2MobileCore mobileCore;

        /// <summary>
        /// The global settings
        /// </summary>
        private readonly IL0GlobalSettings globalSettings;

        /// <summary>
        /// The pin puk logic model
        /// </summary>
        private readonly IPinPukLogicModel pinPukLogic;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStateChecker"/> class.
        /// </summary>
        /// <param name="mobileCore">The mobile core.</param>
        /// <param name="guiAdapter">The GuiAdapter</param>
        /// <param name="globalSettings">The global settings.</param>
        /// <param name="pinPukLogic">The pin puk logic model.</param>
        internal DeviceStateChecker(IL2MobileCore mobileCore, IGuiAdapter guiAdapter, IL0GlobalSettings globalSettings, IPinPukLogicModel pinPukLogic)
        {
            this.mobileCore = mobileCore;
            this.guiAdapter = guiAdapter;
            this.globalSettings = globalSettings;
            this.pinPukLogic = pinPukLogic;
        }

        /// <summary>
        /// Gets a value indicating whether [sim found].
        /// </summary>
        /// <value><c>true</c> if [sim found]; otherwise, <c>false</c>.</value>
        internal bool SimFound { get; private set; }

        /// <summary>
        /// Checks the device asynchronous loop
        /// </summary>
        internal void CheckDeviceLoop()
        {
            using (Tracer myTracer = new Tracer())
            {
                // currentState is the latest state polled. oldTimerState is the last state the
                // countdown was restarted for.
                var currentState = State.UNKNOWN_INITIALISING;
                var oldTimerState = currentState;
                // If the very first read is already a break state, no waiting happens at all.
                var stateIsBreakState = this.CheckDeviceState(out oldTimerState, myTracer);

                if (!stateIsBreakState)
                {
                    // The counter restarts whenever the state changes, so the wait can run longer
                    // than TimeUntilSimIsReady seconds. For example, with a limit of 30 and one
                    // change when i is 10, there are 11 sleeps, then i is reset to 0 and
                    // incremented to 1, giving 29 more sleeps: 40 in total.
                    for (var i = 0; i < this.globalSettings.TimeUntilSimIsReady; i++)
                    {
                        // Pumps the message queue so the UI, including any PIN or PUK dialog,
                        // keeps responding while this thread sleeps.
                        Application.DoEvents();
                        Thread.Sleep(WaitSimReadySleepTimeInMs);
                        // This logs the state from the previous poll, because currentState is only
                        // updated on the next line.
                        myTracer.WriteTraceLine("Loop: " + i + ":" + currentState);
                        stateIsBreakState = this.CheckDeviceState(out currentState, myTracer);
                        if (stateIsBreakState)
                        {
                            break;
                        }

                        if (oldTimerState != currentState)
                        {
                            oldTimerState = currentState;
                            // After the reset, the loop increment sets i to 1, so a restarted
                            // countdown has one step fewer than the first one.
                            i = 0;
                        }
                    }
                }
                else
                {
                    // Copies the state from the first check so the final trace shows it.
                    currentState = oldTimerState;
                }

                myTracer.WriteTraceLine("State=" + currentState + "; simFound=" + this.SimFound);
            }
        }

        /// <summary>
        /// Checks the state of the device
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="myTracer">My tracer.</param>
        /// <returns>True if [ABNORMAL_*_DATA_CARD|UNKNOWN_SIM_FOUND|DEVICE_BLOCKED] otherwise false</returns>
        private bool CheckDeviceState(out State state, Tracer myTracer)
        {
            ConnectionData result = null;
            try
            {
                // Any read failure is logged and rethrown to the caller. The loop has no handling
                // of its own, so it aborts.
                result = this.mobileCore.ReadMobileConnectionData();
            }
            catch (Exception)
            {
                myTracer.WriteErrorLine("FirstRunChecks: Can't read from Device Abstraction Layer");
                throw;
            }

            // result is only reached when the read did not throw. It must not be null here.
            state = result.ConnectionState;

            // Break states end the wait at once. The PIN and PUK flags are not read for them.
            if (this.IsBreakState(state))
            {
                myTracer.WriteTraceLine("BreakState:{0}", state);
                return true;
            }

            EventData eventData = this.mobileCore.ReadEventData();
            // Both flags can be set at once. In that case PUK takes priority when prompting.
            bool pinrequired = (eventData.EventState & EventState.CARD_SIMPIN) != 0;
            bool pukrequired = (eventData.EventState & EventState.CARD_SIMPUK) != 0;

            if (pinrequired || pukrequired)
            {
                // SimFound is set after IsBreakState, because IsBreakState clears it on every
                // call.
                this.SimFound = true;
                myTracer.WriteTraceLine("FirstRun CheckDeviceState PIN required");
                this.FirstRunRequiresSimUnlock(pukrequired);
                // Adds a 2 s pause before the next poll, on top of the loop's own 1 s sleep.
                Thread.Sleep(2000);
                // Reports UNKNOWN_INITIALISING after an unlock prompt. If the previous state was
                // different, the caller sees a change and restarts its countdown.
                state = State.UNKNOWN_INITIALISING;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified state is break state.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns>
        ///   <c>true</c> if the specified state is break state; otherwise, <c>false</c>.
        /// </returns>
        private bool IsBreakState(State state)
        {
            // This resets SimFound on every call, so SimFound always reflects only the most recent
            // check.
            this.SimFound = false;
            bool breakState = false;

            switch (state)
            {
                case State.ABNORMAL_3GSFR_DATA_CARD:
                case State.ABNORMAL_3G_DATA_CARD:
                case State.ABNORMAL_3G_SFR_DATA_CARD:
                case State.ABNORMAL_HS_DATA_CARD:
                case State.ABNORMAL_HS_SFR_DATA_CARD:
                case State.ABNORMAL_SFR_3G_DATA_CARD:
                case State.ABNORMAL_SFR_DATA_CARD:
                    breakState = true;
                    this.SimFound = true;
                    break;

                // These end the wait too, but they leave SimFound false.
                case State.UNKNOWN_SIM_FOUND:
                case State.DEVICE_BLOCKED:
                    breakState = true;
                    break;
            }

            return breakState;
        }

        /// <summary>
        /// Firsts the run requires sim unlock.
        /// </summary>
        /// <param name="pukRequired">True if puk is required otherwise false</param>
        private void FirstRunRequiresSimUnlock(bool pukRequired)
        {
            // The main form is hidden before the modal PIN or PUK entry, and the tray icon is
            // shown after it returns.
            this.guiAdapter.MainForm.Visible = false;
            if (pukRequired)
            {
                this.pinPukLogic.EnterPuk();
            }
            else
            {
                this.pinPukLogic.EnterPin();
            }

            this.guiAdapter.NotificationIcon.Visible = true;
        }
    }
}
