/*
 * Runs one background NMEA reader thread shared by every LocationHandler instance, and exposes the
 * current position, fix state and update difference behind a lock. Start asks the master device
 * manager for composite devices and keeps the port names of COM-port children whose description
 * mentions NMEA or GPS. It then stops any earlier thread synchronously and starts
 * NmeaThread.ProcessMneaData with this instance as its argument. The thread, the device manager
 * and the ownership marker live in fields that Start, Stop, StopIntern and the finalizer all
 * consult. Stopping sets NmeaThread.terminate, and only a synchronous stop waits, for up to five
 * seconds, before clearing the shared reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;


namespace Galrotro.DeviceAccess.Internals.LocationHandler
{

    #region LocationHandler
    internal class LocationHandler : IL1LocationHandler
    {

        #region Members

        #region Public

        /// <summary>
        /// Stores the manager in a static field, so the most recently constructed instance decides
        /// which device manager every instance's Start will query.
        /// </summary>
        internal LocationHandler(IL1MasterDeviceManager mdm)
        {
            LocationHandler.masterDeviceManager = mdm;
        }

        /// <summary>
        /// Finalizer signals the shared thread to stop only if this instance started it, without
        /// waiting for it.
        /// </summary>
        ~LocationHandler()
        {
            if (LocationHandler.nmeaThread != null && LocationHandler.nmeaThread == this.ownNmeaThread)
            {
                StopIntern(false);
            }
        }

        #endregion

        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// Reads the current position while holding the lock on the CurrentPosition object itself,
        /// the same lock that State and SetUpdateDifference take.
        /// </summary>
        public IL1Position Position
        {
            get
            {
                bool lockTaken = false;
                IL1Position result;
                object lockObject = null;
                try
                {
                    // The entered object is kept in lockObject so Exit releases exactly the object
                    // that was locked, even if NmeaThread.CurrentPosition refers to a different
                    // object by the time finally runs.
                    Monitor.Enter(lockObject = NmeaThread.CurrentPosition, ref lockTaken);
                    result = NmeaThread.CurrentPosition;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(lockObject);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the fix of the current position under the same lock as Position.
        /// </summary>
        public L1GpsState State
        {
            get
            {
                bool lockTaken = false;
                L1GpsState result;
                object lockObject = null;
                try
                {
                    Monitor.Enter(lockObject = NmeaThread.CurrentPosition, ref lockTaken);
                    result = NmeaThread.CurrentPosition.Fix;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(lockObject);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Read without taking the CurrentPosition lock, unlike the setter path.
        /// </summary>
        public double UpdateDifference
        {
            get
            {
                return NmeaThread.UpdateDifference;
            }
        }

        /// <summary>
        /// Zero is accepted; only negative values throw, with the value in the message, before any
        /// lock is taken.
        /// </summary>
        public void SetUpdateDifference(double value)
        {
            if (value < 0.0)
            {
                throw new ArgumentException("value=" + value.ToString());
            }
            bool lockTaken = false;
            object lockObject = null;
            try
            {
                Monitor.Enter(lockObject = NmeaThread.CurrentPosition, ref lockTaken);
                NmeaThread.UpdateDifference = value;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
            // Always raised with true once the value is stored; handlers never see false from
            // this method.
            this.FireUpdateDifferenceSet(true);
        }

        #endregion

        #endregion

        #region IL1LocationHandler

        #region Events

        public event Action<bool> Started;

        /// <summary>
        /// Handler exceptions are swallowed so a failing subscriber cannot break Start or Stop;
        /// because the event is a multicast delegate, a throwing handler also skips the subscribers
        /// after it. The other Fire methods follow the same pattern.
        /// </summary>
        private void FireStarted(bool result)
        {
            try
            {
                if (this.Started != null)
                {
                    this.Started(result);
                }
            }
            catch (Exception)
            {
            }
        }

        public event Action<bool> Stopped;

        private void FireStopped(bool result)
        {
            try
            {
                if (this.Stopped != null)
                {
                    this.Stopped(result);
                }
            }
            catch (Exception)
            {
            }
        }

        public event Action<bool> UpdateDifferenceSet;

        private void FireUpdateDifferenceSet(bool result)
        {
            try
            {
                if (this.UpdateDifferenceSet != null)
                {
                    this.UpdateDifferenceSet(result);
                }
            }
            catch (Exception)
            {
            }
        }

        public event Action<IL1Position> PositionChanged;

        /// <summary>
        /// Internal, like FireStateChanged, so other code in the assembly can raise it; this class
        /// itself never calls either.
        /// </summary>
        internal void FirePositionChanged(IL1Position result)
        {
            try
            {
                if (this.PositionChanged != null)
                {
                    this.PositionChanged(result);
                }
            }
            catch (Exception)
            {
            }
        }

        public event Action<L1GpsState> StateChanged;

        internal void FireStateChanged(L1GpsState result)
        {
            try
            {
                if (this.StateChanged != null)
                {
                    this.StateChanged(result);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// An exception thrown before Started(true) is logged and swallowed without raising Started
        /// at all.
        /// </summary>
        public void Start()
        {
            using (new Tracer())
            {
                try
                {
                    // Port names reach NmeaThread through a static field before the thread starts;
                    // GetMneaPorts gives null on failure and an empty list when nothing matches.
                    NmeaThread.NmeaPorts = LocationHandler.GetMneaPorts();
                    // Without a port, Started(false) is raised and no thread is started.
                    if (NmeaThread.NmeaPorts == null || NmeaThread.NmeaPorts.Count == 0)
                    {
                        DeviceAccessLogger.LogMessage(TraceLevel.Warning, "Start: no NMEA port found");
                        this.FireStarted(false);
                        return;
                    }
                    // A previous thread, whether started by another instance or left running by an
                    // asynchronous Stop, is stopped synchronously, waiting up to 5000 ms.
                    if (LocationHandler.nmeaThread != null)
                    {
                        DeviceAccessLogger.LogMessage(TraceLevel.Info, "Start: the predecessor thread may be still alive.");
                        StopIntern(true);
                    }
                    // Cleared only after the old thread has been stopped, since StopIntern sets
                    // this same static flag to ask a thread to end.
                    NmeaThread.terminate = false;
                    LocationHandler.nmeaThread = new Thread(NmeaThread.ProcessMneaData);
                    // Records that this instance owns the running thread, which is what the
                    // finalizer checks before signalling it.
                    this.ownNmeaThread = LocationHandler.nmeaThread;
                    // A background thread does not keep the process alive on exit.
                    LocationHandler.nmeaThread.IsBackground = true;
                    LocationHandler.nmeaThread.Name = "NMEA";
                    LocationHandler.nmeaThread.Start(this);
                    this.FireStarted(true);
                    DeviceAccessLogger.LogMessage(TraceLevel.Verbose, "Start end: OK");
                }
                catch (Exception e)
                {
                    DeviceAccessLogger.LogException(e);
                }
            }
        }

        /// <summary>
        /// Requests termination without waiting and then always raises Stopped(true), even if no
        /// thread was running or it is still alive.
        /// </summary>
        public void Stop()
        {
            StopIntern(false);
            this.FireStopped(true);
        }

        #endregion

        #endregion

        #region Internals

        /// <summary>
        /// Walks every composite device and collects the port names of COM-port children whose
        /// upper-cased description contains NMEA or GPS; for example, the description 'Serial gps
        /// port' matches. A false result from GetCompositeDevices yields an empty list, and any
        /// exception, such as a null Description, yields null after logging.
        /// </summary>
        private static List<string> GetMneaPorts()
        {
            List<string> result;
            try
            {
                result = new List<string>();
                List<IL1CompositeDevice> compositeDevices = new List<IL1CompositeDevice>();
                List<IL1DeviceInterface> deviceInterfaces = new List<IL1DeviceInterface>();
                if (LocationHandler.masterDeviceManager.GetCompositeDevices(compositeDevices))
                {
                    foreach (IL1CompositeDevice compositeDevice in compositeDevices)
                    {
                        // With CompositeDevice, GetChildren clears the list first, so reusing one
                        // list does not carry children over from the previous device.
                        compositeDevice.GetChildren(deviceInterfaces);
                        foreach (IL1DeviceInterface deviceInterface in deviceInterfaces)
                        {
                            IL1ComPort comPort = deviceInterface as IL1ComPort;
                            if (comPort != null)
                            {
                                string desc = comPort.Description.ToUpperInvariant();
                                if (desc.Contains("NMEA") || desc.Contains("GPS"))
                                {
                                    result.Add(comPort.PortName);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DeviceAccessLogger.LogException(ex);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Returns false only when a synchronous stop timed out; otherwise true, including when
        /// there was no thread.
        /// </summary>
        internal bool StopIntern(bool synchron)
        {
            bool result = true;
            DeviceAccessLogger.LogMessage(TraceLevel.Verbose, "StopIntern synchron={0}, nmeaThread={1}", new object[]
			{
				synchron,
				LocationHandler.nmeaThread != null
			});
            if (LocationHandler.nmeaThread == null)
            {
                return true;
            }
            // For a live thread the static terminate flag is set; without synchron the reference
            // stays set, so a later Start will stop that thread synchronously.
            if (LocationHandler.nmeaThread.IsAlive)
            {
                NmeaThread.terminate = true;
                if (synchron)
                {
                    try
                    {
                        // Waits at most 5000 ms; if the thread is still alive afterwards it is
                        // aborted and the method reports false.
                        LocationHandler.nmeaThread.Join(5000);
                        if (LocationHandler.nmeaThread.IsAlive)
                        {
                            result = false;
                            DeviceAccessLogger.LogMessage(TraceLevel.Warning, "StopIntern synchron: thread did not stop in time.");
                            LocationHandler.nmeaThread.Abort();
                        }
                    }
                    catch (ThreadStateException)
                    {
                        DeviceAccessLogger.LogMessage(TraceLevel.Info, "StopIntern synchron. Thread probably already stopped");
                    }
                    catch (Exception e)
                    {
                        DeviceAccessLogger.LogException(e);
                    }
                    finally
                    {
                        // Cleared whatever the outcome of the join, so the shared slot is free for
                        // the next Start.
                        LocationHandler.nmeaThread = null;
                    }
                }
            }
            else
            {
                // A thread that has already finished is simply forgotten.
                LocationHandler.nmeaThread = null;
            }
            DeviceAccessLogger.LogMessage(TraceLevel.Verbose, "StopIntern end, returns {0}", new object[]
			{
				result
			});
            return result;
        }

        #endregion

        #region Traps

        /// <summary>
        /// One NMEA thread shared by all instances of the class.
        /// </summary>
        private static Thread nmeaThread;

        /// <summary>
        /// The thread this instance started, compared with nmeaThread to decide whether the
        /// finalizer may signal it.
        /// </summary>
        private Thread ownNmeaThread;

        private static IL1MasterDeviceManager masterDeviceManager;

        #endregion
    }
    #endregion

}
