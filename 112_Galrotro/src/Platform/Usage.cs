#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Data;

#endregion

namespace Galrotro.Platform
{
    /// <summary>
    /// The Usage class manages usage-limits and all things related to showing a users statistics (e.x. transfer, and connection time).
    /// </summary>
    [Serializable]
    public sealed class Usage
    {
        /// <summary>
        /// Maximum number of entries to keep in the <see cref="WanList"/> and the <see cref="WlanList"/>.
        /// Older entries (beyond <see cref="MaxEntries"/>) are removed from the lists to prevent the usage-list from getting to big.
        /// </summary>
        private const Int32 MaxEntries = 12;

        /// <summary>
        /// older entries are removed from the usage list
        /// </summary>
        [XmlElement("Wan", typeof (UsageMobile))]
        public List<UsageMobile> WanList;

        /// <summary>
        /// older entries are removed from the usage list
        /// </summary>
        [XmlElement("Wlan", typeof (UsageCommon))]
        public List<UsageCommon> WlanList;

        private static Boolean wlanLimitsChangedByUser;
        private static Boolean wwanLimitsChangedByUser;

        internal static Boolean WwanLimitsChangedByUser
        {
            set { wwanLimitsChangedByUser = value; }
            get { return wwanLimitsChangedByUser; }
        }

        internal static Boolean WlanLimitsChangedByUser
        {
            set { wlanLimitsChangedByUser = value; }
            get { return wlanLimitsChangedByUser; }
        }

        private Boolean isFirstWwanCall;
        private Boolean isFirstWlanCall;
        private Boolean showWlanUsage;

        private Int64 mobileVolumeAtReset;
        private Int64 wlanVolumeAtReset;
        private Int64 mobileDurationAtReset;
        private Int64 wlanDurationAtReset;

        private UsageLimit limitWWAN;
        private UsageLimit limitWLAN;

        private UsageMobile currentWWAN;

        private Object lockIt = new Object();

        /// <summary>
        /// Constructor for Usage. Sets all data to default values.
        /// </summary>
        public Usage()
        {
            showWlanUsage = false;
            isFirstWwanCall = true;
            isFirstWlanCall = true;
            limitWWAN = new UsageLimit();
            limitWLAN = new UsageLimit();
            WanList = new List<UsageMobile>();
            WlanList = new List<UsageCommon>();
            Properties = new GenericProperties();
            FirstConnect = true;
            wlanVolumeAtReset = 0;
            wlanDurationAtReset = 0;
            mobileVolumeAtReset = 0;
            mobileDurationAtReset = 0;
        }

        /// <summary>
        /// Initializes internals of Usage, depending on which bearer-type.
        /// Count of entries is limited and usage-limits are checked.
        /// </summary>
        /// <param name="bearer">Bearer-type to initialize Usage for</param>
        private void Initialize(ServiceType bearer)
        {
            Int32 i;

            switch (bearer)
            {
                case ServiceType.WLAN:
                    limitWLAN.Initialize();
                    if (isFirstWlanCall)
                    {
                        // List pruning happens only on the first WLAN call after construction;
                        // later calls only reset the warning flags.
                        if (WlanList.Count > MaxEntries)
                            for (i = WlanList.Count - MaxEntries - 1; i >= 0; i--)
                            {
                                var d = WlanList[i];
                                WlanList.Remove(d);
                            }
                        limitWLAN.WarnWhenDoneBeforeConnecting = false;
                        isFirstWlanCall = false;
                    }
                    // Clearing these flags re-arms every warning, so after a limit change by the
                    // user each threshold or limit message can be shown once more.
                    limitWLAN.WarnBeforeDone = false;
                    limitWLAN.WarnWhenDoneAfterConnecting = false;
                    limitWLAN.WarnWhenDoneBeforeConnecting = false;
                    // Clears the flag that made callers re-run this method, so it runs again only
                    // on the next user change or first call.
                    wlanLimitsChangedByUser = false;
                    break;

                case ServiceType.WWAN:
                case ServiceType.EVDO:
                    limitWWAN.Initialize();
                    if (isFirstWwanCall)
                    {
                        // The view type decides how the mobile history is trimmed: monthly views
                        // keep a month of sessions, other views keep the newest MaxEntries.
                        var viewType = ReadProperty("ViewType", L0UsageViewType.Disabled);
                        if (viewType == L0UsageViewType.Monthly || viewType == L0UsageViewType.Combined)
                        {
                            CollectMonthlyAmount();
                        }
                        else
                        {
                            CollectAmount();
                        }
                        // Pruning happens once per instance; later calls only re-arm the warnings
                        // below.
                        limitWWAN.WarnWhenDoneBeforeConnecting = false;
                        isFirstWwanCall = false;
                    }
                    limitWWAN.WarnBeforeDone = false;
                    limitWWAN.WarnWhenDoneAfterConnecting = false;
                    limitWWAN.WarnWhenDoneBeforeConnecting = false;
                    // Cleared so IsConnectionAllowed and CheckUsageLimits do not re-run this
                    // method until the user changes the limits again.
                    wwanLimitsChangedByUser = false;
                    break;
            }
            // Both limits are logged whatever the bearer, so the log always shows the full limit
            // state.
            Utilities.Logger.Log(TraceLevel.Verbose, limitWWAN.LogLimits());
            Utilities.Logger.Log(TraceLevel.Verbose, limitWLAN.LogLimits());
        }

