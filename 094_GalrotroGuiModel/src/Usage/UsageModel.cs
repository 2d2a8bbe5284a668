/*
 * Acts as the model behind a usage display. It builds one usage proxy for GPRS and, when the opco
 * profile allows it, one for Wlan, tracks which proxy is selected, and turns each user option
 * change into a write on the matching usage-limit object from the user profile. All profile access
 * goes through the core/GUI separation object taken from the instance provider, and ViewType is
 * read live from the opco profile on every access. The setters all follow the same path: read
 * SelectedUsage, change the limit, then raise UsageUpdated through the synchronization object's
 * Send and raise ToolsShouldBeUpdated. The view-type seeding in the constructor is repeated when
 * the opco ViewType changes, and SetUpUsage decides HasUsage and UsageUrl, which gate SetUsage.
 * StartConnectionCheck subscribes both outcome handlers, and each handler detaches both before
 * raising its event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Adapter;

namespace Galrotro.Gui.Model.Usage
{
    /// <summary>
    /// Display the user information about its usage
    /// </summary>
    sealed class UsageModel : IUsageModel, IModel, IUsageAdapter
    {
        #region Fields

        /// <summary>
        /// Logger instance
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// core instance provider
        /// </summary>
        private readonly ICoreInstanceProvider coreInstanceProvider;

        /// <summary>
        /// core gui separation instance
        /// </summary>
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        /// <summary>
        /// Assigned at the end of the constructor and used only by StartConnectionCheck and the two
        /// outcome handlers that detach themselves.
        /// </summary>
        private readonly IConnectionRequiredCheckModel connectionRequiredCheck;
        /// <summary>
        /// Used only by ResetUsage, which shows the reset confirmation question through it.
        /// </summary>
        private readonly ICommonDialogsModel commonDialogs;
        /// <summary>
        /// Every UI notification and the reset question are passed to Send. ResetUsage reads the
        /// dialog answer right after Send returns, so it depends on Send having run the callback by
        /// then.
        /// </summary>
        private readonly ISynchronizationLogicModel synchronization;

        #endregion

        #region Events

        /// <summary>
        /// Event handler that gets invoked when UsageViewDef is updated in <see cref="TheUserProfile"/>, <see cref="TheOpcoProfile"/> or <see cref="TheServiceManagerProfile"/>.
        /// </summary>
        public event System.Action ViewTypeChanged;

        /// <summary>
        /// Raised by connectionEstablished, and ConnectionFailed below by connectionNotPossible.
        /// Because both handlers detach, each StartConnectionCheck call leads to at most one of the
        /// two.
        /// </summary>
        public event System.Action ConnectionSuccessful;
        public event System.Action ConnectionFailed;

        

        /// <summary>
        /// Runs when the configuration handler reports a usage view change. SetUpUsage recomputes
        /// HasUsage and UsageUrl first, so UsageViewUpdated subscribers read the new values. It may
        /// also raise UsageSet more than once along the way.
        /// </summary>
        private void configurationChangesHandler_UsageViewUpdated()
        {
            SetUpUsage();

            // The delegate is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            var h = UsageViewUpdated;
            if (h != null)
            {
                h();
            }
        }

        private void connectionNotPossible()
        {
            // Both handlers are detached before the event is raised. This makes each check fire
            // once; without it, a later StartConnectionCheck would stack a second subscription and
            // raise the events twice.
            connectionRequiredCheck.ConnectionFailed -= connectionNotPossible;
            connectionRequiredCheck.ConnectionEstablished -= connectionEstablished;

            var h = ConnectionFailed;
            if (h != null)
            {
                h();
            }
        }

        private void connectionEstablished()
        {
            // Mirrors connectionNotPossible: both subscriptions go away whichever outcome arrives
            // first.
            connectionRequiredCheck.ConnectionFailed -= connectionNotPossible;
            connectionRequiredCheck.ConnectionEstablished -= connectionEstablished;

            var h = ConnectionSuccessful;
            if (h != null)
            {
                h();
            }
        }
        #endregion

        #region Public properties

        public bool IsFunctionEnabled
        {
            get
            {
                // Evaluated on every read, so it follows the core's current state for the Usage
                // ribbon tab instead of a value cached at construction.
                return coreGuiSeparation.IsFunctionEnabled(L0RibbonTabType.Usage);
            }
        }

        /// <summary>
        /// SetUpUsage clears this to empty. It is filled only for the LocalFile view type with a
        /// resolved, non-empty file, as the file URI scheme prefix followed by the path.
        /// </summary>
        public string UsageUrl { get; set; }

        /// <summary>
        /// Gets or sets the show warning disclaimers.
        /// </summary>
        /// <value>The show warning disclaimers.</value>
        public bool ShowDisclaimer
        {
            get
            {
                // The profile flag only matters for the three local-file based limit views. For
                // example, ViewType LimitLocalFile with the flag true returns true, while ViewType
                // LocalFile or None returns false whatever the flag says.
                L0UsageViewType usageType = ViewType;
                Boolean profile = coreGuiSeparation.UserProfileNotificationAskBeforeShowingUsageDisclaimer;
                this.logger.Log(TraceLevel.Verbose, "ShowDisclaimer UsageType={0} Profile={1}", usageType.ToString(), profile.ToString());
                if (usageType == L0UsageViewType.HomeZoneLocalFile ||
                    usageType == L0UsageViewType.LimitLocalFile ||
                    usageType == L0UsageViewType.LimitLocalFileHomeZone)
                    return profile;
                return false;
            }

            // The setter writes the profile flag for any view type, so reading the property
            // straight after setting true can still give false. SetWarning with the Disclaimer
            // option writes the same flag.
            set { coreGuiSeparation.UserProfileNotificationAskBeforeShowingUsageDisclaimer = value; }
        }
        #endregion

        #region IUsageModel Members

        // MOB-15874
        /// <summary>
        /// Event handler that gets invoked when the selected Usage Info is updated
        /// </summary>
        public event System.Action UsageViewUpdated;

        // MOB-15874
        /// <summary>
        /// Event handler that gets invoked when the Usage Info is updated.
        /// </summary>
        public event Action<IUsage> UsageUpdated;

        /// <summary>
        /// Indicates if Usage information exists or not.
        /// </summary>
        public event System.Action UsageSet;

        /// <summary>
        /// Indicates if Usage should be locked.
        /// The determination is done on the caller side, based on Service Manager configuration.
        /// </summary>
        public event System.Action GetLocking;

        /// <summary>
        /// Event handler that gets invoked when the selected Usage gets changed.
        /// The delegate method receives a non-null IUsage argument, on selection, or a null IUsage argument, on deselection.
        /// </summary>
        public event Action<IUsage> SelectedUsageChanged;

        /// <summary>
        /// Event handler that gets invoked when the tool UI should be updated
        /// </summary>
        public event System.Action ToolsShouldBeUpdated;

        #endregion

        #region Internal members

        /// <summary>
        /// Wires the model to the core. The configuration handler lookup is the only lookup whose
        /// null result is tolerated.
        /// </summary>
        internal UsageModel(ICoreInstanceProvider coreInstanceProvider, IConnectionRequiredCheckModel connectionRequiredCheck, ICommonDialogsModel commonDialogs, ISynchronizationLogicModel synchronization)
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);
            this.commonDialogs = commonDialogs;
            this.synchronization = synchronization;

            this.coreInstanceProvider = coreInstanceProvider;
            this.coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();

            // Locking updates from the core are forwarded unchanged as GetLocking. The decision
            // itself is left to the subscribers.
            this.coreGuiSeparation.LockingIsUpdatedInServiceManager += this.OnLockingIsUpdatedInServiceManager;

            // REQ.0217
            this.coreGuiSeparation.UserProfileUsageWritePropertyViewType(this.ViewType);
            // The user profile view type has just been copied from the opco profile. For the
            // combined view, an existing user session/monthly selection is kept and only a None
            // reading is seeded from the opco. Every other view type resets it to None. Example:
            // combined view, stored None, opco selection LimitHardcoded, so HomeZoneLocalFile is
            // stored.
            if (this.ViewType == L0UsageViewType.LimitLocalFileHomeZone)
            {
                // The read is given None, and only a None result leads to the seeding below.
                L0UsageViewType userSelection = this.coreGuiSeparation.UserProfileUsageReadPropertySessionAndMonthlySelection(L0UsageViewType.None);
                if (userSelection == L0UsageViewType.None)
                {
                    // An opco selection of HomeZoneLocalFile or LimitLocalFile is stored; any other
                    // opco selection stores HomeZoneLocalFile instead.
                    switch (this.coreGuiSeparation.OpcoProfileUsageSessionAndMonthlySelection)
                    {
                        case L0UsageViewType.HomeZoneLocalFile:
                        case L0UsageViewType.LimitLocalFile:
                            this.coreGuiSeparation.UserProfileUsageWritePropertySessionAndMonthlySelection(this.coreGuiSeparation.OpcoProfileUsageSessionAndMonthlySelection);
                            break;
                        default:
                            this.coreGuiSeparation.UserProfileUsageWritePropertySessionAndMonthlySelection(L0UsageViewType.HomeZoneLocalFile);
                            break;
                    }
                }
            }
            else
            {
                this.coreGuiSeparation.UserProfileUsageWritePropertySessionAndMonthlySelection(L0UsageViewType.None);
            }

            // After construction, opco changes are handled by UsageViewDef_PropertyChanged, which
            // reacts only to the ViewType property.
            this.coreGuiSeparation.OpcoProfileUsagePropertyChanged += UsageViewDef_PropertyChanged;

            if (this.coreInstanceProvider != null)
            {
                // If no configuration handler is registered, the subscription is skipped and
                // SetUpUsage is not rerun on configuration changes.
                IConfigurationChangesHandler handler = this.coreInstanceProvider.GetInstanceOf<IConfigurationChangesHandler>();
                if (handler != null)
                {
                    handler.UsageViewUpdated += this.configurationChangesHandler_UsageViewUpdated;
                }
            }

            this.connectionRequiredCheck = connectionRequiredCheck;
        }

        public void StartConnectionCheck()
        {
            // Subscribing before EnsureConnectionAvailable means an outcome raised during that
            // call still reaches the handlers.
            connectionRequiredCheck.ConnectionFailed += this.connectionNotPossible;
            connectionRequiredCheck.ConnectionEstablished += this.connectionEstablished;
            connectionRequiredCheck.EnsureConnectionAvailable();
        }

        /// <summary>
        /// Starts the online bill program
        /// </summary>
        /// <param name="onlineBill"></param>
        public void StartOnlineBill(string onlineBill)
        {
            this.logger.Log(System.Diagnostics.TraceLevel.Info, "Start QualaliaProgram: Online Bill ({0})", onlineBill);
            // The argument is passed to the core unchanged; the log line above records it.
            this.coreGuiSeparation.StartOnlineBill(onlineBill);
        }

        /// <summary>
        /// Gets the usage.
        /// </summary>
        /// <value>The usage.</value>
        public IEnumerable<IUsage> Usages
        {
            get
            {
                // The list is built once, on first read, and cached. A later change of the opco
                // Wlan flags does not rebuild it.
                if (this.usages == null)
                {
                    // Opco profile: Wlan?
                    bool wlanTab = this.coreGuiSeparation.OpcoProfileFeaturesWlan && this.coreGuiSeparation.OpcoProfileUsageShowWlan;
                    
                    // Build the Usages
                    this.usages = new List<IUsage>();

                    // The GPRS proxy is always added first, so SetSelectedUsage, which takes the
                    // first element, selects it.
                    var proxy = new UsageLimitProxy(GetUsageLimit(ServiceType.GPRS), ServiceType.GPRS, this.coreGuiSeparation);
                    proxy.SelectedUsageChanged += this.OnSelectedUsageChanged;
                    this.usages.Add(proxy);

                    // The Wlan proxy exists only when both the Wlan feature flag and the show-Wlan
                    // flag of the opco profile are true.
                    if (wlanTab)
                    {
                        proxy = new UsageLimitProxy(GetUsageLimit(ServiceType.Wlan), ServiceType.Wlan, this.coreGuiSeparation);
                        proxy.SelectedUsageChanged += this.OnSelectedUsageChanged;
                        this.usages.Add(proxy);
                    }

                    // The user profile flag records whether a Wlan proxy was built. It is written
                    // only while the list is being built.
                    this.coreGuiSeparation.UserProfileUsageShowWlanUsage = wlanTab;
                }
                return this.usages;
            }
        }

        /// <summary>
        /// Gets the usage option
        /// </summary>
        /// <value>The type.</value>
        public L0UsageViewType ViewType
        {
            // Not cached: each read asks the opco profile, so the constructor, ShowDisclaimer and
            // SetUpUsage all see its current value.
            get { return this.coreGuiSeparation.OpcoProfileUsageView; }
        }

        public bool HasUsage
        {
            get
            {
                return this.hasUsage;
            }
            // Every assignment raises UsageSet, even when the value is unchanged. SetUpUsage
            // assigns true and may then assign false, so subscribers can see two raises in one
            // call.
            set
            {
                this.hasUsage = value;

                System.Action h = this.UsageSet;
                if (h != null)
                {
                    h();
                }
            }
        }

        /// <summary>
        /// Gets the currently selected usage.
        /// </summary>
        public IUsage SelectedUsage { get; private set; }

        /// <summary>
        /// Raises the SelectedUsageChanged event
        /// </summary>
        private void InvokeSelectedUsageChanged(IUsage usage)
        {
            // Subscribers receive the new selection, or null after a deselection.
            Action<IUsage> h = this.SelectedUsageChanged;
            if (h != null)
            {
                h(usage);
            }
        }

        /// <summary>
        /// Called when a usage control gets selected or deselected.
        /// </summary>
        /// <param name="usage">The usage object.</param>
        private void OnSelectedUsageChanged(IUsage usage)
        {
            // Called by a proxy with itself as the argument. On selection, the earlier selection
            // is cleared unless the preselected flag is set. SetSelectedUsage assigns
            // SelectedUsage before setting Selected, so if that raises this handler, the flag
            // keeps it from clearing the usage it just chose. The flag is used up on that one
            // pass.
            if (usage.Selected)
            {
                if (this.SelectedUsage != null)
                {
                    if (this.preselected)
                    {
                        this.preselected = false;
                    }
                    else
                    {
                        // Clearing the earlier proxy means that choosing a second usage control
                        // deselects the first.
                        this.SelectedUsage.Selected = false;
                    }
                }
                logger.Log(System.Diagnostics.TraceLevel.Info, "Selected usage control {0}", usage.ToString());
                this.SelectedUsage = usage;
            }
            else
            {
                // On any deselect, the current selection is cleared and SelectedUsage becomes
                // null, even when the argument is not the usage that was selected.
                if (this.SelectedUsage != null)
                {
                    this.SelectedUsage.Selected = false;
                }
                this.SelectedUsage = null;
                logger.Log(System.Diagnostics.TraceLevel.Info, "Deselected current usage control {0}", usage.ToString());
            }
            // Raised on both paths, so listeners always receive the state as it stands after the
            // change.
            this.InvokeSelectedUsageChanged(this.SelectedUsage);
        }

        /// <summary>
        /// To reset the current usages to 0, on a module basis
        /// </summary>
        public void ResetUsage()
        {
            // Asks the user to confirm, then notifies listeners, saves the limit, raises
            // ResetUsageData and asks the core to refresh. Any exception along the way is logged
            // rather than passed on.
            try
            {
                DisplayQuestionArguments args = new DisplayQuestionArguments(Strings.UsagePrefDeleteSessionMess);
                
                // The question is shown inside a callback run through Send. If DisplayQuestion
                // throws, the error is logged and args.Answer is read as it stands.
                System.Threading.SendOrPostCallback method = (param0) =>
                {
                    try
                    {
                        this.commonDialogs.DisplayQuestion(args);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                };

                this.synchronization.Send(method);

                // A negative answer returns before any state or event is touched.
                if (!args.Answer)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "ResetUsage: The user does not want to reset usage.");
                    return;
                }

                IUsage usage = this.SelectedUsage;
                if (usage != null)
                {
                    // For the GPRS and Wlan proxies this returns the profile limit object. Any
                    // other bearer gives null, and the Changed call below would then throw into
                    // the outer catch.
                    IL0UsageLimit usageLimit = GetUsageLimit(usage.ConnectionType);

                    var currUsage = usage;
                    this.InvokeUsageUpdatedInAnyThread(currUsage);

                    usageLimit.Changed(usage.ConnectionType);

                    // MOB-14025 as reset was made from GUI, send a copy to ServiceManager as the modem is reseted BEFORE the usage is loaded in ServiceManager
                    InvokeResetUsageData(usage);

                    // The refresh request goes to the core only after the limit has been saved and
                    // ResetUsageData has been raised.
                    this.OnRefreshUsage();
                }
                else
                {
                    logger.Log(System.Diagnostics.TraceLevel.Error, "Reset selected although selected usage = null");
                }
            }
            catch (Exception e)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Sets the first usage as the currently selected one.
        /// </summary>
        public void SetSelectedUsage()
        {
            // Nothing happens until Usages has been read once, because the field stays null until
            // then. The loop breaks after the first element, so only that one is selected.
            if (this.usages != null)
            {
                foreach (IUsage usage in this.usages)
                {
                    this.SelectedUsage = usage;
                    logger.Log(System.Diagnostics.TraceLevel.Verbose, "SetSelectedUsage: {0}", usage.SelectedUsageType);

                    // The flag is set before Selected is assigned, so that OnSelectedUsageChanged
                    // does not clear the usage just chosen.
                    this.preselected = true;
                    this.SelectedUsage.Selected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Resets the currently selected usage object.
        /// </summary>
        public void ResetSelectedUsage()
        {
            // Clears Selected on every proxy and drops the preselected flag, so the next selection
            // clears the earlier one normally. SelectedUsage changes here only if the proxies
            // raise their change event.
            if (this.usages != null)
            {
                foreach (IUsage usage in this.usages)
                {
                    usage.Selected = false;
                }
                this.preselected = false;
            }
        }

        /// <summary>
        /// Refresh the display
        /// </summary>
        public void UsageRefresh()
        {
            // Only asks the core to refresh. No model state is changed here.
            this.OnRefreshUsage();
        }

        /// <summary>
        /// Sets the display option.
        /// </summary>
        /// <param name="option">The option.</param>
        public void SetDisplayOption(IOption option)
        {
            // Changes the data/time display type of the selected usage. Saving, refreshing and
            // notifying happen only when something actually changed. Unlike the other setters,
            // repeating the current choice raises no events at all.
            try
            {
                // MOB-11956
                Option<UsageType> uOption = option as Option<UsageType>;
                // Any option that is not an Option of UsageType also ends up here, not only a null
                // one.
                if (uOption == null)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "SetDisplayOption: option is null");
                    return;
                }

                // With no selected usage, reading ConnectionType throws and the outer catch logs
                // it. The same holds for every setter below.
                IUsage usage = this.SelectedUsage;
                ServiceType connectionType = usage.ConnectionType;

                bool changed = false;
                
                IL0UsageLimit usageLimit = GetUsageLimit(connectionType);
                UsageType usageType = uOption.TypedValue;
                
                // Reads the profile's default view type, and the stored session/monthly selection
                // with HomeZoneLocalFile passed as its argument.
                L0UsageViewType originalType = coreGuiSeparation.UserProfileUsageReadPropertyViewTypeDefault();
                L0UsageViewType userSelection = coreGuiSeparation.UserProfileUsageReadPropertySessionAndMonthlySelection(L0UsageViewType.HomeZoneLocalFile);

                L0UsageViewType newUserSelection = L0UsageViewType.None;
                bool origUseData = usageLimit.UseData;
                // UseData becomes true for Traffic and TrafficAndDuration and false for every
                // other type. A flip in either direction counts as a change.
                if (usageType == UsageType.Traffic || usageType == UsageType.TrafficAndDuration)
                    usageLimit.UseData = true;
                else
                    usageLimit.UseData = false;

                if (usageLimit.UseData != origUseData)
                    changed = true;

                // Only the combined view also rewrites the session/monthly selection. Traffic or
                // Duration map to HomeZoneLocalFile, and any other type maps to LimitLocalFile.
                // Example: stored HomeZoneLocalFile, choice TrafficAndDuration, so LimitLocalFile
                // is written and changed is set even if UseData was already true.
                if (originalType == L0UsageViewType.LimitLocalFileHomeZone)
                {
                    if (usageType == UsageType.Traffic || usageType == UsageType.Duration)
                    {
                        newUserSelection = L0UsageViewType.HomeZoneLocalFile;
                        this.coreGuiSeparation.UserProfileUsageWritePropertySessionAndMonthlySelection(L0UsageViewType.HomeZoneLocalFile);
                    }
                    else
                    {
                        newUserSelection = L0UsageViewType.LimitLocalFile;
                        this.coreGuiSeparation.UserProfileUsageWritePropertySessionAndMonthlySelection(L0UsageViewType.LimitLocalFile);
                    }
                    if (newUserSelection != userSelection)
                        changed = true;
                }

                //		update data if anything changed
                if (changed)
                {

                    // The order is to save the limit, then have the core refresh, then notify
                    // listeners, then update the tools.
                    usageLimit.Changed(connectionType);
                    this.OnRefreshUsage();

                    this.InvokeUsageUpdatedInAnyThread(usage);

                    this.InvokeToolsShouldBeUpdated();
                    
                    logger.Log(System.Diagnostics.TraceLevel.Info, "Usage Info changed: UsageType = {0}", usage.SelectedUsageType);
                }
            }
            catch (Exception e)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Sets the prevention option.
        /// </summary>
        /// <param name="option">The option.</param>
        public void SetPreventionOption(IOption option)
        {
            try
            {
                // MOB-11956
                Option<UsageLimitOptions> uOption = option as Option<UsageLimitOptions>;
                if (uOption == null)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "SetPreventionOption: option is null");
                    return;
                }

                IUsage usage = this.SelectedUsage;
                IL0UsageLimit usageLimit = GetUsageLimit(usage.ConnectionType);
                UsageLimitOptions prevent = uOption.TypedValue;

                // Only Warn turns prevention on. Every other UsageLimitOptions value turns it off.
                if (prevent == UsageLimitOptions.Warn)
                {
                    usageLimit.Prevent = TFU.On;
                }
                else
                {
                    usageLimit.Prevent = TFU.Off;
                }

                ((UsageLimitProxy)usage).UsageLimit = usageLimit;
                // The limit object is handed back to the proxy above before listeners are
                // notified, so they read the new Prevent value through the proxy.
                this.InvokeUsageUpdatedInAnyThread(usage);

                this.InvokeToolsShouldBeUpdated();

                logger.Log(System.Diagnostics.TraceLevel.Info, "Usage Info changed: Prevention = {0}", prevent);
            }
            catch (Exception e)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Sets the limit.
        /// </summary>
        /// <param name="option">The option.</param>
        public void SetLimit(IOption option)
        {
            try
            {
                // MOB-11956
                Option<int> uOption = option as Option<int>;
                if (uOption == null)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "SetLimit: option is null");
                    return;
                }

                // Sets the numeric limit of the selected usage, converted by the unit the usage
                // currently shows, not by a newly chosen unit.
                IUsage usage = this.SelectedUsage;
                bool changed = false;

                IL0UsageLimit usageLimit = GetUsageLimit(usage.ConnectionType);
                long numericLimit = uOption.TypedValue;

                // Zero is never stored: it is logged and replaced by 1 before any conversion.
                if (numericLimit == 0)
                {
                    this.logger.Log(TraceLevel.Warning, "Error changing usage limit: {0}{1}", usage.Limit.ToString(), usage.LimitUnit.ToString());
                    numericLimit = 1;
                }

                // MOB-17298
                switch (usage.LimitUnit)
                {
                    case LimitUnit.Megabyte:
                        if (usageLimit.Data != numericLimit)
                        {
                            changed = true;
                        }
                        usageLimit.Data = numericLimit;
                        break;
                    case LimitUnit.Kilobyte:
                        numericLimit *= coreGuiSeparation.UtilitiesByteConvertionFactor;
                        if (usageLimit.Data != numericLimit)
                        {
                            changed = true;
                        }
                        // A product that is not positive, for example after a wrap past
                        // Int64.MaxValue or from a negative input, is stored as Int64.MaxValue.
                        // The change test above still compares the raw product.
                        usageLimit.Data = numericLimit > 0 ? numericLimit : Int64.MaxValue;
                        break;
                    case LimitUnit.Hour:
                        numericLimit *= 60;
                        if (usageLimit.Time != numericLimit)
                        {
                            changed = true;
                        }
                        // Same rule for time: a non-positive result is stored as Int64.MaxValue.
                        usageLimit.Time = numericLimit > 0 ? numericLimit : Int64.MaxValue;
                        break;
                    case LimitUnit.Minute:
                        if (usageLimit.Time != numericLimit)
                        {
                            changed = true;
                        }
                        usageLimit.Time = numericLimit;
                        break;
                }

                // The limit is saved only when the stored value differed. The proxy update and
                // both notifications below happen on every call.
                if (changed)
                {
                    usageLimit.Changed(usage.ConnectionType);
                }

                ((UsageLimitProxy)usage).UsageLimit = usageLimit;
                this.InvokeUsageUpdatedInAnyThread(usage);

                this.InvokeToolsShouldBeUpdated();
                
                logger.Log(System.Diagnostics.TraceLevel.Info, "Usage Info (Limit) changed: Limit = {0}{1}", usage.Limit.ToString(), usage.LimitUnit.ToString());
            }
            catch (Exception e)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Sets the limit unit.
        /// </summary>
        /// <param name="option">The option.</param>
        public void SetLimitUnit(IOption option)
        {
            try
            {
                // MOB-11956
                Option<LimitUnit> uOption = option as Option<LimitUnit>;
                if (uOption == null)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "SetLimitUnit: option is null");
                    return;
                }

                // Switches the unit of the selected usage and converts the stored value to match.
                // The conversion runs on every call, whether or not the unit differs from the
                // current one.
                IUsage usage = this.SelectedUsage;

                LimitUnit type = uOption.TypedValue;

                IL0UsageLimit usageLimit = GetUsageLimit(usage.ConnectionType);
                
                // change between volume and data type
                switch (usage.SelectedUsageType)
                {
                    case UsageType.Traffic:
                    case UsageType.TrafficAndDuration:
                        // ShowMB is true only for Megabyte. Going to megabytes converts Data with
                        // the core's byte conversion; any other unit multiplies Data by the
                        // conversion factor.
                        usageLimit.ShowMB = type == LimitUnit.Megabyte;
                        usageLimit.Data = usageLimit.ShowMB ? coreGuiSeparation.UtilitiesByteConversion(usageLimit.Data) : usageLimit.Data * coreGuiSeparation.UtilitiesByteConvertionFactor;
                        break;
                    case UsageType.Duration:
                    case UsageType.DurationAndFee:
                        // ShowHours is true only for Hour. Going to hours multiplies Time by 60,
                        // and otherwise Time is divided by 60 using integer division, so 90
                        // becomes 1 and 120 becomes 2.
                        usageLimit.ShowHours = type == LimitUnit.Hour;
                        usageLimit.Time = usageLimit.ShowHours ? usageLimit.Time * 60 : usageLimit.Time / 60;
                        break;
                    // For any other usage type nothing is converted, but the limit is still saved
                    // and the events still fire.
                    default:
                        break;
                }

                // save
                usageLimit.Changed(usage.ConnectionType);

                ((UsageLimitProxy)usage).UsageLimit = usageLimit;
                this.InvokeUsageUpdatedInAnyThread(usage);

                this.InvokeToolsShouldBeUpdated();

                logger.Log(System.Diagnostics.TraceLevel.Warning, "Usage Info (LimitUnit) changed: Limit= {0}{1}", usage.Limit.ToString(), usage.LimitUnit.ToString());
            }
            catch (Exception e)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Sets the warning.
        /// </summary>
        /// <param name="option">The option.</param>
        public void SetWarning(IOption option)
        {
            try
            {
                // MOB-11956
                Option<WarningOptions> uOption = option as Option<WarningOptions>;
                if (uOption == null)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "SetWarning: option is null");
                    return;
                }

                // TypedValue chooses which warning flag is set, and Selected supplies the value it
                // is set to.
                WarningOptions options = uOption.TypedValue;
                bool test = uOption.Selected;
                                
                IUsage usage = this.SelectedUsage;

                IL0UsageLimit usageLimit = GetUsageLimit(usage.ConnectionType);
                switch (options)
                {
                    // The Disclaimer option writes the same profile flag as the ShowDisclaimer
                    // setter. The other two options write flags on the limit object. An unlisted
                    // option changes nothing but still notifies.
                    case WarningOptions.Disclaimer:
                        coreGuiSeparation.UserProfileNotificationAskBeforeShowingUsageDisclaimer = test;
                        break;
                    case WarningOptions.WarnBefore:
                        usageLimit.WarnBefore = test;
                        break;
                    case WarningOptions.WarnWhenExceeded:
                        usageLimit.WarnWhen = test;
                        break;
                }

                ((UsageLimitProxy)usage).UsageLimit = usageLimit;
                InvokeUsageUpdatedInAnyThread(usage);

                this.InvokeToolsShouldBeUpdated();

                logger.Log(System.Diagnostics.TraceLevel.Info, "Usage Info changed: Warning = {0}", options);
            }
            catch (Exception e)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Sets the selected day.
        /// </summary>
        /// <param name="option">The option.</param>
        public void SetSelectedDay(IOption option)
        {
            try
            {
                // MOB-11956
                Option<int> uOption = option as Option<int>;
                if (uOption == null)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "SetSelectedDay: option is null");
                    return;
                }

                int day = uOption.TypedValue;

                IUsage usage = this.SelectedUsage;
                IL0UsageLimit usageLimit = GetUsageLimit(usage.ConnectionType);
                // The day is stored as given, without a range check.
                usageLimit.StartDay = day;
                ((UsageLimitProxy)usage).UsageLimit = usageLimit;
                InvokeUsageUpdatedInAnyThread(usage);

                this.InvokeToolsShouldBeUpdated();

                logger.Log(System.Diagnostics.TraceLevel.Info, "Selected Day changed: day = {0}", day);
            }
            catch (Exception e)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, e);
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// called when the L2CoreGuiSeparation caches a EEVM is updated event reqwest
        /// </summary>
        private void OnLockingIsUpdatedInServiceManager()
        {
            // Forwards the core's locking notification without reading or changing any model
            // state.
            System.Action h = GetLocking;
            if (h != null)
            {
                h();
            }
        }

        private void UsageViewDef_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a ViewType change of the opco profile is handled. All other property names are
            // ignored.
            if (e.PropertyName != "ViewType")
                return;

            var myHandler = this.ViewTypeChanged;
            // With no ViewTypeChanged subscriber, the method returns before the user profile
            // writes below, so the seeding is skipped too.
            if (myHandler == null)
                return;

            // Update options before notifying the UI thread
            this.coreGuiSeparation.UserProfileUsageWritePropertyViewType(this.ViewType);
            // Unlike the constructor, this path overwrites the user's session/monthly selection
            // from the opco profile even when one is already stored. It maps HomeZoneLocalFile and
            // LimitLocalFile through unchanged and anything else to HomeZoneLocalFile.
            if (this.ViewType == L0UsageViewType.LimitLocalFileHomeZone)
            {
                switch (this.coreGuiSeparation.OpcoProfileUsageSessionAndMonthlySelection)
                {
                    case L0UsageViewType.HomeZoneLocalFile:
                    case L0UsageViewType.LimitLocalFile:
                        this.coreGuiSeparation.UserProfileUsageWritePropertySessionAndMonthlySelection(this.coreGuiSeparation.OpcoProfileUsageSessionAndMonthlySelection);
                        break;
                    default:
                        this.coreGuiSeparation.UserProfileUsageWritePropertySessionAndMonthlySelection(L0UsageViewType.HomeZoneLocalFile);
                        break;
                }
            }
            else
            {
                this.coreGuiSeparation.UserProfileUsageWritePropertySessionAndMonthlySelection(L0UsageViewType.None);
            }

            System.Threading.SendOrPostCallback method = (param0) =>
            {
                try
                {
                    myHandler.Invoke();
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex);
                }
            };

            // Subscribers are run through Send, and an exception they throw is logged instead of
            // reaching the caller of the property change.
            this.synchronization.Send(method);
        }

        /// <summary>
        /// Gets the usage limit.
        /// </summary>
        /// <param name="bearer">The bearer.</param>
        /// <returns></returns>
        private IL0UsageLimit GetUsageLimit(ServiceType bearer)
        {
            IL0UsageLimit usageLimit = null;

            // GPRS and DialUp share the user profile's WWAN limit, and Wlan has its own. Any other
            // bearer returns null, and none of the callers in this class check for that.
            switch(bearer)
            {
                case ServiceType.GPRS:
                case ServiceType.DialUp:
                    usageLimit = this.coreGuiSeparation.UserProfileUsageWwan;
                    break;
                case ServiceType.Wlan:
                    usageLimit = this.coreGuiSeparation.UserProfileUsageWlan;
                    break;
            }
            
            return usageLimit;
        }

        /// <summary>
        /// Invokes the usage updated event
        /// </summary>
        /// <param name="usage"></param>
        private void InvokeUsageUpdatedInAnyThread(IUsage usage)
        {
            System.Action<IUsage> myHandler = this.UsageUpdated;
            // With no subscribers the Send call is skipped entirely.
            if (myHandler == null)
                return;

            System.Threading.SendOrPostCallback method = (param0) =>
            {
                try
                {
                    myHandler.Invoke(usage);
                }
                catch (Exception e)
                {
                    logger.Log(TraceLevel.Error, e);
                }
            };

            // The handler captured above runs through Send. An exception it throws is logged so
            // that it does not abort the setter that called this.
            this.synchronization.Send(method);
        }

        /// <summary>
        /// Calls the TriggerService with appropriate argument to refresh the usage.
        /// </summary>
        private void OnRefreshUsage()
        {
            // The refresh itself is carried out by the core; this model only asks for it.
            this.coreGuiSeparation.InvokeUsageModelWantsRefreshUsage();
        }

        #endregion

        /// <summary>
        /// Raised only by ResetUsage, after the user has confirmed and the limit has been saved.
        /// </summary>
        public event Action<IUsage> ResetUsageData;

        private void InvokeResetUsageData(IUsage usage)
        {
            if (this.ResetUsageData != null)
            {
                this.ResetUsageData(usage);
            }
        }

        /// <summary>
        /// Raises the ToolsShouldBeUpdated event
        /// </summary>
        private void InvokeToolsShouldBeUpdated()
        {
            System.Action h = this.ToolsShouldBeUpdated;
            if (h != null)
            {
                h();
            }
        }

        /// <summary>
        /// Derives HasUsage and UsageUrl from the current opco view type. The URL is cleared first
        /// so that an earlier URL does not survive a change to a non-file view.
        /// </summary>
        public void SetUpUsage()
        {
            this.UsageUrl = string.Empty;

            using (Tracer tracer = new Tracer("ViewType=" + this.ViewType))
            {
                // HasUsage starts as true, and only None or a LocalFile problem sets it back to
                // false.
                this.HasUsage = true;

                switch (this.ViewType)
                {
                    case L0UsageViewType.None:
                        this.HasUsage = false;
                        break;
                    case L0UsageViewType.LocalFile:
                        {
                            // The path starts as the raw opco source and is passed by reference
                            // for resolution. If the call leaves it unchanged, the raw source is
                            // used as the path.
                            string opcoSourceFile = coreGuiSeparation.OpcoProfileUsageSource;
                            string opcoPath = opcoSourceFile;
                            coreGuiSeparation.EnvironmentFileSpecialFolder(opcoSourceFile, ref opcoPath);

                            if (string.IsNullOrEmpty(opcoPath))
                            {
                                tracer.WriteTraceLine("Use LocalFile: Error in OpCo file - Path missing");
                                this.HasUsage = false;
                            }
                            else
                            {
                                // A usage URL is produced only when the core reports the file as
                                // neither missing nor empty.
                                if (!coreGuiSeparation.ToolsIsEmptyFile(opcoPath))
                                {
                                    this.UsageUrl = CommonStrings.FileUriScheme + opcoPath;
                                    tracer.WriteTraceLine("Use LocalFile " + this.UsageUrl);
                                }
                                else
                                {
                                    tracer.WriteTraceLine("Use LocalFile: File does not exist or is empty " + opcoSourceFile);
                                    this.HasUsage = false;
                                }
                            }
                        }
                        break;
                    // These limit-based views need no URL and keep HasUsage true.
                    case L0UsageViewType.HomeZoneLocalFile:
                    case L0UsageViewType.LimitLocalFile:
                    case L0UsageViewType.LimitHardcoded:
                    case L0UsageViewType.LimitLocalFileHomeZone:
                        break;
                    default:
                        // An unlisted view type rewrites the opco profile view to
                        // HomeZoneLocalFile and keeps HasUsage true. Because ViewType is read
                        // live, later reads return HomeZoneLocalFile.
                        this.coreGuiSeparation.OpcoProfileUsageView = L0UsageViewType.HomeZoneLocalFile;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the usage.
        /// </summary>
        /// <param name="bearer">The bearer.</param>
        /// <param name="usage">Usage data</param>
        /// <param name="isConnected">Whether or not the connection is alredy connected</param>
        public void SetUsage(ServiceType bearer, long usage, bool isConnected)
        {
            // Counters are dropped while hasUsage is false, that is before SetUpUsage has run or
            // after it reported no usage.
            if (!this.hasUsage)
                return;

            // Reading Usages here builds the proxy list if it does not exist yet.
            foreach (UsageLimitProxy limit in this.Usages)
            {
                // A DialUp bearer updates the GPRS proxy because both share the WWAN limit. Only
                // the first matching proxy is updated.
                bool found = (limit.ConnectionType == bearer || (limit.ConnectionType == ServiceType.GPRS && bearer == ServiceType.DialUp));
                if (found)
                {
                    // Sets the usage counters
                    limit.ActualUsage = usage;
                    limit.IsCurrent = isConnected;
                    InvokeUsageUpdatedInAnyThread(limit);
                    break;
                }
            }
        }
        
        #region Private properties

        /// <summary>
        /// Stays null until the Usages getter first runs. SetSelectedUsage and ResetSelectedUsage
        /// do nothing while it is null.
        /// </summary>
        private IList<IUsage> usages;

        /// <summary>
        /// Starts as true. Its first effect comes on the first selection that finds SelectedUsage
        /// already set, which then skips clearing that usage.
        /// </summary>
        private bool preselected = true;
        /// <summary>
        /// Backing field for HasUsage. SetUsage reads this field directly, so no UsageSet event is
        /// raised by that check.
        /// </summary>
        private bool hasUsage;

        #endregion
    }
}
