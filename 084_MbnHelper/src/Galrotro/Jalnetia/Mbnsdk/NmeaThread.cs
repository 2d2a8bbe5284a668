using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using Galrotro.Jalnetia.Contracts;
using MbnsdkWin32Helper;

namespace Galrotro.Jalnetia.Mbnsdk
{
/// <summary>
/// Thread to read and interpred NMEA data.
/// </summary>
internal class NmeaThread
{
    #region positions of the GPGGA record data, counting starts aith 0
    private static char[] splitGPGGA = { ',' };
    private const int idxTime = 1;
    private const int idxLatitude = 2;
    private const int idxLatitudeBase = 3;
    private const int idxLongitude = 4;
    private const int idxLongitudeBase = 5;
    private const int idxFix = 6;
    private const int idxSatellites = 7;
    private const int idxDilution = 8;
    private const int idxAltitude = 9;
    private const int idxMeter1 = 10;
    private const int idxGeoidalSep = 11;
    private const int idxMeter2 = 12;
    private const int idxAge = 13;
    private const int idxReference = 14;
    private const int idxChecksum = 15;

    #endregion positions of the GPGGA record data

    // terminate the thread
    internal static bool terminate;

    // the upper class, to raise events
    private static JalnetiaLocation jalnetiaLocation;

    // the serial port delivering the NMEA data
    private static Win32SerialPort sp;

    // source values of the current position. If all are identical with source values of the last position,
    // then skip separate interpretation of each value 
    private static String lastSourceValues = string.Empty;

    // last position
    private static JalnetiaPosition lastPosition = new JalnetiaPosition();

    // current position
    private static JalnetiaPosition currentPosittion = new JalnetiaPosition();

    // current position
    internal static JalnetiaPosition CurrentPosition {
        get {
            return currentPosittion;
        }
    }   //CurrentPosition

#region UpdateDifference
    private static double updateDifference = 0.5;

    internal static double UpdateDifference {
        get {
            return updateDifference;
        }

        set {
            updateDifference = value;
        }
    }
#endregion UpdateDifference

#region NmeaPort
    /// <summary>
    /// List of one or more port names
    /// </summary>
    internal static List<string> NmeaPorts { get; set; }
#endregion NmeaPort

