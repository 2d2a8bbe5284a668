/*
 * Wraps a usage limit record for one connection bearer and turns its raw counters into display
 * values. ActualUsage and Limit convert the stored usage and limit into the unit picked by the
 * record's UseData, ShowMB and ShowHours flags, and the fraction, progress, string and title
 * properties all build on those two. Setting either the record or the raw usage runs
 * ScaleLimitAndActual, which recomputes ActualProgressPosition on a 0 to int.MaxValue scale. Most
 * view-related properties re-read the profile's default view type and session or monthly selection
 * through coreGuiSeparation on every access, so nothing about the view is cached. Changing
 * Selected raises SelectedUsageChanged with this instance.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace Galrotro.Gui.Model.Usage
{
    /// <summary>
    ///     This class encapsulates an IL0UsageLimit in an attempt to provide a local set of methods, properties and semantics.
    /// </summary>
    sealed class UsageLimitProxy : IUsage
    {
        #region Fields
        /// <summary>
        /// Raw usage as last set, before unit conversion; the ActualUsage setter keeps it at zero
        /// or above.
        /// </summary>
        private double actualUsage;
        private IL0UsageLimit usageLimit;
        private readonly List<IOption> displayOptionList;
        /// <summary>
        /// Scale value that stands for the limit on the progress range; only ScaleLimitAndActual
        /// writes and reads it, doubling it until the usage fits.
        /// </summary>
        private int progressMaximum;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;
        private bool selected;
        #endregion

        #region Attributes
        /// <summary>
        /// Picks between the current and previous usage titles for WLAN and for mobile views
        /// without a billing period.
        /// </summary>
        internal bool IsCurrent { get; set; }
        internal IL0UsageLimit UsageLimit
        {
            get { return usageLimit; }
            // A new record changes Limit and the unit of ActualUsage, so the progress position is
            // recomputed here.
            set
            {
                usageLimit = value;
                ScaleLimitAndActual();
            }
        }
        #endregion

        #region Construction
        internal UsageLimitProxy(IL0UsageLimit limit, ServiceType bearer, IL2CoreGuiSeparation coreGuiSeparation)
        {
            ConnectionType = bearer;
            this.coreGuiSeparation = coreGuiSeparation;
            ConnectionTypeIsMobile = ConnectionType == ServiceType.Mobile;
            displayOptionList = new List<IOption>();
            // Assigned last because the setter runs ScaleLimitAndActual, which reads Limit and
            // ActualUsage and so needs coreGuiSeparation to be set already.
            UsageLimit = limit;
        }
        #endregion

        #region Event
        internal event Action<IUsage> SelectedUsageChanged;
        #endregion

        /// <summary>
        /// Upper end of the progress range that ActualProgressPosition is scaled into.
        /// </summary>
        public int ScaleMaximum => int.MaxValue;

        /// <summary>
        /// Gets or sets the connection type.
        /// For now we just handle WWAN and WiFi connection.
        /// </summary>
        /// <value>
        /// The type of the connection.
        /// </value>
        public ServiceType ConnectionType { get; private set; }

        public bool Selected
        {
            get { return selected; }
            set
            {
                // Only a real change raises SelectedUsageChanged, so setting the same value twice
                // notifies once.
                if (selected == value) return;
                selected = value;
                if (SelectedUsageChanged != null)
                    SelectedUsageChanged(this);
            }
        }

        /// <summary>
        /// Sets the connection type in order to be able to calculate the account of the usage limits.
        /// </summary>
        /// <value>
        /// The type of the connection.
        /// </value>
        public bool ConnectionTypeIsMobile { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the limit got the initial state.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the actual usage equals zero; otherwise, <c>false</c>.
        /// </value>
        public bool Initialstate => ActualUsage.Equals(0);

        /// <summary>
        /// Calculates the quotient of Limit and ActualUsage.
        /// </summary>
        public double LimitFraction
        {
            get
            {
                // Zero or negative usage yields 0, which also avoids dividing by zero below.
                if (ActualUsage <= 0.0d) return 0.0d;
                double tmp = Limit / ActualUsage;
                // Keeps Limit/ActualUsage when it is below 1 and otherwise takes its inverse, so
                // the smaller ratio is returned: limit 100 with usage 25 gives 4, inverted to
                // 0.25; usage 400 gives 0.25, kept as is.
                tmp = ((tmp > 0.0d) && (Math.Truncate(tmp) < 1.0d)) ? tmp : 1.0d / tmp;
                // When usage equals the limit exactly, the result is fixed at 1.
                return !LimitReached ? tmp : 1.0d;
            }
        }

        /// <summary>
        /// Returns true, if the current usage is equal to the defined limit.
        /// </summary>
        public bool LimitReached => ActualUsage.Equals(Limit);

        /// <summary>
        /// Returns true, if the usage limit was exceeded.
        /// </summary>
        public bool LimitExceeded => !ActualUsage.Equals(Limit) && !(Math.Floor(ActualUsage) < Limit);

        public double ActualUsage
        {
            get
            {
                if (UsageLimit.UseData)
                {
                    // Data usage is divided once by the conversion factor when ShowMB is set and
                    // twice otherwise.
                    double inMegaByte = actualUsage/coreGuiSeparation.UtilitiesByteConvertionFactor;
                    return UsageLimit.ShowMB ? inMegaByte : (inMegaByte/coreGuiSeparation.UtilitiesByteConvertionFactor);
                }
                else
                {
                    // Time usage is divided by 60 when ShowHours is set; otherwise the raw value
                    // is returned.
                    return UsageLimit.ShowHours ? (actualUsage/60.0f) : actualUsage;
                }
            }
            set
            {
                // Negative input is stored as 0, and the progress position is rescaled to the new
                // value.
                actualUsage = value < 0 ? 0 : value;
                ScaleLimitAndActual();
            }
        }

        /// <summary>
        /// Gets the limit in the selected unit.
        /// </summary>
        public long Limit
        {
            get
            {
                if (UsageLimit.UseData)
                {
                    // A zero data limit is replaced by 1 in the record itself, so reading Limit
                    // can change the record and never returns 0.
                    if (UsageLimit.Data == 0L)
                    {
                        UsageLimit.Data = 1L;
                    }
                    // Without ShowMB the value is divided by the factor using integer division,
                    // and a result of 0 is raised to 1; with a factor of 1000, Data 2500 gives 2
                    // and Data 500 gives 1.
                    return UsageLimit.ShowMB ? UsageLimit.Data : (UsageLimit.Data/coreGuiSeparation.UtilitiesByteConvertionFactor == 0
                                                  ? 1
                                                  : UsageLimit.Data/coreGuiSeparation.UtilitiesByteConvertionFactor);
                }
                else
                {
                    if (UsageLimit.Time == 0L)
                    {
                        UsageLimit.Time = 1L;
                    }
                    // ShowHours gives whole hours by integer division with a floor of 1: Time 150
                    // gives 2 and Time 30 gives 1.
                    return UsageLimit.ShowHours ? (UsageLimit.Time/60L == 0 ? 1 : UsageLimit.Time/60L) : UsageLimit.Time;
                }
            }
        }

        /// <summary>
        /// Usage mapped onto 0 to ScaleMaximum, set only by ScaleLimitAndActual.
        /// </summary>
        public int ActualProgressPosition { get; private set; }

        public UsageType SelectedUsageType
        {
            get
            {
                // Both profile settings are read on each access; the second matters only when the
                // default view is MixSettingsMB.
                L0UsageViewType tmpWlan = coreGuiSeparation.UserProfileUsageReadPropertyViewTypeDefault();
                L0UsageViewType tmpMix = coreGuiSeparation.UserProfileUsageReadPropertySessionAndMonthlySelection(L0UsageViewType.ViewTypeDefault);

                switch (tmpWlan)
                {
                    case L0UsageViewType.Mb:
                        return UsageLimit.UseData ? UsageType.VolumeMonth : UsageType.TimeMonth;

                    case L0UsageViewType.Session:
                        return UsageLimit.UseData ? UsageType.VolumeSession : UsageType.TimeSession;

                    // In the mixed view the session or monthly selection decides between the
                    // session and month types.
                    case L0UsageViewType.MixSettingsMB:
                        if (tmpMix == L0UsageViewType.Session)
                            return UsageLimit.UseData ? UsageType.VolumeSession : UsageType.TimeSession;
                        return UsageLimit.UseData ? UsageType.VolumeMonth : UsageType.TimeMonth;

                    // Any other view type reports VolumeSession, even for a time-based limit.
                    default:
                        return UsageType.VolumeSession;
                }
            }
        }

        public bool ShowPreventionTool
        {
            get
            {
                L0UsageViewType tmpWlan = coreGuiSeparation.UserProfileUsageReadPropertyViewTypeDefault();
                L0UsageViewType tmpMix = coreGuiSeparation.UserProfileUsageReadPropertySessionAndMonthlySelection(L0UsageViewType.ViewTypeDefault);

                // Only mobile bearers can show the tool, and only in a monthly view, either
                // directly or through the mixed selection.
                if (!ConnectionTypeIsMobile) return false;

                return (tmpWlan == L0UsageViewType.Mb) || (tmpWlan == L0UsageViewType.MixSettingsMB && tmpMix == L0UsageViewType.Mb);
            }
        }

        public TFU PreventConnection
        {
            get
            {
                L0UsageViewType tmpWlan = coreGuiSeparation.UserProfileUsageReadPropertyViewTypeDefault();
                L0UsageViewType tmpMix = coreGuiSeparation.UserProfileUsageReadPropertySessionAndMonthlySelection(L0UsageViewType.ViewTypeDefault);

                // Off for non-mobile bearers; for mobile, the record's Prevent value is passed
                // through only in the monthly views.
                if (!ConnectionTypeIsMobile) return TFU._off;

                if ((tmpWlan == L0UsageViewType.Mb) || (tmpWlan == L0UsageViewType.MixSettingsMB && tmpMix == L0UsageViewType.Mb))
                    return UsageLimit.Prevent;
                return TFU._off;
            }
        }

        public List<IOption> GetDisplayOptions
        {
            get
            {
                // The same list instance is cleared and refilled on every read, so a list returned
                // earlier changes as well.
                displayOptionList.Clear();
                bool usageTypeT = UsageLimit.UseData;
                bool timeTypeF = !usageTypeT;
                // Non-mobile bearers get only the two session options, with the flag set on the
                // one that matches UseData.
                if (!ConnectionTypeIsMobile)
                {
                    displayOptionList.Add(new Option<UsageType>(Resources.Strings.DisplayOptionVolumeSession, UsageType.VolumeSession,
                        usageTypeT, false));
                    displayOptionList.Add(new Option<UsageType>(Resources.Strings.DisplayOptionTimeSession, UsageType.TimeSession, timeTypeF, false));
                }
                else
                {
                    L0UsageViewType tmpWlan = coreGuiSeparation.UserProfileUsageReadPropertyViewTypeDefault();
                    L0UsageViewType tmpMix = coreGuiSeparation.UserProfileUsageReadPropertySessionAndMonthlySelection(L0UsageViewType.ViewTypeDefault);


                    switch (tmpWlan)
                    {
                        case L0UsageViewType.Mb:
                            displayOptionList.Add(new Option<UsageType>(Resources.Strings.DisplayOptionVolumeMonth, UsageType.VolumeMonth,
                                usageTypeT, false));
                            displayOptionList.Add(new Option<UsageType>(Resources.Strings.DisplayOptionTimeMonth, UsageType.TimeMonth, timeTypeF, false));
                            break;

                        case L0UsageViewType.Session:
                            displayOptionList.Add(new Option<UsageType>(Resources.Strings.DisplayOptionVolumeSession, UsageType.VolumeSession,
                                usageTypeT, false));
                            displayOptionList.Add(new Option<UsageType>(Resources.Strings.DisplayOptionTimeSession, UsageType.TimeSession, timeTypeF,
                                false));
                            break;

                        case L0UsageViewType.MixSettingsMB:
                            bool volumeMonth, timeMonth;
                            bool volumeSession, timeSession;
                            // In the mixed view exactly one of the four flags ends up true, chosen
                            // by UseData and the session or monthly selection.
                            if (timeTypeF) //time selected
                            {
                                volumeMonth = volumeSession = false;
                                timeMonth = tmpMix == L0UsageViewType.Mb;
                                timeSession = !timeMonth;
                            }
                            else
                            {
                                timeMonth = timeSession = false;
                                volumeMonth = tmpMix == L0UsageViewType.Mb;
                                volumeSession = !volumeMonth;
                            }
                            displayOptionList.Add(new Option<UsageType>(Resources.Strings.DisplayOptionVolumeMonth, UsageType.VolumeMonth,
                                volumeMonth, false));
                            displayOptionList.Add(new Option<UsageType>(Resources.Strings.DisplayOptionTimeMonth, UsageType.TimeMonth, timeMonth, false));
                            displayOptionList.Add(new Option<UsageType>(Resources.Strings.DisplayOptionVolumeSession, UsageType.VolumeSession,
                                volumeSession, false));
                            displayOptionList.Add(new Option<UsageType>(Resources.Strings.DisplayOptionTimeSession, UsageType.TimeSession, timeSession,
                                false));
                            break;
                    }
                }
                // View types not handled above leave the list empty for mobile bearers.
                return displayOptionList;
            }
        }

        public bool ShowDaySelection
        {
            get
            {
                L0UsageViewType tmpWlan = coreGuiSeparation.UserProfileUsageReadPropertyViewTypeDefault();
                L0UsageViewType tmpMix = coreGuiSeparation.UserProfileUsageReadPropertySessionAndMonthlySelection(L0UsageViewType.ViewTypeDefault);

                // Same condition as ShowPreventionTool: a mobile bearer in a monthly view.
                if (!ConnectionTypeIsMobile) return false;

                return (tmpWlan == L0UsageViewType.Mb) || (tmpWlan == L0UsageViewType.MixSettingsMB && tmpMix == L0UsageViewType.Mb);
            }
        }

        /// <summary>
        /// Read straight from the field; changing StartDay does not rescale anything.
        /// </summary>
        public int UsageStartDay => usageLimit.StartDay;

        public LimitUnit LimitUnit
        {
            get
            {
                // Follows SelectedUsageType, so its default case gives a volume unit even for
                // time-based limits.
                switch (SelectedUsageType)
                {
                    case UsageType.VolumeSession:
                    case UsageType.VolumeMonth:
                        if (UsageLimit.ShowMB)
                            return LimitUnit.Megabyte;
                        return LimitUnit.Kilobyte;
                    default:
                        if (UsageLimit.ShowHours)
                            return LimitUnit.Hour;
                        return LimitUnit.Minutes;
                }
            }
        }

        public WarningOptions WarningOptions
        {
            get
            {
                WarningOptions tmpVal = WarningOptions._off;
                // Flags are combined with OR: the disclaimer comes from the notification setting,
                // and the blink flags come from the WLAN or WWAN profile depending on the bearer.
                tmpVal |= coreGuiSeparation.UserProfileNotificationAskBeforeShowingUsageDisclaimer ? WarningOptions.ShowDisclaimer : 0;
                if (!ConnectionTypeIsMobile)
                {
                    tmpVal |= coreGuiSeparation.UserProfileUsageWlan.WarnBefore? WarningOptions.BlinkBefore : 0;
                    tmpVal |= coreGuiSeparation.UserProfileUsageWlan.WarnWhen ? WarningOptions.BlinkWhen : 0;
                }
                else
                {
                    tmpVal |= coreGuiSeparation.UserProfileUsageWwan.WarnBefore ? WarningOptions.BlinkBefore : 0;
                    tmpVal |= coreGuiSeparation.UserProfileUsageWwan.WarnWhen ? WarningOptions.BlinkWhen : 0;
                }
                return tmpVal;
            }
        }

        public string Title
        {
            get
            {
                string tmp;
                switch (ConnectionType)
                {
                    case ServiceType.Mobile:
                        L0UsageViewType tmpWlan = coreGuiSeparation.UserProfileUsageReadPropertyViewTypeDefault();
                        L0UsageViewType tmpMix = coreGuiSeparation.UserProfileUsageReadPropertySessionAndMonthlySelection(L0UsageViewType.ViewTypeDefault);

                        // Monthly mobile views get the billing period appended instead of a
                        // current or previous label.
                        if ((tmpWlan == L0UsageViewType.Mb) || ((tmpWlan == L0UsageViewType.MixSettingsMB) && (tmpMix == L0UsageViewType.Mb)))
                        {
                            tmp = string.Format("{0} {1}", StringsResolverProxy.GetString(Resources.Strings.CurrentalvoZoUsage), GetTimeSpan());
                        }
                        else
                        {
                            tmp = IsCurrent
                                      ? StringsResolverProxy.GetString(Resources.Strings.CurrentalvoZoUsage)
                                      : StringsResolverProxy.GetString(Resources.Strings.PreviousMobileUsage);
                        }
                        break;

                    case ServiceType.Wlan:
                        tmp = IsCurrent
                                  ? StringsResolverProxy.GetString(Resources.Strings.CurrentWLANUsage)
                                  : StringsResolverProxy.GetString(Resources.Strings.PreviousWlanUsage);
                        break;

                    // Bearer types other than Mobile and Wlan have no title.
                    default:
                        tmp = null;
                        break;
                }
                return tmp;
            }
        }
        public string OnlineBill => coreGuiSeparation.OpcoProfileUsageOnlineBill;

        public string UnitLimitString
        {
            get
            {
                // Singular only when Limit is exactly 1, and Limit is printed without a format
                // code.
                string tmp = GetUnitString(Limit == 1);
                return string.Format("{0} {1} {2}", Galrotro.Resources.Strings.CurrentLimit, Limit, tmp);
            }
        }

        public string CurrentLimitString
        {
            get
            {
                string tmp = GetUnitString(Limit == 1);
                // Volume units use three decimals, minutes none and hours two; because Limit is
                // whole, 5 hours prints as 5.00.
                string tmpS = "F3";
                switch (LimitUnit)
                {
                    case LimitUnit.Minutes:
                        tmpS = "F0";
                        break;
                    case LimitUnit.Hour:
                        tmpS = "F2";
                        break;
                }

                return string.Format("{0} {1} {2}", Galrotro.Resources.Strings.CurrentLimit, Limit.ToString(tmpS), tmp);
            }
        }

        public string ActualUsageString
        {
            get
            {
                // Singular only on exact equality with 1, so 1.0 is singular but 1.5 is plural;
                // 2.5 hours prints as 2.50.
                string tmp = GetUnitString(ActualUsage == 1);
                string tmpS = "F3";
                switch (LimitUnit)
                {
                    case LimitUnit.Minutes:
                        tmpS = "F0";
                        break;
                    case LimitUnit.Hour:
                        tmpS = "F2";
                        break;
                }
                return string.Format("{0} {1} {2}", Galrotro.Resources.Strings.CurrentUsage, ActualUsage.ToString(tmpS), tmp);
            }
        }

        private string GetTimeSpan()
        {
            DateTime startTime, endTime;
            // The core computes the period bounds from StartDay, and they are shown as short dates
            // in the current culture, in parentheses.
            coreGuiSeparation.UserProfileUsageCalculateStartEndDay(usageLimit.StartDay, out startTime, out endTime);

            string fromString;
            string fromDateString = startTime.ToShortDateString();
            string toDateString = endTime.ToShortDateString();
            fromString = "(" + fromDateString + " - " + toDateString + ")";
            return fromString;
        }

        private string GetUnitString(bool asSingular)
        {
            // Volume units return a single label, while time units choose singular or plural.
            switch (LimitUnit)
            {
                case LimitUnit.Megabyte:
                    return Galrotro.Resources.Strings.UsagePrefVolumeMB;
                case LimitUnit.Kilobyte:
                    return Galrotro.Resources.Strings.UsagePrefVolumeGB;
                case LimitUnit.Minutes:
                    return asSingular ? Galrotro.Resources.Strings.StrUsageMinute : Galrotro.Resources.Strings.StrUsageMinutes;
                case LimitUnit.Hour:
                    return asSingular ? Galrotro.Resources.Strings.StrUsageHour : Galrotro.Resources.Strings.StrUsageHours;
                default:
                    // Units not listed above add no label.
                    return string.Empty;
            }
        }

        private void ScaleLimitAndActual()
        {
            // Starts with the limit as the scale maximum, so that full scale means the limit is
            // reached. With limit 100 and usage 250 the factor is about 21474836; 250 times it
            // overflows the scale, so the maximum doubles to 200 and then 400, and the position
            // becomes 250/400 of int.MaxValue.
            progressMaximum = (int)Limit;
            double scalingFactor = GetScalingFactor(progressMaximum);
            // Runs while the usage is above progressMaximum, that is, while the scaled position
            // would not fit in an int.
            while (ActualUsage*scalingFactor > ScaleMaximum)
            {
                // Stops doubling before progressMaximum could pass int.MaxValue and caps it there.
                if (progressMaximum*2 > ScaleMaximum)
                {
                    progressMaximum = ScaleMaximum;
                    break;
                }
                progressMaximum *= 2;
                scalingFactor = GetScalingFactor(progressMaximum);
            }
            double progressPosition = ActualUsage*scalingFactor;
            // The clamp covers the capped case, where the position can still be above
            // ScaleMaximum.
            ActualProgressPosition = progressPosition > ScaleMaximum ? ScaleMaximum : (int) progressPosition;
        }

        private double GetScalingFactor(int scaledLimit)
        {
            // A zero limit uses a factor of 1 instead of dividing by zero.
            return scaledLimit == 0 ? 1 : (double) ScaleMaximum/scaledLimit;
        }

        /// <summary>
        /// Diagnostic text; reading it triggers profile reads and the Limit getter, which can write
        /// 1 into a zero limit.
        /// </summary>
        public override string ToString()
        {
            return
                $"Bearer={ConnectionType};Value={ActualUsage};Limit={Limit};Type={SelectedUsageType};Unit={LimitUnit};Current={IsCurrent};Warnings={WarningOptions};OnlineBill={OnlineBill}";
        }
    }
}
