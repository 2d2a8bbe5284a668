/*
 * Runs a polling loop that feeds cell and GPS positions into a Location instance until terminate
 * is set or the service behind QualaliaApi stops. Each pass updates a shared CarrierData from the
 * connection data and, when it asks for evaluation, resolves a position from a three-entry cache
 * or a database lookup. The same pass then reads the GPS position, completes pending enable or
 * disable requests and stores the device state and fix. The carrier data and the cache are static
 * and live only while ProcessCellId runs.
 */
using System;
using System.Collections.Generic;
using Galrotro.Data;
using Galrotro.MisaliaApi.Contracts;

namespace Galrotro.MisaliaApi {
    //
    // Handles thread listening for carrier and cell ID events. 
    //
    internal class CellThread {

        private CellThread() {
        }

        /// <summary>
        /// The argument must be a Location; the cast runs before the try block.
        /// </summary>
        internal static void ProcessCellId(Object obj) {
            Location misaliaLocClass = (Location)obj;

            // initialise thread static variables
            carrierData = new CarrierData();
            // The two lists are parallel: entry i of carrierDataList is the key for entry i of
            // cellPositionDataList.
            carrierDataList = new List<CarrierData>();
            cellPositionDataList = new List<CellPositionData>();

            try {
                Location.Log("CellThread started");
                // terminate is not cleared here, so it must be false before the thread starts or
                // the loop body never runs.
                while (!terminate) {

                    States states = Location.QualaliaApi.ReadStates();

                    // Stops the loop and reports stopped positioning when the service behind
                    // QualaliaApi is no longer started.
                    if (states.QualaliaStarted == false) {
                        // need to restart Qualalia
                        terminate = true;
                        // The break skips the GPS read and the wait, and the finally block then
                        // frees the cache.
                        misaliaLocClass.SignalOnStopPositioning(false);
                        break;
                    }

                    // While the service is starting, the cell position is cleared on every pass
                    // and carrierData is left untouched.
                    if (states.State == Galrotro.Data.State.Starting ||
                        states.State == Galrotro.Data.State.BusyStarting) {
                        // ignore the cell data in these states since the information is not valid
                        misaliaLocClass.SetCellPositionData(null);
                    }
                    else {
                        // GetConnectionData updates carrierData, whose Action the switch below
                        // reads.
                        GetConnectionData(misaliaLocClass);

                        switch (carrierData.Action) {
                            case CarrierDataAction.Evaluate:
                                CellPositionChanged(misaliaLocClass);
                                break;
                            case CarrierDataAction.NoPosition:
                                misaliaLocClass.SetCellPositionData(null);
                                break;
                            // NoChange leaves the position last given to Location in place.
                            case CarrierDataAction.NoChange:
                                break;
                        }
                    }

                    // The GPS read runs on every pass, whatever the cell branch did.
                    Galrotro.Data.GpsPosition gpsPos = Location.QualaliaApi.GetPositionData();
                    if (gpsPos == null) {
                        misaliaLocClass.SetGpsPositionData(null);
                        if (lastGpsPosition != null) {
                            lastGpsPosition = null;
                            Location.Log("CellThread: GetPositionData returns null");
                        }
                    }
                    else {
                        // analyse and handle event
                        if (PositionData.EnabledState == PositionData.EnableState.EnableRequested) {
                            // Both bits can arrive in one event; then both blocks run in order and
                            // the state ends as On.
                            if ((gpsPos.Event & Galrotro.Data.GpsDeviceEvent.OnDeviceEnable) != 0) {
                                misaliaLocClass.SignalOnEnableGps(false);
                                PositionData.EnabledState = PositionData.EnableState.Off;
                            }
                            if ((gpsPos.Event & Galrotro.Data.GpsDeviceEvent.OnPositionAvailable) != 0) {
                                misaliaLocClass.SignalOnEnableGps(true);
                                PositionData.EnabledState = PositionData.EnableState.On;
                            }
                        }
                        // A disable completes only when it was requested and the event carries
                        // OnDeviceDisable.
                        if (PositionData.EnabledState == PositionData.EnableState.DisableRequested &&
                            (gpsPos.Event & Galrotro.Data.GpsDeviceEvent.OnDeviceDisable) != 0) {
                                misaliaLocClass.SignalOnDisableGps();
                                PositionData.EnabledState = PositionData.EnableState.Off;
                        }

                        // save incoming data
                        switch (gpsPos.State) {
                            // A GPS state outside these five cases leaves GpsState at its previous
                            // value.
                            case Galrotro.Data.GpsDeviceState.Disabled:
                                misaliaLocClass.GpsState = Galrotro.MisaliaApi.Contracts.GpsDeviceState.Disabled;
                                break;
                            case Galrotro.Data.GpsDeviceState.Starting:
                                misaliaLocClass.GpsState = Galrotro.MisaliaApi.Contracts.GpsDeviceState.Starting;
                                break;
                            case Galrotro.Data.GpsDeviceState.Operational:
                                misaliaLocClass.GpsState = Galrotro.MisaliaApi.Contracts.GpsDeviceState.Operational;
                                break;
                            case Galrotro.Data.GpsDeviceState.NoData:
                                misaliaLocClass.GpsState = Galrotro.MisaliaApi.Contracts.GpsDeviceState.NoData;
                                break;
                            case Galrotro.Data.GpsDeviceState.Fault:
                                misaliaLocClass.GpsState = Galrotro.MisaliaApi.Contracts.GpsDeviceState.Fault;
                                break;
                        }

                        misaliaLocClass.NumberOfUsers = gpsPos.NumberOfUsers;

                        // A new object on each pass, with Accuracy 1.0 set by its constructor.
                        GpsPositionData data = new GpsPositionData();

                        data.Altitude = gpsPos.Altitude;
                        data.Latitude = gpsPos.Latitude;
                        data.Longitude = gpsPos.Longitude;
                        data.NumberOfSatellites = gpsPos.NumberOfSatellites;

                        misaliaLocClass.SetGpsPositionData(data);
                    }

                    // Waits up to 2000 ms, returning early when CellEventHandle is signalled, so a
                    // set terminate is seen on the next pass.
                    Location.CellEventHandle.WaitOne(2000, false);
                }
            }
            catch (Exception ex) {
                // Any exception ends the loop; the thread logs it and exits through the finally
                // block.
                Location.Log("CellThread: {0}", ex);
            }
            finally {
                // free object instances
                carrierData = null;
                // Nulling the lists means the next ProcessCellId run starts with an empty cache.
                carrierDataList = null;
                cellPositionDataList = null;
                Location.Log("CellThread terminated");
            }
        }

