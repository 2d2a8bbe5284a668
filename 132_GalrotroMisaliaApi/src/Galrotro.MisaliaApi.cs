/*
 * Keeps one process-wide positioning object that holds a GPS fix and a cell fix. It exposes one of
 * them depending on the GPS device state and raises events when that position or a state value
 * changes. A caller gets the instance from GetPositioningApi with a key whose hash must match. It
 * then calls StartPositioning, which attaches to MISALIA through VMCAPI, starts a background cell
 * thread that is handed this instance, and can also request GPS. New fixes arrive through
 * SetGpsPositionData and SetCellPositionData under a shared lock, and each stored change is
 * compared with the last signalled position before OnPosition fires. The VMCAPI connection, the
 * thread and the GPS enable state are static and shared by the whole process, and StopPositioning
 * releases them in the order GPS, thread, connection.
 */
using System;
using Galrotro.MisaliaApi.Contracts;
using QUALALIA;
using Galrotro.Data;
using GpsDeviceState = Galrotro.MisaliaApi.Contracts.GpsDeviceState;
using System.Threading;
using System.IO;

namespace Galrotro.MisaliaApi
{
    /// <summary>
    /// The private constructor means instances come only from GetPositioningApi. Fixes, user count
    /// and request state are per instance; the connection, the cell thread and the log prefix are
    /// static.
    /// </summary>
    internal class Location : ILocation, IMisaliaApi
    {
        private const bool logAll = false;
        /// <summary>
        /// The cell response parser uses this as its fallback radius: 700 * 1.2 rounds to an
        /// accuracy of 840 when the reply has no radius or a radius of 0.
        /// </summary>
        internal const double RadiusSizeUrban = 700;
        internal const double RadiusSizeRural = 7500;

        private static readonly object singletonLock = new object();
        /// <summary>
        /// Guards gpsPosition, cellPosition and lastPosition. The fix setters hold it while calling
        /// CheckAndSignalPositionChange, which reads Position and takes the same lock again on the
        /// same thread, which C# locks allow. OnPosition handlers therefore run with this lock
        /// held.
        /// </summary>
        private static readonly object positionLock = new object();

        private static Location singleton;

        private static Thread cellThread;

        private static string application;
        private static VMCAPI qualaliaApi;
        private CellPositionData cellPosition;
        private GpsPositionData gpsPosition;
        /// <summary>
        /// The last value passed to OnPosition. CheckAndSignalPositionChange compares against it,
        /// so an event fires only when the exposed position really differs.
        /// </summary>
        private IPositionData lastPosition;
        /// <summary>
        /// Chooses what Position returns: the GPS fix only while this is Ok, and the cell fix
        /// otherwise.
        /// </summary>
        private GpsDeviceState gpsState;
        private int numberOfUsers;
        private DataBaseRequestState dataBaseRequestState;

        /// <summary>
        /// gpsState is assigned after Init, so a new instance starts at NotFound whatever Init's
        /// Ok-to-Warning step did.
        /// </summary>
        private Location()
        {
            Init();
            gpsState = GpsDeviceState.NotFound;
        }

        /// <summary>
        /// The finalizer stops positioning so the worker thread and the MISALIA connection are released
        /// even without an explicit stop.
        /// </summary>
        ~Location()
        {
            StopPositioning();
        }

        /// <summary>
        /// The first call whose key validates creates the singleton. While none exists, a failing
        /// key yields null. Once one exists, any later key gets the same instance without a check.
        /// Keys shorter than 56 characters make Substring inside DecryptAndValidate throw out of
        /// this method.
        /// </summary>
        internal static Location GetPositioningApi(string key)
        {
            lock (singletonLock)
            {
                if ((singleton == null) && DecryptAndValidate(key))
                {
                    // The first 8 characters of the key become the prefix Log puts before every
                    // message.
                    application = key.Substring(0, 8);
                    singleton = new Location();
                }
                return singleton;
            }
        }
        
        /// <summary>
        /// May return null when no fix of the chosen kind is set yet, for example in Warning state
        /// before the first cell fix.
        /// </summary>
        public IPositionData Position
        {
            get
            {
                lock (positionLock)
                {
                    if (gpsState == GpsDeviceState.Ok)
                    {
                        return gpsPosition;
                    }
                    else
                    {
                        return cellPosition;
                    }
                }
            }
        }

