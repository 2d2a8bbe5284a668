/*
 * Holds a serializable snapshot of one mobile connection: mode and mode state, requested and
 * actual WAN technology, operator names, signal level and RSSI, and the traffic and timing of the
 * last session. Nearly every member is a plain field behind a get/set property. Update records a
 * new signal level and flags it achieved, but the averaged signal is kept apart and changes only
 * when UpdateSignalAverage or UpdateSignalAverageFromStatus runs, so one of them must follow
 * Update before SignalAveraged matches.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    /// <summary>
    /// XmlSerializer writes every public read/write property plus the SignalAverage array;
    /// DataTransferedText and SignalAveraged are left out.
    /// </summary>
    [ComVisible(false)]
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class ConnectionData
    {
        #region Data
        /// <summary>
        /// Always tuned
        /// </summary>
        private ModeState modeState;
        public ModeState ModeState
        {
            get { return modeState; }
            set { modeState = value; }
        }
        /// <summary>
        /// Helps determine if data needs an update
        /// </summary>
        private bool signalStrengthAchieved;
        /// <summary>
        /// Starts false in the constructor and turns true in Update; only this setter can turn it
        /// back.
        /// </summary>
        public bool SignalStrengthAchieved
        {
            get { return signalStrengthAchieved; }
            set { signalStrengthAchieved = value; }
        }

        private PreferredWanConnection requestedWanConnection;
        public PreferredWanConnection RequestedWanConnection
        {
            get { return requestedWanConnection; }
            set { requestedWanConnection = value; }
        }

        private ConnectionType wanConnection;
        public ConnectionType WanConnection
        {
            get { return wanConnection; }
            set { wanConnection = value; }
        }

        private Mode signalMode;
        /// <summary>
        /// Mode GSM ON/OFF Roaming
        /// </summary>
        public Mode SignalMode
        {
            get { return signalMode; }
            set { signalMode = value; }
        }

        private string operatorName;
        /// <summary>
        /// Connected Network Name
        /// </summary>
        public string OperatorName
        {
            get { return operatorName; }
            set { operatorName = value; }
        }

        /// <summary>
        /// The constructor sets this to an empty string, while OperatorName starts as null.
        /// </summary>
        private string displayOperatorName;
        public string DisplayOperatorName
        {
            get { return displayOperatorName; }
            set { displayOperatorName = value; }
        }

        private decimal signalLevel;
        /// <summary>
        /// Signal strength percentage from (0-100)%
        /// </summary>
        public decimal SignalLevel
        {
            get { return signalLevel; }
            set { signalLevel = value; }
        }

        private int signalRssi;
        /// <summary>
        /// Signal strength in RSSI
        /// </summary>
        public int SignalRssi
        {
            get { return signalRssi; }
            set { signalRssi = value; }
        }

        private int dataTransferedAmount;
        /// <summary>
        /// Data transfered during last connection
        /// </summary>
        public int DataTransferedAmount
        {
            get { return dataTransferedAmount; }
            set { dataTransferedAmount = value; }
        }

        /// <summary>
        /// Data transfered during last connection, formatted to text as KB, etc
        /// </summary>
        [XmlIgnore]
        public string DataTransferedText
        {
            // Computed on every read from DataTransferedAmount by Utilities.ToKBGBTB, so the XML
            // holds only the raw count.
            get { return Utilities.ToKBGBTB(this.DataTransferedAmount); }
        }


        private DateTime connectionTimeStarted;
        /// <summary>
        /// Last Connection started
        /// </summary>
        public DateTime ConnectionTimeStarted
        {
            get { return connectionTimeStarted; }
            set { connectionTimeStarted = value; }
        }

        private TimeSpan connectionTimeElapsed;
        /// <summary>
        /// Time online during last connection
        /// </summary>
        public TimeSpan ConnectionTimeElapsed
        {
            get { return connectionTimeElapsed; }
            set { connectionTimeElapsed = value; }
        }
        #endregion
        /// <summary>
        /// Update the <see cref="SignalLevel"/> of the connection and flag
        /// that it has been achieved.
        /// </summary>
        /// <param name="signalLevel">New value of SignalLevel, 'achieved' status</param>
        public void Update(decimal signalLevel)
        {
            // The flag turns true even for a level of 0; signalAverage is not touched here.
            this.signalStrengthAchieved = true;
            this.signalLevel = signalLevel;
        }

        /// <summary>
        /// Starting values: no signal, no traffic, NotSupported requested technology, Unknown
        /// connection type, Uninitialized mode state and GSM mode; the times and SignalRssi keep
        /// their type defaults.
        /// </summary>
        public ConnectionData()
        {
            this.signalStrengthAchieved = false;
            this.signalLevel = 0;
            this.dataTransferedAmount = 0;
            this.requestedWanConnection = PreferredWanConnection.NotSupported;
            this.wanConnection = ConnectionType.Unknown;
            this.modeState = ModeState.Uninitialized;
            this.DisplayOperatorName = "";
            // Covers slots 0 to 6 of the ten-slot array that the field initializer creates before
            // this body runs.
            for (int i = 0; i < 7; i++)
            {
                this.SignalAverage[i] = 0;
            }
            this.SignalMode = Mode.GSM;
        }

        #region Signal Average

        [XmlIgnore]
        private double signalAverage;

        /// <summary>
        /// Use this instead of SignalLevel to derive estimate
        /// </summary>
        [XmlIgnore]
        public decimal SignalAveraged
        {
            // Rounds to one place with the default to-even rule: 43.25 gives 43.2 and 43.35 gives
            // 43.4.
            get { return Decimal.Round((decimal)this.signalAverage, 1); }
        }

        [XmlArray("SignalAverage"), XmlArrayItem("Signal")]
        public double[] SignalAverage = new double[10];

        /// <summary>
        /// Scales SignalLevel by 100: a SignalLevel of 0.437 gives 43.7.
        /// UpdateSignalAverageFromStatus performs the same scaling.
        /// </summary>
        public void UpdateSignalAverage()
        {
            signalAverage = (double)(SignalLevel * 100);
        }

        public void UpdateSignalAverageFromStatus()
        {
            signalAverage = (double)(SignalLevel*100);
        }
        #endregion

    }

    [Flags, ComVisible(false)]
    public enum Mode
    {
        GSM = 0,
        ANY = 1,
        ON = 2,
        OFF = 3,
        OTHER = 4
    }

    /// <summary>
    /// Initialize is 0 and so the default of an unset ModeState; ConnectionData overrides it with
    /// Uninitialized.
    /// </summary>
    [ComVisible(false)]
    public enum ModeState
    {
        Initialize = 0,
        Uninitialized = 1,
        Off = 2,
        On = 3
    }
}
