using System;
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;
using System.Threading;
using System.Diagnostics;

namespace Galrotro.Jalnetia.Mbnsdk
{
/// <summary>
/// Wraps the static NmeaThread state; only one reader thread exists for all instances, so a second
/// Start replaces the thread of any earlier instance.
/// </summary>
internal class JalnetiaLocation : IJalnetiaLocation
{   private static Thread nmeaThread;

    private Thread ownThread;

    private Action<IJalnetiaRequestResult> startResult;

    /// <summary>
    /// Initializes a new instance of the JalnetiaLocation.
    /// </summary>
    public JalnetiaLocation(List<string> ports) {
        // The port list is static, so every new instance overwrites the ports used by the next
        // Start of any instance.
        NmeaThread.NmeaPorts = ports;
    }   //JalnetiaLocation()

    /// <summary>
    /// Finalizes the JalnetiaLocation and stops the NMEA thread started by this instance.
    /// </summary>
    ~JalnetiaLocation() {
        // Synchronous stop from the finalizer may block the finalizer thread for up to the 5
        // second join in StopIntern.
        if (nmeaThread != null && nmeaThread == ownThread) StopIntern(true);
    }   //~JalnetiaLocation()

    #region OnStart event
    /// <summary>
    /// Raised after Start has been called, asynchronously, with the state
    /// you passed to Start method, both in case of successful Start
    /// or in case of any error.
    /// </summary>
    public void Start(object state) {
        if (state == null) throw new ArgumentNullException("state");
    
        JalnetiaRequestResult result = new JalnetiaRequestResult(state, JalnetiaError.None);
        // With no ports no thread is started, but OnStart is still raised, with
        // OperationNotSupportedByDevice instead of an exception.
        if (NmeaThread.NmeaPorts == null || NmeaThread.NmeaPorts.Count == 0) {
            result.Error = JalnetiaError.OperationNotSupportedByDevice;
            DelegateHandler.AsyncInvoke(startResult, result);
            return;
        }

        JalnetiaLogger.Log(TraceLevel.Verbose, "NMEA Start");
        if (nmeaThread != null) {
            JalnetiaLogger.Log(TraceLevel.Info, "NMEA Start: the predecessor thread may be still alive.");
            // The old thread is joined before terminate is reset below; resetting it first would
            // leave the old thread running alongside the new one.
            StopIntern(true);
        }

        // Must be cleared before the new thread starts, otherwise its read loop exits at once.
        NmeaThread.terminate = false;
        nmeaThread = new Thread(NmeaThread.ProcessMneaData);
        ownThread = nmeaThread;
        // Background so a thread that is never stopped does not keep the process alive.
        nmeaThread.IsBackground = true;
        nmeaThread.Name = "NMEA";
        // The instance is passed so the thread can raise this instance's state and position
        // events.
        nmeaThread.Start(this);

        result.Error = JalnetiaError.None;
        DelegateHandler.AsyncInvoke(startResult, result);
        JalnetiaLogger.Log(TraceLevel.Verbose, "NMEA Start end: OK");
    }   //Start()

    /// <summary>
    /// Fires when IJalnetiaLocation.Start has finished.
    /// </summary>
    public event Action<IJalnetiaRequestResult> OnStart {
        // Lock-free subscribe: Combine builds a new delegate and CompareExchange installs it only
        // if no other thread changed the field meanwhile; otherwise it retries with the newer
        // value.
        add {
            Action<IJalnetiaRequestResult> newHandler;
            Action<IJalnetiaRequestResult> original = startResult;
            do {
                newHandler = original;
                Action<IJalnetiaRequestResult> wanted = (Action<IJalnetiaRequestResult>)System.Delegate.Combine(newHandler, value);
                original = Interlocked.CompareExchange(ref startResult, wanted, newHandler);
            } while (original != newHandler);
        }   //add

        // Same compare-and-retry loop as add, using Remove.
        remove {
            Action<IJalnetiaRequestResult> newHandler;
            Action<IJalnetiaRequestResult> original = startResult;
            do {
                newHandler = original;
                Action<IJalnetiaRequestResult> wanted = (Action<IJalnetiaRequestResult>)System.Delegate.Remove(newHandler, value);
                original = Interlocked.CompareExchange(ref startResult, wanted, newHandler);
            } while (original != newHandler);
        }   //remove
    }   //OnStart
    #endregion

    private Action<IJalnetiaRequestResult> stopResult;

    /// <summary>
    /// Synchron Stop
    /// </summary>
    public void Stop() {
        // Despite the name, this only signals the thread to end and does not wait for it.
        StopIntern(false);
    }   //Stop()


    /// <summary>
    /// Asynchron Stop
    /// </summary>
    /// <param name="state">user defined state</param>
    public void Stop(object state) {
        if (state == null) throw new ArgumentNullException("state");

        // OnStop is raised even when no thread was running.
        StopIntern(false);

        JalnetiaRequestResult result = new JalnetiaRequestResult(state, JalnetiaError.None);
        result.Error = JalnetiaError.None;
        DelegateHandler.AsyncInvoke(stopResult, result);
    }   //Stop()