        /// <summary>
        /// Stores data only when it differs from the current GPS fix: both null is no change, one
        /// null is a change, and otherwise Equals decides. A stored GPS fix reaches OnPosition only
        /// while gpsState is Ok, since otherwise Position still returns the cell fix and the change
        /// check finds nothing new.
        /// </summary>
        internal void SetGpsPositionData(GpsPositionData data)
        {
            lock (positionLock)
            {
                bool newGpsData;
                if ((data == null) && (gpsPosition == null))
                {
                    newGpsData = false;
                }
                else if ((data == null) || (gpsPosition == null))
                {
                    newGpsData = true;
                }
                else
                {
                    newGpsData = !gpsPosition.Equals(data);
                }
                if (newGpsData)
                {
                    gpsPosition = data;
                    // The character only tags the log line: G here, C from the cell setter, D from
                    // a GPS disable.
                    CheckAndSignalPositionChange('G');
                }
            }
        }

        /// <summary>
        /// Uses the same change rule as SetGpsPositionData, applied to the cell fix. A cell change
        /// is signalled only while gpsState is not Ok.
        /// </summary>
        internal void SetCellPositionData(CellPositionData data)
        {
            lock (positionLock)
            {
                bool newCellData;

                if ((data == null) && (cellPosition == null))
                {
                    newCellData = false;
                }
                else if ((data == null) || (cellPosition == null))
                {
                    newCellData = true;
                }
                else
                {
                    newCellData = !cellPosition.Equals(data);
                }
                if (newCellData)
                {
                    cellPosition = data;
                    CheckAndSignalPositionChange('C');
                }
            }
        }

        /// <summary>
        /// Compares the exposed position with lastPosition field by field (Accuracy, Latitude,
        /// Longitude and Type) rather than by Equals. Switching from the cell fix to a GPS fix with
        /// the same four values raises no event. Going from a position to null counts as a change,
        /// and OnPosition gets null.
        /// </summary>
        private void CheckAndSignalPositionChange(char trigger)
        {
            IPositionData newPosition = Position;
            if (((newPosition == null) && (lastPosition == null)) ||
                ((newPosition != null) && (lastPosition != null) &&
                (newPosition.Accuracy == lastPosition.Accuracy) &&
                (newPosition.Latitude == lastPosition.Latitude) &&
                (newPosition.Longitude == lastPosition.Longitude) &&
                (newPosition.Type == lastPosition.Type)))
            {
                // unchanged
                return; 
            }

            // G when the exposed object is a GpsPositionData, C for any other type, - for null;
            // used only in the log.
            string debugType = (newPosition == null) ? "-" : ((newPosition.GetType() == typeof(GpsPositionData)) ? "G" : "C");

            Log("CheckAndSignalPositionChange: {0}{1} Signal position data.", trigger.ToString(), debugType);
            
            lastPosition = newPosition;
            SignalOnPosition(newPosition);
        }

        /// <summary>
        /// A new value raises OnGpsState but does not recheck Position. A switch between GPS and
        /// cell fix therefore reaches OnPosition only on the next fix update or GPS disable.
        /// </summary>
        public GpsDeviceState GpsState
        {
            get { return gpsState; }
            internal set 
            {
                if (gpsState != value)
                {
                    gpsState = value;
                    SignalOnGpsState();
                }
            }
        }
        /// <summary>
        /// Publicly settable. OnNumberOfUsers fires only on a real change, and Init resets the
        /// field to 0 without an event.
        /// </summary>
        public int NumberOfUsers
        {
            get { return numberOfUsers; }
            set 
            {
                if (numberOfUsers != value)
                {
                    numberOfUsers = value;
                    SignalOnNumberOfUsers();
                }
            }
        }
        /// <summary>
        /// Same rule as NumberOfUsers, with Init resetting the field to NotRequested without an
        /// event.
        /// </summary>
        public DataBaseRequestState RequestState
        {
            get { return dataBaseRequestState; }
            internal set 
            {
                if (dataBaseRequestState != value)
                {
                    dataBaseRequestState = value;
                    SignalOnRequestState();
                }
            }
        }

