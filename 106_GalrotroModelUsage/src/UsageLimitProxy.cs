/*
 * Wraps a UsageLimit record together with a connection bearer and a raw usage counter, and exposes
 * them as an IUsage for display. It turns stored minutes or data amounts into the chosen display
 * unit (minutes or hours, MB or GB) and formats limit and usage strings. It also maps usage onto a
 * progress scale as wide as int.MaxValue. Most view-related answers are read fresh from the saved
 * profile settings ("ViewType" and "SessionAndMonthlySelection") on every get. Setting UsageLimit
 * or ActualUsage recomputes ActualProgressPosition, so those setters are the only points where the
 * progress position changes.
 */
using System;
using System.Collections.Generic;
using Galrotro.Contracts.Model;
using Galrotro.Data;
using Galrotro.Resources;
using Galrotro.Platform;
using Galrotro.Contracts.Common;
using Galrotro.DataAccessor;
using Galrotro.Base.Contracts;

namespace Galrotro.Model.Usage
{
    internal sealed class UsageLimitProxy : IUsage
    {
        /// <summary>
        /// Fixed at construction; it decides the Mobile flag, the WLAN or WWAN warning settings,
        /// and which title and display options apply.
        /// </summary>
        private readonly ServiceType bearer;

        /// <summary>
        /// Raw counter in the unit that the ActualUsage getter divides down from; it is kept
        /// non-negative by the setter.
        /// </summary>
        private double actualUsage;
        private UsageLimit usageLimit;

        /// <summary>
        /// One list instance reused by GetDisplayOptions; every get clears and refills it, so a
        /// list returned earlier changes too.
        /// </summary>
        private readonly List<IOption> displayOptionList;

        /// <summary>
        /// Written only by ScaleLimitAndActual: the limit, doubled until it covers the current
        /// usage or capped at ScaleMaximum.
        /// </summary>
        private int progressMaximum;
        /// <summary>
        /// Set from outside; it picks "current" over "previous" wording in Title when not in a
        /// monthly mobile view, and appears in ToString.
        /// </summary>
        internal bool IsCurrent { get; set; }

        internal UsageLimitProxy(UsageLimit limit, ServiceType bearer)
        {
            // Goes through the property setter, which stores the limit and at once runs
            // ScaleLimitAndActual. A null limit would throw there, because Limit reads
            // UsageLimit.UseData.
            UsageLimit = limit;
            this.bearer = bearer;
            ConnectionTypeIsMobile = this.bearer == ServiceType.Mobile;
            displayOptionList = new List<IOption>();
        }

        internal UsageLimit UsageLimit
        {
            get { return usageLimit; }
            // Every assignment rescales the progress position, since Limit and the display units
            // may have changed.
            set 
            { 
                usageLimit = value;
                ScaleLimitAndActual();
            }
        }

        public int ScaleMaximum
        {
            // The progress scale spans the full positive int range, which makes positions
            // fine-grained for small limits.
            get { return int.MaxValue; }
        }

        public ServiceType ConnectionType
        {
            get { return bearer; }
        }

        public bool ConnectionTypeIsMobile
        {
            get; 
            private set;
        }

        public bool Initialstate
        {
            // Compares the converted usage with exactly zero; negatives cannot occur because the
            // setter clamps them to 0.
            get { return ActualUsage.Equals(0); }
        }

        public double LimitFraction
        {
            get
            {
                // Zero usage gives 0 and also avoids dividing by zero below.
                if (ActualUsage <= 0)
                {
                    return 0.0;
                }
                else
                {
                    // Limit is at least 1, so fraction is positive whenever usage is positive. For
                    // example, Limit 100 with usage 50 gives 2, which is inverted to 0.5. Usage
                    // 200 gives 0.5, which is kept as is. Usage equal to the limit returns 1.
                    double fraction = Limit / ActualUsage;
                    fraction = fraction > 0 && Math.Truncate(fraction) < 1 ? fraction : (1 / fraction);
                    return (LimitReached ? 1 : fraction);
                }
            }
        }