    #region OnStop event
    /// <summary>
    /// Raised after Stop has been called, in all cases, asynchronously,
    /// with the state you passed to Stop method.
    /// This delegate might receive fake notifications if Start and Stop
    /// methods are not balanced.
    /// </summary>
    public event Action<IJalnetiaRequestResult> OnStop {
        add {
            Action<IJalnetiaRequestResult> newHandler;
            Action<IJalnetiaRequestResult> original = stopResult;
            do {
                newHandler = original;
                Action<IJalnetiaRequestResult> wanted = (Action<IJalnetiaRequestResult>)System.Delegate.Combine(newHandler, value);
                original = Interlocked.CompareExchange(ref stopResult, wanted, newHandler);
            } while (original != newHandler);
        }

        remove {
            Action<IJalnetiaRequestResult> newHandler;
            Action<IJalnetiaRequestResult> original = stopResult;
            do {
                newHandler = original;
                Action<IJalnetiaRequestResult> wanted = (Action<IJalnetiaRequestResult>)System.Delegate.Remove(newHandler, value);
                original = Interlocked.CompareExchange(ref stopResult, wanted, newHandler);
            } while (original != newHandler);
        }
    }   //OnStop
    #endregion

    /// <summary>
    /// Internal Stop
    /// </summary>
    /// <param name="synchron">true=wait for thread end, false=just indicate thread end</param>
    /// <returns>true if Synchron mode and thread end in time, false=Synchron mode and thread end not in time</returns>
    internal bool StopIntern(bool synchron) {

        bool succeed = true;
        JalnetiaLogger.Log(TraceLevel.Verbose, "NMEA StopIntern synchron={0}, nmeaThread={1}",
            synchron, nmeaThread != null);

        // No thread was started or it was already cleared; counts as success.
        if (nmeaThread == null) return succeed;

        if (nmeaThread.IsAlive) {
            // The reader checks this flag between lines, so it can take up to one read timeout,
            // 2000 ms, to notice.
            NmeaThread.terminate = true;

            if (synchron) {
                try {
                    // 5000 ms leaves room for the 2000 ms read timeout plus the 500 ms sleep in
                    // readGPGGA.
                    nmeaThread.Join(5000);
                    //thread should be stopped
                    if (nmeaThread.IsAlive) {
                        succeed = false;
                        JalnetiaLogger.Log(TraceLevel.Warning,
                            "AtC StopIntern synchron: thread did not stop in time.");
                        // Last resort after the join timed out; the thread's finally block still
                        // closes the port and sets OnNotResponding.
                        nmeaThread.Abort();
                    }
                } catch (ThreadStateException) {
                    JalnetiaLogger.Log(TraceLevel.Info,
                        "AtC StopIntern synchron. Thread probably already stopped");
                } catch (Exception e) {
                    JalnetiaLogger.Log(TraceLevel.Error, 
                        "AtC StopIntern synchron: {0}",
                         e);                    
                } finally {
                    // In the asynchronous path the field is not cleared here, so the next Start or
                    // synchronous stop joins the old thread.
                    nmeaThread = null;
                }
            }
        } else {
            // The thread already ended by itself; drop the reference so the next Start does not
            // try to stop it.
            nmeaThread = null;
        }
        JalnetiaLogger.Log(TraceLevel.Verbose,
            "NMEA StopIntern end, returns {0}", succeed);
        return succeed;
    }   //StopIntern()

    #region OnPositionChange
    private JalnetiaActionWithTicks<IJalnetiaPosition> positionChange;

    /// <summary>
    /// Notify the position change
    /// </summary>
    internal void ThrowOnPositionChange(IJalnetiaPosition pos) {
        // The tick count is taken here, on the reader thread, not when the handler runs.
        DelegateHandler.AsyncInvoke(positionChange, pos, JalnetiaTickCount.TickCount);
    }   //ThrowOnPositionChange()

    /// <summary>
    /// Event on position update
    /// </summary>
    public event JalnetiaActionWithTicks<IJalnetiaPosition> OnPositionChange {
        add {
            JalnetiaActionWithTicks<IJalnetiaPosition> newHandler;
            JalnetiaActionWithTicks<IJalnetiaPosition> original = positionChange;
            do {
                newHandler = original;
                JalnetiaActionWithTicks<IJalnetiaPosition> wanted =
                    (JalnetiaActionWithTicks<IJalnetiaPosition>)System.Delegate.Combine(newHandler, value);
                original = Interlocked.CompareExchange(ref positionChange, wanted, newHandler);
            } while (original != newHandler);
        }   //add

        remove {
            JalnetiaActionWithTicks<IJalnetiaPosition> newHandler;
            JalnetiaActionWithTicks<IJalnetiaPosition> original = positionChange;
            do {
                newHandler = original;
                JalnetiaActionWithTicks<IJalnetiaPosition> wanted =
                    (JalnetiaActionWithTicks<IJalnetiaPosition>)System.Delegate.Remove(newHandler, value);
                original = Interlocked.CompareExchange(ref positionChange, wanted, newHandler);
            } while (original != newHandler);
        }   //remove
    }   //OnPositionChange
    #endregion OnPositionChange