        /// <summary>
        /// Throws when StartPositioning has not attached to MISALIA, so GPS calls made before a start
        /// fail loudly.
        /// </summary>
        internal static VMCAPI QualaliaApi
        {
            get
            {
                if (qualaliaApi == null)
                {
                    throw new Exception("Positioning was not successful started.");
                }
                return qualaliaApi;
            }
        }

        /// <summary>
        /// Exposes the auto-reset handle that StopPositioning sets while stopping the cell thread.
        /// </summary>
        internal static EventWaitHandle CellEventHandle
        {
            get { return cellEventHandle; }
        }

        /// <summary>
        /// Reports its outcome only through OnStartPositioning. An existing VMCAPI connection is
        /// reused without rechecking that MISALIA runs. Any exception, including one from
        /// EnableGps, runs StopPositioning and reports false.
        /// </summary>
        public void StartPositioning(bool useGps)
        {
            Log("StartPositioning({0})", useGps.ToString());
            try
            {
                // Clears fixes, user count and request state left from an earlier run before the
                // new thread starts.
                Init();
                if (qualaliaApi == null)
                {
                    qualaliaApi = new VMCAPI();
                    qualaliaApi.Logging = false; // we log manually
                    Log("StartPositioning: attached to MISALIA");
                    // Without a running MISALIA there is nothing to query, so the connection is
                    // dropped and the start is reported as failed.
                    if (!QualaliaApi.ReadStates().QualaliaStarted)
                    {
                        Log("StartPositioning: MISALIA not started");
                        qualaliaApi.Dispose();
                        qualaliaApi = null;
                        SignalOnStartPositioning(false);
                        return;
                    }
                }

                // Clears the stop flag that StopPositioning sets, before the new thread starts.
                CellThread.terminate = false;
                cellThread = new Thread(new ParameterizedThreadStart(CellThread.ProcessCellId));
                // A background thread does not keep the process alive once the foreground threads
                // end.
                cellThread.IsBackground = true;
                cellThread.Name = "CellPos";
                // The thread receives this instance as its start parameter.
                cellThread.Start(this);

                Log("StartPositioning: CellThread created");

                if (useGps)
                {
                    EnableGps();
                }
                SignalOnStartPositioning(true);
            }
            catch (Exception)
            {
                StopPositioning();
                SignalOnStartPositioning(false);
            }
        }

        /// <summary>
        /// Stops in a fixed order: GPS disable while the connection still exists, then the cell
        /// thread, then the connection, then Init. OnStopPositioning always reports true. The
        /// finalizer and a failed start also call this, where any of these parts may already be
        /// gone.
        /// </summary>
        public void StopPositioning()
        {
            Log("StopPositioning()");
            // Runs before qualaliaApi is disposed because DisableGps goes through QualaliaApi; if no
            // connection exists, it only throws when GPS is still marked on or requested.
            DisableGps(false);

            if (cellThread != null)
            {
                if (cellThread.IsAlive)
                {
                    Log("StopPositioning: stop CellThread");
                    CellThread.terminate = true;
                    // Releases one thread waiting on CellEventHandle so it can see the terminate
                    // flag.
                    cellEventHandle.Set();
                    try
                    {
                        // Waits up to 5000 ms; only a thread still alive after that is aborted.
                        cellThread.Join(5000);
                        if (cellThread.IsAlive)
                        {
                            Log("StopPositioning: CellThread did not stop in time.");
                            cellThread.Abort();
                        }
                    }
                    catch (ThreadStateException)
                    {
                        Log("StopPositioning: CellThread probably already stopped.");
                    }
                    catch (Exception ex)
                    {
                        Log("StopPositioning: {0}", ex);
                    }
                }
                cellThread = null;
            }

            if (qualaliaApi != null)
            {
                qualaliaApi.Dispose();
                qualaliaApi = null;
            }

            // Resets happen without events here, and a GPS state of Ok drops to Warning.
            Init();
            SignalOnStopPositioning(true);
        }