    /// <summary>
    /// Process NMEA data and make them available
    /// </summary>
    internal static void ProcessMneaData(Object upperClass) {
        try {
            JalnetiaLogger.Log(TraceLevel.Info, "NMEA thread started");
            jalnetiaLocation = (JalnetiaLocation)upperClass;

            // OnNoFix is reported at once, even before the port is opened, so subscribers see the
            // thread started.
            CurrentPosition.Fix = JalnetiaGpsState.OnNoFix;
            lastSourceValues = string.Empty;
            jalnetiaLocation.ThrowOnStateChange(CurrentPosition.Fix);

            if (NmeaPorts == null || NmeaPorts.Count == 0) {
                JalnetiaLogger.Log(TraceLevel.Warning, "NMEA no NMEA port available.");
                return;
            }

            if (!OpenSerial(NmeaPorts[0])) {
                JalnetiaLogger.Log(TraceLevel.Error, "NMEA Open/Initialisation failed");
                return;
            }

            while (!terminate) {
                string line;
                // Only a read error ends the loop here; a timeout returns an empty line and leads
                // to Off below.
                if (!readGPGGA(out line)) return;

                // CurrrentPosition: make thread safe.
                lock (CurrentPosition) {
                    bool updated = false;
                    if (string.IsNullOrEmpty(line)) {
                        // No record within the read timeout: position is cleared and marked
                        // Off, which raises a state change.
                        currentPosittion.Clear(JalnetiaGpsState.Off);
                        lastSourceValues = string.Empty;
                    } else {
                        // A record with a bad checksum or bad fields returns false and leaves the
                        // previous fix state in place.
                        updated = EstimateLocationData(line);
                    }

                    // lastPosition.Fix only tracks the reported state, so each change is raised
                    // exactly once.
                    if (lastPosition.Fix != CurrentPosition.Fix) {
                        JalnetiaLogger.Log(TraceLevel.Info, "NMEA ProcessMneaData: {0} -> {1}",
                            lastPosition.Fix,
                            CurrentPosition.Fix);
                        jalnetiaLocation.ThrowOnStateChange(CurrentPosition.Fix);
                        lastPosition.Fix = currentPosittion.Fix;
                    }

                    char what;
                    double distance;
                    // Position changes are only reported with a fix and only when this record
                    // parsed correctly.
                    if (updated &&
                        (CurrentPosition.Fix == JalnetiaGpsState.OnFix) &&
                        EstimatePositionChange(out distance, out what)
                       ) {
                        JalnetiaLogger.Log(TraceLevel.Info, "NMEA ProcessMneaData: {0} {1} -> {2} distance={3:G3}",
                            what,
                            lastPosition.ToString(),
                            currentPosittion.ToString(),
                            distance);
                        jalnetiaLocation.ThrowOnPositionChange(currentPosittion);
                        // Distance is measured from the last reported position, not the last
                        // record, so slow drift adds up until it passes the threshold.
                        lastPosition.Copy(currentPosittion);
                    }
                }
            }
        } catch (Exception e) {
            JalnetiaLogger.Log(TraceLevel.Error, "NMEA thread: {0}", e);
        } finally {
            CloseSerial();

            // OnNotResponding is also set after a failed port open or an exception, so the state shows the
            // reader is gone.
            CurrentPosition.Fix = JalnetiaGpsState.OnNotResponding;
            lastPosition.Fix = JalnetiaGpsState.OnNotResponding;
            // No OnNotResponding event when the stop was asked for; only an unexpected end is reported.
            if (!terminate) jalnetiaLocation.ThrowOnStateChange(CurrentPosition.Fix);
            JalnetiaLogger.Log(TraceLevel.Info, "NMEA thread terminated");
            // Reset so a later Start is not stopped at once; Start also clears it.
            terminate = false;
        }
    }   //ProcessMneaData()


    /// <summary>
    /// Estimate a valid GPGAA record data and save the interpreted values in currentPosittion
    /// </summary>
    /// <param name="line">NMEA GPGAA record with checksum, without leading or trailing blanks</param>
    /// <returns>true if the record is valid</returns>
    static private bool EstimateLocationData(string line) {
        // Stays true when the fields equal the previous record that parsed, so currentPosittion
        // keeps the already parsed values.
        bool result = true;
        byte checksum = 0;
        int end = line.IndexOf('*');

        // exor all chars
        for (int i = 1; i < end; i++) checksum ^= Convert.ToByte(line[i]);

        // convert numeric to string value
        string checkstr = "*" + checksum.ToString("X2");

        // The checksum covers the characters between '$' and '*'. end is -1 without '*', so the
        // loop above does nothing and this test rejects the line.
        if (end <= 0 || !line.Substring(end).Equals(checkstr)) {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateLocationData: wrong checksum {0} != {1}",
                end > 0 ? line.Substring(end) : string.Empty,
                checkstr);
            return false;
        }

        string[] items = line.Split(splitGPGGA);
        // At least 15 fields are needed because indexes up to 12 are read below.
        if (items.Length < idxChecksum) {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateLocationData, {0} items, {1}",
                items.Length, line);
            return false;
        }

        // get all values which should be interpreted
        string values = items[idxLatitude] + 
            items[idxLatitudeBase] +
            items[idxLongitude] +
            items[idxLongitudeBase] +
            items[idxFix] +
            items[idxSatellites] +
            items[idxAltitude] + 
            items[idxMeter1] +
            items[idxGeoidalSep] +
            items[idxMeter2];

        // Time and age are left out, so a stationary device with a constant fix skips parsing.
        if (!values.Equals(lastSourceValues)) {

            // clear all values
            currentPosittion.Clear();

            // some values have changed, check all
            result = estimateLatitude(items[idxLatitude], items[idxLatitudeBase]) &&
                     estimateLongitude(items[idxLongitude], items[idxLongitudeBase]) &&
                     estimateFixQuaility(items[idxFix]) &&
                     estimateSatellites(items[idxSatellites]) &&
                     estimateAltitude(items[idxAltitude], items[idxMeter1], items[idxGeoidalSep], items[idxMeter2]);
        }

