/*
 * Keeps a changeable record of one data connection's status: its state, bearer, network and device
 * names, signal level, duration, link speeds, transfer counters, roaming, VPN and cell location.
 * The constructor gives each instance a number from a static counter and then calls Reset, which
 * sets the status fields to their empty values; Reset can also be called later on a live instance.
 * Signal strength is held only as a SignalStrength bucket, which either a percentage or a raw 0–31
 * reading can set. Three flags are kept as bool? so that "not yet known" can be carried through
 * Clone and ToString, while their public getters report it as false.
 */
using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    /// <summary>
    /// Connection Information
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Serializable]
    public sealed class ConnectionData
    {
        #region Private variables

        /// <summary>
        /// Sequence number of this instance, taken from the static counter at construction; Clone
        /// gives the copy a new number instead of copying this one.
        /// </summary>
        public int ObjNr;
        private State state;
        private SignalStrength signalBar;
        private long duration;
        
        private bool? roaming;
        
        private bool? passwordProtected;
        
        private bool? preferred;
        /// <summary>
        /// Counter shared by every instance; it only ever increases, so the numbers are not reused
        /// after an instance is dropped.
        /// </summary>
        private static int objNr;
        #endregion

        /// <summary>
        /// Constructs a ConnectionData class.
        /// </summary>
        public ConnectionData()
        {
            // Pre-increment, so the first instance built gets 1, the second 2, and so on.
            ObjNr = ++objNr;
            Reset();
        }

        /// <summary>
        /// Clears all values.
        /// </summary>
        public void Reset()
        {
            // Tick 0 is the same moment as DateTime.MinValue, so ToString prints it as
            // 0001-01-01T00:00:00 until a real start time is set.
            ConnectionStarted = new DateTime(0);
            state = State.Unknown;
            Bearer = ConnectionType.Unknown;
            Network = String.Empty;
            NetworkString = String.Empty;
            DeviceName = String.Empty;
            signalBar = Galrotro.Data.SignalStrength.None;
            duration = 0;
            UplinkSpeed = 0;
            DownlinkSpeed = 0;
            InternationalRoaming = ImsiType.NotSupported;
            // Null means the roaming state is unknown: the Roaming getter reports it as false,
            // while ToString prints it as an empty value.
            roaming = null;
            VpnStatus = VpnIndicator.Off;
            HomeZone = HomeZoneState.Unspecified;
            LAC = String.Empty;
            RNC = String.Empty;
            CELL = String.Empty;
            CarrierID = 0;
            passwordProtected = null;
            preferred = null;
            NetworkSwitching = NetworkSwitchingType.Both;
        }
        #region Public properties


        public DateTime ConnectionStarted { get; set; }
        /// <summary>
        /// The state getter/setter.
        /// </summary>
        public State ConnectionState
        {
            get { return this.state; }
            set
            {
                if (state != value)
                {
                    this.state = value;
                }
            }
        }
        /// <summary>
        /// Current bearer
        /// </summary>
        public ConnectionType Bearer { get; set; }
        /// <summary>
        /// Network name
        /// </summary>
        public string Network { get; set; }
        /// <summary>
        /// From Phone OSE
        /// </summary>
        public string NetworkString { get; set; }
        /// <summary>
        /// Device name
        /// </summary>
        public string DeviceName { get; set; }
        /// <summary>
        /// The signal strenght in percentage.
        /// The value is converted into one of the signal values of the Signal enumerator.
        /// </summary>
        public int SignalStrength
        {
            // The percentage given to the setter is not stored; a read returns the numeric value
            // of the chosen bucket times 20.
            get { return (int)this.signalBar * 20; }
            set
            {
                // Buckets are 20 points wide: 35 is not 0, not below 20 but below 40, so it maps
                // to Weak. Any negative value is below 20 and maps to Poor, and anything from 80
                // up maps to Excellent.
                if (value == 0)
                {
                    this.signalBar = Galrotro.Data.SignalStrength.None;
                }
                else if (value < 20)
                {
                    this.signalBar = Galrotro.Data.SignalStrength.Poor;
                }
                else if (value < 40)
                {
                    this.signalBar = Galrotro.Data.SignalStrength.Weak;
                }
                else if (value < 60)
                {
                    this.signalBar = Galrotro.Data.SignalStrength.Strong;
                }
                else if (value < 80)
                {
                    this.signalBar = Galrotro.Data.SignalStrength.Nice;
                }
                else
                {
                    this.signalBar = Galrotro.Data.SignalStrength.Excellent;
                }
            }
        }
        /// <summary>
        /// Graphical signal strenght indicator.
        /// </summary>
        public SignalStrength SignalBar
        {
            get { return signalBar; }
        }
        /// <summary>
        /// Maps a raw reading onto the same buckets as the SignalStrength setter, but with fixed
        /// ranges instead of 20 % steps.
        /// </summary>
        public void SetMsSignalStrength(int msValue)
        {

            // Only 1 to 0x1F (31) counts as a reading, and anything else gives None. 1–6 maps to
            // Poor, 7–12 to Weak, 13–19 to Strong, 20–25 to Nice, and 26–31 to Excellent, so 15
            // becomes Strong.
            if (msValue <= 0 || msValue > 0X1F)
            {
                this.signalBar = Galrotro.Data.SignalStrength.None;
            }
            else if (msValue <= 6)
            {
                this.signalBar = Galrotro.Data.SignalStrength.Poor;
            }
            else if (msValue <= 12)
            {
                this.signalBar = Galrotro.Data.SignalStrength.Weak;
            }
            else if (msValue <= 19)
            {
                this.signalBar = Galrotro.Data.SignalStrength.Strong;
            }
            else if (msValue <= 25)
            {
                this.signalBar = Galrotro.Data.SignalStrength.Nice;
            }
            else
            {
                this.signalBar = Galrotro.Data.SignalStrength.Excellent;
            }
        }
        /// <summary>
        /// The duration in "seconds" of the data session.
        /// </summary>
        public long Duration
        {
            get { return duration; }
            set
            {
                // Negative durations are clamped, so setting -5 stores 0.
                duration = value;
                if (duration < 0)
                {
                    duration = 0;
                }
            }
        }
        /// <summary>
        /// Readonly version.
        /// </summary>
        public string DurationString
        {
            get { return duration.ToString(); }
        }
        /// <summary>
        /// The uplink speed in bits per seconds. Can be very high, ie Gbits/sec.
        /// </summary>
        public long UplinkSpeed { get; set; }
        /// <summary>
        /// Readonly version.
        /// </summary>
        public string UplinkSpeedString
        {
            get { return UplinkSpeed.ToString(); }
        }

        /// <summary>
        /// The downlink speed in byte per second.
        /// </summary>
        public long DownlinkSpeed { get; set; }


        /// <summary>
        /// DataDownload+DataUpload
        /// </summary>
        public long DataTransfer
        {
            get
            {
                // Worked out on each read and not stored. A Clone keeps the same total because
                // both counters are copied.
                return DataDownload + DataUpload;
            }
        }
        /// <summary>
        /// The amount of data downloaded during the session.
        /// </summary>
        public long DataDownload { get; set; }
        public long DataUpload { get; set; }
        /// <summary>
        /// Readonly version.
        /// </summary>
        public string DataTransferString
        {
            get { return DataTransfer.ToString(); }
        }
        /// <summary>
        /// International roaming
        /// </summary>
        public ImsiType InternationalRoaming { get; set; }
        /// <summary>
        /// Is the system in roaming?
        /// </summary>
        public bool Roaming
        {
            get
            {
                // Comparing a bool? with true already fails for null, so both null and false
                // return false here.
                bool? b = roaming;
                if (b == true && b.HasValue)
                {
                    return true;
                }
                return false;
            }
            // The setter always stores a non-null value, so once it has been set the state stays
            // known until Reset sets it back to null.
            set { this.roaming = value; }
        }
        /// <summary>
        /// The VPN status.
        /// </summary>
        public VpnIndicator VpnStatus { get; set; }
        public HomeZoneState HomeZone { get; set; }
        /// <summary>
        /// Identifies the customer's location area.
        /// </summary>
        public string LAC { get; set; }
        public string RNC { get; set; }
        /// <summary>
        /// The GSM cell id.
        /// </summary>
        public string CELL { get; set; }
        /// <summary>
        /// The CarrierId. Same as IdNetworkOperator (?).
        /// </summary>
        public int CarrierID { get; set; }


        /// <summary>
        /// True if a password identifier has been found.
        /// </summary>
        public bool PasswordProtected
        {
            get
            {
                // Same three-way storage as Roaming: null (unknown) and false both read as false.
                bool? b = passwordProtected;
                if (b == true && b.HasValue)
                {
                    return true;
                }
                return false;
            }
            set { this.passwordProtected = value; }
        }


        /// <summary>
        /// True if the APN is marked as VPN.
        /// </summary>
        public bool Preferred
        {
            get
            {
                // Same three-way storage as Roaming: null (unknown) and false both read as false.
                bool? b = preferred;
                if (b == true && b.HasValue)
                {
                    return true;
                }
                return false;
            }
            set
            {
                this.preferred = value;
            }
        }
        /// <summary>
        /// Indicates switching between WiFi and 3G
        /// </summary>
        public NetworkSwitchingType NetworkSwitching { get; set; }
        #endregion

        /// <summary>
        /// Copy
        /// </summary>
        public ConnectionData Clone()
        {
            // The new instance first runs the constructor, so it gets its own ObjNr and reset
            // values, which are then overwritten field by field.
            ConnectionData cd = new ConnectionData();

            cd.ConnectionStarted = ConnectionStarted;

            // Private fields are copied straight across, so the signal bucket, the clamped
            // duration and the null/true/false state of the three flags come through unchanged.
            cd.state = state;

            cd.Bearer = Bearer;

            cd.Network = Network;
            cd.NetworkString = NetworkString;

            cd.DeviceName = DeviceName;


            cd.signalBar = signalBar;

            cd.duration = duration;

            cd.UplinkSpeed = UplinkSpeed;
            cd.DownlinkSpeed = DownlinkSpeed;

            cd.InternationalRoaming = InternationalRoaming;
            cd.roaming = roaming;

            cd.VpnStatus = VpnStatus;

            cd.HomeZone = HomeZone;

            cd.LAC = LAC;
            cd.RNC = RNC;
            cd.CELL = CELL;

            cd.CarrierID = CarrierID;

            cd.passwordProtected = passwordProtected;
            cd.preferred = preferred;
            cd.NetworkSwitching = NetworkSwitching;
            cd.DataDownload = DataDownload;
            cd.DataUpload = DataUpload;
            return cd;
        }

        public override string ToString()
        {
            // Builds a four-line diagnostic text. The start time uses the sortable "s" format, and
            // the bool? flags are printed through Nullable.ToString, so an unknown flag prints as
            // empty, not as False.
            return
                "Started=" + ConnectionStarted.ToString("s") + ";" +
                "State=" + state.ToString() + ";" +
                "Network=" + Network + "|" + NetworkString  + "|" + CarrierID.ToString()+ Environment.NewLine +

                "-DevName=" + DeviceName +  ";" +

                "Bearer=" + Bearer.ToString() +  ";" +
                "SignalBar=" + signalBar.ToString() + ";" +
                "Duration=" + duration.ToString() + Environment.NewLine +

                "-Up=" + UplinkSpeed.ToString() + ";" +
                "Down=" + DownlinkSpeed.ToString() + ";" +
                "Transfer=" + DataTransfer.ToString() + ";" +

                "IntRoaming=" + InternationalRoaming.ToString() + ";" +
                "Roaming=" + roaming.ToString() + Environment.NewLine +

                "-Vpn=" + VpnStatus.ToString() + ";" +
                "HomeZone=" + HomeZone.ToString() + ";" +
                "Lac|RNC|Cell=" + LAC + "|" + RNC + "|" + CELL + ";" +

                "PasswordProtected=" + passwordProtected.ToString() + ";" +
                "Preferred=" + preferred.ToString() + ";" +
                "NetworkSwitching=" + NetworkSwitching.ToString();

        }
    }
}
