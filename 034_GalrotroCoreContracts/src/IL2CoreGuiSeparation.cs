/*
 * Gathers settings values and GUI-facing actions behind one interface, grouped by the consumer
 * named in each section comment. Most opco values are read-only, while many user-profile values
 * have setters, and a few of them are write-only. Five Invoke methods are paired by name with five
 * of the six Action events, so callers can trigger those events through this same interface. Query
 * methods mostly return a bool, fill out or ref parameters, or fill lists the caller supplies.
 */
using System;
using System.Drawing;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public interface IL2CoreGuiSeparation
    {
        #region events

        /// <summary>
        /// CustomizationOnCondition is the only Action event here without a same-named Invoke
        /// method further down.
        /// </summary>
        event Action CustomizationOnCondition;

        event Action DevicesAreUpdatedInServiceManager;

        event Action OptionModelWantsRestart;

        event Action AbcModeIsUpdatedInServiceManager;

        event Action LockingIsUpdatedInServiceManager;

        event Action UsageModelWantsRefreshUsage;

        #endregion

        #region properties

        // Voucher
        IVoucherData VoucherData { get; }

        // UsageSettings
        event System.ComponentModel.PropertyChangedEventHandler OpcoProfileUsagePropertyChanged;

        /// <summary>
        /// Read-only display and switching values; unlike the user-profile ones, they cannot be
        /// changed through this interface.
        /// </summary>
        string OpcoProfileDisplayOnlineBill { get; }

        bool OpcoProfileMiscSwitchingEnabled { get; }

        L0StartupWindowType OpcoProfileMiscSwitchingStartupWindow { get; }

        L0SwitchingMode OpcoProfileMiscSwitchingSwitchingMode { get; }

        bool OpcoProfileMiscAdvancedWindowSettingsHideWhenCloseButtonClicked { get; }

        string OpcoProfileDisplayApplicationName { get; }

        string OpcoProfileDisplayAccountMenuName { get; }

        string EnvironmentLanguagesHelpfileMobileConnect { get; }

        // VpnService
        bool OpcoProfileFeaturesAbc { get; }

        bool UserProfileAbcHasCorporateAnchorPoint { get; }

        /// <summary>
        /// Settable, unlike the opco flags around it, so callers can change this user-profile value
        /// through this interface.
        /// </summary>
        bool UserProfileAbcInCorporateScenario { get; set; }

        // GuiSettings
        string OpcoProfileFeaturesAlertsPath { get; }

        /// <summary>
        /// A DateTime that can be read and written, unlike the write-only registration dates
        /// further down.
        /// </summary>
        DateTime UserProfileGuiAlertsLastOpenedTimestamp { get; set; }

        bool UserProfileGuiRibbonSettingsIsMinimized { get; set; }

        string OpcoProfileDisplayCustomViewName { get; }

        string OpcoProfileDisplayCustomViewGroupName1 { get; }

        string OpcoProfileDisplayCustomViewGroupName2 { get; }

        string OpcoProfileDisplayCustomViewGroupName3 { get; }

        string OpcoProfileDisplayCustomViewGroupName4 { get; }

        bool OpcoProfileMiscCustomShowGroupNames { get; }

        // LockManager
        L0LockMode UserProfileLocksLocks { get; set; }

        // LanguageSettings
        ILanguageData EnvironmentLanguages { get; }

        // IdleDetector
        string EnvironmentProductLockingCode { get; set; }

        // TotalUsageInfo
        bool EnvironmentProductIsQuickStart { get; }

        // UpdatesModel
        bool EnvironmentDataGetInstanceProductLockUpdating { get; }
        /// <summary>
        /// Read and written through one property, next to a read-only lock-updating flag.
        /// </summary>
        UpdateMode MisaliaSettingsProfileUpdateMobileConnectUpdate { get; set; }

        // ToolTipInfo
        L0ToolTipLocation UserProfileGuiToolTipLocation { get; set; }

        // Ribbon
        L0UsageViewType OpcoProfileUsageView { get; set; }

        bool SmsSettingsSmsAllowed { get; }

        // Help
        string GuiElementsOwnNumberHelpFileName { get; }

        // DialUp
        bool OpcoProfileFeaturesDialUp { get; }

        // AutoConnectAskRoaming

        SwitchingBehaviourMode UserProfileSwitchingSwitchingMode { get; set; }

        // LandingPageAfterConnect
        bool UserProfileNotificationShowLandingPageAfterConnectVisible { get; }

        // WelcomeScreen
        bool OpcoProfileMiscAdvancedPrioritiesAllowSelectNetworks { get; }

        bool OpcoProfileMiscAdvancedPrioritiesAllowAddProfiles { get; }

        bool UserProfileNotificationShowHomeZoneNotification { get; set; }

        bool UserProfileNotificationAskBeforeConnectRoaming { get; set; }

        bool UserProfileNotificationShowLandingPageAfterConnect { get; set; }

        string EnvironmentFileMobileBroadbandPhonebookFilename { get; }

        // WlanOptions
        bool OpcoProfileFeaturesVpn { get; }

        // SmsSettings
        string QualaliaProgramsSms { get; }

        // SimActivation
        string GuiElementsSimActivationFileName { get; }

        /// <summary>
        /// An int, unlike the bool prevent and prompt switching flags further down.
        /// </summary>
        int UserProfileSwitchingPreventWhenNew { get; set; }

        // VisibilityCalculator
        bool OpcoProfileMiscShowWelcomeScreen { get; }

        /// <summary>
        /// The user-profile flag is settable, while the opco flag above it is read-only.
        /// </summary>
        bool UserProfileGuiShowWelcomeScreen { get; set; }

        string GuiElementsWhatsNew { get; }

        /// <summary>
        /// Prevent and prompt flags come in settable pairs for VPN, busy, roaming and web sessions.
        /// </summary>
        bool UserProfileSwitchingPreventWhenVpn { get; set; }

        bool UserProfileSwitchingPromptWhenVpn { get; set; }

        bool UserProfileSwitchingPreventWhenBusy { get; set; }

        bool UserProfileSwitchingPromptWhenBusy { get; set; }

        bool UserProfileSwitchingPreventWhenRoaming { get; set; }

        bool UserProfileSwitchingPromptWhenRoaming { get; set; }

        bool UserProfileSwitchingPreventWhenWebSessions { get; set; }

        bool UserProfileSwitchingPromptWhenWebSessions { get; set; }

        // Registration
        bool OpcoProfileRegistrationEnabled { get; }

        /// <summary>
        /// Registration state can be read and written here, while the submission and registration
        /// dates below can only be set.
        /// </summary>
        L0RegistrationState UserProfileRegistrationState { get; set; }

        bool OpcoProfileRegistrationFeedback { get; }

        string GuiElementsRegistrationPage { get; }

        /// <summary>
        /// Write-only: callers can store this date but cannot read it back through this interface.
        /// </summary>
        DateTime UserProfileRegistrationSubmissionDate { set; }

        DateTime UserProfileRegistrationRegistrationDate { set; }

        string OpcoProfileRegistrationRegistrationLink { get; }

        string OpcoProfileSimPhone { get; }

        /// <summary>
        /// Integer factor exposed next to UtilitiesByteConversion, which takes and returns a long.
        /// </summary>
        int UtilitiesByteConvertionFactor { get; }
        
        L0MessagePanelLocation OpcoProfileMiscMessagePanel { get; }

        bool OpcoProfileHasWebSession { get; }

        bool OpcoProfileHomeEnabled { get; }

        HomeZoneState OpcoProfileHomeZoneState { get; }

        bool UserProfileGuiHomeZone { get; }

        /// <summary>
        /// Separate WWAN and WLAN usage limits, both read-only here.
        /// </summary>
        IL0UsageLimit UserProfileUsageWwan { get; }

        IL0UsageLimit UserProfileUsageWlan { get; }

        bool UserProfileNotificationAskBeforeShowingUsageDisclaimer { get; set; }

        string OpcoProfileUsageOnlineBill { get; }

        L0UsageViewType OpcoProfileUsageSessionAndMonthlySelection { get; }

        bool OpcoProfileFeaturesWlan { get; }

        bool OpcoProfileUsageShowWlan { get; }

        /// <summary>
        /// Write-only, like the registration dates, so the current value cannot be read through
        /// this member.
        /// </summary>
        bool UserProfileUsageShowWlanUsage { set; }

        string OpcoProfileUsageSource { get; }

        // Pin
        string GuiElementsCustomEnterPinHelpFileName { get; }

        // ScaleFactor
        Size EnvironmentOperatingDotsPerInch { get; }

        // ProgramDefinitions
        string OpcoProfileDisplayGprs { get; }

        /// <summary>
        /// These texts sit next to OpcoProfileDisplayGprs and are all read-only.
        /// </summary>
        string OpcoProfileDisplay3G { get; }
        string OpcoProfileDisplayLteOr3G { get; }
        string OpcoProfileDisplayLte { get; }

        // MessageUtil
        bool UserProfileNotificationShowUltraCardNotification { set; }

        #endregion

        #region methods

        /// <summary>
        /// Takes no arguments and returns nothing, so callers get no success signal.
        /// </summary>
        void StartProgramsOnStart();

        // UsageSettings
        string UserProfileGuiToString();

        /// <summary>
        /// Reads the home zone state on demand, as an alternative to the OpcoProfileHomeZoneState
        /// property.
        /// </summary>
        HomeZoneState OpcoProfileReadHomeZoneState();

        /// <summary>
        /// outPath is ref, so it keeps the caller's value unless the implementation overwrites it;
        /// the bool is the call's result.
        /// </summary>
        bool EnvironmentFileSpecialFolder(string path, ref string outPath);

        bool IsFunctionEnabled(L0RibbonTabType type);

        void ClearVpnTooltip(string vpnTooltip);

        IL0SwUpdate GetSwUpdate();

        /// <summary>
        /// firstTimeSetup lets the answer differ between setup and normal use.
        /// </summary>
        bool MarketSegmentsChangeable(bool firstTimeSetup);

        bool QualaliaStatusIsHidden();

        /// <summary>
        /// Returns one bool and reports a second one through exists, so a single call gives two
        /// answers.
        /// </summary>
        bool IsProgramCreatedInShortcutBar(object tag, out bool exists);

        /// <summary>
        /// All four out images must be assigned before the call returns, though any of them may be
        /// null.
        /// </summary>
        void GetBrandingInfo(out Image brandingBanner, out Image brandingBannerForQuickStart, out Image dualBrandingBanner, out Image dualBrandingBannerForQuickStart);

        /// <summary>
        /// Looks up one message by MessageID and returns it as an IQualaliaMessage.
        /// </summary>
        IQualaliaMessage EnvironmentLanguagesReadMessage(MessageID messageId);

        void MisaliaSettingsSave();

        void UserProfileNotificationWritePropertyAskBeforeStartingApnChecker(bool ask);

        /// <summary>
        /// Answers per RankModuleType, in the same way IsRankModuleEnabledForRoaming does below.
        /// </summary>
        bool OpcoProfileMiscAdvancedPrioritiesShowProfiles(RankModuleType type);

        bool IsVpnConfigured();

        bool IsNetworkAvailable();

        /// <summary>
        /// Fills a caller-supplied list, with forRoaming choosing between the roaming and
        /// non-roaming set.
        /// </summary>
        void GetRankModules(bool forRoaming, System.Collections.Generic.IList<IL0RankModule> rankModules);

        bool IsRankModuleEnabledForRoaming(bool forRoaming, RankModuleType type);

        // Registration
        bool EnvironmentOpcoIsDefaultOpco();

        bool EnvironmentProductStartedIsSetup();

        string UtilitiesReplaceSpecialVars(string s);

        // AutoConnectAskRoaming

        IL0RankModule GetUserProfileRankModule(bool roaming, RankModuleType type);

        /// <summary>
        /// Both flags are out parameters, so they are always assigned for the given ServiceType.
        /// </summary>
        void OpcoProfileMiscAdvancedStatusViewSettings(ServiceType type, out bool showThroughput, out bool showVolume);

        /// <summary>
        /// Each Invoke method shares its name with an event declared at the top of this interface.
        /// </summary>
        void InvokeDevicesAreUpdatedInServiceManager();

        void InvokeOptionModelWantsRestart();

        void InvokeAbcModeIsUpdatedInServiceManager();

        void InvokeLockingIsUpdatedInServiceManager();

        /// <summary>
        /// Read and write methods come in pairs for the default view type and the session or
        /// monthly selection.
        /// </summary>
        L0UsageViewType UserProfileUsageReadPropertyViewTypeDefault();

        L0UsageViewType UserProfileUsageReadPropertySessionAndMonthlySelection(L0UsageViewType usageViewType);

        void UserProfileUsageWritePropertyViewType(L0UsageViewType usageViewType);

        void UserProfileUsageWritePropertySessionAndMonthlySelection(L0UsageViewType usageViewType);

        /// <summary>
        /// Derives a start date and a stop date from an int start day and returns both as out
        /// values.
        /// </summary>
        void UserProfileUsageCalculateStartEndDay(int startDay, out DateTime startDate, out DateTime stopDate);

        void StartOnlineBill(string onlineBill);

        /// <summary>
        /// Takes and returns a long, and is paired by name with UtilitiesByteConvertionFactor.
        /// </summary>
        long UtilitiesByteConversion(long v);

        bool ToolsIsEmptyFile(string fn);

        void InvokeUsageModelWantsRefreshUsage();

        #endregion
    }
}
