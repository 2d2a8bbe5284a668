/*
 * Gives the interface layer one object for reading and writing operator profile values, user
 * profile values, environment data, branding images and a few utility results. Each member looks
 * up its target object at call time, so nothing is cached here. A few methods do more than
 * forward: they walk the user's program list to start or clear entries, choose national or
 * international rank modules, and fill in defaults when an operator setting is missing. Six
 * parameterless events let Core code notify the interface: one is raised from a Customization
 * handler subscribed in the constructor, and five are raised through public Invoke methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Galrotro.Base.Contracts;
using Galrotro.BusinessLogic;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using static Galrotro.Platform.OPCO;
using Utilities = Galrotro.Platform.Utilities;

namespace Galrotro.Core.Internals.CoreGuiSeparation
{
	/// <summary>
	/// Facade the interface uses for operator settings (OpcoSettings), user settings (MisaliaSettings),
	/// environment data and branding, so it never reaches into those classes itself. Most members
	/// are one-line pass-throughs, so the rules that apply are those of the object they forward to.
	/// </summary>
	internal class CoreGuiSeparation : IL2CoreGuiSeparation   // Facade to separate Core and Gui interface.
		// But also a connector class to Platform and OPCO and access classes etc.
	{
		/// <summary>
		/// Set once in the constructor to a new VoucherTopupData. The private setter means only
		/// this class can replace it, so every caller reading it through the interface gets the
		/// same instance.
		/// </summary>
		public IVoucherData VoucherData { get; private set; }

		/// <summary>
		/// The add and remove accessors are marked Synchronized, so each takes a lock on this
		/// instance while it combines or removes a delegate. This stops two threads subscribing at
		/// once from losing a handler in the read-modify-write of the field. The same pattern is
		/// repeated for the five events that follow.
		/// </summary>
		public event Action CustomizationOnCondition
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _customizationOnCondition += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _customizationOnCondition -= value; }
		}
		/// <summary>
		/// Null until the first handler is added, and null again after the last one is removed.
		/// OnCustomizationOnCondition checks for this before calling it.
		/// </summary>
		private Action _customizationOnCondition;
		public event Action DevicesAreUpdatedInServiceManager
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _devicesAreUpdatedInServiceManager += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _devicesAreUpdatedInServiceManager -= value; }
		}
		/// <summary>
		/// Backing delegate for DevicesAreUpdatedInServiceManager. It is raised only by
		/// InvokeDevicesAreUpdatedInServiceManager; the other Invoke methods below each pair with
		/// their own field in the same way.
		/// </summary>
		private Action _devicesAreUpdatedInServiceManager;
		public event Action OptionModelWantsRestart
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _optionModelWantsRestart += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _optionModelWantsRestart -= value; }
		}
		private Action _optionModelWantsRestart;
		public event Action AbcModeIsUpdatedInServiceManager
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _abcModeIsUpdatedInServiceManager += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _abcModeIsUpdatedInServiceManager -= value; }
		}
		private Action _abcModeIsUpdatedInServiceManager;
		public event Action LockingIsUpdatedInServiceManager
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _lockingIsUpdatedInServiceManager += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _lockingIsUpdatedInServiceManager -= value; }
		}
		private Action _lockingIsUpdatedInServiceManager;
		public event Action UsageModelWantsRefreshUsage
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _usageModelWantsRefreshUsage += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _usageModelWantsRefreshUsage -= value; }
		}
		private Action _usageModelWantsRefreshUsage;
		/// <summary>
		/// Unlike the events above, this one has no field or lock of its own: handlers are attached
		/// directly to the operator usage view's PropertyChanged, so they run whenever that object
		/// raises it. OpcoSettings.Profile.UsageView is looked up on every add and remove. A remove
		/// therefore reaches the handler only while the same UsageView object is still in place.
		/// </summary>
		public event PropertyChangedEventHandler OpcoProfileUsagePropertyChanged
		{
			add { OpcoSettings.Profile.UsageView.PropertyChanged += value; }

			remove { OpcoSettings.Profile.UsageView.PropertyChanged -= value; }
		}
		/// <summary>
		/// From here on, each getter walks its settings path on every call and keeps no copy. A
		/// value changed elsewhere in the profile shows up at the next read.
		/// </summary>
		public string OpcoProfileDisplayOnlineBill { get { return OpcoSettings.Profile.DisplayNames.OnlineBill; } }
		public bool OpcoProfileMiscSwitchingEnabled { get { return OpcoSettings.Profile.Misc.SwitchingWindowsSettings.Enabled; } }
		public L0StartupWindowType OpcoProfileMiscSwitchingStartupWindow { get { return OpcoSettings.Profile.Misc.SwitchingWindowsSettings.StartupWindow; } }
		public L0SwitchingMode OpcoProfileMiscSwitchingSwitchingMode { get { return OpcoSettings.Profile.Misc.SwitchingWindowsSettings.SwitchingMode; } }
		public bool OpcoProfileMiscAdvancedWindowSettingsHideWhenCloseButtonClicked { get { return OpcoSettings.Profile.Misc.AdvancedWindowSettings.CaptionCloseHides; } }
		public string OpcoProfileDisplayApplicationName { get { return OpcoSettings.Profile.DisplayNames.ApplicationName; } }
		public string OpcoProfileDisplayAccountMenuName { get { return OpcoSettings.Profile.DisplayNames.AccountMenuName; } }
		/// <summary>
		/// EnvironmentData.GetInstance() is called on each access instead of being held in a field,
		/// so every environment property reads whatever object that call returns at the time.
		/// </summary>
		public string EnvironmentLanguagesHelpfileMobileConnect { get { return EnvironmentData.GetInstance().Languages.HelpfileMobileConnect; } }
		public bool OpcoProfileFeaturesAbc { get { return OpcoSettings.Profile.Features.ABC; } }
		public bool UserProfileAbcHasCorporateAnchorPoint { get { return MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint; } }
		/// <summary>
		/// The setter writes straight into the user profile object. Saving that profile is a
		/// separate step, MisaliaSettingsSave, which this property does not call.
		/// </summary>
		public bool UserProfileAbcInCorporateScenario
		{
			get { return MisaliaSettings.Profile.ABC.InCorporateScenario; }
			set { MisaliaSettings.Profile.ABC.InCorporateScenario = value; }
		}
		public string OpcoProfileFeaturesAlertsPath { get { return OpcoSettings.Profile.Features.AlertsPath; } }
		/// <summary>
		/// Holds when the alerts view was last opened. The interface reads and writes it through
		/// this one property, so the value it compares against is always the one stored in the user
		/// profile.
		/// </summary>
		public DateTime UserProfileGuiAlertsLastOpenedTimestamp
		{
			get { return MisaliaSettings.Profile.Gui.AlertsLastOpenedTimestamp; }
			set { MisaliaSettings.Profile.Gui.AlertsLastOpenedTimestamp = value; }
		}
		public string OpcoProfileDisplayCustomViewName { get { return OpcoSettings.Profile.DisplayNames.CustomViewName; } }
		public string OpcoProfileDisplayCustomViewGroupName1 { get { return OpcoSettings.Profile.DisplayNames.CustomViewGroupName1; } }
		public string OpcoProfileDisplayCustomViewGroupName2 { get { return OpcoSettings.Profile.DisplayNames.CustomViewGroupName2; } }
		public string OpcoProfileDisplayCustomViewGroupName3 { get { return OpcoSettings.Profile.DisplayNames.CustomViewGroupName3; } }
		public string OpcoProfileDisplayCustomViewGroupName4 { get { return OpcoSettings.Profile.DisplayNames.CustomViewGroupName4; } }
		public bool OpcoProfileMiscCustomShowGroupNames { get { return OpcoSettings.Profile.Misc.CustomViewSettings.ShowGroupNames; } }
		/// <summary>
		/// Read-write pass-through for the user's lock mode. No event is raised here when it
		/// changes; InvokeLockingIsUpdatedInServiceManager is the separate call for that.
		/// </summary>
		public L0LockMode UserProfileLocksLocks
		{
			get { return MisaliaSettings.Profile.Locks.Locks; }
			set { MisaliaSettings.Profile.Locks.Locks = value; }
		}
		public ILanguageData EnvironmentLanguages { get { return EnvironmentData.GetInstance().Languages; } }
		/// <summary>
		/// This is the only setter in the class that writes into environment data rather than into
		/// a settings profile.
		/// </summary>
		public string EnvironmentProductLockingCode
		{
			get { return EnvironmentData.GetInstance().Product.LockingCode; }
			set { EnvironmentData.GetInstance().Product.LockingCode = value; }
		}
		public bool EnvironmentProductIsQuickStart { get { return EnvironmentData.GetInstance().Product.IsQuickStart; } }
		public bool EnvironmentDataGetInstanceProductLockUpdating { get { return EnvironmentData.GetInstance().Product.LockUpdating; } }
		public UpdateMode MisaliaSettingsProfileUpdateMobileConnectUpdate
		{
			get { return MisaliaSettings.Profile.UpdateMobileConnect.Update; }
			set { MisaliaSettings.Profile.UpdateMobileConnect.Update = value; }
		}
		public L0ToolTipLocation UserProfileGuiToolTipLocation
		{
			get { return MisaliaSettings.Profile.Gui.ToolTipLocation; }
			set { MisaliaSettings.Profile.Gui.ToolTipLocation = value; }
		}
		/// <summary>
		/// This is the only setter in the class that writes into operator settings; every other
		/// setter targets the user profile or environment data.
		/// </summary>
		public L0UsageViewType OpcoProfileUsageView
		{
			get { return OpcoSettings.Profile.UsageView.View; }
			set { OpcoSettings.Profile.UsageView.View = value; }
		}
		public bool SmsSettingsSmsAllowed { get { return SmsSettings.SmsAllowed; } }
		public string GuiElementsOwnNumberHelpFileName { get { return GuiElements.OwnNumberHelpFileName; } }
		public bool OpcoProfileFeaturesDialUp { get { return OpcoSettings.Profile.Features.DialUp; } }
		public SwitchingBehaviourMode UserProfileSwitchingSwitchingMode
		{
			get { return MisaliaSettings.Profile.SwitchingBehaviour.SwitchingMode; }
			set { MisaliaSettings.Profile.SwitchingBehaviour.SwitchingMode = value; }
		}
		public bool UserProfileNotificationShowLandingPageAfterConnectVisible { get { return MisaliaSettings.Profile.Notification.ShowLandingPageAfterConnectVisible; } }
		public bool OpcoProfileMiscAdvancedPrioritiesAllowSelectNetworks { get { return OpcoSettings.Profile.Misc.AdvancedWindowSettings.PrioritiesViewSettings.AllowSelectNetworks; } }
		public bool OpcoProfileMiscAdvancedPrioritiesAllowAddProfiles { get { return OpcoSettings.Profile.Misc.AdvancedWindowSettings.PrioritiesViewSettings.AllowAddProfiles; } }
		public bool UserProfileNotificationShowHomeZoneNotification
		{
			get { return MisaliaSettings.Profile.Notification.ShowHomeZoneNotification; }
			set { MisaliaSettings.Profile.Notification.ShowHomeZoneNotification = value; }
		}
		public bool UserProfileNotificationAskBeforeConnectRoaming
		{
			get { return MisaliaSettings.Profile.Notification.AskBeforeConnectRoaming; }
			set { MisaliaSettings.Profile.Notification.AskBeforeConnectRoaming = value; }
		}
		public bool UserProfileNotificationShowLandingPageAfterConnect
		{
			get { return MisaliaSettings.Profile.Notification.ShowLandingPageAfterConnect; }
			set { MisaliaSettings.Profile.Notification.ShowLandingPageAfterConnect = value; }
		}
		public string EnvironmentFileMobileBroadbandPhonebookFilename { get { return EnvironmentData.GetInstance().FileSystem.MobileBroadbandPhonebookFilename; } }
		public bool OpcoProfileFeaturesVpn { get { return OpcoSettings.Profile.Features.VPN; } }
		/// <summary>
		/// Unlike its neighbours, this returns a fixed string and reads no settings.
		/// </summary>
		public string QualaliaProgramsSms { get { return "SMS"; } }
		public string GuiElementsSimActivationFileName { get { return GuiElements.SimActivationFileName; } }
		/// <summary>
		/// Unlike the other switching-behaviour members, which are all bools, this one is an int.
		/// </summary>
		public int UserProfileSwitchingPreventWhenNew
		{
			get { return MisaliaSettings.Profile.SwitchingBehaviour.PreventWhenNew; }
			set { MisaliaSettings.Profile.SwitchingBehaviour.PreventWhenNew = value; }
		}
		public bool OpcoProfileMiscShowWelcomeScreen { get { return OpcoSettings.Profile.Misc.ShowWelcomeScreen; } }
		public bool UserProfileGuiShowWelcomeScreen
		{
			get { return MisaliaSettings.Profile.Gui.ShowWelcomeScreen; }
			set { MisaliaSettings.Profile.Gui.ShowWelcomeScreen = value; }
		}
		public bool UserProfileGuiRibbonSettingsIsMinimized
		{
			get { return MisaliaSettings.Profile.Gui.RibbonSettings.IsMinimized; }
			set { MisaliaSettings.Profile.Gui.RibbonSettings.IsMinimized = value; }
		}
		public string GuiElementsWhatsNew { get { return GuiElements.WhatsNew; } }
		public bool UserProfileSwitchingPreventWhenVpn
		{
			get { return MisaliaSettings.Profile.SwitchingBehaviour.PreventWhenVpn; }
			set { MisaliaSettings.Profile.SwitchingBehaviour.PreventWhenVpn = value; }
		}
		public bool UserProfileSwitchingPromptWhenVpn
		{
			get { return MisaliaSettings.Profile.SwitchingBehaviour.PromptWhenVpn; }
			set { MisaliaSettings.Profile.SwitchingBehaviour.PromptWhenVpn = value; }
		}
		public bool UserProfileSwitchingPreventWhenBusy
		{
			get { return MisaliaSettings.Profile.SwitchingBehaviour.PreventWhenBusy; }
			set { MisaliaSettings.Profile.SwitchingBehaviour.PreventWhenBusy = value; }
		}
		public bool UserProfileSwitchingPromptWhenBusy
		{
			get { return MisaliaSettings.Profile.SwitchingBehaviour.PromptWhenBusy; }
			set { MisaliaSettings.Profile.SwitchingBehaviour.PromptWhenBusy = value; }
		}
		public bool UserProfileSwitchingPreventWhenRoaming
		{
			get { return MisaliaSettings.Profile.SwitchingBehaviour.PreventWhenRoaming; }
			set { MisaliaSettings.Profile.SwitchingBehaviour.PreventWhenRoaming = value; }
		}
		public bool UserProfileSwitchingPromptWhenRoaming
		{
			get { return MisaliaSettings.Profile.SwitchingBehaviour.PromptWhenRoaming; }
			set { MisaliaSettings.Profile.SwitchingBehaviour.PromptWhenRoaming = value; }
		}
		public bool UserProfileSwitchingPreventWhenWebSessions
		{
			get { return MisaliaSettings.Profile.SwitchingBehaviour.PreventWhenWebSessions; }
			set { MisaliaSettings.Profile.SwitchingBehaviour.PreventWhenWebSessions = value; }
		}
		public bool UserProfileSwitchingPromptWhenWebSessions
		{
			get { return MisaliaSettings.Profile.SwitchingBehaviour.PromptWhenWebSessions; }
			set { MisaliaSettings.Profile.SwitchingBehaviour.PromptWhenWebSessions = value; }
		}
		public bool OpcoProfileRegistrationEnabled { get { return OpcoSettings.Profile.Registration.Enabled; } }
		public L0RegistrationState UserProfileRegistrationState 
		{
			get { return MisaliaSettings.Profile.Registration.State; }
			set { MisaliaSettings.Profile.Registration.State = value; }
		}
		public bool OpcoProfileRegistrationFeedback { get { return OpcoSettings.Profile.Registration.Feedback; } }
		public string GuiElementsRegistrationPage { get { return GuiElements.RegistrationPage; } }
		/// <summary>
		/// Write-only: this class offers no getter for the submission date, so the interface can
		/// store it but not read it back here. The registration date below works the same way.
		/// </summary>
		public DateTime UserProfileRegistrationSubmissionDate
		{
			set { MisaliaSettings.Profile.Registration.SubmissionDate = value; }
		}
		public DateTime UserProfileRegistrationRegistrationDate
		{
			set { MisaliaSettings.Profile.Registration.RegistrationDate = value; }
		}
		public string OpcoProfileRegistrationRegistrationLink { get { return OpcoSettings.Profile.Registration.RegistrationLink; } }
		public string OpcoProfileSimPhone { get { return OpcoSettings.Profile.SimActivation.Phone; } }
		/// <summary>
		/// Returns the factor from Utilities; UtilitiesByteConversion further down is the matching
		/// conversion call.
		/// </summary>
		public int UtilitiesByteConvertionFactor { get { return Utilities.ByteConvertionFactor; } }
		public L0MessagePanelLocation OpcoProfileMiscMessagePanel { get { return OpcoSettings.Profile.Misc.MessagePanel; } }
		public bool OpcoProfileHasWebSession { get { return OpcoSettings.Profile.HasWebSession; } }
		public bool OpcoProfileHomeEnabled { get { return OpcoSettings.Profile.HomeZone.Enabled; } }
		public HomeZoneState OpcoProfileHomeZoneState { get { return OpcoSettings.Profile.HomeZone.State; } }
		/// <summary>
		/// Unlike the OpcoProfileHomeZoneState property just above, which returns the stored State,
		/// this calls the home zone's Read method on each use.
		/// </summary>
		public HomeZoneState OpcoProfileReadHomeZoneState()
		{
			return OpcoSettings.Profile.HomeZone.Read();
		}
		public string UserProfileGuiToString()
		{
			return MisaliaSettings.Profile.Gui.ToString();
		}
		public bool UserProfileGuiHomeZone { get { return MisaliaSettings.Profile.Gui.HomeZone; } }
		public IL0UsageLimit UserProfileUsageWwan { get { return MisaliaSettings.Profile.UsageData.WWAN; } }
		public IL0UsageLimit UserProfileUsageWlan { get { return MisaliaSettings.Profile.UsageData.WLAN; } }
		public bool UserProfileNotificationAskBeforeShowingUsageDisclaimer
		{
			get { return MisaliaSettings.Profile.Notification.AskBeforeShowingUsageDisclaimer; }
			set { MisaliaSettings.Profile.Notification.AskBeforeShowingUsageDisclaimer = value; }
		}
		public string OpcoProfileUsageOnlineBill { get { return OpcoSettings.Profile.UsageView.OnlineBill; } }
		public L0UsageViewType OpcoProfileUsageSessionAndMonthlySelection { get { return OpcoSettings.Profile.UsageView.SessionAndMonthlySelection; } }
		public bool OpcoProfileFeaturesWlan { get { return OpcoSettings.Profile.Features.WLAN; } }
		public bool OpcoProfileUsageShowWlan { get { return OpcoSettings.Profile.UsageView.ShowWlan; } }
		public bool UserProfileUsageShowWlanUsage
		{
			set { MisaliaSettings.Profile.UsageData.ShowWlanUsage = value; }
		}
		public string OpcoProfileUsageSource { get { return OpcoSettings.Profile.UsageView.Source; } }
		public string GuiElementsCustomEnterPinHelpFileName { get { return GuiElements.CustomEnterPINHelpFileName; } }
		public System.Drawing.Size EnvironmentOperatingDotsPerInch { get { return EnvironmentData.GetInstance().OperatingSystem.DotsPerInch; } }
		public string OpcoProfileDisplayGprs { get { return OpcoSettings.Profile.DisplayNames.GPRS; } }
		public string OpcoProfileDisplay3G { get { return OpcoSettings.Profile.DisplayNames.G3; } }
		public string OpcoProfileDisplayLteOr3G { get { return OpcoSettings.Profile.DisplayNames.LTEOrG3; } }
		public string OpcoProfileDisplayLte { get { return OpcoSettings.Profile.DisplayNames.LTE; } }
		public bool UserProfileNotificationShowUltraCardNotification
		{
			set { MisaliaSettings.Profile.Notification.ShowUltraCardNotification = value; }
		}
		/// <summary>
		/// outPath is passed by ref, so the caller's value goes in and whatever SpecialFolder
		/// leaves in it comes back. The bool result is returned unchanged.
		/// </summary>
		public bool EnvironmentFileSpecialFolder(string path, ref string outPath)
		{
			return EnvironmentData.GetInstance().FileSystem.SpecialFolder(path, ref outPath);
		}
		/// <summary>
		/// If a tab has no entry in the operator ribbon settings, the indexer yields null and the
		/// tab counts as enabled; only an entry whose Visible is false disables it. Example: no
		/// setting gives true, a setting with Visible true gives true, and a setting with Visible
		/// false gives false.
		/// </summary>
		public bool IsFunctionEnabled(L0RibbonTabType type)
		{
			RibbonTabSetting setting = OpcoSettings.Profile.Misc.RibbonSettings[type];
			return (setting == null || setting.Visible);
		}
		public void ClearVpnTooltip(string vpnTooltip)
		{
			// Only VPN programs are cleared, and the tooltip is compared without regard to case,
			// so "Vpn" and "VPN" both match. The matching entries are changed in place and nothing
			// is saved here; MisaliaSettingsSave has to be called to persist the change.
			foreach (QualaliaProgram program in MisaliaSettings.Profile.UserButtons.ProgramList)
			{
				if (program.ProgramType == L0ApplicationType._VirtualPrivateNetwork && String.Compare(program.Tooltip, vpnTooltip, ignoreCase: true) == 0)
				{
					program.Tooltip = String.Empty;
				}
			}
		}
		/// <summary>
		/// Starts, in list order, every user program whose start mode is OnStart.
		/// </summary>
		public void StartProgramsOnStart()
		{
			foreach (QualaliaProgram program in MisaliaSettings.Profile.UserButtons.ProgramList)
			{
				if (program.Mode == L0StartModus.OnStart)
				{
					// For a program started at launch, a connectivity reminder is treated as out
					// of place. Any value other than No is only logged as a warning, and the
					// program is still started on the next line.
					if (program.ConnectivityReminder != L0Reminder.No)
					{
						logger.Log(TraceLevel.Warning, "Incorrect Reminder value: Reminder={0}, StartModus={1}, Type={2}", program.ConnectivityReminder, program.Mode, program.ProgramType);
					}

					program.Start(MisaliaSettings.Profile);
				}
			}
		}
		/// <summary>
		/// Creates a new Tracer for each call and hands it to the utility check. The using block
		/// disposes the tracer as soon as the result is returned.
		/// </summary>
		public bool IsNetworkAvailable()
		{
			using (Tracer trc = new Tracer())
			{
				return Utilities.IsNetworkAvailable(trc);
			}
		}
		/// <summary>
		/// Builds a new SwUpdate around the user's update settings on every call, so callers do not
		/// share one update object through this method.
		/// </summary>
		public IL0SwUpdate GetSwUpdate()
		{
			return new UpdateManager.SwUpdate(MisaliaSettings.Profile.UpdateMobileConnect);
		}
		public bool MarketSegmentsChangeable(bool firstTimeSetup)
		{
			return MarketSegments.Changeable(OpcoSettings.Profile, firstTimeSetup);
		}
		public bool QualaliaStatusIsHidden()
		{
			return QualaliaStatus.GetQualaliaStatus().IsHidden;
		}
		/// <summary>
		/// The tag comes from the interface and may be anything. When it is not a QualaliaProgram,
		/// exists is false and the result is false, which lets the caller tell "not a program"
		/// apart from "program not in the shortcut bar".
		/// </summary>
		public bool IsProgramCreatedInShortcutBar(object tag, out bool exists)
		{
			QualaliaProgram program = tag as QualaliaProgram;
			exists = (program != null);

			if (!exists)
			{
				return false;
			}

			// CreateIn is a flags value; the mask keeps only the ShortcutBar bit. A program
			// created in the shortcut bar and somewhere else still gives true, and one with that
			// bit clear gives false.
			return 0 != (program.CreateIn & L0Destination.ShortcutBar);
		}
		/// <summary>
		/// All four banners are returned together as out parameters, read from GuiElements at the
		/// time of the call.
		/// </summary>
		public void GetBrandingInfo(out System.Drawing.Image brandingBanner, out System.Drawing.Image brandingBannerForQuickStart, out System.Drawing.Image dualBrandingBanner, out System.Drawing.Image dualBrandingBannerForQuickStart)
		{
			brandingBanner = GuiElements.BrandingBanner;
			brandingBannerForQuickStart = GuiElements.BrandingBannerForQuickStart;
			dualBrandingBanner = GuiElements.DualBrandingBanner;
			dualBrandingBannerForQuickStart = GuiElements.DualBrandingBannerForQuickStart;
		}
		public IQualaliaMessage EnvironmentLanguagesReadMessage(MessageID messageId)
		{
			return EnvironmentData.GetInstance().Languages.ReadMessage(messageId);
		}
		public void MisaliaSettingsSave()
		{
			MisaliaSettings.Save();
		}
		/// <summary>
		/// Writes only when the notification properties already contain this name. Otherwise the
		/// call does nothing and gives no sign, so it never creates the entry.
		/// </summary>
		public void UserProfileNotificationWritePropertyAskBeforeStartingApnChecker(bool ask)
		{
			if (MisaliaSettings.Profile.Notification.Properties.Exists("AskBeforeStartingApnChecker"))
			{
				MisaliaSettings.Profile.Notification.WriteProperty("AskBeforeStartingApnChecker", ask);
			}
		}
		public bool OpcoProfileMiscAdvancedPrioritiesShowProfiles(RankModuleType type)
		{
			var setting = OpcoSettings.Profile.Misc.AdvancedWindowSettings.PrioritiesViewSettings[type];
			return setting.ShowProfiles;
		}
		/// <summary>
		/// True when any of the nine VPN flags in the user profile is set. The || chain stops at
		/// the first true one, and the result is false only when all nine are false.
		/// </summary>
		public bool IsVpnConfigured()
		{
			return MisaliaSettings.Profile.VPN.UseMsVPN || MisaliaSettings.Profile.VPN.UseOtherVPN || MisaliaSettings.Profile.VPN.UseCheckpointVPN || MisaliaSettings.Profile.VPN.UseCiscoVPN || MisaliaSettings.Profile.VPN.UseFortinetVPN || MisaliaSettings.Profile.VPN.UseCiscoAnyConnectVPN || MisaliaSettings.Profile.VPN.UseF5NetworksVPN || MisaliaSettings.Profile.VPN.UseNcpVPN || MisaliaSettings.Profile.VPN.UseSonicWallAventailVPN;
		}
		/// <summary>
		/// Appends to the caller's list and never clears it. Entries already in rankModules stay in
		/// place, and the shown modules are added after them in the order ServiceModules returns
		/// them.
		/// </summary>
		public void GetRankModules(bool forRoaming, IList<IL0RankModule> rankModules)
		{
			var shownModules = MisaliaSettings.ServiceModules(forRoaming);
			foreach (var item in shownModules)
			{
				rankModules.Add(item);
			}
		}
		public bool EnvironmentOpcoIsDefaultOpco()
		{
			return EnvironmentData.GetInstance().Opco.IsDefaultOPCO();
		}
		/// <summary>
		/// True only when the product's Started value equals SetupType.Setup; every other start
		/// type gives false.
		/// </summary>
		public bool EnvironmentProductStartedIsSetup()
		{
			return EnvironmentData.GetInstance().Product.Started == SetupType.Setup;
		}
		/// <summary>
		/// Expands special variables in s against the current user profile. StartOnlineBill uses
		/// this to build the program path.
		/// </summary>
		public string UtilitiesReplaceSpecialVars(string s)
		{
			return Utilities.ReplaceSpecialVars(s, MisaliaSettings.Profile);
		}
		/// <summary>
		/// roaming true reads the International collection and false reads National, both indexed
		/// by the same module type.
		/// </summary>
		public IL0RankModule GetUserProfileRankModule(bool roaming, RankModuleType type)
		{
			if (roaming)
			{
				return MisaliaSettings.Profile.International[type];
			}
			else
			{
				return MisaliaSettings.Profile.National[type];
			}
		}
		/// <summary>
		/// Despite the method name, forRoaming false checks the national module instead of
		/// returning false. In both branches the result is true only when
		/// ServiceModule.IsNullOrDisabled says the module is neither null nor disabled.
		/// </summary>
		public bool IsRankModuleEnabledForRoaming(bool forRoaming, RankModuleType type)
		{
			if (forRoaming)
			{
				return !ServiceModule.IsNullOrDisabled(MisaliaSettings.Profile.International[type]);
			}
			else
			{
				return !ServiceModule.IsNullOrDisabled(MisaliaSettings.Profile.National[type]);
			}
		}
		public void OpcoProfileMiscAdvancedStatusViewSettings(ServiceType type, out bool showThroughput, out bool showVolume)
		{
			var setting = OpcoSettings.Profile.Misc.AdvancedWindowSettings.StatusViewSettings[type];
			// When the operator has no status view setting for this service type, both throughput
			// and volume are shown by default. An existing setting supplies both flags from its
			// own values.
			if (setting == null)
			{
				showThroughput = true;
				showVolume = true;
			}
			else
			{
				showThroughput = setting.ShowThroughput;
				showVolume = setting.ShowVolume;
			}
		}
		public void InvokeDevicesAreUpdatedInServiceManager()
		{
			// The delegate is copied to a local before the null check. That way a handler removed
			// on another thread between the check and the call cannot leave a null to invoke. The
			// other Invoke methods and OnCustomizationOnCondition follow the same pattern.
			Action del = _devicesAreUpdatedInServiceManager;
			if (del != null)
			{
				del();
			}
		}
		public void InvokeOptionModelWantsRestart()
		{
			var del = _optionModelWantsRestart;
			if (del != null)
			{
				del();
			}
		}
		public void InvokeAbcModeIsUpdatedInServiceManager()
		{
			var del = _abcModeIsUpdatedInServiceManager;
			if (del != null)
			{
				del();
			}
		}
		public void InvokeLockingIsUpdatedInServiceManager()
		{
			var del = _lockingIsUpdatedInServiceManager;
			if (del != null)
			{
				del();
			}
		}
		/// <summary>
		/// The read and write helpers below use the same property name strings, "ViewType" and
		/// "SessionAndMonthlySelection". A value stored by a Write method is read back by the Read
		/// method with the matching name. This reader passes L0UsageViewType._Default as the second
		/// argument to ReadProperty.
		/// </summary>
		public L0UsageViewType UserProfileUsageReadPropertyViewTypeDefault()
		{
			return UserProfileUsageReadProperty("ViewType", L0UsageViewType._Default);
		}
		private L0UsageViewType UserProfileUsageReadProperty(string name, L0UsageViewType usageViewType)
		{
			return MisaliaSettings.Profile.UsageData.ReadProperty(name, usageViewType);
		}
		/// <summary>
		/// The caller supplies the second argument for ReadProperty here, whereas the ViewType
		/// reader above always passes _Default.
		/// </summary>
		public L0UsageViewType UserProfileUsageReadPropertySessionAndMonthlySelection(L0UsageViewType usageViewType)
		{
			return UserProfileUsageReadProperty("SessionAndMonthlySelection", usageViewType);
		}
		private void UserProfileUsageWriteProperty(string name, L0UsageViewType usageViewType)
		{
			MisaliaSettings.Profile.UsageData.WriteProperty(name, usageViewType);
		}
		public void UserProfileUsageWritePropertyViewType(L0UsageViewType usageViewType)
		{
			UserProfileUsageWriteProperty("ViewType", usageViewType);
		}
		public void UserProfileUsageWritePropertySessionAndMonthlySelection(L0UsageViewType usageViewType)
		{
			UserProfileUsageWriteProperty("SessionAndMonthlySelection", usageViewType);
		}
		/// <summary>
		/// Forwards the start day and receives both dates as out parameters from the user usage
		/// data. This class adds no range check on startDay.
		/// </summary>
		public void UserProfileUsageCalculateStartEndDay(int startDay, out DateTime startDate, out DateTime stopDate)
		{
			MisaliaSettings.Profile.UsageData.CalculateStartEndDay(startDay, out startDate, out stopDate);
		}
		/// <summary>
		/// A null or empty link returns without starting anything.
		/// </summary>
		public void StartOnlineBill(string onlineBill)
		{
			if (String.IsNullOrEmpty(onlineBill))
			{
				return;
			}
			// Builds a one-off program named "OnlineBill" whose path has its special variables
			// expanded against the user profile. It is started directly and is not added to the
			// user's program list.
			var program = new QualaliaProgram()
			{
				Name = "OnlineBill",
				Path = UtilitiesReplaceSpecialVars(onlineBill)
			};
			program.Start(MisaliaSettings.Profile);
		}
		public long UtilitiesByteConversion(long v)
		{
			return Utilities.ByteConversion(v);
		}
		public bool ToolsIsEmptyFile(string fn)
		{
			return Tools.IsEmptyFile(fn);
		}
		public void InvokeUsageModelWantsRefreshUsage()
		{
			var del = _usageModelWantsRefreshUsage;
			if (del != null)
			{
				del();
			}
		}
		/// <summary>
		/// Status logger tagged "*CGS*". As a field initializer it is set before the constructor
		/// body runs, so it is ready for StartProgramsOnStart.
		/// </summary>
		private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Status, "*CGS*");
		#region "Construction and initialization"
		internal CoreGuiSeparation()
		{
			// After this subscription, Customization.OnCondition holds a reference to this
			// instance, and each condition it raises is passed on as CustomizationOnCondition.
			Customization.OnCondition += OnCustomizationOnCondition;
			VoucherData = new VoucherTopupData(); // BusinessLogic => Core interface => Gui
		}
		#endregion
		#region "Event handling"
		/// <summary>
		/// The sender and ConditionEventArgs are dropped. Interface subscribers only learn that a
		/// condition was raised, not which one.
		/// </summary>
		private void OnCustomizationOnCondition(object sender, ConditionEventArgs e)
		{
			var del = _customizationOnCondition;
			if (del != null)
			{
				del();
			}
		}
		#endregion
	}
}
