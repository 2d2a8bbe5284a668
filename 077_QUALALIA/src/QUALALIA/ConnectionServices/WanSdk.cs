/*
 * Keeps one shared controller over an MWan modem object, built against the current user's registry
 * area, and drives it through the states Stopped, Initializing, Running, Stopping, Resetting and
 * ResetPaused. Start, shut-down and reset requests change the state at once and ask the modem to
 * open or close. The modem's Initializing and Closed events then finish the change in SdkStarted,
 * SdkStopped or SdkStoppedForRestart. Each of these handlers first checks that the state still
 * matches its own request, so a late event from a replaced request is ignored. The Starting,
 * Started, Stopping and Stopped events report each change to subscribers with a null sender.
 */
using Microsoft.Win32;
using System;
using System.Runtime.CompilerServices;
using Galrotro.LogEngine;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

namespace QUALALIA.ConnectionServices
{
    internal class WanSdk
    {      
        /// <summary>
        /// The single instance handed out by GetWanSdk. Dispose clears it, so the next GetWanSdk
        /// call builds a fresh one.
        /// </summary>
        private static WanSdk wanSdk;    
        private bool disposed;
        /// <summary>
        /// The current state; each entry point branches on it before it touches the modem.
        /// </summary>
        private SdkState state;        
        private MWan wan;
        /// <summary>
        /// Callback stored by Reset and run once the modem has closed. Its result decides whether
        /// the modem reopens or the reset pauses.
        /// </summary>
        private ResetCallback resetHook;

        internal event EventHandler<CsEventArgs> Starting;
        internal event EventHandler<CsEventArgs> Started;
        internal event EventHandler<CsEventArgs> Stopping;
        internal event EventHandler<CsEventArgs> Stopped;

        private static Galrotro.LogEngine.Logger LG
        {
            get { return ObraTo.logger; }
        }

        #region Constructor
        private WanSdk()
        {
            // First argument, in the machine context the key is HKEY_LOCAL_MACHINE. In this case it is mentioned directly CurrentUser as these keys need to be written in the user profile
            this.wan = new MWan(Registry.CurrentUser, "Galrotro", "WwanSdk");
            wan.GetSdkVersion();

            this.disposed = false;
            // A new instance starts Stopped, so the first StartUp goes straight to opening the
            // modem.
            this.state = SdkState.Stopped;
        }
        #endregion Constructor

        #region Public Methods        
        internal static WanSdk GetWanSdk()
        {
            // The check and the creation happen under one lock, so concurrent first calls share a
            // single instance.
            lock(typeof(WanSdk))
            {
                if (wanSdk == null)
                {
                    wanSdk = new WanSdk();
                }                
                return wanSdk;
            }
        }        

        /// <summary>
        /// Only the explicit path, with disposing true, does any work. Disposed is set only after
        /// the whole sequence succeeds, so a repeat call returns at once. If any step throws, the
        /// error is logged, disposed stays false and a later call runs the sequence again.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if(!disposing)
                return;

            using(Tracer tracer = new Tracer(disposing))
            {
                try
                {
                    // ShutDown returns at once when the state is already Stopping or Stopped;
                    // otherwise it moves to Stopping and asks the modem to close.
                    ShutDown();

                    // A Closed event still pending cannot arrive once the modem is disposed, so
                    // the stop is completed here.
                    if (state == SdkState.Stopping)
                        SdkStopped(null, null);

                    if(wan != null)
                        wan.Dispose(); 
                    wan = null;

                    // Clearing the static field lets GetWanSdk create a new controller afterwards.
                    wanSdk = null;                    
                    GC.KeepAlive(this);
                    disposed = true;
                }
                catch(Exception e)
                {
                    LG.Log(System.Diagnostics.TraceLevel.Error, e.Message);
                }
            }
        }

        internal void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Public Methods

        #region Public Accessors
        internal SdkState State
        {
            get { return state; }            
        }

        internal MWan Wan
        {
            get { return wan; }
        }
        #endregion Public Accessors

        #region Event Triggers
        private void OnStarting()
        {
            using (Tracer tracer = new Tracer())
            {
                if (this.Starting != null)
                {                 
                    tracer.WriteTraceLine("Raising WanSdk.Starting event....");
                    Starting(null, new CsEventArgs());
                }                
            }
        }

        private void OnStarted()
        {
            using (Tracer tracer = new Tracer())
            {
                if (this.Started != null)
                {                 
                    tracer.WriteTraceLine("Raising WanSdk.Started event....");
                    Started(null, new CsEventArgs());
                }                
            }
        }

        private void OnStopping()
        {
            using (Tracer tracer = new Tracer())
            {
                if (this.Stopping != null)
                {                    
                    tracer.WriteTraceLine("Raising WanSdk.Stopping event....");
                    Stopping(null, new CsEventArgs());
                }                
            }
        }

        private void OnStopped()
        {
            using (Tracer tracer = new Tracer())
            {
                if (this.Stopped != null)
                {   
                    tracer.WriteTraceLine("Raising WanSdk.Stopped event....");
                    Stopped(null, new CsEventArgs());
                }
            }            
        }
        #endregion Event Triggers
        
        #region WAN Fast Start/Stop
        /// <summary>
        /// Unsubscribes every completion handler, so a pending Initializing or Closed event from an
        /// abandoned request cannot finish the new one. Removing a handler that is not subscribed
        /// has no effect.
        /// </summary>
        private void RemoveStatusListeners()
        {
            wan.Initializing -= new EventHandler<WanEventArgs>(SdkStarted);
            wan.Closed -= new EventHandler<WanEventArgs>(SdkStopped);
            wan.Closed -= new EventHandler<WanEventArgs>(SdkStoppedForRestart);
        }