        /// <summary>
        /// Removes the oldest entries beyond <see cref="MaxEntries"/> from the mobile usage list
        /// and remembers the latest mobile session.
        /// </summary>
        private void CollectAmount()
        {
            // WAN part
            if (WanList.Count > MaxEntries)
            {
                Int32 i;
                // Walks from index Count - MaxEntries - 1 down to 0. Going backwards keeps the
                // indexes still to visit valid while items are removed. Example: 14 entries remove
                // indexes 1 and 0 and keep the newest 12.
                for (i = WanList.Count - MaxEntries - 1; i >= 0; i--)
                {
                    var d = WanList[i];
                    WanList.Remove(d);
                }
            }

            // currentWWAN stays as it was when the list is empty. IsConnectionAllowed checks it
            // against null.
            if (WanList.Count > 0)
            {
                currentWWAN = WanList[WanList.Count - 1];
            }
        }


        /// <summary>
        /// Removes mobile usage entries that started more than a month ago
        /// and remembers the latest mobile session.
        /// </summary>
        private void CollectMonthlyAmount()
        {
            Int32 numberOfMonthsToShow = 1;

            // The month is subtracted in UTC and converted back to local time, so the cutoff is
            // one calendar month before now.
            DateTime today = DateTime.Now;

            var date_universal = today.ToUniversalTime();
            DateTime monthAgo = date_universal.AddMonths(-numberOfMonthsToShow).ToLocalTime();
            var m = WanList.Count - 1;

            // The loop runs only when there are at least two entries. Walking backwards keeps
            // later indexes valid after Remove.
            if (m > 0)
            {
                for (Int32 i = m; i >= 0; i--)
                {
                    var d = WanList[i];
                    // Entries that started before the cutoff are dropped from the stored history
                    // for good, not just hidden.
                    if (d.Start < monthAgo)
                    {
                        WanList.Remove(d);
                    }
                }
            }

            // The newest remaining entry becomes the current mobile session used by
            // IsConnectionAllowed.
            if (WanList.Count > 0)
            {
                currentWWAN = WanList[WanList.Count - 1];
            }
        }

        /// <summary>
        /// Return a string representation of the Usage.
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // Any exception while formatting is turned into the returned text, so logging a Usage
            // never throws.
            try
            {
                // The initial capacity only sizes the buffer. Longer output still grows it.
                var s = new System.Text.StringBuilder(2400);

                if (limitWWAN != null)
                    s.AppendLine(limitWWAN.ToString());
                if (limitWLAN != null)
                    s.AppendLine(limitWLAN.ToString());
                if (Properties != null)
                    s.AppendLine(Properties.ToString());

                // This header names the columns written by UsageMobile.Print for each mobile entry
                // below.
                s.AppendLine("Bearer +StartTime\t\t    +Dur  +Down +Up +R+IMSI             +IMEI\t\t\t+OPID +Account +Reason");
                foreach (UsageMobile u in WanList)
                {
                    s.AppendLine(u.Print());
                }

                s.AppendLine(limitWLAN.ToString());

                foreach (UsageCommon u in WlanList)
                {
                    s.AppendLine(u.ToString());
                }
                return s.ToString();
            }
            catch (Exception e)
            {
                return "Usage(ToString): " + e;
            }
        }
        #region Properties

        /// <summary>
        /// Contains WWAN-specific UsageLimit.
        /// </summary>
        [XmlElement("WWAN", typeof (UsageLimit))]
        public UsageLimit WWAN
        {
            get { return limitWWAN; }
            set { limitWWAN = value; }
        }

        /// <summary>
        /// Contains WLAN-specific UsageLimit.
        /// </summary>
        [XmlElement("WLAN", typeof (UsageLimit))]
        public UsageLimit WLAN
        {
            get { return limitWLAN; }
            set { limitWLAN = value; }
        }

        /// <summary>
        /// Boolean indicating if the Usage have been started before
        /// </summary>
        [XmlAttribute("FirstConnect")]
        public Boolean FirstConnect { get; set; }

        /// <summary>
        ///  Identify which tab to show - Wlan or Wwan
        /// </summary>
        public Boolean ShowWlanUsage
        {
            get { return showWlanUsage; }
            set { showWlanUsage = value; }
        }

        /// <summary>
        /// Property to get/set the Mobile volume at the time of reset by user
        /// </summary>
        public Int64 CurrentalvoZoUsageVolume
        {
            get { return mobileVolumeAtReset; }
            set { mobileVolumeAtReset = value; }
        }

        /// <summary>
        /// Property to get/set the WLAN volume at the time of reset by user
        /// </summary>
        public Int64 CurrentWlanUsageVolume
        {
            get { return wlanVolumeAtReset; }
            set { wlanVolumeAtReset = value; }
        }