        /// <summary>
        /// If reading fails, carrierData is not touched, so its Action keeps the previous value and
        /// the loop repeats that action on this pass.
        /// </summary>
        private static void GetConnectionData(Location misaliaLocClass) {
            Galrotro.Data.ConnectionData connectionState;

            try {
                connectionState = Location.QualaliaApi.ReadConnectionData();
            }
            catch (Exception e) {
                Location.Log("GetConnectionData: {0}" , e);
                return;
            }

            // Only these five states carry usable carrier data.
            switch (connectionState.ConnectionState) {
                case Galrotro.Data.State.Idle:
                case Galrotro.Data.State.Connected:
                case Galrotro.Data.State.ConnectedIdle:
                case Galrotro.Data.State.ConnectedSuspended:
                case Galrotro.Data.State.Roaming:
                    break;
                default:
                    // just do nothing, when a request is in process
                    carrierData.Set(0, String.Empty, String.Empty);
                    return;
            }

            // a valid connection state is received
            carrierData.Set(connectionState.CarrierID, connectionState.LAC, connectionState.CELL);
        }

        /// <summary>
        /// The cache is checked first; the database lookup runs only on a miss.
        /// </summary>
        private static void CellPositionChanged(Location misaliaLocClass) {
            CellPositionData cellLongLat = GetCachedValue(carrierData);

            if (cellLongLat != null) {
                Location.Log("CellPositionChanged: Position data from cache.");
                misaliaLocClass.SetCellPositionData(cellLongLat);
                return;
            }

            DbError _db_retval = DbError.NO_DATA;
            cellLongLat = new CellPositionData();

            // RequestState reads PerformingRequest for the duration of the lookup, then Ok or
            // Fail.
            misaliaLocClass.RequestState = DataBaseRequestState.PerformingRequest;
            Location.Log("CellPositionChanged: start server access");
            _db_retval = GalrotroCellId.GetLongLatFromVFDatabase(carrierData, ref cellLongLat);
            Location.Log("CellPositionChanged: VF Cell ID returns {0}", _db_retval);

            // A failed lookup is not cached, and with identical data on the next pass the action
            // is NoChange, so the lookup is repeated only after the carrier, LAC or cell changes
            // or the data turns invalid and valid again.
            if (_db_retval != DbError.OK) {
                misaliaLocClass.RequestState = DataBaseRequestState.Fail;
                misaliaLocClass.SetCellPositionData(null);
                return;
            }

            misaliaLocClass.RequestState = DataBaseRequestState.Ok;
            misaliaLocClass.SetCellPositionData(cellLongLat);
            // Only successful lookups are cached, and only after a miss, so a key is never stored
            // twice.
            AddCachedValue(carrierData, cellLongLat);
        }

        /// <summary>
        /// Linear scan using CarrierData.Equals, which matches on carrier ID, LAC and cell ID; the
        /// position at the same index is returned.
        /// </summary>
        private static CellPositionData GetCachedValue(CarrierData carrier) {

            for (int i = 0; i < carrierDataList.Count; i++) {
                if (carrierDataList[i].Equals(carrier)) {
                    return cellPositionDataList[i];
                }
            }

            return null;
        }

        private static void AddCachedValue(CarrierData carrier, CellPositionData cell) {

            // A copy is stored because carrierData is the one instance that later Set calls change
            // in place.
            carrierDataList.Add(new CarrierData(carrier));
            cellPositionDataList.Add(cell);
            // With cacheMax 3, adding a fourth entry removes the oldest from both lists, keeping
            // them aligned.
            if (carrierDataList.Count > cacheMax) {
                carrierDataList.RemoveAt(0);
                cellPositionDataList.RemoveAt(0);
            }
        }

        private static Galrotro.Data.GpsPosition lastGpsPosition = null;
        private static CarrierData carrierData;
        private static List<CarrierData> carrierDataList;
        private static List<CellPositionData> cellPositionDataList;
        private const int cacheMax = 3;
        /// <summary>
        /// Internal, so other classes in the assembly can stop the loop; the loop reads it once per
        /// pass.
        /// </summary>
        internal static bool terminate;
    }
}