        /// <summary>
        /// The result comes back later through OnEnableGps, directly here unless the request went
        /// to MISALIA.
        /// </summary>
        public void EnableGps()
        {
            Log("EnableGps()");
            // Off asks MISALIA and leaves the state at EnableRequested. On reports true at once.
            // EnableRequested or DisableRequested reports false. In the Off case, QualaliaApi
            // throws when positioning has not been started.
            if (PositionData.EnabledState == PositionData.EnableState.Off)
            {
                PositionData.EnabledState = PositionData.EnableState.EnableRequested;
                QualaliaApi.EnableGps();
            }
            else if (PositionData.EnabledState == PositionData.EnableState.On)
            {
                // already enabled
                SignalOnEnableGps(true);
            }
            else
            {
                // it was no allowed to enable GPS
                SignalOnEnableGps(false);
            }
        }

        public void DisableGps(bool force)
        {
            Log("DisableGps()");
            // Without force, the request is sent only from On or EnableRequested, and Off or
            // DisableRequested do nothing, so stopping with GPS never enabled needs no connection.
            // With force, MISALIA is asked whatever the state.
            if (force || ((PositionData.EnabledState != PositionData.EnableState.Off) && (PositionData.EnabledState != PositionData.EnableState.DisableRequested)))
            {
                PositionData.EnabledState = PositionData.EnableState.DisableRequested;
                QualaliaApi.DisableGps(force);
            }
        }
        
        public event Action<IPositionData> OnPosition;
        /// <summary>
        /// Each Signal method swallows handler exceptions so a failing subscriber cannot break the
        /// caller. With several subscribers, those after the one that throws are not called for
        /// that event.
        /// </summary>
        private void SignalOnPosition(IPositionData data)
        {
            try
            {
                if (OnPosition != null)
                {
                    OnPosition(data);
                }
            }
            catch (Exception)
            {
            }
        }

        public event Action<GpsDeviceState> OnGpsState;
        private void SignalOnGpsState()
        {
            try
            {
                if (OnGpsState != null)
                {
                    OnGpsState(gpsState);
                }
            }
            catch (Exception)
            {
            }
        }

        public event Action<bool> OnStartPositioning;
        private void SignalOnStartPositioning(bool started)
        {
            try
            {
                if (OnStartPositioning != null)
                {
                    OnStartPositioning(started);
                }
            }
            catch (Exception)
            {
            }
        }
        
        public event Action<bool> OnStopPositioning;
        internal void SignalOnStopPositioning(bool stopped)
        {
            try
            {
                if (OnStopPositioning != null)
                {
                    OnStopPositioning(stopped);
                }
            }
            catch (Exception)
            {
            }
        }

        public event Action<bool> OnEnableGps;
        internal void SignalOnEnableGps(bool started)
        {
            try
            {
                if (OnEnableGps != null)
                {
                    OnEnableGps(started);
                }
            }
            catch (Exception)
            {
            }
        }
        
        public event Action<bool> OnDisableGps;
        /// <summary>
        /// Raises OnDisableGps with true, then writes gpsState directly, which raises no
        /// OnGpsState. It then rechecks the exposed position so OnPosition can report the fallback
        /// to the cell fix. Unlike the fix setters, this runs without positionLock.
        /// </summary>
        internal void SignalOnDisableGps()
        {
            try
            {
                if (OnDisableGps != null)
                {
                    OnDisableGps(true);
                }

                gpsState = GpsDeviceState.NotFound;
                CheckAndSignalPositionChange('D');
            }
            catch (Exception)
            {
            }
        }

        public event Action<int> OnNumberOfUsers;
        private void SignalOnNumberOfUsers()
        {
            try
            {
                if (OnNumberOfUsers != null)
                {
                    OnNumberOfUsers(numberOfUsers);
                }
            }
            catch (Exception)
            {
            }
        }