        // all values are valid, as the last once were - it is needed only
        // to fill the current position.

        lastSourceValues = result ? values : string.Empty;
        return result;   
    }   //estimateLocationData()



    /// <summary>
    /// Estimate latitude and direction (North/South) and estimate the result
    /// in currentPosition.Latitude
    /// </summary>
    /// <param name="rawLatitude">latitude as read from NMEA record, natural number string 
    /// (without leading sign or fractions)</param>
    /// <param name="direction">string with N or S</param>
    /// <returns>true OK, false this values are not valid</returns>
    private static bool estimateLatitude(string rawLatitude, string direction) {
        bool result = true;
        double sign = 0;
        double degrees = 0;
        double minutes = 0;

        NumberStyles style = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;

        // An empty latitude with an empty direction is normal before a fix and maps to 0.
        if (string.IsNullOrEmpty(rawLatitude) && string.IsNullOrEmpty(direction)) {
            currentPosittion.Latitude = 0d;
            return true;
        }

        if (rawLatitude.Length < 5) {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateLatitude, rawLatitude={0}", rawLatitude);
            result = false;
        }

        // Only direction empty with a nonempty value gets here; a null direction would throw.
        if (direction.Equals("N")) {
            sign = 1;
        } else if (direction.Equals("S")) {
            sign = -1;
        } else {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateLatitude, direction={0}", direction);
            result = false;
        }

        // Format ddmm.mmm: two digits of degrees, the rest minutes. For example 4807.038 gives 48
        // + 7.038 / 60 = 48.1173.
        if (result && !double.TryParse(rawLatitude.Substring(0, 2), style, CultureInfo.InvariantCulture, out degrees)) {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateLatitude, degrees={0}", rawLatitude);
            result = false;
        }

        if (result && !double.TryParse(rawLatitude.Substring(2), style, CultureInfo.InvariantCulture, out minutes)) {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateLatitude, minutes={0}", rawLatitude);
            result = false;
        }

        if (result) {            
            currentPosittion.Latitude = (degrees + minutes / 60.0)* sign;
        }
        return result;
    }   //estimateLatitude()


   /// <summary>
    /// Estimate longitude and direction (East/West) and estimate the result
    /// in currentPosition.Longitude
    /// </summary>
    /// <param name="rawLongitude">longitude as read from NMEA record, natural number string 
    /// (without leading sign or fractions)</param>
    /// <param name="direction">string with E or W</param>
    /// <returns>true OK, false this values are not valid</returns>
    private static bool estimateLongitude(string rawLongitude, string direction) {
        bool result = true;
        double sign = 0;
        double degrees = 0;
        double minutes = 0;

        NumberStyles style = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;

        if (string.IsNullOrEmpty(rawLongitude) && string.IsNullOrEmpty(direction)) {
            currentPosittion.Longitude = 0d;
            return true;
        }

        // Longitude has three digit degrees, dddmm.mmm, hence at least 6 characters.
        if (rawLongitude.Length < 6) {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateLongitude, rawLatitude={0}", rawLongitude);
            result = false;
        }

        if (direction.Equals("E")) {
            sign = 1;
        } else if (direction.Equals("W")) {
            sign = -1;
        } else {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateLongitude, direction={0}", direction);
            result = false;
        }

        if (result && !double.TryParse(rawLongitude.Substring(0, 3), style, CultureInfo.InvariantCulture, out degrees)) {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateLongitude, degrees={0}", rawLongitude);
            result = false;
        }

        if (result && !double.TryParse(rawLongitude.Substring(3), style, CultureInfo.InvariantCulture, out minutes)) {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateLongitude, minutes={0}", rawLongitude);
            result = false;
        }

        if (result) {
            // For example 01131.000 W gives -(11 + 31.000 / 60) = -11.5167.
            currentPosittion.Longitude = (degrees + minutes / 60.0) * sign;
        }
        return result;
    }   //estimateLongitude()



    /// <summary>
    /// Stretch the rough fix information given in the raw data to the defined states.
    /// </summary>
    /// <param name="fix">raw gps information</param>
    /// <returns>true OK, false on error</returns>
    private static bool estimateFixQuaility(string fix) {
        bool result = true;

        // Values 1, 2 and 3 all count as a fix; any value above 3 is treated as an invalid record.
        switch (fix) {
          case "0":
            //Fix not valid
            currentPosittion.Fix = JalnetiaGpsState.OnNoFix;
            break;

          case "1":
          case "2":
          case "3":
            //Some kind of fix
            currentPosittion.Fix = JalnetiaGpsState.OnFix;
            break;

          case "":
            //No fix information
            currentPosittion.Fix = JalnetiaGpsState.OnNoFix;
            break;

          default:
            result = false;
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateFixQuaility {0}", fix);
            break;
        }

        return result;
    }   //estimateFixQuaility()


    /// <summary>
    /// Estimate the number of satellites used and write the result into currentPosition.NumberOfSatellites. 
    /// </summary>
    /// <param name="satellites">Number of satellites used as left from field 7 in the GPGGA record</param>
    /// <returns>true OK, false on error</returns>
    private static bool estimateSatellites(string satellites) {
        bool result = true;
        if (String.IsNullOrEmpty(satellites)) {
            currentPosittion.NumberOfSatellites = 0;
            return true;
        }

        int numberOfSatellites;
        // On a parse failure numberOfSatellites is 0 and is still stored.
        if (!int.TryParse(satellites, out numberOfSatellites)) {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateSatellites {0}", satellites);
            result = false;
        }
        currentPosittion.NumberOfSatellites = numberOfSatellites;
        return result;
    }   //estimateSatellites()



    /// <summary>
    /// Estimate the altitude and write the result into currentPosition.Altitude
    /// as composition of the antenna altitude above MSL and the Geoidalseperation. 
    /// The unit is the same for mexr and altitude. 
    /// </summary>
    /// <returns>true OK, false on error</returns>
    private static bool estimateAltitude(string altitude, string meter1, string geoidalSep, string meter2) {

        bool result = true;
        double dValue1 = 0;
        double dValue2 = 0;
        NumberStyles style = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;

        // The unit fields are read but not checked; both values are taken to be in meters.
        if (string.IsNullOrEmpty(altitude) && string.IsNullOrEmpty(geoidalSep)) {
            currentPosittion.Altitude = 0d;
            return true;
        }

        if (!double.TryParse(altitude, style, CultureInfo.InvariantCulture, out dValue1)) {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateAltitude, altitude={0}", altitude);
            result = false;
        }

        // An empty geoidal separation counts as 0 and is added to the altitude.
        if (result && !string.IsNullOrEmpty(geoidalSep) && !double.TryParse(geoidalSep, style, CultureInfo.InvariantCulture, out dValue2)) {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA EstimateAltitude, geoidalSep={0}", geoidalSep);
            result = false;
        }

        if (result) {
            // For example 545.4 above mean sea level plus a separation of 46.9 gives 592.3.
            currentPosittion.Altitude = dValue1 + dValue2;
        }
        return result;

    }


    /// <summary>
    /// Estimate some position changes and notifies those.
    /// - a change in the longitude or latitude
    /// - a change in the height over surface
    /// - a change in the vibility of satellites
    /// </summary>
    /// <param name="distance">returns the estimated distance</param>
    /// <param name="what">returns the class of updates</param>
    /// <returns>true if a change should be notified</returns>
    private static bool EstimatePositionChange(out double distance, out char what) {

        // equivalent length of one degree in m
        double MetersPerDegree = 111194.94060719274;
        // The mean latitude scales the east-west distance: at 60 degrees, cos is 0.5 and one
        // degree of longitude is about 55597 m.
        double cosF = Math.Cos((lastPosition.Latitude+currentPosittion.Latitude) / 2 *
                                 Math.PI / 180);
        double xDif = MetersPerDegree * cosF *
            (lastPosition.Longitude - currentPosittion.Longitude);
        double yDif = MetersPerDegree * (lastPosition.Latitude - currentPosittion.Latitude);

        // distance since last position
        distance = Math.Sqrt(xDif * xDif + yDif * yDif);


        // The threshold is compared with the distance in meters directly, not with 10 raised to
        // it; the default 0.5 means half a meter.
        if (distance >= UpdateDifference) {
            what = 'D';     // class distance
            return true;
        }

        // Height difference notfications occurs between start and before first
        // fix
        if (Math.Abs(lastPosition.Altitude - currentPosittion.Altitude) >= 5 * UpdateDifference) {
            what = 'A';     // class height/Altitude 
            return true;
        }

        // Any change in the satellite count is reported even without movement.
        if (lastPosition.NumberOfSatellites != currentPosittion.NumberOfSatellites) {
            what = 'S';     // class satelites changed
            return true;
        }

        what = ' ';
        return false;
    }   //EstimatePositionChange()




    #region IO on serial port
    /// <summary>
    /// Open the serial port with default or given baud rate and timeouts
    /// </summary>
    /// <param name="portName">serial port name</param>
    /// <returns>true if OK</returns>
    private static bool OpenSerial(string portName) {
        JalnetiaLogger.Log(TraceLevel.Info, "NMEA Open port {0}", portName);
        // 115200 baud with 2 second timeouts for both read and write.
        return OpenSerial(portName, 115200, 2000, 2000);
    }   //OpenSerial()


    /// <summary>
    /// Open the serial port with initial parameter. It does not
    /// do the handshake with the GPS device.
    /// </summary>
    private static bool OpenSerial(string portName, int baudRate, int readTimeout, int writeTimeout) {

        try {
            sp = new Win32SerialPort();
            sp.PortName = portName;
            sp.BaudRate = baudRate;
            // DTR is raised before opening, on which some devices only start sending data.
            sp.DtrEnable = true;
            sp.Open();
            sp.NewLine = "\r\n";
            sp.ReadTimeout = readTimeout;
            sp.WriteTimeout = writeTimeout;
        } catch (IOException e) {
            JalnetiaLogger.Log(TraceLevel.Warning, "NMEA OpenSerial: {0}", e);
            // Closes a partly opened port so the thread's final CloseSerial has nothing left open.
            CloseSerial();
            return false;
        } catch (Exception e) {
            JalnetiaLogger.Log(TraceLevel.Error, "NMEA OpenSerial: {0}", e);
            CloseSerial();
            return false;
        }

        return true;
    }   //OpenSerial()


    private static bool CloseSerial() {
        try {
            // The port may never have been opened or may be closed already; any failure is
            // ignored.
            sp.Close();
        } catch (Exception) {
        }

        return true;
    }   //CloseSerial


    /// <summary>
    /// Reads data from serial port till get a complete record, data timeout
    /// or thread termination. A complete record starts with $GPGGA;
    /// records started without $GPGGA are unprocessed.
    /// </summary>
    /// <param name="outLine">received record, empty if none was received</param>
    /// <returns>true OK or timeout, false on read error</returns>
    private static bool readGPGGA(out string outLine) {

        outLine = string.Empty;
        try {
          while (!terminate) {
                // Lines other than GGA are skipped without delay; only empty lines pause for 500
                // ms.
                string line = sp.ReadLine().Trim();
                if (line.StartsWith("$GPGGA", StringComparison.Ordinal)) {
                    outLine = line;
                    break;
                } else if (line.Length == 0) {
                    // Avoids a busy loop while the device sends empty lines.
                    Thread.Sleep(500);
                }
            }
        } catch (TimeoutException) {
        } catch (Exception e) {
            JalnetiaLogger.Log(TraceLevel.Error, "NMEA ReadGPGGA: {0}", e);
            return false;
        }

        return true;
    }   //readGPGGA()

    #endregion


}   //class NmeaThread


}   //namespace