        public bool LimitReached 
        {
            get { return ActualUsage.Equals(Limit); }
        }

        public bool LimitExceeded
        {        
            // An exact match counts as reached, not exceeded. Otherwise the usage rounded down is
            // compared with the limit. With Limit 100, usage 100.4 floors to 100 and is exceeded,
            // while 99.9 floors to 99 and is not.
            get { return ActualUsage.Equals(Limit) ? false : (!(Math.Floor(ActualUsage) < Limit)); }
        }

        public double ActualUsage
        {
            get
            {
                // The data path divides the raw counter once by Utilities.ByteConvertionFactor for
                // MB, and once more for GB.
                if (UsageLimit.UseData)
                {
                    double usageInMB = (actualUsage) / Utilities.ByteConvertionFactor;
                    return UsageLimit.ShowMB ? usageInMB : usageInMB / Utilities.ByteConvertionFactor;
                }
                // The time path treats the raw counter as minutes and divides by 60 when hours are
                // shown, e.g. 90 raw gives 1.5.
                return UsageLimit.ShowHours ? actualUsage /60/*Minutes To Hours*/ : actualUsage;
            }
            set 
            { 
                // Negative input is stored as 0, and the progress position is then recomputed from
                // the new value.
                actualUsage = value < 0 ? 0 : value;
                ScaleLimitAndActual();
            }
        }

        public long Limit
        {
            get
            { 
                // The getter writes back to UsageLimit, so reading Limit changes a stored limit of
                // 0 into 1. The result is therefore never 0, which keeps LimitFraction and the
                // scaling free of zero limits.
                if (UsageLimit.UseData)
                {
                    if (UsageLimit.Data == 0)
                    {
                        UsageLimit.Data = 1;
                    }

                    if (UsageLimit.ShowMB)
                    {
                        // Data is held in MB, so the MB view returns it unchanged.
                        return UsageLimit.Data ;
                    }

                    long lim = (UsageLimit.Data / Utilities.ByteConvertionFactor);
                    // Integer division can drop a small MB limit to 0 GB, so it is raised to 1.
                    // For example, a Data value below the factor shows as 1 GB.
                    return lim == 0 ? 1 : lim;
                }

                if (UsageLimit.Time == 0)
                {
                    UsageLimit.Time = 1;
                }

                if (UsageLimit.ShowHours)
                {
                    // Whole hours only, by integer division: 90 minutes gives 1, and 30 minutes
                    // gives 0, which is raised to 1.
                    long lim = (UsageLimit.Time / 60);

                    return lim == 0 ? 1 : lim;
                }
                return UsageLimit.Time;
            }
        }

        public int ActualProgressPosition
        {
            get;
            private set;
        }

        public UsageType SelectedUsageType
        {
            // Each get reads the saved view choice from the profile. UseData then decides between
            // the data and time variant of the session or month type. An unrecognised view type
            // falls back to DataSession.
            get
            {
                MobileConnectProfile profile = DataAccessor.MisaliaSettings.Profile;
                L0UsageViewType savedViewType = profile.UsageData.ReadProperty("ViewType", L0UsageViewType.session);
                L0UsageViewType savedSessionAndMonthlySelection = profile.UsageData.ReadProperty("SessionAndMonthlySelection", L0UsageViewType.month);

                switch (savedViewType)
                {
                    case L0UsageViewType.session:
                        return this.UsageLimit.UseData ? UsageType.DataSession : UsageType.TimeSession;
                    case L0UsageViewType.current:
                        return this.UsageLimit.UseData ? UsageType.DataMonth : UsageType.TimeMonth;
                    case L0UsageViewType.sessionAndCurrentMonth:
                        // The stored selection defaults to month, which is not equal to current,
                        // so that default leads to the session type here.
                        if (savedSessionAndMonthlySelection == L0UsageViewType.session)
                        {
                            return this.UsageLimit.UseData ? UsageType.DataSession : UsageType.TimeSession;
                        }
                        return this.UsageLimit.UseData ? UsageType.DataMonth : UsageType.TimeMonth;
                    default:
                        return UsageType.DataSession;
                }
            }
        }