    #region IJalnetiaLocation.Position
    /// <summary>
    /// Returns the current GPS position as sent by the device.
    /// </summary>
    public IJalnetiaPosition Position {
        get {
            //synchronize data exchange
            lock (NmeaThread.CurrentPosition) {
                // The live object is returned, not a copy, so callers reading its fields later may
                // see newer values.
                return NmeaThread.CurrentPosition;
            }
        }
    }   //Position

    #endregion IJalnetiaLocation.Position

    #region IJalnetiaLocation.SetUpdateDifference
    private Action<IJalnetiaRequestResult> updateDif;

    /// <summary>
    /// Set minimum difference in exponent of distance in meters to notify the change of
    /// position. So e.g. if the parameter is set to 0,5 then updates will be made
    /// for distances larger than 3 meters like 3.1623, because 10^0.5
    /// = 3.1623. If the parameter is not set then the default value 0,5
    /// is used. For the standard parameter you get an update notifications for
    /// changes of location resulting in distances larger than aprox.
    /// 3 meters.
    /// </summary>
    public void SetUpdateDifference(double difference, object state) {
        // Zero is allowed and makes every processed fix with a valid position qualify as a change.
        if (difference < 0) throw new ArgumentException("difference");
        if (state == null) throw new ArgumentNullException("state");

        // Taken under the position lock so the value cannot change in the middle of one change
        // check on the reader thread.
        lock (NmeaThread.CurrentPosition) {
            NmeaThread.UpdateDifference = difference;
        }

        JalnetiaRequestResult result = new JalnetiaRequestResult(state, JalnetiaError.None);
        result.Error = JalnetiaError.None;
        DelegateHandler.AsyncInvoke(updateDif, result);
    }   //SetUpdateDifference()

    public event Action<IJalnetiaRequestResult> OnSetUpdateDifference {
        add {
            Action<IJalnetiaRequestResult> newHandler;
            Action<IJalnetiaRequestResult> original = updateDif;
            do {
                newHandler = original;
                Action<IJalnetiaRequestResult> wanted = (Action<IJalnetiaRequestResult>)System.Delegate.Combine(newHandler, value);
                original = Interlocked.CompareExchange(ref updateDif, wanted, newHandler);
            } while (original != newHandler);
        }

        remove {
            Action<IJalnetiaRequestResult> newHandler;
            Action<IJalnetiaRequestResult> original = updateDif;
            do {
                newHandler = original;
                Action<IJalnetiaRequestResult> wanted = (Action<IJalnetiaRequestResult>)System.Delegate.Remove(newHandler, value);
                original = Interlocked.CompareExchange(ref updateDif, wanted, newHandler);
            } while (original != newHandler);
        }
    }   //OnSetUpdateDifference
    #endregion IJalnetiaLocation.SetUpdateDifference

    #region IJalnetiaLocation.UpdateDifference
    /// <summary>
    /// Returns the minimum difference in exponent of distance in meters
    /// for notifications of change of position.
    /// </summary>
    public double UpdateDifference {
        get {
            // Read without the lock; a double read is not guaranteed atomic on 32-bit runtimes.
            return NmeaThread.UpdateDifference;
        }
    }   //UpdateDifference
    #endregion IJalnetiaLocation.UpdateDifference

    #region IJalnetiaLocation.State
    /// <summary>
    /// Indicates the GPS state.
    /// Fires in a notifying event handler when the GPS fix value is
    /// changed otherwise returns the calssic state.
    /// </summary>
    public JalnetiaGpsState State {
        get {
            //synchronize data exchange
            lock (NmeaThread.CurrentPosition) {
                // Fix is OnNotResponding after the reader thread ended and OnNoFix right after it started,
                // before any record.
                return NmeaThread.CurrentPosition.Fix;
            }
        }
    }   //State

#endregion IJalnetiaLocation.State

    #region OnStateChange
    private Action<JalnetiaGpsState> stateChange;

    /// <summary>
    /// Notify the state change
    /// </summary>
    internal void ThrowOnStateChange(JalnetiaGpsState fix) {
        DelegateHandler.AsyncInvoke(stateChange, fix);
    }   //ThrowOnStateChange()


    public event Action<JalnetiaGpsState> OnStateChange {
        add {
            Action<JalnetiaGpsState> newHandler;
            Action<JalnetiaGpsState> original = stateChange;
            do {
                newHandler = original;
                Action<JalnetiaGpsState> wanted = (Action<JalnetiaGpsState>)System.Delegate.Combine(newHandler, value);
                original = Interlocked.CompareExchange(ref stateChange, wanted, newHandler);
            } while (original != newHandler);
        }

        remove {
            Action<JalnetiaGpsState> newHandler;
            Action<JalnetiaGpsState> original = stateChange;
            do {
                newHandler = original;
                Action<JalnetiaGpsState> wanted = (Action<JalnetiaGpsState>)System.Delegate.Remove(newHandler, value);
                original = Interlocked.CompareExchange(ref stateChange, wanted, newHandler);
            } while (original != newHandler);
        }
    }
    #endregion OnStateChange

}   //class JalnetiaLocation
}   //namespace