        /// <summary>
        /// Property to get/set the Mobile duration at the time of reset by user
        /// </summary>
        public Int64 CurrentalvoZoUsageTime
        {
            get { return mobileDurationAtReset; }
            set { mobileDurationAtReset = value; }
        }

        /// <summary>
        /// Property to get/set the WLAN duration at the time of reset by user
        /// </summary>
        public Int64 CurrentWlanUsageTime
        {
            get { return wlanDurationAtReset; }
            set { wlanDurationAtReset = value; }
        }

        /// <summary>
        /// Generic properties to support configuration on profile level.
        /// </summary>
        public GenericProperties Properties { get; set; }
        #endregion Properties

        /// <summary>
        /// Read a named property, giving default value if absent
        /// </summary>
        /// <param name="name"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public Int64 ReadProperty(String name, Int64 def)
        {
            // Null and empty names are both rejected with ArgumentNullException.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            Int64 r = def;
            // Int64.Parse throws if the stored text is not an integer, for example after a
            // hand-edited profile.
            if (Properties.Exists(name))
            {
                r = Int64.Parse(Properties[name].Val);
            }
            else
            {
                // A missing property is written back with its default, so the profile afterwards
                // holds every name that has been read.
                Properties.Add(name, r.ToString());
            }
            return r;
        }

