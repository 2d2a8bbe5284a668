/*
 * Gives callers product settings and environment data through the IL2CoreGuiSeparation interface,
 * so they never reference the settings, environment or platform objects themselves. Nearly every
 * member is a one-step pass-through: getters read OpcoSettings, MisaliaSettings, EnvironmentData,
 * GuiElements or SmsSettings at call time, and setters write straight back into them. The instance
 * holds no state of its own. A few methods add small logic: own-number formatting, a ribbon-tab
 * visibility check, tooltip clearing for library programs and a shortcut-bar flag test.
 */
using System;
using System.ComponentModel;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Platform;

namespace Galrotro.Core.Internals.CoreGuiSeparation
{
/// <summary>
/// Class to call directly DataAccessor or Platform object.
/// </summary>
/// <remarks>
/// This class is used to avoid core files has direct reference to DataAccessor or Platform object (that
/// are not accessible via GUI container without referencing core).
/// </remarks>
    internal class CoreGuiSeparation : IL2CoreGuiSeparation
    {
        /// <summary>
        /// No fields are set; each member looks up its source again on every call, so results
        /// follow the current profile.
        /// </summary>
        internal CoreGuiSeparation()
        {
        }

        /// <summary>
        /// Subscriptions go to the Sims object of the current profile, so handlers hang on that
        /// object. Remove reaches whatever Sims object the profile holds at the time it is called,
        /// so pass the same delegate back through this event to unsubscribe.
        /// </summary>
        public event PropertyChangedEventHandler MisaliaSettingsProfileSimsPropertyChanged
        {
            add { MisaliaSettings.Profile.Sims.PropertyChanged += value; }
            remove { MisaliaSettings.Profile.Sims.PropertyChanged -= value; }
        }

        public string OpcoSettingsProfileDisplayNamesOnlineBill
        {
            get
            {
                return OpcoSettings.Profile.DisplayNames.OnlineBill;
            }
        }

        public bool OpcoSettingsProfileMiscSwitchingWindowsSettingsEnabled
        {
            get
            {
                return OpcoSettings.Profile.Misc.SwitchingWindowsSettings.Enabled;
            }
        }

        public string OpcoSettingsProfileDisplayNamesApplicationName
        {
            get
            {
                return OpcoSettings.Profile.DisplayNames.ApplicationName;
            }
        }

        public string OpcoSettingsProfileDisplayNamesAccountMenuName
        {
            get
            {
                return OpcoSettings.Profile.DisplayNames.AccountMenuName;
            }
        }

        public bool MisaliaSettingsProfileVpnUseOtherVpn
        {
            get
            {
                return MisaliaSettings.Profile.VPN.UseOtherVPN;
            }
        }

        public string MisaliaSettingsProfileVpnLocation
        {
            get
            {
                return MisaliaSettings.Profile.VPN.Location;
            }
        }

        public string EnvironmentDataGetInstanceLanguagesHelpfileMobileConnect
        {
            get
            {
                return EnvironmentData.GetInstance().Languages.HelpfileMobileConnect;
            }
        }

        public bool OpcoSettingsProfileFeaturesAbc
        {
            get
            {
                return OpcoSettings.Profile.Features.ABC;
            }
        }

        public bool MisaliaSettingsProfileAbcHasCorporateAnchorPoint
        {
            get
            {
                return MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint;
            }
        }

        public bool MisaliaSettingsProfileAbcInCorporateScenario
        {
            get
            {
                return MisaliaSettings.Profile.ABC.InCorporateScenario;
            }
        }

        public string OpcoSettingsProfileFeaturesAlertsPath
        {
            get
            {
                return OpcoSettings.Profile.Features.AlertsPath;
            }
        }

        /// <summary>
        /// The setter assigns straight into the profile; this class does no validation or saving.
        /// </summary>
        public DateTime MisaliaSettingsProfileGuiAlertsLastOpenedTimestamp
        {
            get
            {
                return MisaliaSettings.Profile.Gui.AlertsLastOpenedTimestamp;
            }
            set
            {
                MisaliaSettings.Profile.Gui.AlertsLastOpenedTimestamp = value;
            }
        }

        public string OpcoSettingsProfileDisplayNamesCustomViewName
        {
            get
            {
                return OpcoSettings.Profile.DisplayNames.CustomViewName;
            }
        }

        public string OpcoSettingsProfileDisplayNamesCustomViewGroupName1
        {
            get
            {
                return OpcoSettings.Profile.DisplayNames.CustomViewGroupName1;
            }
        }

        public string OpcoSettingsProfileDisplayNamesCustomViewGroupName2
        {
            get
            {
                return OpcoSettings.Profile.DisplayNames.CustomViewGroupName2;
            }
        }

        public string OpcoSettingsProfileDisplayNamesCustomViewGroupName3
        {
            get
            {
                return OpcoSettings.Profile.DisplayNames.CustomViewGroupName3;
            }
        }

