/*
 * Reads GPGGA sentences from the first NMEA serial port on a worker thread and turns them into GPS
 * state and position events. ProcessMneaData is the thread body. It opens the port and loops on
 * ReadGPGGA. Each sentence is parsed into the shared currentPosittion through EstimateLocationData
 * and its field parsers, then compared with lastPosition to decide whether to call
 * FireStateChanged or FirePositionChanged on the LocationHandler it was given. All NmeaThread
 * state is static and shared across runs, and the static terminate flag is the stop signal that
 * both the loop and ReadGPGGA poll.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;


using MbnsdkWin32Helper;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Internals.LocationHandler
{
    #region NmeaThread class




    #region Position class

    /// <summary>
    /// A position snapshot. Fix starts as Off until the NMEA thread sets it.
    /// </summary>
    internal class Position : IL1Position
    {
        internal Position()
        {
            Fix = L1GpsState.Off;
        }

        public double Latitude { get; internal set; }
        public double Longitude { get; internal set; }
        public double Altitude { get; internal set; }
        public int NumberOfSatellites { get; internal set; }

        internal L1GpsState Fix { get; set; }

        #region "Methods"

        /// <summary>
        /// Copies every field, including Fix. The loop uses it to make lastPosition the new
        /// baseline after a position event.
        /// </summary>
        internal void Copy(Position src)
        {
            Altitude = src.Altitude;
            Fix = src.Fix;
            Latitude = src.Latitude;
            Longitude = src.Longitude;
            NumberOfSatellites = src.NumberOfSatellites;
        }

        /// <summary>
        /// Zeroes all coordinates and the satellite count, and sets Fix back to Off.
        /// </summary>
        internal void Clear()
        {
            Fix = L1GpsState.Off;
            Altitude = Latitude = Longitude = 0;
            NumberOfSatellites = 0;
        }

        /// <summary>
        /// Zeroes the coordinates and satellites but keeps the given fix state instead of
        /// Off.
        /// </summary>
        internal void Clear(L1GpsState fix)
        {
            Clear();
            Fix = fix;
        }

        /// <summary>
        /// G5 keeps five significant digits, so a latitude of 48.137154 prints as 48.137.
        /// </summary>
        public override string ToString()
        {
            return "lat=" + Latitude.ToString("G5") + ", lon=" +
                   Longitude.ToString("G5") + ", alt=" +
                   Altitude.ToString("G5") + ", fix=" +
                   Fix + ", sat=" + NumberOfSatellites;
        }

        #endregion
    }

    #endregion

    internal class NmeaThread
    {
        #region "Member variables"

        /// <summary>
        /// Stop request polled by the read loop and by ReadGPGGA. ProcessMneaData sets it back to
        /// false on exit. While it is set during cleanup, the final Off state event is suppressed.
        /// </summary>
        internal static bool terminate = false;
        private static char[] splitGPGGA = new[] {','};

        #region "NMEA parameters"

        /// <summary>
        /// Field positions after splitting a GPGGA sentence on commas. Index 0 is the sentence tag.
        /// IdxChecksum also serves as the minimum field count.
        /// </summary>
        private const int IdxTime = 1;
        private const int IdxLatitude = 2;
        private const int IdxLatitudeBase = 3;
        private const int IdxLongitude = 4;
        private const int IdxLongitudeBase = 5;
        private const int IdxFix = 6;
        private const int IdxSatellites = 7;
        private const int IdxDilution = 8;
        private const int IdxAltitude = 9;
        private const int IdxMeter1 = 10;
        private const int IdxGeoidalSep = 11;
        private const int IdxMeter2 = 12;
        private const int IdxAge = 13;
        private const int IdxReference = 14;
        private const int IdxChecksum = 15;

        /// <summary>
        /// lastPosition holds what was last reported to the handler. currentPosittion is refilled
        /// from each parsed sentence; CurrentPosition exposes this same object and the loop locks
        /// on it.
        /// </summary>
        private static Position lastPosition = new Position();
        private static Position currentPosittion = new Position();

        private static LocationHandler locationHandler;

        /// <summary>
        /// Created anew by each OpenSerial call and read only by ReadGPGGA.
        /// </summary>
        private static Win32SerialPort sp;

        /// <summary>
        /// Threshold for EstimatePositionChange: metres of horizontal movement, and five times that
        /// value for altitude. The default 0.5 gives 0.5 m and 2.5 m.
        /// </summary>
        private static double updateDifference = 0.5;
        /// <summary>
        /// Holds the location fields of the last parsed sentence, until the position is reset at
        /// start or by a read timeout. An identical sentence is then not parsed again.
        /// </summary>
        private static string lastSourceValues = String.Empty;

        #endregion

        #endregion

        #region "Properties"

        /// <summary>
        /// Returns the live object, not a copy. The NMEA loop changes it only while holding a lock
        /// on this same object.
        /// </summary>
        internal static Position CurrentPosition
        {
            get { return currentPosittion; }
        }

        internal static double UpdateDifference
        {
            get { return updateDifference; }
            set { updateDifference = value; }
        }

        /// <summary>
        /// Only the first entry is ever opened.
        /// </summary>
        internal static List<string> NmeaPorts { get; set; }

        #endregion

        #region "Methods"

        /// <summary>
        /// Thread entry point. upperClass must be a LocationHandler, which receives every state and
        /// position event from this run.
        /// </summary>
        internal static void ProcessMneaData(object upperClass)
        {
            try
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Info, "NMEA thread started");

                locationHandler = (LocationHandler) upperClass;

                // Each run reports OnNoFix and forgets the last sentence, so the first GPGGA line
                // is always parsed in full.
                currentPosittion.Fix = L1GpsState.OnNoFix;
                lastSourceValues = String.Empty;
                locationHandler.FireStateChanged(currentPosittion.Fix);

                // Returning here still runs the finally block, which reports Off unless a stop was
                // requested.
                if ((NmeaPorts == null) || (NmeaPorts.Count == 0))
                {
                    DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA no NMEA port available.");
                    return;
                }

                if (!OpenSerial(NmeaPorts[0]))
                {
                    DeviceAccessLogger.LogMessage(TraceLevel.Error, "NMEA Open/Initialisation failed");
                    return;
                }

                String gpgggaLine;

                while (!NmeaThread.terminate)
                {
                	// ReadGPGGA returns false only on a read error other than a timeout. A timeout
                	// yields true with an empty line.
                	if (!ReadGPGGA(out gpgggaLine)) break;

                    lock (CurrentPosition)
                    {
                        bool newFix = false;

                        // An empty line means a read timeout or a stop request. The position is
                        // zeroed with OnNotResponding and the duplicate filter is reset, so the
                        // next sentence is parsed again.
                        if (String.IsNullOrEmpty(gpgggaLine))
                        {
                            currentPosittion.Clear(L1GpsState.OnNotResponding);
                            lastSourceValues = String.Empty;
                        }
                        else
                        {
                            // newFix is true when the sentence passes every check, and also when
                            // it repeats the last parsed location fields.
                            newFix = EstimateLocationData(gpgggaLine);
                        }

                        // State changes are reported before position changes. Only Fix is copied
                        // here, so the position test below still compares against the last
                        // reported coordinates.
                        if (lastPosition.Fix != currentPosittion.Fix)
                        {
                            DeviceAccessLogger.LogMessage(TraceLevel.Info, "NMEA ProcessMneaData: {0} -> {1}", lastPosition.Fix, currentPosittion.Fix);
                            locationHandler.FireStateChanged(currentPosittion.Fix);

                            lastPosition.Fix = currentPosittion.Fix;
                        }

                        double distance;
                        char what;
                        // A position event needs a parsed sentence, a current fix and a large
                        // enough change. lastPosition then becomes the new baseline, so small
                        // drifts add up until they cross the threshold.
                        if (newFix && (currentPosittion.Fix == L1GpsState.OnFix) && EstimatePositionChange(out distance, out what))
                        {
                            DeviceAccessLogger.LogMessage(TraceLevel.Info, "NMEA ProcessMneaData: {0} {1} -> {2} distance={3:G3}", what, lastPosition, currentPosittion, distance);
                            locationHandler.FirePositionChanged(currentPosittion);

                            lastPosition.Copy(currentPosittion);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any unexpected exception ends this run; it is logged and cleanup still runs in
                // finally.
                DeviceAccessLogger.LogMessage(TraceLevel.Error, "NMEA thread: {0}", ex);
            }
            finally
            {
                // Both positions are reset to Off, so the next run reports its first
                // transition from a clean state.
                CloseSerial();

                currentPosittion.Fix = L1GpsState.Off;
                lastPosition.Fix = L1GpsState.Off;
                // Off is raised only when the run ended by itself: no port, open failure, read
                // error or exception. A requested stop raises nothing.
                if (!NmeaThread.terminate) locationHandler.FireStateChanged(currentPosittion.Fix);

                DeviceAccessLogger.LogMessage(TraceLevel.Info, "NMEA thread terminated");
                // Cleared last, so the next run's loop does not stop immediately.
                NmeaThread.terminate = false;
            }
        }

        /// <summary>
        /// Returns false on a bad checksum, on too few fields, or on any field that fails to parse.
        /// A sentence unchanged since the last one that parsed returns true without parsing anything.
        /// </summary>
        private static bool EstimateLocationData(string line)
        {
            bool retval = true;

            #region "Calculate the checksum"

            // The checksum is the XOR of every character between the leading '$' and the '*',
            // written as two uppercase hex digits. The whole tail from '*' onward must equal it,
            // so any trailing characters fail the check. Without a '*', IndexOf gives -1, the loop
            // never runs, and the returnIndex test rejects the line.
            int sum = 0;
            int returnIndex = line.IndexOf('*');
            for (int i = 1; i < returnIndex; i++)
                sum ^= Convert.ToByte(line[i]);

            string checksum = "*" + sum.ToString("X2");

            if ((returnIndex <= 0) || 
                (line.Substring(returnIndex) != checksum))
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateLocationData: wrong checksum {0} != {1}", returnIndex > 0 ? line.Substring(returnIndex) : String.Empty, checksum);
                return false;
            }

            #endregion

            // The last field still carries "*hh". A line with fewer than IdxChecksum fields is
            // rejected before any index is read.
            string[] items = line.Split(splitGPGGA);
            if (items.Length < IdxChecksum)
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateLocationData, {0} items, {1}", items.Length, line);
                return false;
            }

            // Only location fields are joined; the time field is left out. Sentences that differ
            // only in timestamp therefore count as unchanged and skip parsing.
            String locationValues = items[IdxLatitude] + items[IdxLatitudeBase] +
                                    items[IdxLongitude] + items[IdxLongitudeBase] +
                                    items[IdxFix] + items[IdxSatellites] +
                                    items[IdxAltitude] + items[IdxMeter1] +
                                    items[IdxGeoidalSep] + items[IdxMeter2];

            if (locationValues != lastSourceValues)
            {
                // Clear sets Fix to Off and EstimateFixQuaility sets it again. If latitude or
                // longitude fails first, && stops the chain and the position stays zeroed with Fix
                // Off.
                currentPosittion.Clear();

                retval =  EstimateLatitude(items[IdxLatitude], items[IdxLatitudeBase]) &&
                          EstimateLongitude(items[IdxLongitude], items[IdxLongitudeBase]) &&
                          EstimateFixQuaility(items[IdxFix]) &&
                          EstimateSatellites(items[IdxSatellites]) &&
                          EstimateAltitude(items[IdxAltitude], items[IdxMeter1], items[IdxGeoidalSep], items[IdxMeter2]);
            }

            // Kept only when parsing succeeds, so a bad sentence is parsed again when it repeats.
            lastSourceValues = retval ? locationValues : String.Empty;

            return retval;
        }

        /// <summary>
        /// Turns ddmm.mmmm plus N or S into signed decimal degrees. Example: "4807.038" with "N"
        /// gives 48 + 7.038/60 = 48.1173; with "S" it gives -48.1173. Both fields empty means no
        /// position and returns true with 0. A value under five characters, or any other direction
        /// letter, fails and leaves Latitude unset.
        /// </summary>
        private static bool EstimateLatitude(string rawLatitude, string direction)
        {
        	bool retval = true;
            Double directionValue = 0.0f;
            Double degreeValue = 0.0f;
            Double minuteValue = 0.0f;
            NumberStyles numberStyles = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;

            if (String.IsNullOrEmpty(rawLatitude) && String.IsNullOrEmpty(direction))
            {
                currentPosittion.Latitude = 0;
                return true;
            }

            if (rawLatitude.Length < 5)
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateLatitude, rawLatitude={0}", rawLatitude);
                retval = false;
            }

            if (direction == "N")
                directionValue = 1.0;
            else if (direction == "S")
                directionValue = -1.0;
            else
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateLatitude, direction={0}", direction);
                retval = false;
            }

            // Runs only after the length test passed, so Substring(0, 2) stays in range.
            if (retval && !Double.TryParse(rawLatitude.Substring(0, 2), numberStyles, CultureInfo.InvariantCulture, out degreeValue))
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateLatitude, degrees={0}", rawLatitude);
                retval = false;
            }

            if (retval && !Double.TryParse(rawLatitude.Substring(2), numberStyles, CultureInfo.InvariantCulture, out minuteValue))
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateLatitude, minutes={0}", rawLatitude);
                retval = false;
            }

            if (retval) currentPosittion.Latitude = (degreeValue + (minuteValue/60))*directionValue;

            return retval;
        }

        /// <summary>
        /// Same as latitude but with three degree digits and E or W. Example: "01131.000" with "E"
        /// gives 11 + 31/60 = 11.5167. A value under six characters fails.
        /// </summary>
        private static bool EstimateLongitude(string rawLongitude, string direction)
        {
            bool retval = true;
            Double directionValue = 0.0;
            Double degreeValue = 0.0;
            Double minuteValue = 0.0;
            NumberStyles numberStyles = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;

            if (String.IsNullOrEmpty(rawLongitude) && String.IsNullOrEmpty(direction))
            {
                currentPosittion.Longitude = 0;
                return true;
            }

            if (rawLongitude.Length < 6)
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateLongitude, rawLatitude={0}", rawLongitude);
                retval = false;
            }

            if (direction == "E")
                directionValue = 1.0;
            else if (direction == "W")
                directionValue = -1.0;
            else
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateLongitude, direction={0}", direction);
                retval = false;
            }

            if (retval && !Double.TryParse(rawLongitude.Substring(0, 3), numberStyles, CultureInfo.InvariantCulture, out degreeValue))
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateLongitude, degrees={0}", rawLongitude);
                retval = false;
            }

            if (retval && !Double.TryParse(rawLongitude.Substring(3), numberStyles, CultureInfo.InvariantCulture, out minuteValue))
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateLongitude, minutes={0}", rawLongitude);
                retval = false;
            }

            if (retval) currentPosittion.Longitude = (degreeValue + (minuteValue / 60.0)) * directionValue;

            return retval;
        }

        /// <summary>
        /// Quality 1 to 3 counts as a fix; 0 or empty counts as no fix. Any other value fails the
        /// sentence and leaves Fix at Off from Clear.
        /// </summary>
        private static bool EstimateFixQuaility(string fix)
        {
            bool retval = true;

            switch (fix)
            {
                case "0":
                    currentPosittion.Fix = L1GpsState.OnNoFix;
                    break;
                case "1":
                case "2":
                case "3":
                    currentPosittion.Fix = L1GpsState.OnFix;
                    break;
                case "":
                    currentPosittion.Fix = L1GpsState.OnNoFix;
                    break;
                default:
                    retval = false;
                    DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateFixQuaility {0}", fix);
                    break;
            }

            return retval;
        }

        /// <summary>
        /// An empty field means zero satellites. If parsing fails, TryParse leaves num at 0, so 0
        /// is stored and false is returned.
        /// </summary>
        private static bool EstimateSatellites(string satellites)
        {
            bool retval = true;

            if (String.IsNullOrEmpty(satellites))
            {
                currentPosittion.NumberOfSatellites = 0;
                return true;
            }

            int num;

            if (!Int32.TryParse(satellites, out num))
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateSatellites {0}", satellites);
                retval = false;
            }

            currentPosittion.NumberOfSatellites = num;

            return retval;
        }

        /// <summary>
        /// Stores altitude above mean sea level plus geoidal separation, which gives height above
        /// the ellipsoid. Example: 545.4 and 46.9 give 592.3. The unit fields are not checked. Both
        /// empty gives 0. An empty separation alone counts as 0, but an empty altitude with a
        /// separation present fails.
        /// </summary>
        private static bool EstimateAltitude(string altitude, string meter1, string geoidalSep, string meter2)
        {
            bool retval = true;
            Double hsrvlh = 0.0;
            Double geoidalValue = 0.0;
            NumberStyles numberStyles = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;

            if (String.IsNullOrEmpty(altitude) && String.IsNullOrEmpty(geoidalSep))
            {
                currentPosittion.Altitude = 0.0;
                return true;
            }

            if (!Double.TryParse(altitude, numberStyles, CultureInfo.InvariantCulture, out hsrvlh))
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateAltitude, altitude={0}", altitude);
                retval = false;
            }

            if (retval && !String.IsNullOrEmpty(geoidalSep) && !Double.TryParse(geoidalSep, numberStyles, CultureInfo.InvariantCulture, out geoidalValue))
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA EstimateAltitude, geoidalSep={0}", geoidalSep);
                retval = false;
            }

            if (retval) currentPosittion.Altitude = hsrvlh + geoidalValue;

            return retval;
        }

        /// <summary>
        /// Equirectangular distance estimate. metersPerDegree is 6371 km × π/180. The cosine takes
        /// the mean of the two latitudes. Checks are made in order (distance, altitude, satellite
        /// count), and the first that passes sets what.
        /// </summary>
        private static bool EstimatePositionChange(out double distance, out char what)
        {
            const double metersPerDegree = 111194.94060719274;

            // Example: two points 0.00001° of latitude apart at the same longitude give dlat ≈
            // 1.11 m, which passes the default 0.5 m threshold.
            double dlon = metersPerDegree*Math.Cos((lastPosition.Latitude + currentPosittion.Latitude) / 2 * Math.PI/180) * (lastPosition.Longitude - currentPosittion.Longitude);
            double dlat = metersPerDegree*(lastPosition.Latitude - currentPosittion.Latitude);
            distance = Math.Sqrt(dlon*dlon + dlat*dlat);

            if (distance >= updateDifference)
            {
                what = 'D';
                return true;
            }

            // Altitude needs five times the threshold, 2.5 m by default.
            if (Math.Abs(lastPosition.Altitude - currentPosittion.Altitude) >= updateDifference*5)
            {
                what = 'A';
                return true;
            }

            // Any change in satellite count triggers an update, even without movement.
            if (lastPosition.NumberOfSatellites != currentPosittion.NumberOfSatellites)
            {
                what = 'S';
                return true;
            }

            what = ' ';
            return false;
        }

        /// <summary>
        /// Opens the port at 115200 baud, with a read timeout of 10000 and a write timeout of 2000.
        /// </summary>
        private static bool OpenSerial(string portName)
        {
            DeviceAccessLogger.LogMessage(TraceLevel.Info, "NMEA Open port {0}", portName);

            return OpenSerial(portName, 115200, 10000, 2000);
        }

        /// <summary>
        /// On any exception the partly set up port is closed and false is returned, which makes
        /// ProcessMneaData end the run. IOException is logged as a warning, anything else as an
        /// error.
        /// </summary>
        private static bool OpenSerial(string portName, int baudRate, int readTimeout, int writeTimeout)
        {
            #region "Open the serial port"

            try
            {
                sp = new Win32SerialPort();
                sp.PortName = portName;
                sp.BaudRate = baudRate;
                sp.DtrEnable = true;
                sp.Open();
                sp.NewLine = "\r\n";
                sp.ReadTimeout = readTimeout;
                sp.WriteTimeout = writeTimeout;

                return true;
            }
            catch (IOException ex)
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Warning, "NMEA OpenSerial: {0}", ex.Message);
                CloseSerial();
            }
            catch (Exception ex)
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Error, "NMEA OpenSerial: {0}", ex);
                CloseSerial();
            }

            return false;

            #endregion
        }

        /// <summary>
        /// Errors from Close, including a port that was never created, are swallowed, so the
        /// cleanup in finally cannot throw from here.
        /// </summary>
        private static bool CloseSerial()
        {
            try
            {
                sp.Close();
            }
            catch (Exception) { }

            return true;
        }

        /// <summary>
        /// Skips lines that are not GPGGA and pauses 500 ms after an empty one. Returns true with
        /// an empty line on a read timeout or a stop request, which the caller treats as not
        /// responding. Returns false only on other read errors, which ends the thread.
        /// </summary>
        private static bool ReadGPGGA(out string outLine)
        {
            outLine = String.Empty;

            try
            {
                while (!terminate)
                {
                    // Trim strips surrounding whitespace, so the sentence ends at its checksum
                    // digits when EstimateLocationData compares them.
                    String inputLine = sp.ReadLine().Trim();

                    if (inputLine.StartsWith("$GPGGA", StringComparison.Ordinal))
                    {
                        outLine = inputLine;
                        return true;
                    }
                    if (inputLine.Length == 0)
                    {
                        Thread.Sleep(500);
                    }
                }

			    return true;
            }
            catch (TimeoutException)
            {
                return true;
            }
            catch (Exception ex)
            {
                DeviceAccessLogger.LogMessage(TraceLevel.Error, "NMEA ReadGPGGA: {0}", ex);
                return false;
            }
        }

        #endregion
    }

    #endregion
}