        /// <summary>
        /// Write a named property
        /// </summary>
        /// <param name="name"></param>
        /// <param name="v"></param>
        public void WriteProperty(String name, Int64 v)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (Properties.Exists(name))
            {
                // The value is stored as text, so ReadProperty(Int64) must be able to parse it
                // back.
                Properties[name].Val = v.ToString();
            }
            else
            {
                Properties.Add(name, v.ToString());
            }
        }

        /// <summary>
        /// Read a named property, giving default value if absent
        /// </summary>
        /// <param name="name"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public L0UsageViewType ReadProperty(String name, L0UsageViewType def)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            L0UsageViewType r = def;
            // Enum.Parse is case-sensitive here and throws if the stored text is not a member name
            // of L0UsageViewType.
            if (Properties.Exists(name))
            {
                var a = Properties[name].Val;
                r = (L0UsageViewType) Enum.Parse(typeof (L0UsageViewType), a);
            }
            else
            {
                // Storing the default makes later reads return the same value even if the caller
                // passes a different default.
                Properties.Add(name, r.ToString());
            }
            return r;
        }

        /// <summary>
        /// Write a named property
        /// </summary>
        /// <param name="name"></param>
        /// <param name="viewtype"></param>
        public void WriteProperty(String name, L0UsageViewType viewtype)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (Properties.Exists(name))
            {
                // Stored as the enum member name, which is the format the enum overload of
                // ReadProperty parses.
                Properties[name].Val = viewtype.ToString();
            }
            else
            {
                Properties.Add(name, viewtype.ToString());
            }
        }

        /// <summary>
        /// Adds the provided UsageMobile instance at the end of the connection list.
        /// </summary>
        /// <param name="usg"></param>
        public void AddConnection(UsageMobile usg)
        {
            if (usg == null)
            {
                throw new ArgumentNullException("usg");
            }
            // The reset carry-over is copied into the new entry and cleared in one locked step, so
            // it is applied to exactly one session.
            lock (lockIt)
            {
                // The values saved by ResetUsage are stored on the entry, so totals can subtract
                // the part used before the reset.
                usg.DurationAtReset = mobileDurationAtReset;
                usg.VolumeAtReset = mobileVolumeAtReset;
                usg.ShowEntry = true;
                WanList.Add(usg);
                mobileDurationAtReset = 0;
                mobileVolumeAtReset = 0;
            }
            // Initialize runs after the new entry is added, so pruning keeps this newest session.
            // It runs outside the lock.
            Initialize(ServiceType.WWAN);
            // Set after Initialize because the pruning inside it also assigns currentWWAN.
            currentWWAN = usg;
        }


        /// <summary>
        /// Replaces the connection list with the provided UsageCommon instance.
        /// </summary>
        /// <param name="usg"></param>
        public void AddWlanConnection(UsageCommon usg)
        {
            if (usg == null)
            {
                throw new ArgumentNullException("usg");
            }
            lock (lockIt)
            {
                // The WLAN list only ever holds the latest session, because it is cleared before
                // each add.
                WlanList.Clear();
                usg.VolumeAtReset = wlanVolumeAtReset;
                usg.DurationAtReset = wlanDurationAtReset;
                usg.ShowEntry = true;
                WlanList.Add(usg);
                wlanDurationAtReset = 0;
                wlanVolumeAtReset = 0;
            }
            // Clears all WLAN warning flags, so each new WLAN session starts with its warnings
            // re-armed.
            Initialize(ServiceType.WLAN);
        }

        /// <summary>
        /// Checks to see if current usage has exceeded limits.
        /// Typically this is called BEFORE attempting a new connection.
        /// </summary>
        /// <param name="bearer">Type of bearer (e.x WLAN, WWAN)</param>
        /// <param name="duration">Duration of the current connection (measured in seconds)</param>
        /// <param name="transfer">Transfer amount for the current connection (measured in bytes)</param>
        /// <returns>True if current data is bellow usage limits</returns>
        public Boolean IsConnectionAllowed(RankModuleType bearer, Int64 transfer, Int64 duration)
        {
            // Reading these properties also adds them with their defaults when they are absent.
            var viewType = ReadProperty("ViewType", L0UsageViewType.Disabled);
            var monthlyView = ReadProperty("SessionAndMonthlySelection", L0UsageViewType.Session);
            switch (bearer)
            {
                case RankModuleType.WWAN:
                case RankModuleType.EVDO:
                    // Initialize runs here only on the first call or after a user limit change, so
                    // the warning flags are otherwise kept.
                    if (wwanLimitsChangedByUser || isFirstWwanCall)
                        Initialize(ServiceType.WWAN);

                    // Blocking applies only in a monthly view, and only once a mobile session has
                    // been recorded.
                    if (currentWWAN != null && ((viewType == L0UsageViewType.Monthly) ||
                                                (viewType == L0UsageViewType.Combined &&
                                                 monthlyView == L0UsageViewType.Monthly)))
                    {
                        // WWAN
                        if (limitWWAN.WarnWhen || limitWWAN.Prevent == TFU.Hard)
                        {
                            // Limits are configured in minutes and KB. They are scaled to seconds
                            // and bytes to match the arguments. Example: 90 minutes gives 5400
                            // seconds.
                            Int64 lMinutes = limitWWAN.LimitMinutes*60;
                            Int64 lkByte = limitWWAN.LimitKB*Utilities.ByteConvertionFactor;
                            // UseData picks exactly one criterion: volume when true, time when
                            // false. The other limit is ignored.
                            if ((transfer >= lkByte && limitWWAN.UseData) || (duration >= lMinutes && !limitWWAN.UseData))
                            {
                                // All warning flags are set, so CheckUsageLimits later shows no
                                // further limit warnings for this bearer until Initialize re-arms
                                // them.
                                limitWWAN.WarnWhenDoneBeforeConnecting = true;
                                limitWWAN.WarnWhenDoneAfterConnecting = true;
                                limitWWAN.WarnBeforeDone = true;
                                return false;
                            }
                        }
                    }
                    break;
                case RankModuleType.Ethernet:
                case RankModuleType.ActiveSync:
                    // Ethernet and ActiveSync use the WLAN limits, but they are never blocked
                    // here. They only get their flags re-armed.
                    if (wlanLimitsChangedByUser || isFirstWlanCall)
                        Initialize(ServiceType.WLAN);

                    break;
                default:
                    // Any other bearer throws rather than being allowed silently.
                    throw new NotImplementedException("IsConnectionAllowed: " + bearer);
            }

            return true;
        }

        /// <summary>
        /// Examines various conditions for a connection to see if allowed by Usage,
        /// as well as if an exception (message) should be presented to the user.
        /// </summary>
        /// <param name="bearer">Type of bearer this connection refers to</param>
        /// <param name="duration">Time of connection in seconds</param>
        /// <param name="data">Volume transferred through connection in bytes</param>
        /// <param name="ex">An (initially null) instance of a UsageException</param>
        /// <returns>True if the connection is allowed</returns>
        public Boolean CheckUsageLimits(ServiceType bearer, Int64 duration, Int64 data, ref UsageException ex)
        {
            // Falling through every check returns false, so false means no warning, while true
            // with ex set means a message is to be shown.
            Boolean connectionAllowed = false;
            Double minutes = 1;
            Double usageInMinutes = 0;
            Double hours = 1;
            Int64 limitInSec, thresholdInSec, limitInKByte;
            Int64 limitInByte = 1, limitInKB = 1, thresholdInByte = 1;
            Double dataInKByte = 1, dataInMB = 1, dataInGByte = 1;

            var viewType = ReadProperty("ViewType", L0UsageViewType.Disabled);
            var monthlyView = ReadProperty("SessionAndMonthlySelection", L0UsageViewType.Session);
            String dt;

            switch (bearer)
            {
                case ServiceType.WLAN:
                {
                    // When WLAN usage is not shown, no WLAN check is made at all.
                    if (!showWlanUsage)
                    {
                        return false;
                    }
                    if (wlanLimitsChangedByUser || isFirstWlanCall)
                        Initialize(bearer);

                    dt = "B=" + bearer + ";D=" + duration + ";Data=" + data + ";Thr-KB=" + limitWLAN.ThresholdKB +
                         ";Thr-Min=" + limitWLAN.ThresholdMinutes;

                    // usageInMinutes holds minutes and minutes holds hours. Example: 5400 seconds
                    // gives 90 and 1.5.
                    usageInMinutes = (Double) duration/60;
                    minutes = (Double) usageInMinutes/60;
                    dataInKByte = Utilities.ByteConversion(data);
                    dataInMB = (Double) dataInKByte/Utilities.ByteConvertionFactor;
                    dataInGByte = (Double) dataInMB/Utilities.ByteConvertionFactor;

                    limitInSec = limitWLAN.LimitMinutes*60;
                    // The hour value of the limit is only used in the hour-based messages.
                    // Example: a 90-minute limit gives 1.5.
                    hours = (Double) limitWLAN.LimitMinutes/60;
                    thresholdInSec = limitWLAN.ThresholdMinutes*60;
                    limitInByte = limitWLAN.LimitKB*Utilities.ByteConvertionFactor;
                    limitInKB = Utilities.ByteConversion(limitWLAN.LimitKB);
                    limitInKByte = Utilities.ByteConversion(limitInKB);
                    thresholdInByte = limitWLAN.ThresholdKB*Utilities.ByteConvertionFactor;

                    // Once the reached-limit warning has been shown, this bearer gets no more
                    // messages until Initialize clears the flags.
                    if (limitWLAN.WarnWhenDoneBeforeConnecting || limitWLAN.WarnWhenDoneAfterConnecting)
                    {
                        return false;
                    }

                    // The reached-limit check comes before the threshold check, so a user past the
                    // limit never gets the "near limit" message.
                    if (limitWLAN.WarnWhen && !limitWLAN.WarnWhenDoneAfterConnecting)
                    {
                        // configured to show warning before AND limit done

                        if (limitWLAN.UseData && data >= limitInByte)
                        {
                            // use volume as data criteria
                            limitWLAN.WarnBeforeDone = true;
                            // Setting both flags makes the reached-limit message appear once and
                            // also suppresses the later threshold message.
                            limitWLAN.WarnWhenDoneAfterConnecting = true;
                            Utilities.Logger.Log(TraceLevel.Verbose, dt + Environment.NewLine + limitWLAN.LogLimits());
                            ex = limitWLAN.ShowMB
                                     ? new UsageException(dt, MessageID.UsageW4, dataInMB, limitInKB)
                                     : new UsageException(dt, MessageID.UsageW2, dataInGByte, limitInKByte);

                            return true; // warning
                        }

                        if (!limitWLAN.UseData && duration >= limitInSec)
                        {
                            // use time as data criteria
                            limitWLAN.WarnBeforeDone = true;
                            limitWLAN.WarnWhenDoneAfterConnecting = true;
                            Utilities.Logger.Log(TraceLevel.Verbose, dt + Environment.NewLine + limitWLAN.LogLimits());
                            // The hour format is used only from 60 minutes up and when ShowHours
                            // is set. Otherwise the message is in minutes.
                            ex = usageInMinutes >= 60 && limitWLAN.ShowHours
                                     ? new UsageException(dt, MessageID.UsageW7, minutes, hours)
                                     : new UsageException(dt, MessageID.UsageW6, usageInMinutes, limitWLAN.LimitMinutes);

                            return true; // warning
                        }
                    }

                    // The threshold warning fires only for usage between the threshold (inclusive)
                    // and the limit (exclusive), and only once.
                    if (limitWLAN.WarnBefore && !limitWLAN.WarnBeforeDone)
                    {
                        // configured to show warning but not when done
                        if (limitWLAN.UseData && data >= thresholdInByte && data < limitInByte)
                        {
                            // use volume as data criteria
                            limitWLAN.WarnBeforeDone = true;
                            Utilities.Logger.Log(TraceLevel.Verbose, dt + Environment.NewLine + limitWLAN.LogLimits());
                            ex = limitWLAN.ShowMB
                                     ? new UsageException(dt, MessageID.UsageW3, dataInMB, limitInKB)
                                     : new UsageException(dt, MessageID.UsageW1, dataInGByte, limitInKByte);
                            return true; // warning
                        }

                        if (!limitWLAN.UseData && duration >= thresholdInSec && duration < limitInSec)
                        {
                            // use time as data criteria
                            limitWLAN.WarnBeforeDone = true;
                            Utilities.Logger.Log(TraceLevel.Verbose, dt + Environment.NewLine + limitWLAN.LogLimits());
                            ex = usageInMinutes >= 60 && limitWLAN.ShowHours
                                     ? new UsageException(dt, MessageID.UsageW5, minutes, hours)
                                     : new UsageException(dt, MessageID.UsageW0, usageInMinutes, limitWLAN.LimitMinutes);
                            return true; // warning
                        }
                    }
                    break;
                }
                case ServiceType.WWAN:
                case ServiceType.EVDO:
                {
                    if (wwanLimitsChangedByUser || isFirstWwanCall)
                        Initialize(bearer);

                    dt = "B=" + bearer + ";D=" + duration + ";Data=" + data + ";Thr-KB=" + limitWWAN.ThresholdKB +
                         ";Thr-Min=" + limitWWAN.ThresholdMinutes;

                    usageInMinutes = (Double) duration/60;
                    minutes = (Double) usageInMinutes/60;
                    dataInKByte = Utilities.ByteConversion(data);
                    dataInMB = (Double) dataInKByte/Utilities.ByteConvertionFactor;
                    dataInGByte = (Double) dataInMB/Utilities.ByteConvertionFactor;

                    limitInSec = limitWWAN.LimitMinutes*60;
                    hours = (Double) limitWWAN.LimitMinutes/60;
                    thresholdInSec = limitWWAN.ThresholdMinutes*60;
                    limitInByte = limitWWAN.LimitKB*Utilities.ByteConvertionFactor;
                    limitInKB = Utilities.ByteConversion(limitWWAN.LimitKB);
                    limitInKByte = Utilities.ByteConversion(limitInKB);
                    thresholdInByte = limitWWAN.ThresholdKB*Utilities.ByteConvertionFactor;

                    // In a monthly view with a hard limit, reaching the limit returns true with ex
                    // set to null before any warning logic runs.
                    if ((viewType == L0UsageViewType.Monthly) ||
                        (viewType == L0UsageViewType.Combined && monthlyView == L0UsageViewType.Monthly))
                    {
                        // WWAN
                        if (limitWWAN.Prevent == TFU.Hard)
                        {
                            if ((limitWWAN.UseData && data >= limitInByte) || (!limitWWAN.UseData && duration >= limitInSec))
                            {
                                // Callers get true without an exception object in this case, so
                                // they must not assume ex is set whenever true is returned.
                                ex = null;
                                return true;
                            }
                        }
                    }

                    // After the reached-limit warning has been shown once, later calls return
                    // false until Initialize re-arms the flags.
                    if (limitWWAN.WarnWhenDoneBeforeConnecting || limitWWAN.WarnWhenDoneAfterConnecting)
                    {
                        return false;
                    }

                    // The reached-limit check comes first, so usage over the limit never produces
                    // the threshold message.
                    if (limitWWAN.WarnWhen && !limitWWAN.WarnWhenDoneAfterConnecting)
                    {
                        // configured to show warning before AND limit done
                        if (limitWWAN.UseData && data >= limitInByte)
                        {
                            // use volume as data criteria
                            limitWWAN.WarnBeforeDone = true;
                            limitWWAN.WarnWhenDoneAfterConnecting = true;
                            Utilities.Logger.Log(TraceLevel.Verbose, dt + Environment.NewLine + limitWWAN.LogLimits());
                            ex = limitWWAN.ShowMB
                                     ? new UsageException(dt, MessageID.UsageW13, dataInMB, limitInKB)
                                     : new UsageException(dt, MessageID.UsageW14, dataInGByte, limitInKByte);
                            return true; // warning
                        }

                        if (!limitWWAN.UseData && duration >= limitInSec)
                        {
                            // use time as data criteria
                            limitWWAN.WarnBeforeDone = true;
                            limitWWAN.WarnWhenDoneAfterConnecting = true;
                            Utilities.Logger.Log(TraceLevel.Verbose, dt + Environment.NewLine + limitWWAN.LogLimits());
                            ex = usageInMinutes >= 60 && limitWWAN.ShowHours
                                     ? new UsageException(dt, MessageID.UsageW9, minutes, hours)
                                     : new UsageException(dt, MessageID.UsageW8, usageInMinutes, limitWWAN.LimitMinutes);

                            return true; // warning
                        }
                    }

                    // The threshold message is shown at most once per arming, and only while usage
                    // is still below the limit.
                    if (limitWWAN.WarnBefore && !limitWWAN.WarnBeforeDone)
                    {
                        // configured to show warning but not when done
                        if (limitWWAN.UseData && data >= thresholdInByte && data < limitInByte)
                        {
                            // use volume as data criteria
                            limitWWAN.WarnBeforeDone = true;
                            Utilities.Logger.Log(TraceLevel.Verbose, dt + Environment.NewLine + limitWWAN.LogLimits());

                            ex = limitWWAN.ShowMB
                                     ? new UsageException(dt, MessageID.UsageW11, dataInMB, limitInKB)
                                     : new UsageException(dt, MessageID.UsageW12, dataInGByte, limitInKByte);
                            return true; // warning
                        }

                        if (!limitWWAN.UseData && duration >= thresholdInSec && duration < limitInSec)
                        {
                            // use time as data criteria
                            limitWWAN.WarnBeforeDone = true;
                            Utilities.Logger.Log(TraceLevel.Verbose, dt + Environment.NewLine + limitWWAN.LogLimits());
                            ex = usageInMinutes >= 60 && limitWWAN.ShowHours
                                     ? new UsageException(dt, MessageID.UsageW10, minutes, hours)
                                     : new UsageException(dt, MessageID.UsageW15, usageInMinutes, limitWWAN.LimitMinutes);

                            return true; // warning
                        }
                    }
                    break;
                }
                default:
                    throw new NotImplementedException("CheckUsageLimits: " + bearer);
            }

            return connectionAllowed; // all limits passed
        }

        private static QualaliaMessage ReadQualaliaMessage(QualaliaMessage message, ref String title, ref Boolean show,
            ref MessageBoxIcon useIcon)
        {
            // The icon and the show flag are always copied. The title is replaced only when the
            // message has a non-empty caption.
            show = message.Show;
            useIcon = message.Icon;
            if (!String.IsNullOrEmpty(message.Caption))
            {
                title = message.Caption;
            }
            return message;
        }

        /// <summary>
        /// findout startdate and enddate based on the start date and current date
        /// </summary>
        /// <param name="startDay"></param>
        /// <param name="startDate"></param>
        /// <param name="stopDate"></param>
        public void CalculateStartEndDay(Int32 startDay, out DateTime startDate, out DateTime stopDate)
        {
            // The month is subtracted in UTC and converted back, so monthAgo is one calendar month
            // before now in local time.
            DateTime current = DateTime.Now;
            var date_universal = current.ToUniversalTime();
            DateTime monthAgo = date_universal.AddMonths(-1).ToLocalTime();

            var lastMonthDays = DateTime.DaysInMonth(monthAgo.Year, monthAgo.Month);

            // The billing period starts this month on startDay or, if that day has not come yet,
            // in the previous month. Example: startDay 25 on 10 March gives 25 February.
            if (startDay <= current.Day)
            {
                //current month only					
                startDate = new DateTime(current.Year, current.Month, startDay, 0, 0, 0);
                stopDate = current;
            }
            else
            {
                //current last day < startday
                startDate = lastMonthDays < startDay
                                ? new DateTime(monthAgo.Year, monthAgo.Month, lastMonthDays, 0, 0, 0)
                                : new DateTime(monthAgo.Year, monthAgo.Month, startDay, 0, 0, 0);

                stopDate = current;
            }
        }

        /// <summary>
        /// Resets the Usage list/count for the provided bearer.
        /// </summary>
        /// <param name="bearer">Type of bearer (e.x WLAN, WWAN)</param>
        public void Reset(ServiceType bearer)
        {
            // Reset removes entries. ResetUsage only hides them and keeps them in the history.
            lock (lockIt)
            {
                switch (bearer)
                {
                    case ServiceType.WLAN:
                        WlanList.Clear();
                        break;

                    case ServiceType.WWAN:
                    case ServiceType.EVDO:
                        WanList.Clear();
                        // Cleared with the list so IsConnectionAllowed does not apply a monthly
                        // block from a removed session.
                        currentWWAN = null;
                        break;
                    default:
                        throw new NotImplementedException("Reset: " + bearer);
                }
            }
        }

        /// <summary>
        /// Mark the usage entries as not visible and update reset volume with volume remaining with driver hence not visible to user
        /// </summary>
        /// <param name="bearer">Bearer type</param>
        /// <param name="previous">If true, then just mark the usage entries as not visible</param>
        /// <param name="duration">Remaining time with mobile driver which is not visible to user</param>
        /// <param name="volume">Remaining volume with driver which is not visible to user</param>
        public void ResetUsage(ServiceType bearer, Boolean previous, Int64 duration, Int64 volume)
        {
            Int32 i;
            lock (lockIt)
            {
                switch (bearer)
                {
                    case ServiceType.WLAN:
                        if (WlanList.Count > 0)
                            for (i = 0; i < WlanList.Count; i++)
                            {
                                WlanList[i].ShowEntry = false;
                            }
                        // When previous is true, only visibility changes and the carry-over values
                        // stay as they were.
                        if (!previous)
                        {
                            wlanVolumeAtReset = volume;
                            wlanDurationAtReset = duration;
                        }
                        break;

                    case ServiceType.WWAN:
                    case ServiceType.EVDO:
                        if (WanList.Count > 0)
                            for (i = 0; i < WanList.Count; i++)
                            {
                                WanList[i].ShowEntry = false;
                            }
                        if (!previous)
                        {
                            // The next AddConnection stores these values on its entry and clears
                            // them, so the amounts used before the reset are subtracted from that
                            // session.
                            mobileDurationAtReset = duration;
                            mobileVolumeAtReset = volume;
                        }
                        break;
                    default:
                        throw new NotImplementedException("Reset: " + bearer);
                }
            }
        }

        /// <summary>
        /// Accumulate mobile entries to calculate the usage for 
        /// Monthly and Combined view usage
        /// </summary>
        /// <param name="volume"></param>
        /// <returns></returns>
        public Int64 GetUsageMobile(Boolean volume)
        {
            lock (lockIt)
            {
                try
                {
                    // Outside a monthly view the result is always 0.
                    var viewType = ReadProperty("ViewType", L0UsageViewType.Disabled);
                    var monthlyView = ReadProperty("SessionAndMonthlySelection", L0UsageViewType.Session);
                    var monthlyviewSelected = (viewType == L0UsageViewType.Monthly) ||
                                              (viewType == L0UsageViewType.Combined &&
                                               monthlyView == L0UsageViewType.Monthly);
                    if (monthlyviewSelected)
                    {
                        Int64 totalHours = 0;
                        Int64 totalMinutes = 0;
                        DateTime startDate, stopDate;
                        // The period runs from the configured StartDay through now. The start is
                        // inclusive and the end exclusive.
                        CalculateStartEndDay(limitWWAN.StartDay, out startDate, out stopDate);
                        if (WanList.Count > 0)
                            for (Int32 i = 0; i < WanList.Count; i++)
                            {
                                UsageMobile entry = WanList[i];
                                // Entries hidden by ResetUsage are excluded from the totals.
                                if (entry.ShowEntry)
                                {
                                    // Sessions are matched by start time only, so a session that
                                    // started before the period is not counted even if it ran into
                                    // it.
                                    if ((startDate <= entry.Start) && (entry.Start < stopDate))
                                    {
                                        // Down and Up are scaled by the conversion factor and then
                                        // reduced by the volume carried over at reset.
                                        totalMinutes = totalMinutes +
                                                       ((entry.Down + entry.Up)*Utilities.ByteConvertionFactor) -
                                                       entry.VolumeAtReset;
                                        totalHours = totalHours + (entry.Duration - entry.DurationAtReset);
                                    }
                                }
                            }
                        // volume chooses the summed volume when true and the summed duration when
                        // false.
                        return volume ? totalMinutes : totalHours;
                    }
                    return 0;
                }
                catch (Exception e)
                {
                    Utilities.Logger.Log(TraceLevel.Error, e, "Error while accumulating usage");
                    return 0;
                }
            }
        }

        /// <summary>
        /// Fetches the latest session for the provided bearer type
        /// </summary>
        /// <param name="bearer">Type of bearer (i.e. WLAN or WWAN)</param>
        /// <returns>
        /// The latest <see cref="UsageCommon"/> session in cases of WLAN, otherwise a <see cref="UsageMobile"/> session
        /// </returns>
        public UsageCommon LastSession(ServiceType bearer)
        {
            lock (lockIt)
            {
                switch (bearer)
                {
                    case ServiceType.WLAN:
                        return LastWLANSession();

                    case ServiceType.WWAN:
                    case ServiceType.EVDO:
                        return LastWWANSession();

                    default:
                        throw new NotImplementedException("LastSession: " + bearer);
                }
            }
        }

        /// <summary>
        /// Fetches the latest session for WWAN
        /// </summary>
        /// <returns><see cref="UsageMobile"/>last session, could be null if nothing recorded yet</returns>
        public UsageMobile LastWWANSession()
        {
            if (WanList != null && WanList.Count > 0)
            {
                return WanList[WanList.Count - 1];
            }
            return null;
        }

        // Names the core uses for the mobile (WWAN) members above
        public Int64 GetalvoZoUsage(Boolean volume) { return GetUsageMobile(volume); }
        public UsageMobile GetalvoZoLastSession() { return LastWWANSession(); }
        public Boolean IsMobileConnectionAllowed(Int64 transfer, Int64 duration) { return IsConnectionAllowed(RankModuleType.WWAN, transfer, duration); }
        public void ResetalvoZoUsage(Boolean previous, Int64 duration, Int64 volume) { ResetUsage(ServiceType.WWAN, previous, duration, volume); }

        /// <summary>
        /// Fetches the latest session for WLAN
        /// </summary>
        /// <returns><see cref="UsageCommon"/>last session, could be null if nothing recorded yet</returns>
        public UsageCommon LastWLANSession()
        {
            if (WlanList != null && WlanList.Count > 0)
            {
                return WlanList[WlanList.Count - 1];
            }
            return null;
        }

        /// <summary>
        /// From seconds to number minutes
        /// </summary>
        /// <param name="seconds">Total time in seconds</param>
        /// <returns>Number of full minutes in <paramref name="seconds"/>, rounded up to next minute if remainder is greater than 30</returns>
        private static Int64 GetSessionMinutes(Int64 seconds)
        {
            Int64 d = 0;

            if (seconds > 0)
            {
                d = seconds/60;

                // Rounds to the nearest minute, with exactly 30 rounding down. Example: 150
                // seconds gives 2 and 151 gives 3. Zero or negative input gives 0.
                if (seconds%60 > 30)
                {
                    d++;
                }
            }
            return d;
        }
        /// <summary>
        /// Calculate number of hours from total number of minutes
        /// </summary>
        /// <param name="totalMin"></param>
        /// <returns></returns>
        private static Int64 GetHours(Int64 totalMin)
        {
            Int64 hrs = 0;
            // Values up to and including 60 give 0 hours. Example: 125 gives 2.
            if (totalMin > 60)
            {
                hrs = totalMin/60;
            }
            return hrs;
        }
        /// <summary>
        /// Calculates number of minutes left after deductiing number of hours
        /// </summary>
        /// <param name="totalMin"></param>
        /// <returns></returns>
        private static Int64 GetMinutes(Int64 totalMin)
        {
            Int64 mins = totalMin;
            // Values up to and including 60 are returned unchanged. Example: 125 gives 5 and 60
            // gives 60.
            if (totalMin > 60)
            {
                mins = totalMin%60;
            }
            return mins;
        }
    }
}