        public string OpcoProfileDisplayCustomViewGroupName4
        {
            get
            {
                return OpcoSettings.Profile.DisplayNames.CustomViewGroupName4;
            }
        }

        public bool OpcoSettingsProfileMiscCustomViewSettingsShowGroupNames
        {
            get
            {
                return OpcoSettings.Profile.Misc.CustomViewSettings.ShowGroupNames;
            }
        }

        /// <summary>
        /// Read-write: the value goes straight to the profile's Locks setting with no checks here.
        /// </summary>
        public L0LockMode MisaliaSettingsProfileLocksLocks
        {
            get
            {
                return MisaliaSettings.Profile.Locks.Locks;
            }
            set
            {
                MisaliaSettings.Profile.Locks.Locks = value;
            }
        }

        /// <summary>
        /// Returns the whole language-data object, which gives the caller more than the single
        /// values the other members expose.
        /// </summary>
        public ILanguageData EnvironmentDataGetInstanceLanguages
        {
            get
            {
                return EnvironmentData.GetInstance().Languages;
            }
        }

        /// <summary>
        /// Both the get and the set call EnvironmentData.GetInstance() on each access and act on
        /// whatever instance that call returns.
        /// </summary>
        public string EnvironmentDataGetInstanceProductLockingCode
        {
            get
            {
                return EnvironmentData.GetInstance().Product.LockingCode;
            }
            set
            {
                EnvironmentData.GetInstance().Product.LockingCode = value;
            }
        }

        public bool EnvironmentDataGetInstanceProductLockUpdating
        {
            get
            {
                return EnvironmentData.GetInstance().Product.LockUpdating;
            }
        }

        /// <summary>
        /// Reads the same Product.IsQuickStart flag as RunQuickStartSelection, but with no catch or
        /// caching, so an exception from the read reaches the caller.
        /// </summary>
        public bool EnvironmentDataGetInstanceProductIsQuickStart
        {
            get
            {
                return EnvironmentData.GetInstance().Product.IsQuickStart;
            }
        }

        public L0ToolTipLocation MisaliaSettingsProfileGuiToolTipLocation
        {
            get
            {
                return MisaliaSettings.Profile.Gui.ToolTipLocation;
            }
            set
            {
                MisaliaSettings.Profile.Gui.ToolTipLocation = value;
            }
        }

        public UpdateMode MisaliaSettingsProfileUpdateMobileConnectUpdate
        {
            get
            {
                return MisaliaSettings.Profile.UpdateMobileConnect.Update;
            }
            set
            {
                MisaliaSettings.Profile.UpdateMobileConnect.Update = value;
            }
        }

        public L0UsageViewType OpcoSettingsProfileUsageViewView
        {
            get
            {
                return OpcoSettings.Profile.UsageView.View;
            }
            set
            {
                OpcoSettings.Profile.UsageView.View = value;
            }
        }

        public bool SmsSettingsSmsAllowed
        {
            get
            {
                return SmsSettings.SmsAllowed;
            }
        }

        public string GuiElementsOwnNumberHelpFileName
        {
            get
            {
                return GuiElements.OwnNumberHelpFileName;
            }
        }

        public bool OpcoSettingsProfileFeaturesDialUp
        {
            get
            {
                return OpcoSettings.Profile.Features.DialUp;
            }
        }

        /// <summary>
        /// The LAN and WWAN feature flags can be written as well as read, unlike DialUp above.
        /// </summary>
        public bool OpcoSettingsProfileFeaturesLan
        {
            get
            {
                return OpcoSettings.Profile.Features.LAN;
            }
            set
            {
                OpcoSettings.Profile.Features.LAN = value;
            }
        }

        public bool OpcoSettingsProfileFeaturesWwan
        {
            get
            {
                return OpcoSettings.Profile.Features.WWAN;
            }
            set
            {
                OpcoSettings.Profile.Features.WWAN = value;
            }
        }

        /// <summary>
        /// Read-only here, unlike profile enums such as ToolTipLocation and the update mode, which
        /// have setters.
        /// </summary>
        public SwitchingBehaviourMode MisaliaSettingsProfileSwitchingBehaviourSwitchingMode {
            get
            {
                return MisaliaSettings.Profile.SwitchingBehaviour.SwitchingMode;
            }
        }

        /// <summary>
        /// Passes path and outPath through unchanged; the bool result and any value written to
        /// outPath come from the file-system SpecialFolder call.
        /// </summary>
        public bool EnvironmentDataGetInstanceFileSystemSpecialFolder(string path, 
            ref string outPath
            )
        {
            return EnvironmentData.GetInstance().FileSystem.SpecialFolder(path, ref outPath);
        }

        public bool IsFunctionEnabledCustom()	
        {
            // Indexing by L0RibbonTabType.Custom may give null. A missing tab counts as enabled,
            // so the result is false only when the tab exists and is hidden.
            RibbonTabSetting custom_tab = OpcoSettings.Profile.Misc.RibbonSettings[L0RibbonTabType.Custom];
            return (custom_tab == null || custom_tab.Visible);
        }

