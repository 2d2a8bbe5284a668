/*
 * Keeps a count of the callers that want the GPS device on, and turns the underlying location
 * handler on and off around that count. EnableGps and DisableGps change the counts under gpsLock
 * and call Start or Stop. The handler's Started and Stopped callbacks settle the counts once the
 * device reports back. Device events collect as flags between polls, and GetPositionData hands
 * them out with the latest state and coordinates, then clears them. StartPositioning and
 * StopPositioning are thin wrappers over the enable and disable calls.
 */
using System;

using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.GpsManager
{
    internal class GpsManager : IGpsHandler
    {
        private readonly IL1LocationHandler locationHandler;
        private GpsPosition gpsPosition;
        /// <summary>
        /// Users counted after a confirmed start; zero means the device is off or still starting,
        /// which EnableGps treats as needing a start.
        /// </summary>
        private int numberOfUsers;
        /// <summary>
        /// Flags OR-ed in by every transition since the last GetPositionData call, which reads and
        /// resets them.
        /// </summary>
        private GpsDeviceEvent gpsEvent;
        /// <summary>
        /// Guards the counts, stopPending and gpsEvent, which both the public calls and the handler
        /// callbacks change.
        /// </summary>
        private object gpsLock;
        /// <summary>
        /// Callers that asked for GPS while it was off or stopping, waiting for a Started callback
        /// to move them into numberOfUsers.
        /// </summary>
        private int pendingUsers;
        /// <summary>
        /// Set when DisableGps itself asked for the stop, so the Stopped callback knows
        /// numberOfUsers holds one counted user plus any who enabled during the stop.
        /// </summary>
        private bool stopPending;

        internal GpsManager(IL1LocationHandler locationHandler)
        {
            if (locationHandler == null)
            {
                throw new ArgumentNullException("locationHandler");
            }
            this.locationHandler = locationHandler;
            this.gpsPosition = new GpsPosition();
            this.numberOfUsers = 0;
            this.gpsLock = new object();

            // The counts only move on these two callbacks, so both are wired up before any Start
            // can be requested.
            this.locationHandler.Started += new Action<bool>(locationHandler_Started);
            this.locationHandler.Stopped += new Action<bool>(locationHandler_Stopped);
        }

        private void locationHandler_Started(bool started)
        {
            using (Tracer tracer = new Tracer())
            {
                if (started)
                {
                    lock (gpsLock)
                    {
                        // The first user is counted only here, once the device reports a
                        // successful start, not when EnableGps asks for it; every user that asked
                        // while the start was in progress is counted at once.
                        numberOfUsers += pendingUsers;
                        pendingUsers = 0;
                        gpsEvent |= GpsDeviceEvent.Started;
                        if (numberOfUsers == 0)
                        {
                            // Every user disabled the GPS before the start completed.
                            locationHandler.Stop();
                        }
                    }
                    tracer.WriteTraceLine("GPS enabled. numberOfUsers incremented to " + numberOfUsers + ".");
                }
                else
                {
                    lock (gpsLock)
                    {
                        // On failure the waiting callers are dropped, not retried; numberOfUsers
                        // is left as it was and StartFailed tells the poller.
                        gpsEvent |= GpsDeviceEvent.StartFailed;
                        pendingUsers = 0;
                    }
                    tracer.WriteTraceLine("GPS enable failed.");
                }
            }
        }

        private void locationHandler_Stopped(bool stopped)
        {
            using (Tracer tracer = new Tracer())
            {
                int waitingUsers;
                lock (gpsLock)
                {
                    // A stop always drops every user, whoever asked for it, so the count restarts
                    // from zero on the next start. Users who enabled GPS while a requested stop was
                    // pending wait as pending users, and the device is started again for them.
                    waitingUsers = stopPending ? numberOfUsers - 1 : 0;
                    stopPending = false;
                    numberOfUsers = 0;
                    pendingUsers += Math.Max(waitingUsers, 0);
                    gpsEvent |= GpsDeviceEvent.Stopped;
                }
                tracer.WriteTraceLine("GPS disabled.");
                // Example: two users call DisableGps(false) twice, bringing the count to 1 and
                // stopping; a third EnableGps during the stop finds numberOfUsers 1 and raises it
                // to 2; on Stopped, waitingUsers is 1, pendingUsers becomes 1 and Start is called
                // again.
                if (waitingUsers > 0)
                {
                    try
                    {
                        // A restart error is only traced; the waiting users stay in pendingUsers.
                        this.locationHandler.Start();
                    }
                    catch (Exception ex)
                    {
                        tracer.WriteErrorLine(ex);
                    }
                }
            }
        }

        public void EnableGps()
        {
            using (Tracer tracer = new Tracer())
            {
                bool startPending = false;
                try
                {
                    lock (gpsLock)
                    {
                        // The device is already counted as running, so the caller only joins the
                        // count; Started is flagged again so the poller sees the enable took
                        // effect.
                        if (numberOfUsers != 0)
                        {
                            numberOfUsers++;
                            gpsEvent |= GpsDeviceEvent.Started;
                            tracer.WriteTraceLine("GPS enabled. numberOfUsers incremented to " + numberOfUsers + ".");
                            return;
                        }
                        // Off or mid-start: the caller waits in pendingUsers, and each such caller
                        // issues its own Start request.
                        pendingUsers++;
                        startPending = true;
                    }
                    // Called outside the lock; the count rises later, in locationHandler_Started,
                    // which counts every caller that arrived before that event.
                    locationHandler.Start();
                    startPending = false;
                    tracer.WriteTraceLine("Gps enable started.");
                }
                catch (Exception ex)
                {
                    // Only this caller's pending entry is undone, and only if Start threw; the
                    // floor at zero covers a callback that has already cleared or moved the
                    // pending entries.
                    if (startPending)
                    {
                        lock (gpsLock)
                        {
                            if (pendingUsers > 0)
                            {
                                pendingUsers--;
                            }
                        }
                    }
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        public void DisableGps(bool force)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    lock (gpsLock)
                    {
                        if (numberOfUsers == 0)
                        {
                            if (pendingUsers > 0)
                            {
                                // The start is still in progress; locationHandler_Started stops the
                                // device if no user is left when it completes.
                                pendingUsers = force ? 0 : pendingUsers - 1;
                                tracer.WriteTraceLine("GPS disable. pendingUsers decremented to " + pendingUsers + ".");
                                return;
                            }
                            // Nothing is counted or pending, so the call only flags Stopped for
                            // the poller.
                            gpsEvent |= GpsDeviceEvent.Stopped;
                            tracer.WriteTraceLine("GPS already disabled.");
                            return;
                        }
                        else if (force || numberOfUsers == 1)
                        {
                            numberOfUsers = 1;
                            stopPending = true;
                            this.locationHandler.Stop();
                            tracer.WriteTraceLine("Gps disable started.");
                            return;
                        }
                        else
                        {
                            // Other users remain, so the device stays on.
                            numberOfUsers--;
                            tracer.WriteTraceLine("GPS disable. numberOfUsers decremented to " + numberOfUsers + ".");
                        }
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        public void StartPositioning(bool useGps)
        {
            // With useGps false nothing is started.
            if (useGps)
            {
                EnableGps();
            }
        }

        public void StopPositioning()
        {
            // Releases one user without forcing; if no user is counted or pending, it only flags
            // Stopped.
            DisableGps(false);
        }

        /// <summary>
        /// Returns the one GpsPosition instance held by this manager, updated in place on each
        /// call, so callers receive the same object every time.
        /// </summary>
        public GpsPosition GetPositionData()
        {
            // Events are read and cleared under the lock, so a flag set by a concurrent transition
            // lands either in this result or in the next one.
            lock (gpsLock)
            {
                gpsPosition.Event = gpsEvent;
                gpsEvent = GpsDeviceEvent.None;
            }
            gpsPosition.NumberOfUsers = numberOfUsers;
            gpsPosition.State = ConvertState(locationHandler.State);

            IL1Position position = locationHandler.Position;
            // Without a position the state is reported as None, and the coordinate fields keep
            // whatever values an earlier call left.
            if (position == null)
            {
                gpsPosition.State = GpsDeviceState.None;
            }
            else
            {
                gpsPosition.Latitude = position.Latitude;
                gpsPosition.Longitude = position.Longitude;
                gpsPosition.Altitude = position.Altitude;
                gpsPosition.NumberOfSatellites = position.NumberOfSatellites;
            }

            return gpsPosition;
        }

        /// <summary>
        /// Maps the four known device-access states one to one; any other value becomes None.
        /// </summary>
        private GpsDeviceState ConvertState(L1GpsState deviceAccessState)
        {
            switch (deviceAccessState)
            {
                case L1GpsState.NA: return GpsDeviceState.NotAvailable;
                case L1GpsState.StartingUp: return GpsDeviceState.StartingUp;
                case L1GpsState.ShuttingDown: return GpsDeviceState.ShuttingDown;
                case L1GpsState.Running: return GpsDeviceState.Running;
                default: return GpsDeviceState.None;
            }
        }
    }
}
