/*
 * Maps a connection state to a phrase key to show the user, or to an empty string when nothing
 * needs showing. Only the cell-disconnected case looks at the location: a GPS fix there suppresses
 * the message.
 */
using RalnoRen;
using Galrotro.MisaliaApi.Contracts;
using System;

namespace RalnoRen
{
    public class ConnectionStateMessage
    {
        public static string EconnectedMessage = "AWAITING_INTERNET_CONNECTIVITY";
        public static string EvfCellDisconnectedMessage = "AWAITING_LOCATION_SOURCE";
        public static string EBingApiDisconnectedMessage ="LOCATION_REQUEST_COULD_NOT_BE_COMPLETED"; 

        /// <summary>
        /// True only when the location is non-null, its position has the Location type and its GPS
        /// state reports a fix; a null location or null position gives false.
        /// </summary>
        public static bool HasGpsFix(ILocation location)
        {
            if (location == null) { return false; }
            IPositionData posDataObj = location.Position;
            GpsDeviceState gpsState = location.GpsState;
            if (posDataObj != null && posDataObj.Type == PositionDataType.Location && gpsState == GpsDeviceState.GpsDeviceHasFix)
            {
                return true;
            }
            return false;
        }

        public static string Message(ConnectionState con, ILocation location)
        {
            switch (con) 
            {
                case ConnectionState.EConnected:
                    return "";

                case ConnectionState.EDisconnected:
                    return EconnectedMessage;

                case ConnectionState.EvfCellDisconnected:
                    // Example: with the cell disconnected and a GPS-fixed location the result is
                    // string.Empty; with a null location it is the AWAITING_LOCATION_SOURCE key.
                    return HasGpsFix(location) ? string.Empty : EvfCellDisconnectedMessage;

                case ConnectionState.EBingApiDisconnected:
                    return EBingApiDisconnectedMessage;

                default:
                    return string.Empty;
            }
        }
    }
}
