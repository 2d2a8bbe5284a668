/*
 * Holds the usage limits for each bearer in the profile's usage data and turns option changes from
 * the usage UI into updates of those limits. It reports each change to observers through events
 * such as UsageUpdated, GetFreshUsageData and ResetUsageData. The constructor copies the
 * operator's usage view into the profile properties "ViewType" and "SessionAndMonthlySelection"
 * and subscribes to later view changes, which rewrite those properties. SetUpUsage decides whether
 * usage is shown and sets HasUsage, which gates SetUsage. StartConnectionCheck attaches one-shot
 * handlers that detach themselves on either outcome and raise ConnectionSuccessful or
 * ConnectionFailed.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Adapter; 
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Platform;
using Galrotro.Core.Contracts;
using CommonStrings = Galrotro.Base.Contracts.CommonStrings;
using Galrotro.LogEngine;

namespace Galrotro.Model.Usage
{
    internal sealed class Model : IUsageModel, IUsageAdapter
    {
        /// <summary>
        /// Shared by every instance; all log output from this class goes through this logger.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.NotConnectedModel);
        /// <summary>
        /// Used only by StartConnectionCheck and the two handlers it attaches; it is assigned last
        /// in the constructor, so a connection check must not start before construction ends.
        /// </summary>
        readonly IConnectionRequiredCheckModel connectionRequiredCheck;

        /// <summary>
        /// Either argument may be null without breaking construction: a null coreInstanceProvider
        /// just skips the UsageViewUpdated subscription.
        /// </summary>
        public Model(ICoreInstanceProvider coreInstanceProvider, IConnectionRequiredCheckModel connectionRequiredCheck)
        {
            MobileConnectProfile profile = MisaliaSettings.Profile;
            var usageViewDef = OpcoSettings.Profile.UsageView;

            // The profile's "ViewType" always mirrors the operator view, so SetDisplayOption can
            // later read it from the profile.
            profile.UsageData.WriteProperty("ViewType", usageViewDef.View);
            if (usageViewDef.View == ViewType.TrafficAndSession)
            {
                // NoGUI is the default read back when nothing is stored, so only an unset or NoGUI
                // selection is seeded here. A selection the user already stored is kept across
                // restarts.
                if (profile.UsageData.ReadProperty("SessionAndMonthlySelection", ViewType.NoGUI) == ViewType.NoGUI)
                {
                    // Only SessionBased and PostpaidLifetimeBased are accepted from the operator
                    // setting; any other value, e.g. VolumeBased, falls back to SessionBased.
                    if (usageViewDef.SessionAndMonthlySelection != ViewType.SessionBased &&
                        usageViewDef.SessionAndMonthlySelection != ViewType.PostpaidLifetimeBased)
                    {
                        profile.UsageData.WriteProperty("SessionAndMonthlySelection", ViewType.SessionBased);
                    }
                    else
                    {
                        profile.UsageData.WriteProperty("SessionAndMonthlySelection", usageViewDef.SessionAndMonthlySelection);
                    }
                }
            }
            else
            {
                // Outside TrafficAndSession the selection is forced to NoGUI, whatever was stored
                // before.
                profile.UsageData.WriteProperty("SessionAndMonthlySelection", ViewType.NoGUI);
            }

            usageViewDef.PropertyChanged += new PropertyChangedEventHandler(UsageViewDef_PropertyChanged);
            // Captures the constructing thread's context so ViewTypeChanged is delivered there.
            // With no current context, a default one is used, whose Send runs the callback
            // synchronously on the raising thread.
            synchronizationContext = System.Threading.SynchronizationContext.Current ?? new System.Threading.SynchronizationContext();

            //we need to know if the usage view changes
            if (coreInstanceProvider != null)
            {
                var configurationChangesHandler = coreInstanceProvider.GetInstanceOf<IConfigurationChangesHandler>();
                if (configurationChangesHandler != null)
                {
                    configurationChangesHandler.UsageViewUpdated += configurationChangesHandler_UsageViewUpdated;
                }
            }

            this.connectionRequiredCheck = connectionRequiredCheck;
        }

        /// <summary>
        /// Rebuilds UsageURL and HasUsage first, so listeners of UsageViewUpdated see the new view
        /// state when they are called.
        /// </summary>
        void configurationChangesHandler_UsageViewUpdated(object sender, EventArgs e)
        {
            SetUpUsage();
            if(UsageViewUpdated != null)
            {
                UsageViewUpdated(this, EventArgs.Empty);
            }
        }

        #region IUsageModel Members

        public event EventHandler ViewTypeChanged;

        public event EventHandler ConnectionSuccessful;
        public event EventHandler ConnectionFailed;

        /// <summary>
        /// Detaches both handlers before notifying, so one EnsureConnectionAvailable call yields at
        /// most one ConnectionFailed or ConnectionSuccessful from this model.
        /// </summary>
        void connectionNotPossible(object sender, EventArgs eventArgs)
        {
            this.connectionRequiredCheck.ConnectionFailed -= connectionNotPossible;
            this.connectionRequiredCheck.ConnectionEstablished -= connectionEstablished;

            if (null != this.ConnectionFailed)
                this.ConnectionFailed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Mirror of connectionNotPossible for the success path; both handlers are detached
        /// whichever outcome arrives first.
        /// </summary>
        void connectionEstablished(object sender, EventArgs eventArgs)
        {
            this.connectionRequiredCheck.ConnectionFailed -= connectionNotPossible;
            this.connectionRequiredCheck.ConnectionEstablished -= connectionEstablished;

            if (null != this.ConnectionSuccessful)
                this.ConnectionSuccessful(this, EventArgs.Empty);
        }

        public event EventHandler UsageViewUpdated;
        public event EventHandler<UsageEventArgs> UsageUpdated;
        /// <summary>
        /// Notifies, that a new usage with a new bearer / usage limit has been set
        /// </summary>
        public event EventHandler UsageSet;

        public event EventHandler GetLocking;

        /// <summary>
        /// Follows the visibility of the UsageOverview ribbon tab; with no setting for that tab the
        /// function counts as enabled.
        /// </summary>
        public bool IsFunctionEnabled
        {
            get
            {
                RibbonTabSetting tabSetting = OpcoSettings.Profile.Misc.RibbonSettings[RibbonTabType.UsageOverview];
                
                if (tabSetting != null)
                {
                    return tabSetting.Visible;
                }

                // default is visible
                return true;
            }
        }

        public string UsageURL { get; set; }

        public bool UsageLocked { get; set; }

        /// <summary>
        /// True only for the SessionBased, PostpaidLifetimeBased and TrafficAndSession views, and
        /// only while the profile still asks before showing the disclaimer. The setter writes that
        /// profile flag directly.
        /// </summary>
        public bool ShowDisclaimer
        {
            get 
            {
                logger.Log(TraceLevel.Verbose, "ShowDisclaimer UsageType={0} Profile={1}", ViewType, MisaliaSettings.Profile.Notification.AskBeforeShowingUsageDisclaimer.ToString());
                return (this.ViewType == ViewType.SessionBased ||
                        this.ViewType == ViewType.PostpaidLifetimeBased ||
                        this.ViewType == ViewType.TrafficAndSession) &&
                        MisaliaSettings.Profile.Notification.AskBeforeShowingUsageDisclaimer;
            }

            set { MisaliaSettings.Profile.Notification.AskBeforeShowingUsageDisclaimer = value; }
        }

        private bool hasUsage;
        public bool HasUsage
        {
            get
            {
                return hasUsage;
            }
            // UsageSet fires on every assignment, even when the value does not change.
            set
            {
                hasUsage = value;

                if (UsageSet != null)
                {
                    UsageSet(this, EventArgs.Empty);
                }
            }
        }


        public void CheckLocking()
        {
            if (GetLocking != null)
            {
                GetLocking(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handlers are attached before EnsureConnectionAvailable so an outcome raised during that
        /// call is not missed.
        /// </summary>
        public void StartConnectionCheck()
        {
            this.connectionRequiredCheck.ConnectionFailed += connectionNotPossible;
            this.connectionRequiredCheck.ConnectionEstablished += connectionEstablished;

            this.connectionRequiredCheck.EnsureConnectionAvailable();
        }

        /// <summary>
        /// Starts Online bill if configured
        /// </summary>
        public void StartOnlineBill(string onlineBill)
        {
            logger.Log(TraceLevel.Info, "Start QualaliaProgram: Online Bill ({0})", onlineBill);
            // Only the empty string is skipped; otherwise special variables in the path are
            // expanded against the profile before the program starts.
            if (onlineBill != string.Empty)
            {
                var program = new QualaliaProgram { Name = "OnlineBill", Path = Utilities.ReplaceSpecialVars(onlineBill, MisaliaSettings.Profile) };
                program.Start(MisaliaSettings.Profile);
            }
        }

        /// <summary>
        /// Gets available Usages
        /// </summary>
        /// <remarks>At the moment only traffic is provided</remarks>
        public IEnumerable<IUsage> Usages
        {
            get
            {
                // Built once and cached. Later changes to the WLAN feature or the ShowWlan setting
                // do not rebuild the list, and the WWAN proxy is always first.
                if (this.usages == null)
                {
                    if (OpcoSettings.Profile.Features.WLAN && OpcoSettings.Profile.UsageView.ShowWlan)
                    {
                        usages = new List<IUsage>()
                        {
                            new UsageLimitProxy(GetUsageLimit(ServiceType.WWAN), ServiceType.WWAN),
                            new UsageLimitProxy(GetUsageLimit(ServiceType.WLAN), ServiceType.WLAN),
                        };

                        // The profile flag is written alongside the list so it records whether a
                        // WLAN entry exists.
                        MisaliaSettings.Profile.UsageData.ShowWlanUsage = true;
                    }
                    else
                    {
                        usages = new List<IUsage>()
                        {
                            new UsageLimitProxy(GetUsageLimit(ServiceType.WWAN), ServiceType.WWAN)
                        };
                        MisaliaSettings.Profile.UsageData.ShowWlanUsage = false;
                    }
                }

                return usages;
            }
        }
        private IList<IUsage> usages;

        public ViewType ViewType
        {
            get
            {
                return OpcoSettings.Profile.UsageView.View;
            }
        }

        /// <summary>
        /// Order of events: observers get UsageUpdated, the limit is flagged as changed, then
        /// ResetUsageData and finally GetFreshUsageData so fresh numbers are requested after the
        /// reset.
        /// </summary>
        public void ResetUsage(IUsage usage)
        {
            UsageLimit usageLimit = GetUsageLimit(usage.ConnectionType);

            OnUsageUpdated(usage);
            // Sets the "Changed" flag of the Usage Limit 
            usageLimit.Changed(usage.ConnectionType);
           
            OnResetUsage(usage);
            OnRefreshUsage();
        }

        public void UsageRefresh()
        {
            OnRefreshUsage();
        }

        /// <summary>
        /// Returns the limit to the profile only when something differs. Example: with "ViewType"
        /// TrafficAndSession and a stored selection of SessionBased, choosing Both sets UseData,
        /// stores PostpaidLifetimeBased and marks the limit changed.
        /// </summary>
        public void SetDisplayOption(IUsage usage, IOption option)
        {
            bool changed = false;
            MobileConnectProfile profile = MisaliaSettings.Profile;
            UsageLimit usageLimit = this.GetUsageLimit(usage.ConnectionType);
            UsageType usageType = (UsageType)option.Value;

            var viewType = profile.UsageData.ReadProperty("ViewType", ViewType.SessionBased);
            // Read before it is overwritten below, so it can be compared with the new automatic
            // selection.
            var autoTime = profile.UsageData.ReadProperty("SessionAndMonthlySelection", ViewType.SessionBased);
            var autoSelection = ViewType.NoGUI;
            var lastUseData = usageLimit.UseData;

            // UseData is true for Traffic and Both and false for every other usage type.
            if (usageType == UsageType.Traffic || usageType == UsageType.Both)
            {
                usageLimit.UseData = true;
            }
            else
            {
                usageLimit.UseData = false;
            }

            if (usageLimit.UseData != lastUseData)
            {
                changed = true;
            }

            // The automatic selection is only maintained for TrafficAndSession: Traffic and Time
            // map to SessionBased, every other type to PostpaidLifetimeBased.
            if (viewType == ViewType.TrafficAndSession)
            {
                if (usageType == UsageType.Traffic || usageType == UsageType.Time)
                {
                    autoSelection = ViewType.SessionBased;
                    profile.UsageData.WriteProperty("SessionAndMonthlySelection", ViewType.SessionBased);
                }
                else
                {
                    autoSelection = ViewType.PostpaidLifetimeBased;
                    profile.UsageData.WriteProperty("SessionAndMonthlySelection", ViewType.PostpaidLifetimeBased);
                }

                if (autoSelection != autoTime)
                {
                    changed = true;
                }
            }

            if (changed)
            {
                usageLimit.Changed(usage.ConnectionType);

                // Unlike ResetUsage, fresh data is requested before UsageUpdated is raised.
                OnRefreshUsage();
                OnUsageUpdated(usage);

                logger.Log(TraceLevel.Info, "Usage Info changed: UsageType = {0}", usage.SelectedUsageType);
            }
        }

        /// <summary>
        /// Only PreventOnReachingLimit turns prevention on; any other option value stores
        /// TFU_False. The usage must be a UsageLimitProxy, as the items from Usages are.
        /// </summary>
        public void SetPreventionOption(IUsage usage, IOption option)
        {
            UsageLimit usageLimit = this.GetUsageLimit(usage.ConnectionType);

            UsageLimitOptions prevent = (UsageLimitOptions)option.Value;

            if (prevent == UsageLimitOptions.PreventOnReachingLimit)
            {
                usageLimit.Prevent = TFU.TFU_True;
            }
            else
            {
                usageLimit.Prevent = TFU.TFU_False;
            }

            ((UsageLimitProxy)usage).UsageLimit = usageLimit;
            OnUsageUpdated(usage);

            logger.Log(TraceLevel.Info, String.Format("Usage Info changed: Prevention = {0}", option));
        }

        /// <summary>
        /// The option value is unboxed as int and widened to long, so a boxed value of another type
        /// throws InvalidCastException.
        /// </summary>
        public void SetLimit(IUsage usage, IOption option)
        {
            bool changed = false;

            UsageLimit usageLimit = this.GetUsageLimit(usage.ConnectionType);
            long limit = (int)option.Value;

            // A zero limit is logged and replaced by 1, so this path never stores a limit of 0.
            if (limit == 0)
            {
                logger.Log(TraceLevel.Warning, "Error changing usage limit: {0}{1}", usage.Limit.ToString(), usage.LimitUnit);
                limit = 1;
            }


            // Mb and Mm values are stored as given. Gb values are multiplied by
            // ByteConvertionFactor and Hr values by 60, e.g. 3 becomes 180, before being compared
            // with the stored Data or Time.
            switch (usage.LimitUnit)
            {
                case LimitUnit.Mb:
                    if (usageLimit.Data != limit)
                    {
                        changed = true;
                    }
                    usageLimit.Data = limit;
                    break;
                case LimitUnit.Gb:
                    limit *= Utilities.ByteConvertionFactor;

                    if (usageLimit.Data != limit)
                    {
                        changed = true;
                    }
                    // A non-positive product is stored as Int64.MaxValue. The change check above
                    // compares the unclamped product.
                    usageLimit.Data = limit > 0 ? limit : Int64.MaxValue;

                    break;
                case LimitUnit.Hr:
                    limit *= 60;

                    if (usageLimit.Time != limit)
                    {
                        changed = true;
                    }
                    usageLimit.Time = limit > 0 ? limit : Int64.MaxValue;

                    break;
                case LimitUnit.Mm:
                    if (usageLimit.Time != limit)
                    {
                        changed = true;
                    }
                    usageLimit.Time = limit;
                    break;
            }

           

            // The changed flag is set only on a real difference, but the proxy is updated and
            // UsageUpdated is raised on every call.
            if (changed)
            {
                // Sets the "Changed" flag of the Usage Limit 
                usageLimit.Changed(usage.ConnectionType);
            }
            ((UsageLimitProxy)usage).UsageLimit = usageLimit;
            OnUsageUpdated(usage);

            logger.Log(TraceLevel.Info, "Usage Info (Limit) changed: Limit = {0}{1}", usage.Limit.ToString(), usage.LimitUnit);
        }

        /// <summary>
        /// Any exception is logged and swallowed, so callers never see a failure. A null option or
        /// one that is not Option&lt;LimitUnit&gt; returns without changes.
        /// </summary>
        public void SetLimitUnit(IUsage usage, IOption option)
        {
            try
            {
                if (option == null)
                {
                    logger.Log(TraceLevel.Warning, "SetLimitUnit: Option is null");
                    return;
                }

                Option<LimitUnit> limitUnitOption = option as Option<LimitUnit>;
                if (limitUnitOption == null)
                {
                    logger.Log(TraceLevel.Warning, "SetLimitUnit: Could not cast option: {0}", option);
                    return;
                }

                UsageLimit usageLimit = GetUsageLimit(usage.ConnectionType);
                LimitUnit unit = limitUnitOption.TypedValue;

                // Traffic and Both convert Data: selecting Mb passes it through ByteConversion,
                // any other unit multiplies it by ByteConvertionFactor. Other usage types leave
                // Data and Time alone, but the limit is still flagged as changed.
                switch (usage.SelectedUsageType)
                {
                    case UsageType.Traffic:
                    case UsageType.Both:
                        usageLimit.ShowMB = (unit == LimitUnit.Mb);
                        usageLimit.Data = usageLimit.ShowMB ? Utilities.ByteConversion(usageLimit.Data) : usageLimit.Data * Utilities.ByteConvertionFactor;
                        break;

                    case UsageType.Time:
                    case UsageType.All:
                        usageLimit.ShowHours = unit == LimitUnit.Hr;
                        // Selecting Hr multiplies Time by 60; any other unit divides with integer
                        // truncation, so 90 becomes 1.
                        usageLimit.Time = usageLimit.ShowHours ? usageLimit.Time * 60 : usageLimit.Time / 60;
                        break;
                }

                usageLimit.Changed(usage.ConnectionType);
                ((UsageLimitProxy)usage).UsageLimit = usageLimit;

                OnUsageUpdated(usage);

                logger.Log(TraceLevel.Warning, "Usage Info (LimitUnit) changed: Limit= {0}{1}", usage.Limit.ToString(), usage.LimitUnit);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// DontShowMessageDisclaimer stores the inverse of the selection in the profile; the two
        /// warn options go into the limit. All three paths update the proxy and raise UsageUpdated.
        /// </summary>
        public void SetWarning(IUsage usage, WarningOptions option, bool selected)
        {
            UsageLimit usageLimit = GetUsageLimit(usage.ConnectionType);

            switch (option)
            {
                case WarningOptions.DontShowMessageDisclaimer:
                    MisaliaSettings.Profile.Notification.AskBeforeShowingUsageDisclaimer = !selected;
                    break;

                case WarningOptions.WarnBeforeReaching:
                    usageLimit.WarnBefore = selected;
                    break;

                case WarningOptions.WarnAfterReaching:
                    usageLimit.WarnWhen = selected;
                    break;
            }

            ((UsageLimitProxy)usage).UsageLimit = usageLimit;
            OnUsageUpdated(usage);

            logger.Log(TraceLevel.Info, "Usage Info changed: Warning = {0}", option);
        }

        /// <summary>
        /// The day is stored as StartDay without setting the limit's changed flag, unlike SetLimit
        /// and SetLimitUnit.
        /// </summary>
        public void SetSelectedDay(IUsage usage, int day)
        {
            UsageLimit usageLimit = GetUsageLimit(usage.ConnectionType);

            usageLimit.StartDay = day;

            ((UsageLimitProxy)usage).UsageLimit = usageLimit;
            OnUsageUpdated(usage);

            logger.Log(TraceLevel.Info, "Selected Day changed: day = {0}", day.ToString());
        }

        #endregion

        /// <summary>
        /// Only "ViewType" changes matter. The method returns before touching the profile when no
        /// ViewTypeChanged handler is attached, so the mirrored properties are rewritten only while
        /// a listener exists.
        /// </summary>
        private void UsageViewDef_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ViewType")
                return;

            // The handler is copied once so the same delegate is checked for null and later
            // invoked through the sync context.
            EventHandler viewTypeChanged = ViewTypeChanged;
            if (viewTypeChanged == null)
                return;

            MobileConnectProfile profile = MisaliaSettings.Profile;

            profile.UsageData.WriteProperty("ViewType", OpcoSettings.Profile.UsageView.View);

            // Unlike the constructor, this overwrites any stored selection with the operator
            // value, or SessionBased if that value is neither SessionBased nor
            // PostpaidLifetimeBased.
            if (OpcoSettings.Profile.UsageView.View == ViewType.TrafficAndSession)
            {
                if (OpcoSettings.Profile.UsageView.SessionAndMonthlySelection != ViewType.SessionBased &&
                    OpcoSettings.Profile.UsageView.SessionAndMonthlySelection != ViewType.PostpaidLifetimeBased)
                {
                    profile.UsageData.WriteProperty("SessionAndMonthlySelection", ViewType.SessionBased);
                }
                else
                {
                    profile.UsageData.WriteProperty("SessionAndMonthlySelection", OpcoSettings.Profile.UsageView.SessionAndMonthlySelection);
                }
            }
            else
            {
                profile.UsageData.WriteProperty("SessionAndMonthlySelection", ViewType.NoGUI);
            }

            // send notification through sync context
            SendOrPostCallback callback = (state) => viewTypeChanged(this, EventArgs.Empty);
            // Send blocks until the handler has run on the captured context.
            this.synchronizationContext.Send(callback, null);
        }

        /// <summary>
        /// WWAN and W share the WWAN limit; any other bearer yields null.
        /// </summary>
        private UsageLimit GetUsageLimit(ServiceType bearer)
        {
            UsageLimit usageLimit = null;

            switch (bearer)
            {
                case ServiceType.WLAN:
                    usageLimit = MisaliaSettings.Profile.UsageData.WLAN;
                    break;
                case ServiceType.WWAN:
                case ServiceType.W:
                    usageLimit = MisaliaSettings.Profile.UsageData.WWAN;
                    break;
            }

            return usageLimit;
        }

        private void OnUsageUpdated(IUsage usage)
        {
            if (UsageUpdated != null)
            {
                UsageUpdated(this, new UsageEventArgs(usage));
            }
        }

        private void OnRefreshUsage()
        {
            if (GetFreshUsageData != null)
            {
                GetFreshUsageData(this, EventArgs.Empty);
            }
        }

        private void OnResetUsage(IUsage usage)
        {
            if (ResetUsageData != null)
            {
                ResetUsageData(this, new UsageEventArgs(usage));
            }
        }

        public event EventHandler GetFreshUsageData;
        public event EventHandler<UsageEventArgs> ResetUsageData;

        /// <summary>
        /// Set once in the constructor and used only to deliver ViewTypeChanged.
        /// </summary>
        private readonly SynchronizationContext synchronizationContext;

        /// <summary>
        /// Set up the Usage view
        /// </summary>
        public void SetUpUsage()
        {
            // Reset first so that only a valid LocalFile view leaves a URL set.
            UsageURL = String.Empty;

            using (Tracer trace = new Tracer("ViewType=" + OpcoSettings.Profile.UsageView.View))
            {
                // Set to true up front and cleared for NoGUI or a bad local file, so UsageSet can
                // fire twice in one call.
                HasUsage = true;
                switch (OpcoSettings.Profile.UsageView.View)
                {
                    case ViewType.NoGUI:
                        HasUsage = false;
                        break;

                    case ViewType.LocalFile:
                        // use a local file for the presentation
                        string LocalFilename = OpcoSettings.Profile.UsageView.Source;
                        // Resolves the configured source through the special-folder lookup, which
                        // writes the resolved path back into LocalFilename.
                        EnvironmentData.GetInstance().FileSystem.SpecialFolder(
                            OpcoSettings.Profile.UsageView.Source,
                            ref LocalFilename);
                        if (string.IsNullOrEmpty(LocalFilename))
                        {
                            trace.WriteTraceLine("Use LocalFile: Error in OpCo file - Path missing");
                            HasUsage = false;
                        }
                        else if (!Tools.IsEmptyFile(LocalFilename))
                        {
                            // The URL is only set when the file has content; a missing or empty
                            // file disables usage.
                            UsageURL = CommonStrings.FileUriScheme + LocalFilename;
                            trace.WriteTraceLine("Use LocalFile " + UsageURL);
                        }
                        else
                        {
                            trace.WriteTraceLine("Use LocalFile: File does not exist or is empty " + OpcoSettings.Profile.UsageView.Source);
                            HasUsage = false;
                        }
                        break;

                    // The built-in views need no setup beyond HasUsage being true.
                    case ViewType.SessionBased:
                        break;
                    case ViewType.VolumeBased:
                        break;
                    case ViewType.PostpaidLifetimeBased:
                        break;
                    case ViewType.TrafficAndSession:
                        break;
                    default:
                        // invalid view type
                        OpcoSettings.Profile.UsageView.View = ViewType.SessionBased;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the usage numbers
        /// </summary>
        public void SetUsage(ServiceType bearer, long usage, bool isConnected)
        {
            // Uses the field, so usage numbers are dropped while SetUpUsage has disabled usage,
            // and no UsageSet is raised.
            if (!hasUsage)
            {
                return;
            }

            // Enumerating Usages builds the cached proxy list on first use.
            foreach (UsageLimitProxy usageLimit in Usages)
            {
                // A W bearer updates the WWAN entry, matching GetUsageLimit. Only the first
                // matching entry is updated.
                bool connectionType = (usageLimit.ConnectionType == bearer) ||
                                      ((usageLimit.ConnectionType == ServiceType.WWAN) &&
                                       (bearer == ServiceType.W));

                if (connectionType == true)
                {
                    usageLimit.ActualUsage = usage;
                    usageLimit.IsCurrent = isConnected;
                    
                    OnUsageUpdated(usageLimit);
                    
                    // we found it, inform observers and stop processing
                    break;
                }
            }
        }

    }
}
