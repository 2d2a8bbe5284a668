// UsageModel.cs

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Galrotro.Base.Contracts;

using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;

using Galrotro.Core.Contracts;

using Galrotro.Data;

using Galrotro.DataAccessor;

using Galrotro.LogEngine;

using Galrotro.Platform;
using Galrotro.Platform.OPCO;

namespace Galrotro.Model.Usage
{
    #region Usage
    internal sealed class UsageModel : IUsageModel, IUsageAdapter
    {
        #region Fields
        /// <summary>
        /// Logger for the current class
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Default);

        /// <summary>
        /// Access to core instances
        /// </summary>
        ICoreInstanceProvider coreInstanceProvider;

        /// <summary>
        /// Accessor for core gui separation
        /// </summary>
        IL2CoreGuiSeparation coreGuiSeparation;

        /// <summary>
        /// Stores the usage list
        /// </summary>
        IList<IUsage> usages;

        /// <summary>
        /// Stores the information if Usage is available or not for this OpCo.
        /// </summary>
        bool hasUsage = false;

        /// <summary>
        /// Synchronization context used to raise events on the thread that created this instance.
        /// </summary>
        private readonly SynchronizationContext synchronizationContext;
        #endregion Fields

        #region Properties

        #region IUsageModel Members

        /// <summary>
        /// Gets a value indicating whether this instance is Function enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is function enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsFunctionEnabled
        {
            get
            {
                // A tab with no ribbon setting counts as enabled; only a setting that exists and
                // is hidden turns the function off.
                RibbonTabSetting usage = ((CommonGuiSettings)OpcoSettings.Profile.Misc).RibbonSettings[L0RibbonTabType.Usage];
                return usage == null || usage.Visible;
            }
        }