        public bool ShowPreventionTool
        {
            get
            {
                MobileConnectProfile profile = DataAccessor.MisaliaSettings.Profile;
                L0UsageViewType savedViewType = profile.UsageData.ReadProperty("ViewType", L0UsageViewType.session);
                L0UsageViewType savedSessionAndMonthlySelection = profile.UsageData.ReadProperty("SessionAndMonthlySelection", L0UsageViewType.month);

                // Only Mobile and HSDPA bearers in a monthly view, either "current" alone or the
                // combined view with "current" chosen, get the prevention tool. ShowDaySelection
                // and PreventConnection use the same test.
                if (ConnectionType == ServiceType.Mobile || ConnectionType == ServiceType.HSDPA)
                {
                    if (savedViewType == L0UsageViewType.current ||
                        (savedViewType == L0UsageViewType.sessionAndCurrentMonth && savedSessionAndMonthlySelection == L0UsageViewType.current))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public TFU PreventConnection
        {
            get
            {
                MobileConnectProfile profile = DataAccessor.MisaliaSettings.Profile;
                L0UsageViewType savedViewType = profile.UsageData.ReadProperty("ViewType", L0UsageViewType.session);
                L0UsageViewType savedSessionAndMonthlySelection = profile.UsageData.ReadProperty("SessionAndMonthlySelection", L0UsageViewType.month);

                if (ConnectionType == ServiceType.Mobile || ConnectionType == ServiceType.HSDPA)
                {
                    if (savedViewType == L0UsageViewType.current ||
                        (savedViewType == L0UsageViewType.sessionAndCurrentMonth && savedSessionAndMonthlySelection == L0UsageViewType.current))
                    {
                        // The stored prevention setting counts only under the monthly mobile
                        // condition; every other case reports Off.
                        return UsageLimit.Prevent;
                    }
                }
                return TFU.Off;
            }
        }

        public List<IOption> GetDisplayOptions
        {
            get
            {
                // Clearing first stops the options from earlier calls from piling up in the shared
                // list.
                displayOptionList.Clear();

                Option<UsageType> o;
                bool isData;
                bool isDuration;

                // Exactly one of the two flags is true, matching UseData. Each option pair passes
                // it as the third argument, so that argument is true only for the volume or time
                // entry that matches the limit's kind.
                if (UsageLimit.UseData)
                {
                    isData = true;
                    isDuration = false;
                }
                else
                {
                    isData = false;
                    isDuration = true;
                }

                // WiFi always offers only the two session options, whatever view is saved.
                if (ConnectionType == ServiceType.WiFi)
                {
                    o = new Option<UsageType>(Strings.DisplayOptionVolumeSession, UsageType.DataSession, isData, false);
                    displayOptionList.Add(o);
                    o = new Option<UsageType>(Strings.DisplayOptionTimeSession, UsageType.TimeSession, isDuration, false);
                    displayOptionList.Add(o);
                }
                else
                {
                    MobileConnectProfile profile = DataAccessor.MisaliaSettings.Profile;
                    L0UsageViewType savedViewType = profile.UsageData.ReadProperty("ViewType", L0UsageViewType.session);
                    L0UsageViewType savedSessionAndMonthlySelection = profile.UsageData.ReadProperty("SessionAndMonthlySelection", L0UsageViewType.month);

                    // View types not listed here add nothing, so the returned list is empty for
                    // them.
                    switch (savedViewType)
                    {
                        case L0UsageViewType.session:
                            o = new Option<UsageType>(Strings.DisplayOptionVolumeSession, UsageType.DataSession, isData, false);
                            displayOptionList.Add(o);
                            o = new Option<UsageType>(Strings.DisplayOptionTimeSession, UsageType.TimeSession, isDuration, false);
                            displayOptionList.Add(o);
                            break;
                        case L0UsageViewType.current:
                            o = new Option<UsageType>(Strings.DisplayOptionVolumeMonth, UsageType.DataMonth, isData, false);
                            displayOptionList.Add(o);
                            o = new Option<UsageType>(Strings.DisplayOptionTimeMonth, UsageType.TimeMonth, isDuration, false);
                            displayOptionList.Add(o);
                            break;
                        case L0UsageViewType.sessionAndCurrentMonth:

                            bool showSessionData, showSessionTime;
                            bool showCurrentData, showCurrentTime;

                            // In the combined view all four options are listed, and exactly one
                            // flag is true. It is picked by the limit's kind (time or data) and by
                            // whether the saved selection is current (month) or anything else
                            // (session).
                            if (isDuration)
                            {
                                showCurrentData = false;
                                showSessionData = false;

                                if (savedSessionAndMonthlySelection == L0UsageViewType.current)
                                {
                                    showCurrentTime = true;
                                    showSessionTime = false;
                                }
                                else
                                {
                                    showCurrentTime = false;
                                    showSessionTime = true;
                                }
                            }
                            else
                            {
                                showCurrentTime = false;
                                showSessionTime = false;

                                if (savedSessionAndMonthlySelection == L0UsageViewType.current)
                                {
                                    showCurrentData = true;
                                    showSessionData = false;
                                }
                                else
                                {
                                    showCurrentData = false;
                                    showSessionData = true;
                                }
                            }

                            o = new Option<UsageType>(Strings.DisplayOptionVolumeMonth, UsageType.DataMonth, showCurrentData, false);
                            displayOptionList.Add(o);
                            o = new Option<UsageType>(Strings.DisplayOptionTimeMonth, UsageType.TimeMonth, showCurrentTime, false);
                            displayOptionList.Add(o);
                            o = new Option<UsageType>(Strings.DisplayOptionVolumeSession, UsageType.DataSession, showSessionData, false);
                            displayOptionList.Add(o);
                            o = new Option<UsageType>(Strings.DisplayOptionTimeSession, UsageType.TimeSession, showSessionTime, false);
                            displayOptionList.Add(o);
                            break;
                    }
                }
                return displayOptionList;
            }
        }

        public bool ShowDaySelection
        {
            get
            {
                MobileConnectProfile profile = DataAccessor.MisaliaSettings.Profile;
                L0UsageViewType savedViewType = profile.UsageData.ReadProperty("ViewType", L0UsageViewType.session);
                L0UsageViewType savedSessionAndMonthlySelection = profile.UsageData.ReadProperty("SessionAndMonthlySelection", L0UsageViewType.month);

                if (ConnectionType == ServiceType.Mobile || ConnectionType == ServiceType.HSDPA)
                {
                    if (savedViewType == L0UsageViewType.current ||
                        (savedViewType == L0UsageViewType.sessionAndCurrentMonth && savedSessionAndMonthlySelection == L0UsageViewType.current))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public int UsageStartDay
        {
            get { return usageLimit.StartDay; }
        }

        public LimitUnit LimitUnit
        {
            get
            {
                // The unit follows SelectedUsageType, which shares its data or time choice with
                // UseData except in the DataSession fallback. The data branch then picks MB or GB
                // from ShowMB.
                if ((SelectedUsageType == UsageType.TimeMonth)
                    || (SelectedUsageType == UsageType.TimeSession))
                {
                    if (UsageLimit.ShowHours == true)
                    {
                        return LimitUnit.TimeHours;
                    }
                    return LimitUnit.TimeMinutes;
                }

                if (UsageLimit.ShowMB == true)
                {
                    return LimitUnit.DataMB;
                }
                return LimitUnit.DataGB;
            }
        }

        public WarningOptions WarningOptions
        {
            get
            {
				WarningOptions w = WarningOptions.None;

				// Flags are ORed together, so any mix of the disclaimer, warn-before and warn-when
				// bits can be set.
				w |= MisaliaSettings.Profile.Notification.AskBeforeShowingUsageDisclaimer ? WarningOptions.DisclaimerWarning : WarningOptions.None;
                // WiFi reads the WLAN warning settings; every other bearer reads the WWAN ones.
                if (ConnectionType == ServiceType.WiFi)
                {
					w |= MisaliaSettings.Profile.UsageData.WLAN.WarnBefore ? WarningOptions.WarnBeforeExceeding : WarningOptions.None;
                    w |= MisaliaSettings.Profile.UsageData.WLAN.WarnWhen ? WarningOptions.WarnWhenExceeding : WarningOptions.None;
                }
                else
                {
					w |= MisaliaSettings.Profile.UsageData.WWAN.WarnBefore ? WarningOptions.WarnBeforeExceeding : WarningOptions.None;
					w |= MisaliaSettings.Profile.UsageData.WWAN.WarnWhen ? WarningOptions.WarnWhenExceeding : WarningOptions.None;
                }
                return w;
            }
        }

        public string Title
        {
            get
            {
                switch (ConnectionType)
                {
                    case ServiceType.Mobile:
                    case ServiceType.HSDPA:

                        MobileConnectProfile profile = DataAccessor.MisaliaSettings.Profile;
                        L0UsageViewType savedViewType = profile.UsageData.ReadProperty("ViewType", L0UsageViewType.session);
                        L0UsageViewType savedSessionAndMonthlySelection = profile.UsageData.ReadProperty("SessionAndMonthlySelection", L0UsageViewType.month);

                        string resourceText;

                        // In a monthly mobile view the title adds the billing period built by
                        // GetTimeSpan. Otherwise it is a plain current or previous label.
                        if (savedViewType == L0UsageViewType.current ||
                            (savedViewType == L0UsageViewType.sessionAndCurrentMonth && savedSessionAndMonthlySelection == L0UsageViewType.current))
                        {
                            resourceText = StringsResolverProxy.GetString(Strings.CurrentalvoZoUsage);
                            return (string.Format("{0} {1}", resourceText, GetTimeSpan()));
                        }
                        
                        resourceText = IsCurrent ? StringsResolverProxy.GetString(Strings.CurrentalvoZoUsage) : StringsResolverProxy.GetString(Strings.PreviousMobileUsage);
                        return resourceText;

                    case ServiceType.WiFi:
                        return IsCurrent ? StringsResolverProxy.GetString(Strings.CurrentWLANUsage) : StringsResolverProxy.GetString(Strings.PreviousWlanUsage);
                    default:
                        // Bearers other than Mobile, HSDPA and WiFi have no title.
                        return null;
                }
            }
        }

        public string OnlineBill
        {
            get
            {
                return OpcoSettings.Profile.UsageView.OnlineBill;
            }
        }

        public string UnitLimitString
        {
            get
            {
                // The singular unit word is used only when the limit is exactly 1, and only time
                // units have singular forms.
                string unit = GetUnitString(Limit == 1);
                return string.Format("{0} {1} {2}", Strings.CurrentLimit, Limit.ToString(), unit);
            }
        }

        public string CurrentLimitString
        {
            get
            {
                string unit = GetUnitString(Limit == 1);
                // The format follows the unit. Because Limit is a long, "F3" prints three zero
                // decimals (100 becomes "100.000") and "F2" prints two.
                string format = "F3";

                switch (LimitUnit)
                {
                    case LimitUnit.DataMB:
                    case LimitUnit.DataGB:
                        format = "F3";
                        break;

                    case LimitUnit.TimeMinutes:
                        format = "F0";
                        break;
                    
                    case LimitUnit.TimeHours:
                        format = "F2";
                        break;
                }

                return string.Format("{0} {1} {2}", Strings.CurrentLimit, Limit.ToString(format), unit);
            }
        }

        public string ActualUsageString
        {
            get
            {
                // Singular only for a converted usage of exactly 1. For example, 1.5 hours prints
                // "1.50" with the plural word.
                string unit = GetUnitString(ActualUsage == 1);
                string format = "F3";

                switch (LimitUnit)
                {
                    case LimitUnit.DataMB:
                    case LimitUnit.DataGB:
                        format = "F3";
                        break;

                    case LimitUnit.TimeMinutes:
                        format = "F0";
                        break;

                    case LimitUnit.TimeHours:
                        format = "F2";
                        break;
                }


                return string.Format("{0} {1} {2}", Strings.CurrentUsage, ActualUsage.ToString(format), unit);
            }
        }

        private string GetTimeSpan()
        {
            DateTime startDate;
            DateTime endDate;
			MobileConnectProfile profile = DataAccessor.MisaliaSettings.Profile;

            // Start and end dates come from the profile's calculation based on the limit's
            // StartDay, and are formatted with the current culture's short date pattern.
            profile.UsageData.CalculateStartEndDay(usageLimit.StartDay, out startDate, out endDate);

            string returnText;
            string s_May = startDate.ToShortDateString();
            string e_May = endDate.ToShortDateString();

            returnText = "(" + s_May + " - " + e_May + ")";

            return returnText;
        }

        private string GetUnitString(bool asSingular)
        {
            // Data units return a single word whether singular or not; an unknown unit returns an
            // empty string.
            switch (LimitUnit)
            {
                case LimitUnit.DataMB:
                    return Strings.UsagePrefVolumeMB;
                case LimitUnit.DataGB:
                    return Strings.UsagePrefVolumeGB;
                case LimitUnit.TimeMinutes:
                    return asSingular ? Strings.StrUsageMinute : Strings.StrUsageMinutes;
                case LimitUnit.TimeHours:
                    return asSingular ? Strings.StrUsageHour : Strings.StrUsageHours;
                default:
                    return string.Empty;
            }
        }

        private void ScaleLimitAndActual()
        {
            // The scale begins at the limit, and the scaling factor maps usage equal to the limit
            // onto ScaleMaximum.
            progressMaximum = (int)Limit;
            double scaling = GetScalingFactor(progressMaximum);

            // The loop runs while usage is above progressMaximum, doubling it each time. For
            // example, with Limit 100 and usage 250, it goes 100, then 200, then 400, and the
            // position is 250/400 of ScaleMaximum. Once doubling would pass ScaleMaximum, the
            // scale is capped there and the loop stops.
            while ((ActualUsage * scaling) > ScaleMaximum)
            {
                if ((progressMaximum * 2) > ScaleMaximum)
                {
                    progressMaximum = ScaleMaximum;
                    break;
                }

                progressMaximum = progressMaximum * 2;
                scaling = GetScalingFactor(progressMaximum);
            }

            double actualProgressPosition = ActualUsage * scaling;
            // After a cap the product can still exceed the int range, so it is clamped before the
            // cast to int.
            ActualProgressPosition = actualProgressPosition > ScaleMaximum ? ScaleMaximum : (int)actualProgressPosition;
        }

        private double GetScalingFactor(int scaledLimit)
        {
            // Returns 1 instead of dividing by zero when the scaled limit is 0.
            if (scaledLimit == 0)
            {
                return 1;
            }
            return (double)ScaleMaximum / (double)scaledLimit;
        }

        public override string ToString()
        {
            // Builds a diagnostic key=value string. Reading SelectedUsageType and LimitUnit also
            // reads the saved profile settings.
            return string.Format("Bearer={0};Value={1};Limit={2};Type={3};Unit={4};Current={5};Warnings={6};OnlineBill={7}",
                                bearer,
                                ActualUsage.ToString(),
                                Limit.ToString(),
                                SelectedUsageType,
                                LimitUnit,
                                IsCurrent.ToString(),
                                WarningOptions,
                                OnlineBill);

        }
    }
}
