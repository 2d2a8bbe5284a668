/*
 * Builds the SDK's current-network snapshot from a device status reply. XmlSerializer fills the
 * flat string fields from a "response" element. Convert dereferences csPsSate, statistics and
 * curPlmn, so all three must be set first. Convert passes each text code through a static helper:
 * registration and connection codes become QuickStartNetworkState, byte counters become ulong, the
 * roaming flag becomes QsBool, signal strength is rescaled, and the network type becomes a bearer.
 * The parsing helpers catch their own exceptions and return 0 or 99, and unlisted codes fall to a
 * default branch.
 */
using System.Xml.Serialization;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;
using Galrotro.Jalnetia.Quickstartsdk.Internal;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    [XmlRoot(ElementName = "response")]
    public class HuaweiiNetworkData
    {
        /// <summary>
        /// These three have no XmlElement attribute, but XmlSerializer still maps public read/write
        /// properties under their own names.
        /// </summary>
        public CsPsState csPsSate { get; set; }
        public GalvorioTrafficStatistics statistics { get; set; }
        public CurrentPlmn curPlmn { get; set; }

        #region

        [XmlElement]
        public string ConnectionStatus { get; set; }
        [XmlElement]
        public string SignalStrength { get; set; }
        [XmlElement]
        public string CurrentNetworkType { get; set; }
        [XmlElement]
        public string CurrentServiceDomain { get; set; }
        [XmlElement]
        public string RoamingStatus { get; set; }
        [XmlElement]
        public string BatteryStatus { get; set; }
        [XmlElement]
        public string BatteryLevel { get; set; }
        [XmlElement]
        public string SimlockStatus { get; set; }
        [XmlElement]
        public string WanIPAddress { get; set; }
        [XmlElement]
        public string PrimaryDns { get; set; }
        [XmlElement]
        public string SecundaryDns { get; set; }
        [XmlElement]
        public string CurrentWifiUser { get; set; }
        [XmlElement]
        public string TotalWifiUser { get; set; }
        [XmlElement]
        public string ServiceStatus { get; set; }
        [XmlElement]
        public string SimStatus { get; set; }
        [XmlElement]
        public string WifiStatus { get; set; }

        #endregion

        #region RadioAccessTecnology

        /// <summary>
        /// Maps the network type code to the Jalnetia technology enum; codes outside 2–6 give None.
        /// GetBearer covers a wider range for the same codes.
        /// </summary>
        public static JalnetiaRadioAccessTechnology JalnetiaRadioAccessTechnologyFromApi(string api)
        {
            switch (api)
            {
                case "3":
                    return JalnetiaRadioAccessTechnology.Edge;

                case "2":
                    return JalnetiaRadioAccessTechnology.Gprs;

                case "5":
                    return JalnetiaRadioAccessTechnology.Hsdpa;

                case "6":
                    return JalnetiaRadioAccessTechnology.Hsupa;

                case "4":
                    return JalnetiaRadioAccessTechnology.Wcdma;

                default:
                    return JalnetiaRadioAccessTechnology.None;
            } 
        }

        #endregion

        #region bearer

        /// <summary>
        /// A null code also reaches the default branch, since a string switch treats null as
        /// matching no case. Any unlisted code is logged as an error before Unknown is returned.
        /// </summary>
        public static QsBearerType GetBearer (string api)
        {

            switch (api)
            {
                case "2":
                    return QsBearerType.GPRS;
                case "3":
                    return QsBearerType.EDGE;
                case "4":
                    return QsBearerType.WCDMA;
                case "5":
                    return QsBearerType.HSDPA;
                case "6":
                    return QsBearerType.HSUPA;
                case "7":
                    return QsBearerType.HSPA;
                case "8":
                    return QsBearerType.TD_SCDMA;
                case "9":
                    return QsBearerType.HSPA_PLUS;
                case "10":
                    return QsBearerType.EVDO_Rev_0;
                case "11":
                    return QsBearerType.EVDO_Rev_A;
                case "12":
                    return QsBearerType.EVDO_Rev_B;
                default:
                    Logger.LogError(string.Format("Invalid NetworkType {0}", api));
                    return QsBearerType.Unknown;
            }

        }

        #endregion

        /// <summary>
        /// Requires csPsSate, statistics, curPlmn and RoamingStatus to be non-null. The other
        /// string fields may be null; their helpers then return a fallback instead of throwing.
        /// </summary>
        public QsCurrentNetworkData Convert()
        {
            var retVal = new QsCurrentNetworkData();

            // CsState "1" and "5" count as Registered and "2" as Registering. "0", "3" and any
            // other value, null included, count as Forbidden.
            switch (csPsSate.CsState)
            {
                case "0":
                    retVal.State = QuickStartNetworkState.Forbidden;
                    break;
                case "1":
                    retVal.State = QuickStartNetworkState.Registered;
                    break;
                case "2":
                    retVal.State = QuickStartNetworkState.Registering;
                    break;
                case "3":
                    retVal.State = QuickStartNetworkState.Forbidden;
                    break;
                case "5":
                    retVal.State = QuickStartNetworkState.Registered;
                    break;
                default:
                    retVal.State = QuickStartNetworkState.Forbidden;
                    break;
            }

            // Counters that can't be parsed come through as 0, so a bad value looks like no
            // traffic rather than an error.
            retVal.DataTransfetBytesDownload = ConvertToUlong(statistics.TotalDownload);
            retVal.DataTransfetBytesUpload = ConvertToUlong(statistics.TotalUpload);

            // The operator names and numeric PLMN are copied without checking; null values pass
            // through as null.
            retVal.OperatorFullName = curPlmn.FullName;
            retVal.OperatorShortName = curPlmn.ShortName;
            retVal.PLMN = curPlmn.Numeric;
            
            retVal.State = ConnectionStateFromApi(ConnectionStatus);

            // Only the exact text "1" means roaming, and every other value gives False. A null
            // RoamingStatus throws, because Equals is called on it.
            if (RoamingStatus.Equals("1"))
            {
                retVal.Roaming = QsBool.True;
            }
            else
            {
                retVal.Roaming = QsBool.False;
            }

            retVal.SignalStrength = ConvertSignalStrength(SignalStrength);

            retVal.Bearer = GetBearer(CurrentNetworkType);
            
            return retVal;
        }

        /// <summary>
        /// Any parse failure returns 0 instead of throwing: null, non-digits, a negative number, or
        /// a value above ulong.MaxValue.
        /// </summary>
        private static ulong ConvertToUlong(string str)
        {
            try
            {
                var retVal = ulong.Parse(str);
                return retVal;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 900 to 903 map to Connecting, Connected, Disconnected and Disconnecting. 112 to 115, any
        /// unlisted code and null all give Forbidden.
        /// </summary>
        private static QuickStartNetworkState ConnectionStateFromApi(string api)
        {
            switch (api)
            {
                case "900":
                    return QuickStartNetworkState.Connecting;
                case "901":
                    return QuickStartNetworkState.Connected;
                case "902":
                    return QuickStartNetworkState.Disconnected;
                case "112":
                    return QuickStartNetworkState.Forbidden;
                case "113":
                    return QuickStartNetworkState.Forbidden;
                case "114":
                    return QuickStartNetworkState.Forbidden;
                case "115":
                    return QuickStartNetworkState.Forbidden;
                case "903":
                    return QuickStartNetworkState.Disconnecting;
                default:
                    return QuickStartNetworkState.Forbidden;
            }
        }

        private static int ConvertSignalStrength(string signal)
        {
            try
            {
                int retVal = int.Parse(signal);

                // Scales by 31/100, and the +50 rounds half up before the integer division. For
                // example, 60 gives (1860 + 50) / 100 = 19, 100 gives 31 and 0 gives 0.
                retVal = ((retVal * 31) + 50) / 100;
                return retVal;
            }
            catch
            {
                // Null or non-numeric input, or a number too large for int, returns 99.
                return 99;
            }
        }
    }
}