        public event Action<DataBaseRequestState> OnRequestState;
        private void SignalOnRequestState()
        {
            try
            {
                if (OnRequestState != null)
                {
                    OnRequestState(dataBaseRequestState);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Quiet until a MISALIA connection exists, so messages logged before start or after stop are
        /// dropped.
        /// </summary>
        internal static void Log(string msg)
        {
            if (qualaliaApi != null)
            {
                qualaliaApi.WriteServerLog(application + ": " + msg);
            }
        }

        /// <summary>
        /// A format error, such as {2} with only two arguments, is caught and the raw pattern is
        /// logged behind a marker instead.
        /// </summary>
        internal static void Log(string msg, params object[] args)
        {
            try
            {
                Log(string.Format(msg, args));
            }
            catch
            {
                Log("* invalid format *:"+msg);
            }
        }

        #region Private methods

        /// <summary>
        /// Per-run reset without events. Ok becomes Warning because gpsPosition has just been
        /// cleared, so Position returns the cell fix, which stays null until the next update.
        /// </summary>
        private void Init()
        {
            cellPosition = null;
            gpsPosition = null;
            lastPosition = null;
            numberOfUsers = 0;
            dataBaseRequestState = DataBaseRequestState.NotRequested;
            if (gpsState == GpsDeviceState.Ok)
            {
                gpsState = GpsDeviceState.Warning;
            }
        }

        /// <summary>
        /// Auto-reset: each Set releases one waiting thread and the handle returns to unsignalled.
        /// </summary>
        private static volatile EventWaitHandle cellEventHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

        /// <summary>
        /// MobileConnectId is a app private unique id and the same on all apps and all mbls on a phone.
        /// </summary>
        private static string mobileConnectId;
        /// <summary>
        /// Reads the first line of a file under the common application data folder and keeps its
        /// first 36 characters. A missing file, an empty file or a line shorter than 36 characters
        /// throws, and the 36-character default is used instead. Either result stays in the static
        /// field, so later calls skip the file.
        /// </summary>
        internal static string MobileConnectId()
        {
            if (mobileConnectId == null)
            {
                try
                {
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Galrotro\MobileConnectId.txt";
                    StreamReader s = File.OpenText(path);
                    string uniqueId = s.ReadLine();
                    s.Close();
                    mobileConnectId = uniqueId.Substring(0, 36);
                }
                catch (Exception ex)
                { 
                    Log("MobileConnectId: using default {0}", ex);
                    mobileConnectId = "UNIDENTIFIEDUNIDENTIFIEDUNIDENTIFIED";
                }
            }
            return mobileConnectId;
        }

        /// <summary>
        /// Splits the key into 8 characters of prefix, 16 of suffix, and 32 of lowercase hex
        /// starting at index 24; anything past index 56 is ignored. It validates only if the MD5 of
        /// the ASCII text prefix + MobileConnectId + suffix + a fixed word equals those 32
        /// characters exactly, and the prefix equals a fixed literal. A key made for one connect id
        /// therefore fails under another.
        /// </summary>
        private static bool DecryptAndValidate(string key)
        {
            string prefix = key.Substring(0, 8);
            string suffix = key.Substring(8, 16);
            System.Text.ASCIIEncoding encoder = new System.Text.ASCIIEncoding();
            System.Security.Cryptography.MD5CryptoServiceProvider md5Api = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] hash = md5Api.ComputeHash(encoder.GetBytes(prefix + MobileConnectId() + suffix + "Galrotro"));

            bool result = ((Byte2Hex(hash).Equals(key.Substring(24, 32))) && (prefix.Equals("MyLocati")));
            return result;
        }

        /// <summary>
        /// Writes each byte as two lowercase hex digits: 0x0A becomes 0a, and a 16-byte MD5 hash
        /// becomes 32 characters. The comparison in DecryptAndValidate is case-sensitive.
        /// </summary>
        private static string Byte2Hex(byte[] bin)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(bin.Length * 2);
            foreach (byte b in bin)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
        #endregion

        #region IMisaliaApi Members

        /// <summary>
        /// Fixed value that marks this object as the location API.
        /// </summary>
        public MisaliaApiType Type
        {
            get
            {
                return MisaliaApiType.LocationApi;
            }
        }

        #endregion
   }

    /// <summary>
    /// Holds the GPS enable state as one static value shared by all Location users, read and
    /// written without locking.
    /// </summary>
    internal class PositionData
    {
        /// <summary>
        /// One process-wide state shared by all callers; MISALIA replies move the requested states to
        /// On or Off.
        /// </summary>
        internal enum EnableState {Off, EnableRequested,DisableRequested,On};
        private static EnableState enabledState = PositionData.EnableState.Off;
        internal static EnableState EnabledState
        {
            get { return PositionData.enabledState; }
            set { PositionData.enabledState = value; }
        }
    }
}