        public void ClearVpnTooltip(string vpnTooltip)
        {
            // Changes the program entries of the current profile in place; nothing is returned or
            // saved here.
            foreach (QualaliaProgram prog in MisaliaSettings.Profile.UserButtons.ProgramList)
            {
                // Only Library-type programs qualify, and the tooltip match ignores case because
                // the third argument of string.Compare is true. For example, "VPN Client" matches
                // "vpn client" and becomes empty.
                if ((prog.ProgramType == L0ApplicationType.Library) && 
                    (string.Compare(prog.Tooltip, vpnTooltip, true) == 0))
                {
                    prog.Tooltip = String.Empty;
                }                            
            }
        }

        public IL0SwUpdate GetSwUpdate()
        {
            // Builds a new SwUpdate around the profile's UpdateMobileConnect settings, so each
            // call returns a distinct object.
            return new UpdateManager.SwUpdate(MisaliaSettings.Profile.UpdateMobileConnect);
        }

        public bool MarketSegmentsChangeable(bool firstTimeSetup)
        {
            // Passes the current operator profile along with firstTimeSetup;
            // MarketSegments.Changeable makes the decision.
            return MarketSegments.Changeable(OpcoSettings.Profile, firstTimeSetup);
        }

        public bool QualaliaStatusGetQualaliaStatusIsHidden()
        {
            // Calls GetQualaliaStatus() on each use and returns only its IsHidden flag.
            return QualaliaStatus.GetQualaliaStatus().IsHidden;
        }

        public bool IsProgramCreatedInShortcutBar(object tag, out bool exists)
        {
            // Any tag that is not a QualaliaProgram, null included, gives exists false and a false
            // result.
            QualaliaProgram watchprog = tag as QualaliaProgram;
            exists = (watchprog != null);
            // A QualaliaProgram is in the shortcut bar when the ShortcutBar bit of CreateIn is
            // set; other location bits set alongside it make no difference.
            if (!exists)
                return false;
            else
                return ((watchprog.CreateIn & ProgramLocationType.ShortcutBar) != ProgramLocationType.None);
        }

        public void UtilitiesShowWlan()
        {
            Utilities.ShowWLAN();
        }

        public string GetOwnNumber()
        {
            OpcoEntry opco = OpcoSettings.Profile.OpcoData;
            // Stays empty unless every check below passes.
            string ownNumber = String.Empty;
            SimCard simCard = MisaliaSettings.Profile.Sims.Current;

            // The conditions short-circuit from left to right, so the null check on simCard guards
            // the property reads after it.
            if ((simCard != null) && // a card is inserted into the device
                (simCard.HomeOpId == opco.PLMN) && // it is an expected/supported card
                MisaliaSettings.Profile.Sims.CurrentIsVerified && // and this card has been verified (PIN and own number are available and valid)
                String.IsNullOrEmpty(simCard.OwnNumber) == false) // own number is neither null nor empty
            {
                // DisplayLocalNumber picks national or international formatting; both calls get
                // the same raw own number and the operator's SMSC phone and trunk prefixes.
                ownNumber = (opco.DisplayLocalNumber) ?
                    Platform.Tools.GetNationalPhoneNumber(simCard.OwnNumber, opco.SmscPhonePrefix, opco.SmscTrunkPrefix):
                    Platform.Tools.GetInternationalPhoneNumber(simCard.OwnNumber, opco.SmscPhonePrefix, opco.SmscTrunkPrefix);
            }

            return ownNumber;
        }

        public void GetBrandingInfo(out string fullPartnerName,
                                    out System.Drawing.Image brandingBanner, 
                                    out System.Drawing.Image brandingBannerForQuickStart,
                                    out System.Drawing.Image dualBrandingBanner,
                                    out System.Drawing.Image dualBrandingBannerForQuickStart)
        {
            // Fills all five outputs from the current settings: the name comes from the operator
            // data, and the four banners (plain and dual, each with a Quick Start variant) come
            // from GuiElements.
            fullPartnerName = OpcoSettings.Profile.OpcoData.FullPartnerName;
            brandingBanner = GuiElements.BrandingBanner;
            brandingBannerForQuickStart = GuiElements.BrandingBannerForQuickStart;
            dualBrandingBanner = GuiElements.DualBrandingBanner;
            dualBrandingBannerForQuickStart = GuiElements.DualBrandingBannerForQuickStart;
        }

        /// <summary>
        /// Looks the message up in the language data of the current environment instance on every
        /// call.
        /// </summary>
        public IQualaliaMessage EnvironmentDataGetInstanceLanguagesReadMessage(MessageID messageId)
        {
            return EnvironmentData.GetInstance().Languages.ReadMessage(messageId);
        }
    }
}