        /// <summary>
        /// Ignored while the modem is already starting or running. From ResetPaused it resumes the
        /// paused reset with no hook, which reopens the modem. Otherwise Started is raised later,
        /// only when the modem raises Initializing.
        /// </summary>
        internal void StartUp()
        {
            using (Tracer tracer = new Tracer())
            {
                if (state == SdkState.Initializing || state == SdkState.Running)
                {
                    return;
                }

                if (state == SdkState.ResetPaused)
                {
                    Reset();
                    return;
                }

                if (state == SdkState.Resetting || state == SdkState.Stopping)
                {
                    // Drops the Closed handler of the interrupted stop or reset, so that handler
                    // cannot later mark the controller Stopped or reopen the modem.
                    RemoveStatusListeners();
                }

                // Subscribed before Open, so an Initializing event raised during Open is not
                // missed.
                wan.Initializing += new EventHandler<WanEventArgs>(SdkStarted);
                state = SdkState.Initializing;
                this.OnStarting();
                this.wan.StartDeviceMonitor();
                this.wan.Open();
            }
        }

        private void SdkStarted(object sender, WanEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                if (state != SdkState.Initializing)
                {
                    return;
                }                

                // One-shot handler: it is unsubscribed here so later Initializing events from the
                // modem do not raise Started again.
                wan.Initializing -= new EventHandler<WanEventArgs>(SdkStarted);
                state = SdkState.Running;
                this.OnStarted();
            }      
        }

        /// <summary>
        /// In ResetPaused the modem is already closed, so the state passes straight through
        /// Stopping to Stopped, both events are raised and Close is not called. From other states,
        /// Stopped is raised later by SdkStopped when the modem reports Closed. Exceptions are
        /// logged and rethrown.
        /// </summary>
        internal void ShutDown()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    if (state == SdkState.Stopping || state == SdkState.Stopped)
                    {
                        return;
                    }

                    if (state == SdkState.Initializing || state == SdkState.Resetting)
                    {
                        RemoveStatusListeners();
                    }

                    if (state == SdkState.ResetPaused) 
                    {
                        state = SdkState.Stopping;
                        this.OnStopping();                        
                        state = SdkState.Stopped;
                        this.OnStopped();
                    }
                    else
                    {                    
                        state = SdkState.Stopping;
                        this.OnStopping();  
                        // Attached before Close, so a Closed event raised inside Close still
                        // completes the stop.
                        wan.Closed += new EventHandler<WanEventArgs>(SdkStopped);
                        wan.Close();
                    }
                }
                catch (Exception e)
                {
                    LG.Log(System.Diagnostics.TraceLevel.Error, e.ToString());
                    throw;
                }
            }
        }

        private void SdkStopped(object sender, WanEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                if (state != SdkState.Stopping)
                {
                    return;
                }                

                wan.Closed -= new EventHandler<WanEventArgs>(SdkStopped);
                state = SdkState.Stopped;

                // The device monitor started in StartUp is stopped here, after the close has
                // completed.
                this.wan.StopDeviceMonitor();

                this.OnStopped();
            }            
        }
         
        #endregion WAN Fast Start/Stop

        #region SDK Reset       
        internal delegate bool ResetCallback(MWan wan);        

        internal void Reset()
        {
            Reset(null);
        }

        internal void Reset(ResetCallback resetHook)
        {
            Reset(resetHook, false);
        }

        /// <summary>
        /// Ignored while a reset is already running. With directly true it closes the modem and
        /// restarts at once, without waiting for Closed; otherwise the restart runs from the Closed
        /// event. From ResetPaused the modem is already closed, so the restart step runs
        /// immediately with the new hook. Example: Reset(hook) from Running sets Resetting and
        /// calls Close, and when Closed arrives the hook decides whether the modem reopens.
        /// </summary>
        internal void Reset(ResetCallback resetHook, Boolean directly)
        {
            using (Tracer tracer = new Tracer())
            {                
                if (state == SdkState.Resetting)
                {
                    return;
                }

                if (state == SdkState.Initializing || state == SdkState.Stopping)
                {
                    RemoveStatusListeners();
                }
               
                // Replaces any earlier hook, including one that paused a previous reset.
                this.resetHook = resetHook;
                
                if (state == SdkState.ResetPaused)
                {
                    state = SdkState.Resetting;
                    SdkStoppedForRestart(null, null);
                }
                else
                {                   
                    state = SdkState.Resetting;
                    if (directly)
                    {
                        wan.Close();
                        SdkStoppedForRestart(null, null);
                    }
                    else
                    {                        
                        wan.Closed += new EventHandler<WanEventArgs>(SdkStoppedForRestart);
                        wan.Close();
                    }  
                }
            }            
        }

        /// <summary>
        /// Runs the stored hook with the modem. A true result, or no hook at all, reopens the
        /// modem. A false result leaves the state ResetPaused, from which StartUp, Reset or
        /// ShutDown continue.
        /// </summary>
        private void SdkStoppedForRestart(object sender, WanEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                if (state != SdkState.Resetting)
                {                    
                    return;
                }
                wan.Closed -= new EventHandler<WanEventArgs>(SdkStoppedForRestart);                

                bool restartNow = true;
                if (resetHook != null)
                {
                    restartNow = (bool)resetHook.DynamicInvoke(wan);
                }

                if (!restartNow)
                {
                    state = SdkState.ResetPaused;
                    return;
                }

                // The state goes straight to Running before Open, without passing through
                // Initializing and without raising Starting or Started.
                state = SdkState.Running;
                wan.Open();
            }            
        }
        #endregion SDK Reset
    }
}
