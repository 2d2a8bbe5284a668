/*
 * Keeps one process-wide MWan modem wrapper and drives it through a state machine of Stopped,
 * Initializing, Running, Stopping, Resetting and ResetPaused. StartUp, ShutDown and Reset set the
 * new state, attach a handler to the modem's Initializing or Closed event and then open or close
 * the modem. The private handlers SdkStarted, SdkStopped and SdkStoppedForRestart act only while
 * the state is still the one their request set, and then detach themselves. Starting, Started,
 * Stopping and Stopped are raised around these changes. Callers get the instance from GetWanSdk
 * and release the modem with Dispose.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using Galrotro.LogEngine;
using Galrotro.DeviceAccess.Contracts;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

namespace Galrotro.DeviceAccess.Obridex
{
    internal class WanSdk
    {
        /// <summary>
        /// Reads the shared logger on each access rather than caching it.
        /// </summary>
        private static Logger LG { get{ return ObraTo.logger; } }
        /// <summary>
        /// Called after the modem has closed during a reset; returning false leaves the modem
        /// closed in ResetPaused instead of reopening it.
        /// </summary>
        internal delegate bool ResetCallback(MWan wan);
        /// <summary>
        /// Cleared by Dispose, so the next GetWanSdk call builds a new instance with a new modem.
        /// </summary>
        private static WanSdk wanSdk;
        private bool disposed;
        /// <summary>
        /// Every handler checks this before acting, so a late or repeated modem event that no
        /// longer matches the current request is ignored.
        /// </summary>
        private SdkState state;
        private MWan wan;
        /// <summary>
        /// Overwritten by every Reset call, including with null, and read once when the modem
        /// reports it has closed.
        /// </summary>
        private WanSdk.ResetCallback resetHook;

        private WanSdk()
        {
            wan = new MWan(Registry.CurrentUser, "Galrotro", "WwanSdk");
            wan.GetSdkVersion();
            this.disposed = false;
            // Starting in Stopped sends the first StartUp down the full open path.
            this.state = SdkState.Stopped;
        }

        internal static WanSdk GetWanSdk()
        {
            // Locking on the type object makes creation one at a time, so callers arriving
            // together at first use share one instance.
            lock (typeof(WanSdk))
            {
                if (wanSdk == null)
                {
                    wanSdk = new WanSdk();
                }
                return wanSdk;
            }
        }

        private void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }
            // Called with false, it returns without touching the modem; only the explicit path
            // shuts down and releases it.
            if (!disposing)
            {
                return;
            }
            Tracer t = new Tracer(disposing);
            try
            {
                this.ShutDown();
                // A Closed event still pending cannot arrive once the modem is disposed, so the
                // stop is completed here.
                if (this.state == SdkState.Stopping)
                {
                    SdkStopped(null, null);
                }
                if (wan != null)
                {
                    wan.Dispose();
                }
                wan = null;
                // Clearing the static field lets GetWanSdk create a fresh instance after this one
                // is gone.
                wanSdk = null;
                GC.KeepAlive(this);
                // Set only after every step succeeds; if one throws, the catch logs it and
                // disposed stays false, so a later Dispose tries again.
                this.disposed = true;
            }
            catch (Exception ex)
            {
                // The exception, including one rethrown by ShutDown, is logged and not passed to
                // the caller.
                LG.Log(TraceLevel.Error, ex.Message);
            }
            finally
            {
                t.Dispose();
            }
        }

        internal void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal SdkState State
        {
            get {
                return this.state;
            }
        }

        internal MWan Wan
        {
            get {
                return this.wan;
            }
        }

        #region SDK (Start/Stop) Event Handlers

        /// <summary>
        /// Each event is raised synchronously on the thread that caused the change, with a null
        /// sender and new arguments.
        /// </summary>
        internal event EventHandler<TickCountEventArgs> Starting;
        internal event EventHandler<TickCountEventArgs> Started;
        internal event EventHandler<TickCountEventArgs> Stopping;
        internal event EventHandler<TickCountEventArgs> Stopped;

        private void OnStarting()
        {
            using (Tracer t = new Tracer())
            {
                if (Starting != null)
                {
                    t.WriteTraceLine("Raising WanSdk.Starting event....");
                    Starting(null, new TickCountEventArgs());
                }
            }
        }

        private void OnStarted()
        {
            using (Tracer t = new Tracer())
            {
                if (Started != null)
                {
                    t.WriteTraceLine("Raising WanSdk.Started event....");
                    Started(null, new TickCountEventArgs());
                }
            }
        }

        private void OnStopping()
        {
            using (Tracer t = new Tracer())
            {
                if (Stopping != null)
                {
                    t.WriteTraceLine("Raising WanSdk.Stopping event....");
                    Stopping(null, new TickCountEventArgs());
                }
            }
        }

        private void OnStopped()
        {
            using (Tracer t = new Tracer())
            {
                if (Stopped != null)
                {
                    t.WriteTraceLine("Raising WanSdk.Stopped event....");
                    Stopped(null, new TickCountEventArgs());
                }
            }
        }

        #endregion

        /// <summary>
        /// Delegates made from the same method and target compare equal, so these new instances
        /// detach the ones added earlier; this stops a handler from an interrupted change from
        /// firing later.
        /// </summary>
        private void RemoveStatusListeners()
        {
            wan.Initializing -= new EventHandler<WanEventArgs>(this.SdkStarted);
            wan.Closed -= new EventHandler<WanEventArgs>(this.SdkStopped);
            wan.Closed -= new EventHandler<WanEventArgs>(this.SdkStoppedForRestart);
        }

        internal void StartUp()
        {
            using (Tracer t = new Tracer("SdkState=" + this.state))
            {
                // Already starting or running, so repeated calls do not open the modem again.
                if (this.state == SdkState.Initializing || this.state == SdkState.Running)
                {
                    return;
                }
                // A paused reset is resumed instead: Reset() passes a null hook,
                // SdkStoppedForRestart then sees r as true, sets Running and reopens the modem.
                if (this.state == SdkState.ResetPaused)
                {
                    this.Reset();
                    return;
                }
                // Interrupting a reset or stop: the pending Closed handlers are detached so the
                // later Closed event cannot move the state.
                if (this.state == SdkState.Resetting || this.state == SdkState.Stopping)
                {
                    RemoveStatusListeners();
                }
                // Attached before Open so an Initializing event raised during Open is not missed.
                wan.Initializing += new EventHandler<WanEventArgs>(this.SdkStarted);
                this.state = SdkState.Initializing;
                OnStarting();
                wan.StartDeviceMonitor();
                WanSdkFeatures features = new WanSdkFeatures();
                // Joined by plain concatenation, so ProcessLogDirectory must already end with a
                // separator.
                features.VendorLoggingPath = DirectoryHandler.ProcessLogDirectory + "NDISAPI.log";
                wan.Open(features);
            }
        }

        private void SdkStarted(object sender, WanEventArgs e)
        {
            using (Tracer t = new Tracer())
            {
                // Ignores the event if ShutDown or Reset interrupted the startup.
                if (this.state != SdkState.Initializing)
                {
                    return;
                }
                wan.Initializing -= new EventHandler<WanEventArgs>(this.SdkStarted);
                this.state = SdkState.Running;
                OnStarted();
            }
        }

        internal void ShutDown()
        {
            using (Tracer t = new Tracer("SdkState=" + this.state))
            {
                try
                {
                    // Already stopping or stopped, so the call does nothing.
                    if (this.state == SdkState.Stopping || this.state == SdkState.Stopped)
                    {
                        return;
                    }
                    if (this.state == SdkState.Initializing || this.state == SdkState.Resetting)
                    {
                        RemoveStatusListeners();
                    }
                    // In ResetPaused the modem is already closed, so the stop completes at once,
                    // raising both events without calling Close.
                    if (this.state == SdkState.ResetPaused)
                    {
                        this.state = SdkState.Stopping;
                        OnStopping();
                        this.state = SdkState.Stopped;
                        OnStopped();
                    }
                    else
                    {
                        this.state = SdkState.Stopping;
                        OnStopping();
                        // Attached before Close so a Closed event raised during Close is still
                        // handled.
                        wan.Closed += new EventHandler<WanEventArgs>(this.SdkStopped);
                        wan.Close();
                    }
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e.ToString());
                    // Rethrown after logging so the caller sees the failure.
                    throw;
                }
            }
        }

        private void SdkStopped(object sender, WanEventArgs e)
        {
            using (Tracer t = new Tracer("SdkState=" + this.state))
            {
                if (this.state != SdkState.Stopping)
                {
                    return;
                }
                wan.Closed -= new EventHandler<WanEventArgs>(this.SdkStopped);
                this.state = SdkState.Stopped;
                // The device monitor started by StartUp is stopped only here, once the close is
                // confirmed.
                wan.StopDeviceMonitor();
                OnStopped();
            }
        }

        internal void Reset()
        {
            this.Reset(null);
        }

        internal void Reset(WanSdk.ResetCallback resetHook)
        {
            this.Reset(resetHook, false);
        }

        /// <summary>
        /// With directly set, the modem is closed and the restart goes on at once instead of
        /// waiting for the Closed event.
        /// </summary>
        internal void Reset(WanSdk.ResetCallback resetHook, bool directly)
        {
            using (Tracer t = new Tracer("SdkState=" + this.state))
            {
                // A reset already in progress keeps its first hook; this call and its hook are
                // dropped.
                if (this.state == SdkState.Resetting)
                {
                    return;
                }
                if (this.state == SdkState.Initializing || this.state == SdkState.Stopping)
                {
                    RemoveStatusListeners();
                }
                this.resetHook = resetHook;
                if (this.state == SdkState.ResetPaused)
                {
                    this.state = SdkState.Resetting;
                    // The modem is already closed, so the restart step runs at once.
                    SdkStoppedForRestart(null, null);
                }
                else
                {
                    this.state = SdkState.Resetting;
                    if (directly)
                    {
                        wan.Close();
                        // State is Resetting, so the handler passes its check when called here.
                        SdkStoppedForRestart(null, null);
                    }
                    else
                    {
                        wan.Closed += new EventHandler<WanEventArgs>(this.SdkStoppedForRestart);
                        wan.Close();
                    }
                }
            }
        }

        private void SdkStoppedForRestart(object sender, WanEventArgs e)
        {
            using (Tracer t = new Tracer("SdkState=" + this.state))
            {
                if (this.state != SdkState.Resetting)
                {
                    return;
                }
                wan.Closed -= new EventHandler<WanEventArgs>(this.SdkStoppedForRestart);
                bool r = true;
                if (this.resetHook != null)
                {
                    r = (bool)this.resetHook(wan);
                }
                if (r == false)
                {
                    // Stays closed until StartUp, Reset or ShutDown is called.
                    this.state = SdkState.ResetPaused;
                }
                else
                {
                    // The state is set before Open and no Initializing handler is attached, so
                    // Started is not raised on reopen; Open is also called without the logging
                    // features StartUp passes.
                    this.state = SdkState.Running;
                    wan.Open();
                }
            }
        }
    }
}