        /// <summary>
        /// Gets or sets URL that is used to display the usage meters.
        /// </summary>
        public string UsageURL { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether only one usage type is selectable or both.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if only one usage type is selectable; otherwise, <c>false</c>.
        /// </value>
        public bool UsageLocked { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the disclaimer should be displayed when switching to the usage tab.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if show disclaimer; otherwise, <c>false</c>.
        /// </value>
        public bool ShowDisclaimer
        {
            get
            {
                logger.Log(TraceLevel.Verbose, "ShowDisclaimer UsageType={0} Profile={1}",
                    ViewType, MisaliaSettings.Profile.Notification.AskBeforeShowingUsageDisclaimer);
                // The disclaimer is only offered for Wap, MeterView and SessionAndMonthlyView, and
                // only while the profile still asks for it.
                return (this.ViewType == L0UsageViewType.Wap ||
                     this.ViewType == L0UsageViewType.MeterView ||
                     this.ViewType == L0UsageViewType.SessionAndMonthlyView) &&
                     MisaliaSettings.Profile.Notification.AskBeforeShowingUsageDisclaimer;
            }
            set { MisaliaSettings.Profile.Notification.AskBeforeShowingUsageDisclaimer = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has usage.
        /// </summary>
        /// <value><c>true</c> if this instance has usage; otherwise, <c>false</c>.</value>
        public bool HasUsage
        {
            get { return this.hasUsage; }
            set 
            {
                this.hasUsage = value;
                // The delegate is copied to a local first so a subscriber removed on another
                // thread cannot cause a null call.
                MisaliaAction t = this.UsageSet;
                if (t != null)
                {
                    t();
                }
            }
        }
        #endregion
        #endregion

        #region Events

        #region IUsageModel Members

        /// <summary>
        /// Occurs if a new value was assigned to ViewType.
        /// </summary>
        public event MisaliaAction ViewTypeChanged;
        /// <summary>
        /// Occurs when a connection was successfully established.
        /// </summary>
        public event MisaliaAction ConnectionSuccessful;
        /// <summary>
        /// Occurs when a connection attempt failed.
        /// </summary>
        public event MisaliaAction ConnectionFailed;
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="UsageModel"/> class.
        /// </summary>
        public UsageModel(ICoreInstanceProvider coreInstanceProvider, IConnectionRequiredCheckModel connectionRequiredCheck)
        {
            this.coreInstanceProvider = coreInstanceProvider;
            this.coreGuiSeparation = coreInstanceProvider?.GetInstanceOf<IL2CoreGuiSeparation>();

            MobileConnectProfile misaliaProfile = MisaliaSettings.Profile;

            misaliaProfile.UsageData.WriteProperty("ViewType", ViewType);

            // The stored selection is only replaced while it still reads DefaultView, so a
            // selection the user already made survives a restart.
            if (ViewType == L0UsageViewType.SessionAndMonthlyView)
            {
                if (misaliaProfile.UsageData.ReadProperty("SessionAndMonthlySelection", L0UsageViewType.DefaultView) == L0UsageViewType.DefaultView)
                {
                    // Normalize Usage Data;
                    // SessionAndMonthlySelection is set wrongly by user --> reset Selection-Option
                    if (OpcoSettings.Profile.UsageView.SessionAndMonthlySelection != L0UsageViewType.CountryView
                        && OpcoSettings.Profile.UsageView.SessionAndMonthlySelection != L0UsageViewType.HomeView
                       )
                        misaliaProfile.UsageData.WriteProperty("SessionAndMonthlySelection", L0UsageViewType.CountryView);
                    else
                        // No User-selected View, take Opco-Setting
                        misaliaProfile.UsageData.WriteProperty("SessionAndMonthlySelection", OpcoSettings.Profile.UsageView.SessionAndMonthlySelection);
                }
            }
            else
            {
                // No Session And Monthly View
                misaliaProfile.UsageData.WriteProperty("SessionAndMonthlySelection", L0UsageViewType.DefaultView);
            }

            // This handler is hooked here before synchronizationContext is assigned, so the
            // handler relies on the assignment being done by the time any event arrives.
            OpcoSettings.Profile.UsageView.PropertyChanged += UsageViewDef_PropertyChanged;
            // Without a current context, a plain SynchronizationContext runs Send inline on the
            // calling thread.
            this.synchronizationContext = SynchronizationContext.Current ?? new SynchronizationContext();

            // only register to the event if the util provider is not null to be able to use this class without a core object
            // implementing IUtilityMethods e.g. for the Options Application
            if (coreInstanceProvider != null)
            {
                IConfigurationChangesHandler configurationChangesHandler = coreInstanceProvider.GetInstanceOf<IConfigurationChangesHandler>();
                if (configurationChangesHandler != null)
                    configurationChangesHandler.UsageViewUpdated += configurationChangesHandler_UsageViewUpdated;
            }

            this.connectionRequiredCheck = connectionRequiredCheck;
        }

        private void configurationChangesHandler_UsageViewUpdated(object sender, EventArgs e)
        {
            this.SetUpUsage();

            MisaliaAction t = UsageViewUpdated;
            if (t != null)
            {
                t();
            }
        }

        private IConnectionRequiredCheckModel connectionRequiredCheck = null;

        private void connectionNotPossible()
        {
            // Both handlers are detached on either outcome, so each StartConnectionCheck raises at
            // most one of ConnectionSuccessful or ConnectionFailed.
            connectionRequiredCheck.ConnectionFailed -= new MisaliaAction(this.connectionNotPossible);
            connectionRequiredCheck.ConnectionEstablished -= new MisaliaAction(this.connectionEstablished);
            if (ConnectionFailed != null)
                ConnectionFailed();
        }

        private void connectionEstablished()
        {
            connectionRequiredCheck.ConnectionFailed -= new MisaliaAction(this.connectionNotPossible);
            connectionRequiredCheck.ConnectionEstablished -= new MisaliaAction(this.connectionEstablished);
            if (ConnectionSuccessful != null)
                ConnectionSuccessful();
        }
        #endregion

        #region IUsageModel Members

        /// <summary>
        /// Occurs when the usage view configuration was updated.
        /// </summary>
        public event MisaliaAction UsageViewUpdated;
        /// <summary>
        /// Occurs if a <see cref="IUsage"/> instance gets changed.
        /// The reason for that can be changes made by the gui or by the transferrer.
        /// </summary>
        public event Action<IUsage> UsageUpdated;

        /// <summary>
        /// Occurs indicating that the <see cref="HasUsage"/> property has been changed.
        /// </summary>
        public event MisaliaAction UsageSet;

        /// <summary>
        /// Occurs when a locking of the usage should be retrived by the layer 1;
        /// </summary>
        public event MisaliaAction GetLocking;

        /// <summary>
        /// Checks the locking.
        /// </summary>
        public void CheckLocking()
        {
            if (this.GetLocking != null)
                this.GetLocking();
        }

        /// <summary>
        /// Starts the connection check.
        /// </summary>
        public void StartConnectionCheck()
        {
            // Handlers are attached before EnsureConnectionAvailable so a result reported during
            // that call is not lost. Calling this twice before a result subscribes the handlers
            // twice.
            this.connectionRequiredCheck.ConnectionFailed += this.connectionNotPossible;
            this.connectionRequiredCheck.ConnectionEstablished += this.connectionEstablished;
            this.connectionRequiredCheck.EnsureConnectionAvailable();
        }

        /// <summary>
        /// Starts the online bill.
        /// </summary>
        /// <param name="onlineBill">The online bill.</param>
        public void StartOnlineBill(string onlineBill)
        {
            logger.Log(TraceLevel.Info, "Start QualaliaProgram: Online Bill ({0})", onlineBill);
            // Null is not equal to an empty string, so a null value passes this check and reaches
            // ReplaceSpecialVars.
            if (onlineBill != string.Empty)
            {
                QualaliaProgram Bill = new QualaliaProgram();
                Bill.Name = "OnlineBill";
                Bill.Path = Utilities.ReplaceSpecialVars(onlineBill, MisaliaSettings.Profile);
                Bill.Start(MisaliaSettings.Profile);
            }
        }
        #endregion

        #region Methods

        #region IUsageModel Members

        /// <summary>
        /// Gets a list of all <see cref="IUsage"/> instances.
        /// </summary>
        public IEnumerable<IUsage> Usages
        {
            get
            {
                // The list is built once and cached. Later changes to the WLAN feature or ShowWlan
                // settings have no effect until usages is rebuilt, and nothing here clears it.
                if (usages == null)
                {
                    // reread the usage system booleans
                    bool wlanUsagePossible = (OpcoSettings.Profile.Features.WLAN && OpcoSettings.Profile.UsageView.ShowWlan);

                    // reread the opco settings and write it into the misalia
                    if (wlanUsagePossible)
                    {
                        // Wwan is always first; Wlan is only added when the WLAN feature is on and
                        // ShowWlan is set, and ShowWlanUsage mirrors that choice.
                        usages = new List<IUsage>()
                    {
                        new UsageLimitProxy(this.GetUsageLimit(ServiceType.Wwan), ServiceType.Wwan),
                        new UsageLimitProxy(this.GetUsageLimit(ServiceType.Wlan), ServiceType.Wlan)
                    };

                        MisaliaSettings.Profile.UsageData.ShowWlanUsage = true;
                    }
                    else
                    {
                        usages = new List<IUsage>()
                    {
                        new UsageLimitProxy(this.GetUsageLimit(ServiceType.Wwan), ServiceType.Wwan),
                    };

                        MisaliaSettings.Profile.UsageData.ShowWlanUsage = false;
                    }
                }
                return this.usages;
            }
        }

        /// <summary>
        /// Gets the type of the view.
        /// </summary>
        /// <value>The type of the view.</value>
        public L0UsageViewType ViewType
        {
            // Without a core (the Options application) the view type is read from the operator profile, as the core reads it.
            get { return this.coreGuiSeparation != null ? this.coreGuiSeparation.OpcoSettingsProfileUsageViewView : OpcoSettings.Profile.UsageView.View; }
        }

        /// <summary>
        /// Resets the specified data usage.
        /// </summary>
        /// <param name="usage">The data usage.</param>
        public void ResetUsage(IUsage usage)
        {
            // The limit comes straight from the profile, so subscribers are notified before the
            // reset message and the refresh.
            UsageLimit _limit = this.GetUsageLimit(usage.ConnectionType);

            OnUsageUpdated(usage);

            // notify subscribers that values were changed
            _limit.Changed(usage.ConnectionType);

            // show usage reset msg box
            this.OnResetUsage(usage);

            // refresh usage
            this.OnRefreshUsage();
        }

        /// <summary>
        /// Calls the event GetFreshUsageData, which provides the data from the Transferrer.
        /// </summary>
        public void UsageRefresh()
        {
            this.OnRefreshUsage();
        }

        /// <summary>
        /// Sets the display option <see cref="IOption"/> for the specified <see cref="IUsage"/> object.
        /// </summary>
        /// <param name="usage">The usage.</param>
        /// <param name="option">The option.</param>
        public void SetDisplayOption(IUsage usage, IOption option)
        {
            bool changed = false;

            MobileConnectProfile misaliaProfile = MisaliaSettings.Profile;
            UsageLimit _limit = this.GetUsageLimit(usage.ConnectionType);
            UsageType _value = (UsageType)option.Value;

            L0UsageViewType _viewType = misaliaProfile.UsageData.ReadProperty("ViewType", L0UsageViewType.Undefined);
            L0UsageViewType _oldValue = misaliaProfile.UsageData.ReadProperty("SessionAndMonthlySelection", L0UsageViewType.Undefined);
            L0UsageViewType _newValue = L0UsageViewType.DefaultView;

            // remeber old data volume usage state
            bool oldUseData = _limit.UseData;

            // BehindTheCurtains counts as data usage, so it sets UseData just as Data does.
            if (_value == UsageType.Data || _value == UsageType.BehindTheCurtains)
            {
                _limit.UseData = true;
            }

            else
            {
                _limit.UseData = false;
            }

            if (_limit.UseData != oldUseData)
            {
                changed = true;
            }

            // The session and monthly selection is only stored for that view. Data or Time picks
            // CountryView, and every other type picks HomeView.
            if (_viewType == L0UsageViewType.SessionAndMonthlyView)
            {
                if (_value == UsageType.Data || _value == UsageType.Time)
                {
                    _newValue = L0UsageViewType.CountryView;
                    misaliaProfile.UsageData.WriteProperty("SessionAndMonthlySelection", L0UsageViewType.CountryView);
                }
                else
                {
                    _newValue = L0UsageViewType.HomeView;
                    misaliaProfile.UsageData.WriteProperty("SessionAndMonthlySelection", L0UsageViewType.HomeView);
                }

                if (_newValue != _oldValue)
                {
                    changed = true;
                }
            }

            // Subscribers, refresh and logging are skipped when neither UseData nor the stored
            // selection changed, so choosing the same option again raises no events.
            if (changed)
            {
                // notify subscribers that values were changed
                _limit.Changed(usage.ConnectionType);
                this.OnRefreshUsage();

                this.OnUsageUpdated(usage);
                logger.Log(TraceLevel.Info, "Usage Info changed: UsageType = {0}", usage.SelectedUsageType);
            }
        }

        /// <summary>
        /// Sets the prevention option <see cref="IOption"/> for the specified <see cref="IUsage"/> object.
        /// </summary>
        /// <param name="usage">The usage.</param>
        /// <param name="option">The option.</param>
        public void SetPreventionOption(IUsage usage, IOption option)
        {
            UsageLimit _limit = this.GetUsageLimit(usage.ConnectionType);
            UsageLimitOptions _value = (UsageLimitOptions)option.Value;

            if (_value == UsageLimitOptions.ReminderOnly)
            {
                _limit.Prevent = TFU.False;
            }
            else
            {
                _limit.Prevent = TFU.True;
            }

            ((UsageLimitProxy)usage).UsageLimit = _limit;
            OnUsageUpdated(usage);
            logger.Log(TraceLevel.Info, string.Format("Usage Info changed: Prevention = {0}", option));
        }

        /// <summary>
        /// Sets the limit <see cref="IOption"/> for the specified <see cref="IUsage"/> object.
        /// </summary>
        /// <param name="usage">The usage.</param>
        /// <param name="option">The option.</param>
        public void SetLimit(IUsage usage, IOption option)
        {
            bool changed = false;

            UsageLimit _limit = this.GetUsageLimit(usage.ConnectionType);

            // The option value is unboxed as int and widened, so the limit is limited to the int
            // range; zero is rejected and bumped to 1, so a limit of zero can never be stored.
            long newLimit = (int)option.Value;
            if (newLimit == 0)
            {
                logger.Log(TraceLevel.Warning, "Error changing usage limit: {0}{1}", usage.Limit.ToString(), usage.LimitUnit);
                newLimit = 1;
            }

            switch (usage.LimitUnit)
            {
                case LimitUnit.Megabyte:
                    {
                        // Megabyte and Hours values are stored exactly as entered, with no
                        // conversion and no long.MaxValue fallback, unlike the Kilobyte and
                        // Minutes branches.
                        if (_limit.Data != (int)newLimit)
                            changed = true;

                        _limit.Data = (int)newLimit;
                        break;
                    }

                case LimitUnit.Kilobyte:
                    {
                        // Kilobyte limits are stored in the base unit by multiplying with the
                        // conversion factor; if the product is not positive it is stored as
                        // long.MaxValue, which acts as no limit.
                        newLimit = newLimit * Utilities.ByteConvertionFactor;
                        if (_limit.Data != newLimit)
                            changed = true;

                        _limit.Data = newLimit > 0 ? newLimit : long.MaxValue;
                        break;
                    }

                case LimitUnit.Minutes:
                    {
                        // Minutes are stored as seconds, so 90 minutes becomes 5400; a
                        // non-positive result is stored as long.MaxValue.
                        newLimit = newLimit * 60;
                        // The comparison uses the value cast to int, so a stored Time beyond the
                        // int range always counts as changed.
                        if (_limit.Time != (int)newLimit)
                            changed = true;

                        _limit.Time = newLimit > 0 ? newLimit : long.MaxValue;
                        break;
                    }
                case LimitUnit.Hours:
                    {
                        if (_limit.Time != (int)newLimit)
                            changed = true;

                        _limit.Time = (int)newLimit;
                        break;
                    }
            }

            // notify subscribers that values were changed
            if (changed)
                _limit.Changed(usage.ConnectionType);

            ((UsageLimitProxy)usage).UsageLimit = _limit;

            OnUsageUpdated(usage);
            logger.Log(TraceLevel.Info, "Usage Info (Limit) changed: Limit = {0}{1}", usage.Limit.ToString(), usage.LimitUnit);
        }

        /// <summary>
        /// Sets the limit unit <see cref="IOption"/> for the specified <see cref="IUsage"/> object.
        /// </summary>
        /// <param name="usage">The usage.</param>
        /// <param name="option">The option.</param>
        public void SetLimitUnit(IUsage usage, IOption option)
        {
            if (option == null)
            {
                logger.Log(TraceLevel.Warning, "SetLimitUnit: Option is null");
                return;
            }
            
            try
            {
                Option<LimitUnit> typedOption = option as Option<LimitUnit>;
                if (typedOption == null)
                {
                    logger.Log(TraceLevel.Warning, "SetLimitUnit: Could not cast option: {0}", option);
                    return;
                }

                UsageLimit _limit = this.GetUsageLimit(usage.ConnectionType);
                LimitUnit _value = typedOption.TypedValue;

                // Only the quantity that matches the selected usage type is converted; the other
                // quantity keeps its old unit flag and value.
                switch (usage.SelectedUsageType)
                {
                    case UsageType.Data:
                    case UsageType.BehindTheCurtains:
                        {
                            _limit.ShowMB = (LimitUnit)_value == LimitUnit.Megabyte;
                            // Switching the unit converts the stored Data value so the displayed
                            // amount stays the same: to megabytes through ByteConversion,
                            // otherwise multiplied by ByteConvertionFactor.
                            _limit.Data = _limit.ShowMB ? Utilities.ByteConversion(_limit.Data) : _limit.Data * Utilities.ByteConvertionFactor;
                            break;
                        }

                    case UsageType.Time:
                    case UsageType.DataTime:
                        {
                            // ShowHours is set when the chosen unit is Minutes. Time is multiplied
                            // by 60 in that case and divided by 60 otherwise, so 2 becomes 120 and
                            // back again. Integer division drops any remainder, e.g. 150 becomes
                            // 2.
                            _limit.ShowHours = (LimitUnit)_value == LimitUnit.Minutes;
                            _limit.Time = _limit.ShowHours ? _limit.Time * 60 : _limit.Time / 60;
                            break;
                        }
                }

                // notify subscribers that values were changed
                _limit.Changed(usage.ConnectionType);

                ((UsageLimitProxy)usage).UsageLimit = _limit;
                OnUsageUpdated(usage);
                logger.Log(TraceLevel.Warning, "Usage Info (LimitUnit) changed: Limit= {0}{1}", usage.Limit.ToString(), usage.LimitUnit);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Sets the warning.
        /// </summary>
        /// <param name="usage">The usage.</param>
        /// <param name="option">The option.</param>
        /// <param name="selected">if set to <c>true</c> [selected].</param>
        public void SetWarning(IUsage usage, WarningOptions option, bool selected)
        {
            UsageLimit _limit = this.GetUsageLimit(usage.ConnectionType);

            switch (option)
            {
                case WarningOptions.Msg:
                    {
                        MisaliaSettings.Profile.Notification.AskBeforeShowingUsageDisclaimer = selected;
                        break;
                    }
                case WarningOptions.Before:
                    {
                        _limit.WarnBefore = selected;
                        break;
                    }
                case WarningOptions.Exceeding:
                    {
                        _limit.WarnWhen = selected;
                        break;
                    }
            }

            ((UsageLimitProxy)usage).UsageLimit = _limit;
            OnUsageUpdated(usage);
            logger.Log(TraceLevel.Info, "Usage Info changed: Warning = {0}", option);
        }

        /// <summary>
        /// Sets the selected day.
        /// </summary>
        /// <param name="usage">The usage.</param>
        /// <param name="day">The day.</param>
        public void SetSelectedDay(IUsage usage, int day)
        {
            UsageLimit _limit = this.GetUsageLimit(usage.ConnectionType);
            ((Limit)_limit).StartDay = day;

            ((UsageLimitProxy)usage).UsageLimit = _limit;
            OnUsageUpdated(usage);
            logger.Log(TraceLevel.Info, "Selected Day changed: day = {0}", day.ToString());
        }
        #endregion
        
        /// <summary>
        /// Handles the PropertyChanged event of the UsageViewDef control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        void UsageViewDef_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only ViewType changes are handled, and only while someone listens to
            // ViewTypeChanged; without a listener the stored ViewType is not updated either.
            if (e.PropertyName != "ViewType")
            {
                return;
            }

            MisaliaAction viewTypeChanged = this.ViewTypeChanged;
            if (viewTypeChanged == null)
            {
                return;
            }

            MobileConnectProfile misaliaProfile = MisaliaSettings.Profile;
            misaliaProfile.UsageData.WriteProperty("ViewType", ViewType);

            if (ViewType == L0UsageViewType.SessionAndMonthlyView)
            {
                // Normalize Usage Data;
                // SessionAndMonthlySelection is set wrongly by user --> reset Selection-Option
                if (OpcoSettings.Profile.UsageView.SessionAndMonthlySelection != L0UsageViewType.CountryView
                    && OpcoSettings.Profile.UsageView.SessionAndMonthlySelection != L0UsageViewType.HomeView
                   )
                    misaliaProfile.UsageData.WriteProperty("SessionAndMonthlySelection", L0UsageViewType.CountryView);
                else
                    // No User-selected View, take Opco-Setting
                    misaliaProfile.UsageData.WriteProperty("SessionAndMonthlySelection", OpcoSettings.Profile.UsageView.SessionAndMonthlySelection);
            }
            else
            {
                // No Session And Monthly View
                misaliaProfile.UsageData.WriteProperty("SessionAndMonthlySelection", L0UsageViewType.DefaultView);
            }

            // post the event to the main thread for subscribers in the gui
            SendOrPostCallback sendOrPostCallBack = state => viewTypeChanged();
            // Send blocks until the GUI subscriber has handled the change.
            this.synchronizationContext.Send(sendOrPostCallBack, null);
        }

        /// <summary>
        /// Gets the usage limit.
        /// </summary>
        /// <param name="bearer">The bearer.</param>
        /// <returns></returns>
        UsageLimit GetUsageLimit(ServiceType bearer)
        {
            UsageLimit _limit = null;

            switch (bearer)
            {
                // Gprs shares the WWAN limit. Any other bearer returns null, which the callers
                // then dereference.
                case ServiceType.Gprs:
                case ServiceType.Wwan:
                    {
                        _limit = MisaliaSettings.Profile.UsageData.WWAN;
                        break;
                    }
                case ServiceType.Wlan:
                    {
                        _limit = MisaliaSettings.Profile.UsageData.WLAN;
                        break;
                    }
            }

            return _limit;
        }

        /// <summary>
        /// Raise OnUsageUpdated
        /// </summary>
        /// <param name="usage"></param>
        void OnUsageUpdated(IUsage usage)
        {
            if (this.UsageUpdated != null)
            {
                this.UsageUpdated(usage);
            }
        }

        #region Refresh Usage Event
        /// <summary>
        /// Implement this event to handle refresh events from the transferrer
        /// </summary>
        public event MisaliaAction GetFreshUsageData;
        private void OnRefreshUsage()
        {
            if (this.GetFreshUsageData != null)
            {
                this.GetFreshUsageData();
            }
        }
        #endregion Refresh Usage Event

        #region Reset Usage Event
        /// <summary>
        /// Use this event to show a message box indicating usage volumes were reset.
        /// </summary>
        public event Action<IUsage> ResetUsageData;
        private void OnResetUsage(IUsage usage)
        {
            if (this.ResetUsageData != null)
            {
                this.ResetUsageData(usage);
            }
        }
        #endregion Reset Usage Event

        #region IUsageModel Members

        public void SetUpUsage()
        {
            this.UsageURL = string.Empty;

            using (Tracer trace = new Tracer("ViewType=" + this.ViewType))
            {
                // HasUsage is set to true first so every branch that fails can set it to false.
                // Each assignment raises UsageSet, so listeners may see true and then false.
                this.HasUsage = true;

                switch (this.ViewType)
                {
                    case L0UsageViewType.None: // Show No Usage at all
                        this.HasUsage = false;
                        break;

                    case L0UsageViewType.LocalFile:
                        string sUsageFile = OpcoSettings.Profile.UsageView.Source;
                        // The Source value assigned above is overwritten by the out parameter, and
                        // an empty result means the path could not be resolved.
                        EnvironmentData.GetInstance().FileSystem.SpecialFolder(OpcoSettings.Profile.UsageView.Source, out sUsageFile);

                        if (string.IsNullOrEmpty(sUsageFile))
                        {
                            trace.WriteTraceLine(("Use LocalFile: Error in OpCo file - Path missing"));
                            this.HasUsage = false;
                            break;
                        }

                        if (Tools.IsEmptyFile(sUsageFile))
                        {
                            trace.WriteTraceLine(("Use LocalFile: File does not exist or is empty " + OpcoSettings.Profile.UsageView.Source));
                            this.HasUsage = false;
                            break;
                        }

                        this.UsageURL = CommonStrings.FileUriScheme + sUsageFile;
                        trace.WriteTraceLine("Use LocalFile " + this.UsageURL);
                        break;

                    case L0UsageViewType.Wap: // Open URL with Default Browser
                        break;

                    case L0UsageViewType.MeterView: // Show HTML Links for Meter and Chart
                        break;

                    case L0UsageViewType.SessionAndMonthlyView:
                        break;

                    case L0UsageViewType.SolesCounter:
                        break;

                    default:
                        // An unknown view type is reset to Undefined in the shared setting.
                        this.coreGuiSeparation.OpcoSettingsProfileUsageViewView = L0UsageViewType.Undefined;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the usage.
        /// </summary>
        /// <param name="bearer">The bearer.</param>
        /// <param name="usage">The usage.</param>
        /// <param name="isConnected">if set to <c>true</c> [is connected].</param>
        public void SetUsage(ServiceType bearer, long usage, bool isConnected)
        {
            // Usage reports are dropped while no usage view is active.
            if (!this.hasUsage)
            {
                return;
            }

            bool switchToBearer;
            // The cast assumes every entry is a UsageLimitProxy, which holds for the lists built
            // by Usages. Only the first matching bearer is updated, and Gprs maps to the Wwan
            // entry.
            foreach (UsageLimitProxy proxy in this.Usages)
            {
                switchToBearer = proxy.ConnectionType == bearer
                    || (proxy.ConnectionType == ServiceType.Wwan && bearer == ServiceType.Gprs);
                if (switchToBearer)
                {
                    proxy.ActualUsage = usage;
                    proxy.IsCurrent = isConnected;

                    this.OnUsageUpdated(proxy);
                    break;
                }
            }
        }

        #endregion

        #endregion

    }
    #endregion
}
