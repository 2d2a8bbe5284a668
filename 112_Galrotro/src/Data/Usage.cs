/*
 * Keeps the history of mobile (WAN/WWAN) and WLAN connection sessions, with one UsageLimit per
 * bearer, a string-keyed property store and per-bearer reset baselines, all carried in one
 * XML-serializable object. New sessions come in through AddConnection or AddWlanConnection. Each
 * stamps the pending reset baseline onto the session, then runs Initialize to recompute limits,
 * clear warning flags and, on the first call for the bearer, prune old history.
 * IsConnectionAllowed and CheckUsageLimits compare caller-supplied duration and data against those
 * limits, and use the limits' warning flags so that each warning fires once per session.
 * ResetUsage hides sessions and records a baseline, and GetUsageMobile sums the visible sessions
 * in the current monthly window minus their baselines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.ServiceProcess;
using Galrotro.Base.Contracts;

namespace Galrotro.Data
{
    /// <summary>
    /// Instances hold the session lists, both limits, the properties and the counters, but the two
    /// "changed by user" flags are static, so one limit edit affects every Usage object in the
    /// process.
    /// </summary>
    [Serializable()]
    public sealed class Usage
    {
        /// <summary>
        /// Upper bound on history entries kept when a list is pruned by count; for example a list
        /// of 15 loses its 3 oldest entries and keeps the newest 12.
        /// </summary>
        private const int MaxEntries = 12;

        /// <summary>
        /// Gets the WAN list.
        /// </summary>
        /// <value>The WAN list.</value>
        [XmlElement("Wan", typeof(UsageMobile))]
        public readonly List<UsageMobile> WanList;

        /// <summary>
        /// Gets the WLAN list.
        /// </summary>
        /// <value>The WLAN list.</value>
        [XmlElement("Wlan", typeof(UsageCommon))]
        public readonly List<UsageCommon> WlanList;

        /// <summary>
        /// Boolean variable used to read the WLAN limits are changed by user.
        /// </summary>
        private static bool wlanLimitsChangedByUser = false;

        /// <summary>
        /// Boolean variable used to read the WWAN limits are changed by user.
        /// </summary>
        private static bool wwanLimitsChangedByUser = false;

        /// <summary>
        /// UsageLimit.Changed sets this for WAN or WWAN; the next IsConnectionAllowed or
        /// CheckUsageLimits call then runs Initialize, which clears it again.
        /// </summary>
        internal static bool WwanLimitsChangedByUser
        {
            get { return wwanLimitsChangedByUser; }
            set { wwanLimitsChangedByUser = value; }
        }

        /// <summary>
        /// UsageLimit.Changed sets this for WLAN; the next WLAN check runs Initialize, which clears
        /// it.
        /// </summary>
        internal static bool WlanLimitsChangedByUser
        {
            get { return wlanLimitsChangedByUser; }
            set { wlanLimitsChangedByUser = value; }
        }

        /// <summary>
        /// WLAN usage starts hidden, so CheckUsageLimits ignores WLAN until ShowWlanUsage is set,
        /// and both first-call flags start raised so the first check or connection per bearer runs
        /// the one-time pruning in Initialize.
        /// </summary>
        public Usage() 
        {
            ShowWlanUsage = false;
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
        /// Guards the lists and reset counters in AddConnection, AddWlanConnection, Reset,
        /// ResetUsage, GetUsageMobile and LastSession; Initialize and the two limit checks run
        /// outside it.
        /// </summary>
        private object lockIt = new object();

        /// <summary>
        /// Stays true until the first WAN/WWAN Initialize; while true it forces initialization in
        /// the checks and enables the one-time pruning.
        /// </summary>
        private bool isFirstWwanCall;

        private bool isFirstWlanCall;

        /// <summary>
        /// Recomputes the bearer's derived limits through UsageLimit.Initialize, then clears its
        /// three warning flags and the matching user-changed flag. Only the first call for each
        /// bearer also prunes history: WLAN by count, and WAN/WWAN by age when the stored ViewType
        /// is Monthly or SessionAndMonthly, otherwise by count. Any other ServiceType falls through
        /// without changes, and both limits are logged either way.
        /// </summary>
        void Initialize(ServiceType bearer)
        {
            switch (bearer)
            {
                case ServiceType.Wlan:
                    limitWLAN.Initialize();

                    if (isFirstWlanCall)
                    {
                        if (WlanList.Count > MaxEntries)
                        {
                            // Removing indices start down to 0 drops start + 1 = Count -
                            // MaxEntries of the oldest entries; e.g. Count 15 gives start 2 and
                            // removes three, leaving 12. Walking downward keeps the indices still
                            // to be visited from shifting as items go.
                            int start = WlanList.Count - MaxEntries - 1;
                            for (int i = start; i >= 0; --i)
                            {
                                UsageCommon item = WlanList[i];
                                WlanList.Remove(item);
                            }
                        }
                        
                        limitWLAN.WarnWhenDoneBeforeConnecting = false;
                        isFirstWlanCall = false;
                    }

                    // These resets run on every Initialize, not only the first, so each new
                    // connection or user limit change re-arms all warnings for the bearer.
                    limitWLAN.WarnBeforeDone = false;
                    limitWLAN.WarnWhenDoneAfterConnecting = false;
                    limitWLAN.WarnWhenDoneBeforeConnecting = false;
                    wlanLimitsChangedByUser = false;
                    break;

                case ServiceType.Wan:
                case ServiceType.Wwan:
                    limitWWAN.Initialize();

                    if (isFirstWwanCall)
                    {
                        // Reading also stores "Default" under ViewType when no value is saved yet,
                        // so the key exists in Properties after the first call.
                        ViewType viewtype = ReadProperty("ViewType", ViewType.Default);
                        if (viewtype == ViewType.Monthly || viewtype == ViewType.SessionAndMonthly)
                            CollectMonthlyAmount();
                        else
                            CollectAmount();

                        limitWWAN.WarnWhenDoneBeforeConnecting = false;
                        isFirstWwanCall = false;
                    }

                    limitWWAN.WarnBeforeDone = false;
                    limitWWAN.WarnWhenDoneAfterConnecting = false;
                    limitWWAN.WarnWhenDoneBeforeConnecting = false;
                    wwanLimitsChangedByUser = false;
                    break;
            }
            Utilities.Logger.Log(TraceLevel.Verbose, limitWWAN.LogLimits());
            Utilities.Logger.Log(TraceLevel.Verbose, limitWLAN.LogLimits());
        }

        /// <summary>
        /// Cuts the mobile list to the newest MaxEntries, in the same way as the WLAN branch of
        /// Initialize, and makes the last remaining entry current; an empty list leaves currentWWAN
        /// unchanged.
        /// </summary>
        void CollectAmount()
        {
            if (WanList.Count > MaxEntries)
            {
                int start = WanList.Count - MaxEntries - 1;
                for (int i=start; i>= 0;--i )
                {
                    UsageMobile item = WanList[i];
                    WanList.Remove(item);
                }
            }                      
            
            if (WanList.Count > 0)
            {
                currentWWAN = WanList[WanList.Count - 1];
            }
        }

        /// <summary>
        /// Prunes mobile history by age instead of count, walking backwards so removals don't
        /// disturb indices not yet visited, then makes the newest remaining session current.
        /// </summary>
        void CollectMonthlyAmount()
        {
            DateTime technicalCurrentTime = DateTime.Now;
            int monthsCount = 1;// Monthly means 1 month, but this value can be parameter in future
            // The one-month step is taken in UTC and converted back, giving roughly the same local
            // clock time a calendar month earlier; e.g. at 15 April 10:00, sessions that started
            // before about 15 March 10:00 are removed.
            DateTime startDateTimeAsLocal = technicalCurrentTime.ToUniversalTime().AddMonths(-monthsCount).ToLocalTime();
            int NumberOfEntries = WanList.Count - 1;
            if (NumberOfEntries > 0)
            {
                for (int i = NumberOfEntries; i >= 0; --i)
                {
                    UsageMobile item = WanList[i];
                    if (item.Start < startDateTimeAsLocal)
                    {
                        WanList.Remove(item);
                    }
                }
            }

            if (WanList.Count > 0)
            {
                currentWWAN = WanList[WanList.Count - 1];
            }
        }


        /// <summary>
        /// Builds a diagnostic text dump: both limits, the properties, a column header, each mobile
        /// session through Print and then the WLAN data; an exception while formatting is returned
        /// as text rather than thrown.
        /// </summary>
        public override string ToString()
        {
            try
            {
                StringBuilder result = new StringBuilder(2400);

                if (limitWWAN != null)
                    result.AppendLine(limitWWAN.ToString());

                if (limitWLAN != null)
                    result.AppendLine(limitWLAN.ToString());

                if (Properties != null)
                    result.AppendLine(Properties.ToString());

                result.AppendLine("Bearer +StartTime\t\t    +Dur  +Down +Up +R+IMSI             +IMEI\t\t\t+OPID +Account +Reason");

                foreach (UsageMobile usgWAN in WanList)
                    result.AppendLine(usgWAN.Print());

                result.AppendLine(limitWLAN.ToString());

                foreach (UsageCommon usgWLAN in WlanList)
                    result.AppendLine(usgWLAN.ToString());

                return result.ToString();
            }
            catch (Exception ee)
            {
                return "Usage(ToString): " + ee.ToString();
            }
        }

        #region limits
        /// <summary>
        /// Serialized as the WWAN element; the limit's derived values and warning flags are
        /// XmlIgnore, so they must be rebuilt by Initialize after loading.
        /// </summary>
        [XmlElement("WWAN", typeof(UsageLimit))]
        public UsageLimit WWAN
        {
            get { return limitWWAN; }
            set { limitWWAN = value; }
        }

        private UsageLimit limitWWAN;

        [XmlElement("WLAN", typeof(UsageLimit))]
        public UsageLimit WLAN
        {
            get { return limitWLAN; }
            set { limitWLAN = value; }
        }

        private UsageLimit limitWLAN;

        /// <summary>
        /// Boolean to check first connect.
        /// </summary>
        /// <value><c>true</c> if [first connect]; otherwise, <c>false</c>.</value>
        [XmlAttribute("FirstConnect")]
        public bool FirstConnect { get; set; }


        private bool showWlanUsage;
        
        /// <summary>
        /// While false, CheckUsageLimits returns false for WLAN at once, without initializing or
        /// checking any limit.
        /// </summary>
        public bool ShowWlanUsage
        {
            get { return showWlanUsage; }
            set 
            {
                showWlanUsage = value;
            }
        }
        #endregion

        #region total values
        /// <summary>
        /// Baseline set by ResetUsage; AddConnection copies it into the next session's
        /// VolumeAtReset and zeroes it, so it applies to exactly one session.
        /// </summary>
        private long mobileVolumeAtReset;

        public long CurrentalvoZoUsageVolume
        {
            get { return mobileVolumeAtReset; }
            set { mobileVolumeAtReset = value; }
        }

        private long wlanVolumeAtReset;

        public long CurrentWlanUsageVolume
        {
            get { return wlanVolumeAtReset; }
            set { wlanVolumeAtReset = value; }
        }

        /// <summary>
        /// Duration baseline handled like mobileVolumeAtReset: set by ResetUsage, copied into one
        /// new session's DurationAtReset, then zeroed.
        /// </summary>
        private long mobileDurationAtReset;

        public long CurrentalvoZoUsageTime
        {
            get { return mobileDurationAtReset; }
            set { mobileDurationAtReset = value; }
        }

        private long wlanDurationAtReset;

        public long CurrentWlanUsageTime
        {
            get { return wlanDurationAtReset; }
            set { wlanDurationAtReset = value; }
        }
        #endregion

        #region view type
        public GenericProperties Properties { get; set; }

        /// <summary>
        /// Returns the stored value parsed as a long, or stores def and returns it when the key is
        /// missing, so a read can create an entry. A stored text that isn't a valid long makes
        /// long.Parse throw, and a null or empty name throws ArgumentNullException.
        /// </summary>
        public long ReadProperty(string name, long def)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            long ret = def;
            if (Properties.Exists(name))
            {
                ret = long.Parse(Properties[name].Val);
            }
            else
            {
                Properties.Add(name, ret.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Overwrites an existing entry or adds a new one, storing the decimal text that the
        /// matching ReadProperty parses back.
        /// </summary>
        public void WriteProperty(string name, long v)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            if (Properties.Exists(name))
                Properties[name].Val = v.ToString();
            else
                Properties.Add(name, v.ToString());
        }

        /// <summary>
        /// Parses the stored text as a ViewType member name with Enum.Parse, which throws when no
        /// member matches; a missing key is filled with def's name. The callers here read
        /// "ViewType" with default Default and "SessionAndMonthlySelection" with default None, so
        /// those are the values a fresh store returns.
        /// </summary>
        public ViewType ReadProperty(string name, ViewType def)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            ViewType ret = def;
            if (Properties.Exists(name))
            {
                ret = (ViewType)Enum.Parse(typeof(ViewType), Properties[name].Val);
            }
            else
            {
                Properties.Add(name, ret.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Stores the member name, the exact form the ViewType overload of ReadProperty parses.
        /// </summary>
        public void WriteProperty(string name, ViewType viewtype)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            if (Properties.Exists(name))
                Properties[name].Val = viewtype.ToString();
            else
                Properties.Add(name, viewtype.ToString());
        }
        #endregion

        #region connection
        /// <summary>
        /// Add a connection
        /// </summary>
        /// <param name="usg">The usg.</param>
        public void AddConnection(UsageMobile usg)
        {
            if (usg == null)
                throw new ArgumentNullException("usg");

            // Under the lock the pending baseline moves onto the new session and is zeroed, and
            // the session is appended as visible. Initialize then runs outside the lock. On the
            // first call it may prune, and pruning by count keeps the new last entry. It also
            // re-arms warnings for the new session before the session becomes current.
            lock (lockIt)
            {
                usg.DurationAtReset = mobileDurationAtReset;
                usg.VolumeAtReset = mobileVolumeAtReset;

                usg.ShowEntry = true;
                WanList.Add(usg);

                mobileDurationAtReset = 0;
                mobileVolumeAtReset = 0;
            }

            Initialize(ServiceType.Wan);
            currentWWAN = usg;
        }

        /// <summary>
        /// Adds the WLAN connection.
        /// </summary>
        /// <param name="usg">The usg.</param>
        public void AddWlanConnection(UsageCommon usg)
        {
            if (usg == null)
                throw new ArgumentNullException("usg");

            lock (lockIt)
            {
                // Clearing first means the WLAN list holds only this one session after a
                // connection, while the mobile list keeps history.
                WlanList.Clear();

                usg.VolumeAtReset = wlanVolumeAtReset;
                usg.DurationAtReset = wlanDurationAtReset;

                usg.ShowEntry = true;
                WlanList.Add(usg);

                wlanDurationAtReset = 0;
                wlanVolumeAtReset = 0;
            }

            Initialize(ServiceType.Wlan);
        }

        /// <summary>
        /// Determines whether [is connection allowed] [the specified bearer].
        /// </summary>
        /// <param name="bearer">RankModuleType.</param>
        /// <param name="transfer">The transfer.</param>
        /// <param name="duration">The duration.</param>
        /// <returns>
        /// <c>true</c> if the connection is allowed by the module<c>false</c>.
        /// </returns>
        public bool IsConnectionAllowed(RankModuleType bearer, long transfer, long duration)
        {
            // The WLAN module types are always allowed, after re-initializing when limits changed
            // or were never computed. A mobile connection is refused only when all of these hold:
            // a current session exists, the effective view is monthly, warn-when-reached or
            // prevention is on, and the measure picked by UseData has reached its limit. Other
            // module types throw NotImplementedException.
            ViewType viewtype = ReadProperty("ViewType", ViewType.Default);
            ViewType svmtype = ReadProperty("SessionAndMonthlySelection", ViewType.None);

            switch (bearer)
            {
                case RankModuleType.Module_Wlan:
                case RankModuleType.Module_IP_Wlan:
                    if (wlanLimitsChangedByUser || isFirstWlanCall)
                        Initialize(ServiceType.Wlan);
                    break;

                case RankModuleType.Module_IP_GPRSPS:
                case RankModuleType.Module_IP_HighSpeedPS:
                    if (wwanLimitsChangedByUser || isFirstWwanCall)
                        Initialize(ServiceType.Wan);

                    // && binds tighter than ||, so the view counts as monthly when ViewType is
                    // Monthly, or when it is SessionAndMonthly with Monthly selected;
                    // CheckUsageLimits and GetUsageMobile use the same test.
                    if (currentWWAN != null &&
                        (viewtype == ViewType.Monthly || viewtype == ViewType.SessionAndMonthly && svmtype==ViewType.Monthly) &&
                        (limitWWAN.WarnWhen || limitWWAN.Prevent == TFU.On))
                    {
                        // The comparison is made in seconds and bytes; e.g. LimitMinutes 30 gives
                        // 1800, so with UseData false a duration of 1800 refuses the connection.
                        // LimitKB already holds Data times the factor and is multiplied by it
                        // again here.
                        long durationThresholdAsSeconds = limitWWAN.LimitMinutes * 60;
                        long transferThresholdAsBytes = limitWWAN.LimitKB * Utilities.ByteConvertionFactor;
                        if ((transfer >= transferThresholdAsBytes && limitWWAN.UseData) ||
                            (duration >= durationThresholdAsSeconds && !limitWWAN.UseData))
                        {
                            // With these flags raised, later CheckUsageLimits calls give no done
                            // or approaching warning for the mobile bearer until Initialize clears
                            // them.
                            limitWWAN.WarnWhenDoneBeforeConnecting = true;
                            limitWWAN.WarnWhenDoneAfterConnecting = true;
                            limitWWAN.WarnBeforeDone = true;
                            return false;
                        }
                    }
                    break;

                default:
                    throw new NotImplementedException("IsConnectionAllowed: " + bearer);
            }

            return true;
        }

        /// <summary>
        /// Returns true when the caller must act: ex then holds the message to show, or ex is null
        /// for a monthly mobile limit with prevention on, meaning the connection is prevented.
        /// Otherwise it returns false and leaves ex as passed in. Per bearer the order is: done
        /// flags already set stop everything, then the reached-limit warning, then the approaching
        /// warning between threshold and limit. limitReached is never changed, so falling through
        /// returns false.
        /// </summary>
        public bool CheckUsageLimits(ServiceType bearer, long duration, long data, ref UsageException ex)
        {
            bool limitReached = false;
            double dataInMB = 1;
            double dataInKB = 0;
            double dataInGB = 1;
            long limitsInSeconds = 1;
            long thresholdInSeconds = 1;
            double limitsInKB = 1;
            long volumeAsKB = 1;
            long volumeAsBytes = 1;
            long limitKBinBytes = 1;
            long thresholdKBinBytes = 1;
            double dataInGBAsKB = 1;
            double dataInGBAsMB = 1;
            
            ViewType viewtype = ReadProperty("ViewType", ViewType.Default);
            ViewType svmtype = ReadProperty("SessionAndMonthlySelection", ViewType.None);

            switch (bearer)
            {
                case ServiceType.Wlan:

                    // Hidden WLAN usage is never checked, and the first-call initialization is
                    // skipped with it.
                    if (!showWlanUsage)
                        return false;

                    if (wlanLimitsChangedByUser || isFirstWlanCall)
                        Initialize(bearer);

                    // options records the bearer, the inputs and the thresholds, and goes both
                    // into the log and into any UsageException built below.
                    string options = "B=" + bearer +
                        ";D=" + duration +
                        ";Data=" + data +
                        ";Thr-KB=" + limitWLAN.ThresholdKB +
                        ";Thr-Min=" + limitWLAN.ThresholdMinutes;

                    // Worked values: a duration of 5400 gives dataInKB 90 and dataInMB 1.5, and
                    // limitsInKB is LimitMinutes / 60.0, e.g. 90 gives 1.5, so hour-based messages
                    // get usage and limit on the same scale.
                    dataInKB = duration / 60.0;
                    dataInMB = dataInKB / 60.0;
                    dataInGB = Utilities.ByteConversion(data);
                    dataInGBAsKB = dataInGB / Utilities.ByteConvertionFactor;
                    dataInGBAsMB = dataInGBAsKB / Utilities.ByteConvertionFactor;

                    // With LimitMinutes 60 and the 85 percent threshold, ThresholdMinutes is 51,
                    // so limitsInSeconds is 3600 and thresholdInSeconds 3060; the KB limits are
                    // multiplied by ByteConvertionFactor so they can be compared with data.
                    limitsInSeconds = limitWLAN.LimitMinutes * 60;
                    limitsInKB = limitWLAN.LimitMinutes / 60.0;
                    thresholdInSeconds = limitWLAN.ThresholdMinutes * 60;
                    limitKBinBytes = limitWLAN.LimitKB * Utilities.ByteConvertionFactor;
                    volumeAsBytes = Utilities.ByteConversion(limitWLAN.LimitKB);
                    volumeAsKB = Utilities.ByteConversion(volumeAsBytes);
                    thresholdKBinBytes = limitWLAN.ThresholdKB * Utilities.ByteConvertionFactor;

                    // Once a done warning was given, or IsConnectionAllowed refused, no further
                    // WLAN messages come until Initialize clears these flags on the next
                    // connection or limit change.
                    if (limitWLAN.WarnWhenDoneBeforeConnecting || limitWLAN.WarnWhenDoneAfterConnecting)
                        return false;

                    if (limitWLAN.WarnWhen && !limitWLAN.WarnWhenDoneAfterConnecting)
                    {
                        if (limitWLAN.UseData && (data >= limitKBinBytes))
                        {
                            // Setting WarnBeforeDone too ensures that an approaching warning can't
                            // follow a done warning in the same session.
                            limitWLAN.WarnBeforeDone = true;
                            limitWLAN.WarnWhenDoneAfterConnecting = true;
                            
                          
                            Utilities.Logger.Log(TraceLevel.Verbose,
                                options + Environment.NewLine + limitWLAN.LogLimits());

                            // ShowMB selects the MB message with dataInGBAsKB and volumeAsBytes;
                            // otherwise the GB message uses dataInGBAsMB and volumeAsKB.
                            ex = limitWLAN.ShowMB
                                ? new UsageException(options, MessageID.WlanDoneMB, dataInGBAsKB, volumeAsBytes)
                                : new UsageException(options, MessageID.WlanDoneGB, dataInGBAsMB, volumeAsKB);

                            return true;
                        }

                        if (!limitWLAN.UseData && (duration >= limitsInSeconds))
                        {
                            limitWLAN.WarnBeforeDone = true;
                            limitWLAN.WarnWhenDoneAfterConnecting = true;
                            
                            Utilities.Logger.Log(TraceLevel.Verbose,
                                options + Environment.NewLine + limitWLAN.LogLimits());

                            // The hours-and-minutes message is used only when ShowHours is set and
                            // the duration is at least 3600 (dataInKB ≥ 60); e.g. 3000 gives the
                            // minutes message with 50.
                            ex = dataInKB >= 60 && limitWLAN.ShowHours
                                ? new UsageException(options, MessageID.WlanDoneHoursMinutes, dataInMB, limitsInKB)
                                : new UsageException(options, MessageID.WlanDoneMinutes, dataInKB, limitWLAN.LimitMinutes);

                            return true;
                        }
                    }

                    if (limitWLAN.WarnBefore && !limitWLAN.WarnBeforeDone)
                    {
                        // Fires at most once per session, and only while data lies from the
                        // threshold up to but excluding the limit; data at or above the limit is
                        // handled by the done check above.
                        if (limitWLAN.UseData && (data >= thresholdKBinBytes && data < limitKBinBytes))
                        {
                            limitWLAN.WarnBeforeDone = true;
                            Utilities.Logger.Log(TraceLevel.Verbose,
                                options + Environment.NewLine + limitWLAN.LogLimits());

                            if (limitWLAN.ShowMB)
                            {
                                ex = new UsageException(options, MessageID.WlanBeforeMB, dataInGBAsKB, volumeAsBytes);
                            }
                            else
                            {
                                ex = new UsageException(options, MessageID.WlanBeforeGB, dataInGBAsMB, volumeAsKB);
                            }

                            return true;
                        }

                        // E.g. with limits of 3060 and 3600, a duration of 3100 warns here, while
                        // 3600 or more counts as done instead.
                        if (!limitWLAN.UseData && (duration >= thresholdInSeconds && duration < limitsInSeconds))
                        {
                            limitWLAN.WarnBeforeDone = true;
                            Utilities.Logger.Log(TraceLevel.Verbose, options + Environment.NewLine + limitWLAN.LogLimits());

                            ex = dataInKB >= 60 && limitWLAN.ShowHours
                                        ? new UsageException(options, MessageID.WlanApproachingHoursMinutes, dataInMB, limitsInKB)
                                        : new UsageException(options, MessageID.WlanApproachingMinutes, dataInKB, limitWLAN.LimitMinutes);
                            return true;
                        }
                    }
                    break;

                case ServiceType.Wan:
                case ServiceType.Wwan:
                    if (wwanLimitsChangedByUser || isFirstWwanCall)
                        Initialize(bearer);

                    options = "B=" + bearer +
                        ";D=" + duration +
                        ";Data=" + data +
                        ";Thr-KB=" + limitWWAN.ThresholdKB +
                        ";Thr-Min=" + limitWWAN.ThresholdMinutes;

                    dataInKB = duration / 60.0;
                    dataInMB = dataInKB / 60.0;
                    dataInGB = Utilities.ByteConversion(data);
                    dataInGBAsKB = dataInGB / Utilities.ByteConvertionFactor;
                    dataInGBAsMB = dataInGBAsKB / Utilities.ByteConvertionFactor;

                    limitsInSeconds = limitWWAN.LimitMinutes * 60;
                    limitsInKB = limitWWAN.LimitMinutes / 60.0;
                    thresholdInSeconds = limitWWAN.ThresholdMinutes * 60;
                    limitKBinBytes = limitWWAN.LimitKB * Utilities.ByteConvertionFactor;
                    volumeAsBytes = Utilities.ByteConversion(limitWWAN.LimitKB);
                    volumeAsKB = Utilities.ByteConversion(volumeAsBytes);
                    thresholdKBinBytes = limitWWAN.ThresholdKB * Utilities.ByteConvertionFactor;

                    // Prevention is tested before the done flags, so with Prevent On and a monthly
                    // view every call returns true with ex null once the limit is reached, even
                    // after the warnings were given.
                    if (viewtype == ViewType.Monthly || 
                        viewtype == ViewType.SessionAndMonthly && svmtype == ViewType.Monthly)
                    {
                        if (limitWWAN.Prevent == TFU.On)
                            // this check was already made in call to IsConnectionAllowed
                            if ((limitWWAN.UseData && (data >= limitKBinBytes)) ||
                                (!limitWWAN.UseData && (duration >= limitsInSeconds)))
                            {
                                ex = null;
                                return true;    // connection prevented
                            }
                    }

                    if (limitWWAN.WarnWhenDoneBeforeConnecting || limitWWAN.WarnWhenDoneAfterConnecting)
                        return false;

                    // Same reached-limit logic as WLAN, using the mobile message IDs; it sets
                    // WarnBeforeDone too, so no approaching warning follows.
                    if (limitWWAN.WarnWhen && !limitWWAN.WarnWhenDoneAfterConnecting)
                    {
                        if (limitWWAN.UseData && (data >= limitKBinBytes))
                        {
                            limitWWAN.WarnBeforeDone = true;
                            limitWWAN.WarnWhenDoneAfterConnecting = true;
                            Utilities.Logger.Log(TraceLevel.Verbose,
                                options + Environment.NewLine + limitWWAN.LogLimits());

                            ex = limitWWAN.ShowMB
                                ? new UsageException(options, MessageID.DoneMB, dataInGBAsKB, volumeAsBytes)
                                : new UsageException(options, MessageID.DoneGB, dataInGBAsMB, volumeAsKB);
                            return true;
                        }

                        if (!limitWWAN.UseData && (duration >= limitsInSeconds))
                        {
                            limitWWAN.WarnBeforeDone = true;
                            limitWWAN.WarnWhenDoneAfterConnecting = true;
                            Utilities.Logger.Log(TraceLevel.Verbose,
                                options + Environment.NewLine + limitWWAN.LogLimits());

                            ex = dataInKB >= 60 && limitWWAN.ShowHours
                                    ? new UsageException(options, MessageID.DoneHoursMinutes, dataInMB, limitsInKB)
                                    : new UsageException(options, MessageID.DoneMinutes, dataInKB, limitWWAN.LimitMinutes);
                            return true;
                        }
                    }

                    // Same approaching-warning logic as WLAN: once per session, inside the
                    // threshold-to-limit range of the measure chosen by UseData.
                    if (limitWWAN.WarnBefore && !limitWWAN.WarnBeforeDone)
                    {
                        if (limitWWAN.UseData && (data >= thresholdKBinBytes && data < limitKBinBytes))
                        {
                            limitWWAN.WarnBeforeDone = true;
                            Utilities.Logger.Log(TraceLevel.Verbose,
                                options + Environment.NewLine + limitWWAN.LogLimits());

                            if (limitWWAN.ShowMB)
                            {
                                ex = new UsageException(options, MessageID.ApproachingMB, dataInGBAsKB, volumeAsBytes);
                            }
                            else
                            {
                                ex = new UsageException(options, MessageID.ApproachingGB, dataInGBAsMB, volumeAsKB);
                            }

                            return true;
                        }

                        if (!limitWWAN.UseData && (duration >= thresholdInSeconds && duration < limitsInSeconds))
                        {
                            limitWWAN.WarnBeforeDone = true;
                            Utilities.Logger.Log(TraceLevel.Verbose,
                                options + Environment.NewLine + limitWWAN.LogLimits());

                            ex = dataInKB >= 60 && limitWWAN.ShowHours
                                        ? new UsageException(options, MessageID.ApproachingHoursMinutes, dataInMB, limitsInKB)
                                        : new UsageException(options, MessageID.ApproachingMinutes, dataInKB, limitWWAN.LimitMinutes);
                            return true;
                        }
                    }
                    break;

                default:
                    throw new NotImplementedException("CheckUsageLimits: " + bearer);
            }
            return limitReached;
        }

        /// <summary>
        /// Copies Show and Icon into the caller's variables and replaces title only when the
        /// message has a non-empty caption; otherwise the caller's title stays. The same message
        /// object is returned.
        /// </summary>
        static QualaliaMessage ReadQualaliaMessage(QualaliaMessage message, ref string title, ref bool show, ref MessageBoxIcon useIcon)
        {
            show = message.Show;
            useIcon = message.Icon;
            if (!string.IsNullOrEmpty(message.Caption))
                title = message.Caption;
            return message;
        }

        /// <summary>
        /// The window always ends now and starts at midnight on startDay. That is this month's
        /// startDay when it has already come; e.g. on 10 March, startDay 5 gives 5 March. Otherwise
        /// it is the previous month's startDay, clamped to that month's length. startDay must be at
        /// least 1, since 0 reaches the first branch and the DateTime constructor throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void CalculateStartEndDay(int startDay, out DateTime startDate, out DateTime stopDate)
        {
            DateTime technicalCurrentTime = DateTime.Now;
            // Monthly plan is assumod to be one month as going calendar months backwards
            DateTime monthAgoInLocalTime = technicalCurrentTime.ToUniversalTime().AddMonths(-1).ToLocalTime();
            int monthAgoDaysCount = DateTime.DaysInMonth(monthAgoInLocalTime.Year, monthAgoInLocalTime.Month);
            
            // Depending on the day of the month, the date gets set appropriately
            if (startDay <= technicalCurrentTime.Day)
            {
                startDate = new DateTime(technicalCurrentTime.Year, technicalCurrentTime.Month, startDay, 0, 0, 0);
                stopDate = technicalCurrentTime;
            }
            else
            {
                // Clamp example: on 10 March with startDay 31, February has fewer days, so the
                // window starts at midnight on February's last day.
                if (monthAgoDaysCount < startDay)
                {
                    startDate = new DateTime(monthAgoInLocalTime.Year, monthAgoInLocalTime.Month, monthAgoDaysCount, 0, 0, 0);
                }
                else
                {
                    startDate = new DateTime(monthAgoInLocalTime.Year, monthAgoInLocalTime.Month, startDay, 0, 0, 0);
                }
                stopDate = technicalCurrentTime;
            }
        }

        #endregion

        #region usage

        /// <summary>
        /// Deletes all sessions of the bearer, unlike ResetUsage, which only hides them; for mobile
        /// it also drops the current session, so IsConnectionAllowed stops refusing until a new one
        /// exists.
        /// </summary>
        public void Reset(ServiceType bearer)
        {
            lock (lockIt)
            {
                switch (bearer)
                {
                    case ServiceType.Wlan:
                        WlanList.Clear();
                        break;

                    case ServiceType.Wan:
                    case ServiceType.Wwan:
                        WanList.Clear();
                        currentWWAN = null;
                        break;

                    default:
                        throw new NotImplementedException("Reset: " + bearer);
                }
            }
        }

        /// <summary>
        /// Hides every stored session from GetUsageMobile's totals instead of deleting them. Unless
        /// previous is set, it also records duration and volume as the baseline that AddConnection
        /// or AddWlanConnection stamps onto the next session. Unsupported bearers throw.
        /// </summary>
        public void ResetUsage(ServiceType bearer, bool previous, long duration, long volume)
        {
            lock (lockIt)
            {
                switch (bearer)
                {
                    case ServiceType.Wlan:
                        if (WlanList.Count > 0)
                            for (int ix = 0; ix < WlanList.Count; ++ix)
                                WlanList[ix].ShowEntry = false;
                        
                            // Despite its indentation this is outside the count check and the
                            // loop, so the baseline is stored even when the list is empty.
                            if (!previous)
                            {
                                wlanVolumeAtReset = volume;
                                wlanDurationAtReset = duration;
                            }
                        break;

                    case ServiceType.Wan:
                    case ServiceType.Wwan:
                        if (WanList.Count > 0)
                            for (int ix = 0; ix < WanList.Count; ++ix)
                                WanList[ix].ShowEntry = false;

                        if (!previous)
                        {
                            mobileDurationAtReset = duration;
                            mobileVolumeAtReset = volume;
                        }
                        break;
                
                        default:
                        throw new NotImplementedException("Reset: " + bearer);
                }
            }
        }

        /// <param name="volume">true=Bytes, false=Seconds</param>
        public long GetUsageMobile(bool volume)
        {
            // Under the lock, returns 0 unless the effective view is monthly. Otherwise it sums
            // the visible sessions whose Start lies from the window start, derived from
            // limitWWAN.StartDay, up to but excluding now. Any exception, such as an unparsable
            // stored property, is logged and yields 0.
            lock (lockIt)
            {
                try
                {
                    bool monthly = false;
                    ViewType viewtype = ReadProperty("ViewType", ViewType.Default);
                    ViewType svmtype = ReadProperty("SessionAndMonthlySelection", ViewType.None);
                    monthly = viewtype == ViewType.Monthly || viewtype == ViewType.SessionAndMonthly && svmtype == ViewType.Monthly;

                    if (!monthly)
                        return 0;

                    long durationTotal = 0;
                    long volumeTotal = 0;

                    DateTime startDateTimeAsLocal;
                    DateTime stopDateTimeAsLocal;
                    CalculateStartEndDay(limitWWAN.StartDay, out startDateTimeAsLocal, out stopDateTimeAsLocal);
                    
                    if (WanList.Count > 0)
                    {
                        for (int ix = 0; ix < WanList.Count; ++ix)
                        {
                            UsageMobile csi = WanList[ix];
                            if (csi.ShowEntry)
                            {
                                if (startDateTimeAsLocal <= csi.Start && csi.Start < stopDateTimeAsLocal)
                                {
                                    // Each session adds its own usage minus the baseline stamped
                                    // on it; e.g. Duration 600 with DurationAtReset 120 adds 480,
                                    // and volume uses Down plus Up times ByteConvertionFactor.
                                    volumeTotal += (csi.Down + csi.Up) * Utilities.ByteConvertionFactor - csi.VolumeAtReset;
                                    durationTotal += csi.Duration - csi.DurationAtReset;
                                }
                            }
                        }
                    }

                    return volume ? volumeTotal : durationTotal;
                }
                catch (Exception ex)
                {
                    Utilities.Logger.Log(TraceLevel.Error, ex, "Error while accumulating usage");
                    return 0;
                }
            }
        }

        public UsageCommon LastSession(ServiceType bearer)
        {
            // The dispatch runs under the lock, but LastWWANSession and LastWLANSession are public
            // and take no lock when called directly.
            lock (lockIt)
            {
                switch (bearer)
                {
                    case ServiceType.Wlan:
                        return LastWLANSession();
                    case ServiceType.Wan:
                    case ServiceType.Wwan:
                        return LastWWANSession();
                    default:
                        throw new NotImplementedException("LastSession: " + bearer);
                }
            }
        }

        /// <summary>
        /// Newest mobile session as set by CollectAmount, CollectMonthlyAmount and AddConnection,
        /// and cleared by Reset; IsConnectionAllowed only tests it for null.
        /// </summary>
        private UsageMobile currentWWAN;

        /// <summary>
        /// Returns the last entry by position, or null for an empty list; it doesn't consult
        /// currentWWAN.
        /// </summary>
        public UsageMobile LastWWANSession()
        {
            if (WanList != null && WanList.Count > 0)
                return (UsageMobile)WanList[WanList.Count - 1];
            else
                return null;
        }

        public UsageCommon LastWLANSession()
        {
            if (WlanList != null && WlanList.Count > 0)
                return (UsageCommon)WlanList[WlanList.Count - 1];
            else
                return null;
        }

        /// <summary>
        /// Rounds to whole minutes, rounding up only when more than 30 seconds remain: 90 gives 1
        /// and 91 gives 2, and zero or negative input gives 0.
        /// </summary>
        static long GetSessionMinutes(long seconds)
        {
            long ret = 0;
            if (seconds > 0)
            {
                ret = seconds / 60;
                if (seconds % 60 > 30)
                    ret++;
            }
            return ret;
        }

        /// <summary>
        /// GetHours and GetMinutes split only above 60 minutes, so 60 stays 0 hours and 60 minutes,
        /// while 125 becomes 2 hours and 5 minutes.
        /// </summary>
        static long GetHours(long totalMin)
        {
            long ret = 0;
            if (totalMin > 60)
                ret = totalMin / 60;
            return ret;
        }

        static long GetMinutes(long totalMin)
        {
            long ret = totalMin;
            if (totalMin > 60)
                ret = totalMin % 60;

            return ret;
        }
        #endregion
    }
}
