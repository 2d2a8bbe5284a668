/*
 * Counts GPS users on top of a location handler: the device starts for the first user and stops
 * when the last one leaves or a disable is forced. Start and stop finish through the handler's
 * Started and Stopped callbacks. Users who ask while a start or restart is in flight are held in
 * pendingUsers, and a successful Started callback moves them into numberOfUsers. Every change is
 * also ORed into gpsEvent, which GetPositionData hands out once and clears, along with the device
 * state and latest position.
 */
using System;
using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Internals.GpsManager
{
    internal class GpsManager:IGpsHandler
    {
        #region Construction and initialization.
        //--------------------------------------------------------------------------------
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

            // Both callbacks change the counts only under gpsLock, as EnableGps and DisableGps do.
            this.locationHandler.Started += locationHandler_Started;
            this.locationHandler.Stopped += locationHandler_Stopped;
        }
        //---------------------------------------------------------------------------------
        private void locationHandler_Started(bool started)
        {
            using (Tracer tracer = new Tracer())
            {
                // On success the pending users become counted users; on failure Error is flagged
                // and the pending users are dropped, so those callers are no longer tracked.
                if (started)
                {
                    lock (gpsLock)
                    {
                        // EnableGps does not change the count. Every user waiting for the start
                        // is counted only here, once the start has succeeded.
                        numberOfUsers += pendingUsers;
                        pendingUsers = 0;
                        gpsEvent |= GpsDeviceEvent.Enabled;
                        // Example: two EnableGps calls before the start completes give
                        // pendingUsers 2; one DisableGps(false) meanwhile leaves 1, and Started
                        // makes numberOfUsers 1.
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
                        gpsEvent |= GpsDeviceEvent.Error;
                        pendingUsers = 0;
                    }

                    tracer.WriteTraceLine("GPS enable failed.");
                }
            }
        }
        //---------------------------------------------------------------------------------
        private void locationHandler_Stopped(bool stopped)
        {
            using (Tracer tracer = new Tracer())
            {
                int waitingUsers;
                lock (gpsLock)
                {
                    // Any stop, forced or not, resets the count to zero. Users who enabled GPS
                    // while a requested stop was pending wait as pending users; GPS is then
                    // started again for them, and Started counts them.
                    waitingUsers = stopPending ? numberOfUsers - 1 : 0;
                    stopPending = false;
                    numberOfUsers = 0;
                    pendingUsers += Math.Max(waitingUsers, 0);
                    gpsEvent |= GpsDeviceEvent.Disabled;
                }

                tracer.WriteTraceLine("GPS disabled.");

                // Start is called outside the lock. If it throws, the error is only traced and the
                // waiting users stay in pendingUsers.
                if (waitingUsers > 0)
                {
                    try
                    {
                        locationHandler.Start();
                    }
                    catch (Exception ex)
                    {
                        tracer.WriteErrorLine(ex);
                    }
                }
            }
        }
        //---------------------------------------------------------------------------------
        #endregion Construction and initialization.

        #region IGpsHandler
        //--------------------------------------------------------------------------------
        public void EnableGps()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    lock (gpsLock)
                    {
                        // With the count still 0, a second EnableGps made before Started arrives
                        // calls Start again; the next successful Started callback counts both users.
                        if (numberOfUsers != 0)
                        {
                            numberOfUsers++;
                            gpsEvent |= GpsDeviceEvent.Enabled;
                            tracer.WriteTraceLine("GPS enabled. numberOfUsers incremented to " + numberOfUsers + ".");
                            return;
                        }
                        // While the count is 0, this user is held as pending until Started
                        // confirms the start.
                        pendingUsers++;
                    }

                    locationHandler.Start();
                    tracer.WriteTraceLine("Gps enable started.");
                }
                catch (Exception ex)
                {
                    // If Start throws, this call's pending user is withdrawn. The check for zero
                    // keeps the count from going negative when a Started callback has already
                    // reset pendingUsers.
                    lock (gpsLock)
                    {
                        if (pendingUsers > 0)
                        {
                            pendingUsers--;
                        }
                    }
                    tracer.WriteErrorLine(ex);
                }
            }
        }
        //--------------------------------------------------------------------------------
        public void DisableGps(bool force)
        {
            // Under the lock: with a count of 0 it withdraws one pending user (or all of them when
            // forced) or just reports Disabled. A forced disable or the last user requests a stop;
            // otherwise one user is removed. Example: with 3 users, DisableGps(false) leaves 2,
            // while DisableGps(true) sets the count to 1 and stopPending, and Stopped then resets
            // it to 0.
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
                            gpsEvent |= GpsDeviceEvent.Disabled;
                            tracer.WriteTraceLine("GPS already disabled.");
                            return;
                        }
                        else if (force || (numberOfUsers == 1))
                        {
                            // The count is pinned to 1 during a requested stop so that EnableGps
                            // increments it instead of starting, and locationHandler_Stopped
                            // subtracts this 1 to find users who arrived meanwhile.
                            numberOfUsers = 1;
                            stopPending = true;
                            locationHandler.Stop();
                            tracer.WriteTraceLine("Gps disable started.");
                            return;
                        }
                        else
                        {
                            numberOfUsers--;
                            tracer.WriteTraceLine("GPS disable. numberOfUsers decremented to " + numberOfUsers + ".");
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }
        //--------------------------------------------------------------------------------
        public void StartPositioning(bool useGps)
        {
            // Only useGps true adds a user; StopPositioning always removes one with a non-forced
            // disable.
            if (useGps)
            {
                EnableGps();
            }
            // else do nothing
        }
        //--------------------------------------------------------------------------------
        public void StopPositioning()
        {
            this.DisableGps(false);
        }
        //--------------------------------------------------------------------------------
        public GpsPosition GetPositionData()
        {
            IL1Position position;
            // Events gathered since the last call are handed out once and cleared under the lock.
            lock (gpsLock)
            {
                gpsPosition.Event = gpsEvent;
                this.gpsEvent = GpsDeviceEvent.None;
            }
            gpsPosition.NumberOfUsers = numberOfUsers;
            gpsPosition.State = ConvertState(locationHandler.State);

            position = locationHandler.Position;
            // With no position, State becomes Unknown and the coordinates from an earlier call
            // stay in the object.
            if (position == null)
            {
                gpsPosition.State = GpsDeviceState.Unknown;
            }
            else
            {
                gpsPosition.Latitude = position.Latitude;
                gpsPosition.Longitude = position.Longitude;
                gpsPosition.Altitude = position.Altitude;
                gpsPosition.NumberOfSatellites = position.NumberOfSatellites;
            }

            // The same GpsPosition instance is returned and overwritten on every call.
            return gpsPosition;
        }
        //--------------------------------------------------------------------------------
        #endregion IGpsHandler

        #region Private helpers.
        //--------------------------------------------------------------------------------
        private GpsDeviceState ConvertState(L1GpsState deviceAccessState)
        {
            // Any handler state not listed maps to Unknown.
            switch (deviceAccessState)
            {
                case L1GpsState.Connected:
                    return GpsDeviceState.Connected;

                case L1GpsState.Off:
                    return GpsDeviceState.Off;

                case L1GpsState.Searching:
                    return GpsDeviceState.Searching;

                case L1GpsState.Sleeping:
                    return GpsDeviceState.Sleeping;

                default:
                    return GpsDeviceState.Unknown;
            }
        }
        //--------------------------------------------------------------------------------
        #endregion Private helpers.

        #region Data.
        //--------------------------------------------------------------------------------
        private readonly IL1LocationHandler locationHandler;

        /// <summary>
        /// Reused for every GetPositionData result.
        /// </summary>
        private GpsPosition gpsPosition;
        /// <summary>
        /// Confirmed users; held at 1 while a requested stop is pending.
        /// </summary>
        private int numberOfUsers;
        /// <summary>
        /// Users waiting for a start to complete; a successful Started callback moves them into
        /// numberOfUsers.
        /// </summary>
        private int pendingUsers;
        /// <summary>
        /// Flags ORed since the last GetPositionData call.
        /// </summary>
        private GpsDeviceEvent gpsEvent;
        /// <summary>
        /// Set by DisableGps when it requests a stop and cleared by the Stopped callback.
        /// </summary>
        private bool stopPending;

        private object gpsLock;
        //--------------------------------------------------------------------------------
        #endregion Data.
    }
}
