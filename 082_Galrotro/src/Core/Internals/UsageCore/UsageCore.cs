/*
 * Manages usage-statistics settings and figures for mobile and WLAN connections, on top of the
 * stored profile (MisaliaSettings.Profile) and the operator configuration (OpcoSettings.Profile).
 * The constructor calls Initialize, which copies the operator view type into the profile and seeds
 * or clears the session/monthly sub-selection. GetGeneralInfo and GetSpecificInfo read these
 * values back as fresh snapshot objects that most other members consult. The setters pick the WWAN
 * or WLAN UsageLimit, convert units and call Changed on it. The previous-session properties
 * subtract reset baselines, which the two reset methods record, from the last session.
 */
using System;
using System.IO;
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.Platform;
using static Galrotro.Platform.OPCO;
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Mondrian;
using Galrotro.ReportingManager;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using System.Windows.Forms;
using IWlanManager = Galrotro.Core.Interfaces.IWlanManager;
using Utilities = Galrotro.Platform.Utilities;

namespace Galrotro.Core.Internals.UsageCore
{
  internal class UsageCore : IL2UsageCore
  {

    readonly IMobileCore mobileCore;
    readonly Logger logger;
    /// <summary>
    /// Backing field for HasUsage; it is written only through that setter, so every assignment
    /// raises UsageSet.
    /// </summary>
    bool hasUsage;


    #region Public interface
    /// <summary>
    /// Initialize runs after the logger is assigned, so the profile view type is aligned with the
    /// operator setting before the object is returned.
    /// </summary>
    internal UsageCore(IMobileCore mobileCore, IWlanManager wlanCore)
    {
      this.mobileCore = mobileCore;
      logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Usage, "USAGE");
      Initialize();
    }


    /// <summary>
    /// Raised on every HasUsage assignment, even when the value is unchanged; SetUpUsage can raise
    /// it twice in one call (true, then false).
    /// </summary>
    public event Action UsageSet;
    /// <summary>
    /// The boolean argument selects the total: false for duration, true for data transfer.
    /// </summary>
    public long MobileCollectedDuration { get { return MisaliaSettings.Profile.UsageData.GetalvoZoUsage(false); } }
    public long MobileCollectedDataTransfer { get { return MisaliaSettings.Profile.UsageData.GetalvoZoUsage(true); } }
    public long MobilePreviousDuration
    {
      // In the Monthly view, or in SessionAndMonthly with Monthly selected, this returns the
      // collected total. Otherwise it returns the last shown session's duration minus its reset
      // baseline: Duration 500 and DurationAtReset 120 give 380. It returns 0 when there is no
      // shown session or the duration is below the baseline.
      get
      {
        IL2CoreUsageGeneralInfo generalInfo = GetGeneralInfo();
        MobileConnectProfile profile = MisaliaSettings.Profile;
        L0UsageViewType usageViewType = generalInfo.ProfileView;
        L0UsageViewType subViewType = generalInfo.ProfileSessionAndMonthlySelection;
        if (usageViewType == L0UsageViewType.Monthly || ((usageViewType == L0UsageViewType.SessionAndMonthly) && subViewType == L0UsageViewType.Monthly))
          return MobileCollectedDuration;

        UsageMobile lastSession = profile.UsageData.GetalvoZoLastSession();
        if (lastSession != null && lastSession.ShowEntry && lastSession.Duration >= lastSession.DurationAtReset)
        {
          return lastSession.Duration - lastSession.DurationAtReset;
        }
        return 0;
      }
    }

    public long MobilePreviousDataTransfer
    {
      // Follows the same view rule as MobilePreviousDuration, but it compares volumes rather than
      // durations.
      get
      {
        IL2CoreUsageGeneralInfo generalInfo = GetGeneralInfo();
        MobileConnectProfile profile = MisaliaSettings.Profile;

        L0UsageViewType usageViewType = generalInfo.ProfileView;
        L0UsageViewType subViewType = generalInfo.ProfileSessionAndMonthlySelection;
        if (usageViewType == L0UsageViewType.Monthly || ((usageViewType == L0UsageViewType.SessionAndMonthly) && subViewType == L0UsageViewType.Monthly))
          return MobileCollectedDataTransfer;

        UsageMobile lastSession = profile.UsageData.GetalvoZoLastSession();
        if (lastSession != null && lastSession.ShowEntry)
        {
          // Up and Down are scaled by ByteConvertionFactor here so they match VolumeAtReset, which
          // is stored in the same units as SetalvoZoResetUsageDataWhenNotConnected writes.
          long currentVolume = (lastSession.Down + lastSession.Up) * Utilities.ByteConvertionFactor;
          // A current volume below the baseline returns 0 instead of a negative figure.
          if (currentVolume >= lastSession.VolumeAtReset)
          {
            return currentVolume - lastSession.VolumeAtReset;
          }
        }
        return 0;
      }
    }
    /// <summary>
    /// These baselines are set by callers and handed to ResetalvoZoUsage by
    /// SetalvoZoResetUsageDataWhenConnected.
    /// </summary>
    public long MobileDataTransferAtReset { get; set; }
    public long MobileDurationAtReset { get; set; }

    public string UsageUrl { get; private set; }
    public bool HasUsage
    {
      get { return hasUsage; }
      private set
      {
        hasUsage = value;
        var handler = UsageSet;
        if (handler != null) handler();
      }
    }

    /// <summary>
    /// Builds a new snapshot on every call, so a caller that writes a view property must call this
    /// again to see the new value. TableSession and None are the fallbacks passed to ReadProperty
    /// for the profile values.
    /// </summary>
    public IL2CoreUsageGeneralInfo GetGeneralInfo()
    {
      return new CoreUsageGeneralInfo()
      {
        AskBeforeShowingUsageDisclaimer = MisaliaSettings.Profile.Notification.AskBeforeShowingUsageDisclaimer,
        OpcoView = OpcoSettings.Profile.UsageView.View,
        OpcoSessionAndMonthlySelection = OpcoSettings.Profile.UsageView.SessionAndMonthlySelection,
        ProfileView = ReadProperty("ViewType", L0UsageViewType.TableSession),
        ProfileSessionAndMonthlySelection = ReadProperty("SessionAndMonthlySelection", L0UsageViewType.None)
      };
    }

    /// <summary>
    /// Copies the WWAN or WLAN limit into a new CoreUsageSpecificInfo. TemporaryUsageLimit keeps
    /// the UsageLimit itself, so callers can invoke Changed on it.
    /// </summary>
    public IL2CoreUsageSpecificInfo GetSpecificInfo(bool forMobile)
    {
      var si = new CoreUsageSpecificInfo();

      Usage usage = MisaliaSettings.Profile.UsageData;
      UsageLimit ul;
      if (forMobile)
        ul = usage.WWAN;
      else
        ul = usage.WLAN;

      si.WarnBefore = ul.WarnBefore;
      si.WarnWhen = ul.WarnWhen;
      si.TemporaryUsageLimit = ul;
      si.UseVolume = ul.UseData;
      si.UseMegabytes = ul.ShowMB;
      si.UseHours = ul.ShowHours;
      si.StartDay = ul.StartDay;

      // Prevention and day selection start disabled; only the mobile monthly view switches them on
      // below.
      si.PreventionIsAllowed = false;
      si.Prevented = false;
      si.DaySelectionIsAllowed = false;

      if (forMobile)
      {
        // in DW, only the Monthly view allows prevention and set day of month.

        IL2CoreUsageGeneralInfo generalInfo = GetGeneralInfo();
        if (generalInfo.ProfileView == L0UsageViewType.Monthly ||
            (generalInfo.ProfileView == L0UsageViewType.SessionAndMonthly && generalInfo.ProfileSessionAndMonthlySelection == L0UsageViewType.Monthly))
        {
          si.DaySelectionIsAllowed = true;
          // A Prevent value other than True or False leaves both prevention flags false.
          switch (ul.Prevent)
          {
            case TFU.True:
              si.PreventionIsAllowed = true;
              si.Prevented = true;
              break;
            case TFU.False:
              si.PreventionIsAllowed = true;
              break;
          }
        }
      }

      // Data below 1 is raised to 1 on the stored limit itself, so merely reading the info can
      // change the settings. When ShowMB is false, the result after dividing by
      // ByteConvertionFactor is clamped to at least 1.
      if (ul.UseData) 
      {
        //Volume
        if (ul.Data < 1)
          ul.Data = 1;
        if (ul.ShowMB)
          si.Limit = ul.Data;
        else
        {
          long l = ul.Data / Utilities.ByteConvertionFactor;
          if (l < 1)
            l = 1;

          si.Limit = l;
        }
      }
      else //Use time
      {
        // Time is handled the same way. With ShowHours, 90 minutes gives a Limit of 1 and 30
        // minutes gives 0, which is clamped to 1.
        if (ul.Time < 1)
          ul.Time = 1;

        if (ul.ShowHours)
        {
          long l = ul.Time / 60;
          if (l < 1)
            l = 1;

          si.Limit = l;
        }
        else
          si.Limit = ul.Time;
      }
      return si;
    }

    public void SetAskBeforeShowingUsageDisclaimer(bool newValue)
    {
      MisaliaSettings.Profile.Notification.AskBeforeShowingUsageDisclaimer = newValue;
    }

    //Setup update the primary view type in the mobile profile and is based on the DW ViewType.
    void SetViewType(L0UsageViewType usageViewType)
    {
      WriteProperty("ViewType", usageViewType);
    }

    //Setup update the secondary view type in the mobile profile and is only used when both session and month data is displayed.
    void SetSessionAndMonthlySelection(L0UsageViewType usageViewType)
    {
      WriteProperty("SessionAndMonthlySelection", usageViewType);
    }

    bool IsWlanUsageAllowed()
    {
      bool show = OpcoSettings.Profile.Features.WLAN && OpcoSettings.Profile.UsageView.ShowWlan;

      MisaliaSettings.Profile.UsageData.ShowWlanUsage = show;
      return show;
    }

    /// <summary>
    /// Changing the flag also rescales the stored Time. True multiplies it by 60; false divides it
    /// by 60 with integer truncation, so 90 becomes 1. Changed is called in both cases.
    /// </summary>
    public void SetShowHours(bool forMobile, bool newValue)
    {
      Usage usage = MisaliaSettings.Profile.UsageData;
      UsageLimit ul;
      if (forMobile)
        ul = usage.WWAN;
      else
        ul = usage.WLAN;

      ul.ShowHours = newValue;
      ul.Time = (newValue) ? ul.Time * 60 : ul.Time / 60;
      ul.Changed(forMobile);
    }

    /// <summary>
    /// True converts Data through Utilities.ByteConversion and false multiplies it by
    /// ByteConvertionFactor. Changed is called unconditionally.
    /// </summary>
    public void SetShowMegabytes(bool forMobile, bool newValue)
    {
      Usage usage = MisaliaSettings.Profile.UsageData;
      UsageLimit ul;
      if (forMobile)
        ul = usage.WWAN;
      else
        ul = usage.WLAN;

      ul.ShowMB = newValue;
      ul.Data = newValue ? Utilities.ByteConversion(ul.Data) : ul.Data * Utilities.ByteConvertionFactor;
      ul.Changed(forMobile);
    }

    /// <summary>
    /// Stores only True or False. Unlike the limit setters, this does not call Changed.
    /// </summary>
    public void SetPrevent(bool forMobile, bool newValue)
    {
      Usage usage = MisaliaSettings.Profile.UsageData;
      UsageLimit ul;
      if (forMobile)
        ul = usage.WWAN;
      else
        ul = usage.WLAN;

      TFU val = TFU.False;
      if (newValue) val = TFU.True;

      ul.Prevent = val;
    }

    /// <summary>
    /// No range check is made here; the day is stored as given.
    /// </summary>
    public void SetStartDay(bool forMobile, int newValue)
    {
      Usage usage = MisaliaSettings.Profile.UsageData;
      UsageLimit ul;
      if (forMobile)
        ul = usage.WWAN;
      else
        ul = usage.WLAN;

      ul.StartDay = newValue;
    }

    /// <summary>
    /// Changed is called only when the flag actually differs, so repeated calls with the same value
    /// have no effect.
    /// </summary>
    void SetUseData(bool forMobile, bool newValue)
    {
      Usage usage = MisaliaSettings.Profile.UsageData;
      UsageLimit ul;
      if (forMobile)
        ul = usage.WWAN;
      else
        ul = usage.WLAN;

      if (ul.UseData != newValue)
      {
        ul.UseData = newValue;
        ul.Changed(forMobile);
      }
    }
    public void SetWarnBefore(bool forMobile, bool newValue)
    {
      Usage usage = MisaliaSettings.Profile.UsageData;
      UsageLimit ul;
      if (forMobile)
        ul = usage.WWAN;
      else
        ul = usage.WLAN;

      ul.WarnBefore = newValue;
    }

    public void SetWarnWhen(bool forMobile, bool newValue)
    {
      Usage usage = MisaliaSettings.Profile.UsageData;
      UsageLimit ul;
      if (forMobile)
        ul = usage.WWAN;
      else
        ul = usage.WLAN;

      ul.WarnWhen = newValue;
    }

    /// <summary>
    /// Values below 1 become 1. Changed is called only when the stored Data actually differs.
    /// </summary>
    public void SetData(bool forMobile, long newValue, bool areMegabytes)
    {
      Usage usage = MisaliaSettings.Profile.UsageData;
      UsageLimit ul;
      if (forMobile)
        ul = usage.WWAN;
      else
        ul = usage.WLAN;

      if (newValue < 1)
        newValue = 1;

      if (!areMegabytes)
      {
        // If the multiplication wraps below 1, long.MaxValue is stored instead.
        newValue *= Utilities.ByteConvertionFactor;
        if (newValue < 1)
          newValue = long.MaxValue;
      }

      if (ul.Data != newValue)
      {
        ul.Data = newValue;
        ul.Changed(forMobile);
      }
    }

    /// <summary>
    /// Hours are stored as minutes, so 2 becomes 120. The same minimum-1 rule, wrap guard and
    /// change check as SetData apply.
    /// </summary>
    public void SetTime(bool forMobile, long newValue, bool areMinutes)
    {
      Usage usage = MisaliaSettings.Profile.UsageData;
      UsageLimit ul;
      if (forMobile)
        ul = usage.WWAN;
      else
        ul = usage.WLAN;

      if (newValue < 1)
        newValue = 1;

      //Hours - but time limit is in minutes
      if (!areMinutes)
      {
        newValue *= 60;
        if (newValue < 1)
          newValue = long.MaxValue;
      }

      if (ul.Time != newValue)
      {
        ul.Time = newValue;
        ul.Changed(forMobile);
      }
    }

    public void CalculateStartEndDay(int startDay, out DateTime startDate, out DateTime stopDate)
    {
      MisaliaSettings.Profile.UsageData.CalculateStartEndDay(startDay, out startDate, out stopDate);
    }

    /// <summary>
    /// Calls GetSpecificInfo only to reach the right UsageLimit. This also applies its minimum-1
    /// clamping of Data or Time before Changed is called.
    /// </summary>
    public void Changed(bool forMobile)
    {
      IL2CoreUsageSpecificInfo specificInfo = GetSpecificInfo(forMobile);
      IL0UsageLimit ul = specificInfo.TemporaryUsageLimit;
      ul.Changed(forMobile);
    }
    /// <summary>
    /// The figures passed depend on the view: in monthly views they are collected totals, otherwise
    /// the last session since its reset.
    /// </summary>
    public bool IsMobileConnectionAllowed()
    {
      return (MisaliaSettings.Profile.UsageData.IsMobileConnectionAllowed(MobilePreviousDataTransfer, MobilePreviousDuration));
    }
    /// <summary>
    /// Records the caller-supplied MobileDurationAtReset and MobileDataTransferAtReset as the new
    /// baselines, passing false as the first argument.
    /// </summary>
    public void SetalvoZoResetUsageDataWhenConnected()
    {
      MobileConnectProfile profile = MisaliaSettings.Profile;
      profile.UsageData.ResetalvoZoUsage(false, MobileDurationAtReset, MobileDataTransferAtReset);
    }

    /// <summary>
    /// Records the last session's duration and scaled volume as baselines. This is the same scaling
    /// MobilePreviousDataTransfer uses, so its subtraction compares like units. Nothing happens
    /// when there is no session.
    /// </summary>
    public void SetalvoZoResetUsageDataWhenNotConnected()
    {
      MobileConnectProfile profile = MisaliaSettings.Profile;

      UsageMobile lastSession = MisaliaSettings.Profile.UsageData.GetalvoZoLastSession();
      if (lastSession != null)
      {
        long volume = (lastSession.Up + lastSession.Down) * Utilities.ByteConvertionFactor;
        profile.UsageData.ResetalvoZoUsage(true, lastSession.Duration, volume);
      }
    }

    #endregion

    #region Work code
    /// <summary>
    /// Decides from the operator view whether usage can be shown. UsageUrl is cleared first, so it
    /// is non-empty only after a LocalFile source resolves to a non-empty file.
    /// </summary>
    public void SetUpUsage()
    {
      UsageUrl = string.Empty;

      IL2CoreUsageGeneralInfo generalInfo = GetGeneralInfo();
      L0UsageViewType usageViewType = generalInfo.OpcoView;

      using (Tracer tr = new Tracer("ViewType=" + usageViewType))
      {
        HasUsage = true;

        // Some cases are coded separately to avoid a false error to be logged.
        switch (usageViewType)
        {
          case L0UsageViewType.None:
            {
              HasUsage = false;
              break;
            }
          case L0UsageViewType.LocalFile:
            {
              string usageSource = OpcoSettings.Profile.UsageView.Source;
              string html = usageSource;
              // html starts as the raw source and is passed by ref to SpecialFolder. An empty
              // result afterwards is treated as a missing path.
              EnvironmentData.GetInstance().FileSystem.SpecialFolder(usageSource, ref html);

              if (string.IsNullOrEmpty(html))
              {
                tr.WriteTraceLine("Use LocalFile: Error in OpCo file - Path missing");
                HasUsage = false;
              }
              else if (!Tools.IsEmptyFile(html))
              {
                string fileUsageUrl = CommonStrings.FileUriScheme + html;
                UsageUrl = fileUsageUrl;
                tr.WriteTraceLine("Use LocalFile " + fileUsageUrl);
              }
              else
              {
                tr.WriteTraceLine("Use LocalFile: File does not exist or is empty " + usageSource);
                HasUsage = false;
              }
              break;
            }
          case L0UsageViewType.TableSession:
            break;
          case L0UsageViewType.Monthly:
            break;
          case L0UsageViewType.Report:
            break;
          case L0UsageViewType.SessionAndMonthly:
            break;
          // An unrecognised view is rewritten to TableSession in the operator settings, while
          // HasUsage stays true.
          default:
            OpcoSettings.Profile.UsageView.View = L0UsageViewType.TableSession;
            break;
        }
      }
    }

    /// <summary>
    /// Enabled when the Statistic ribbon tab has no setting at all, or when that setting is
    /// visible.
    /// </summary>
    public bool IsFunctionEnabled()
    {
      CommonGuiSettings misc = OpcoSettings.Profile.Misc;
      RibbonTabSetting rbs = misc.RibbonSettings[L0RibbonTabType.Statistic];
      return (rbs == null || rbs.Visible == true);
    }

    /// <summary>
    /// Only the TableSession, Monthly and SessionAndMonthly views honour the profile's ask flag;
    /// all other views return false.
    /// </summary>
    public bool GetShowDisclaimer()
    {
      IL2CoreUsageGeneralInfo generalInfo = GetGeneralInfo();
      L0UsageViewType usageViewType = generalInfo.OpcoView;
      bool profile = generalInfo.AskBeforeShowingUsageDisclaimer;

      logger.Log(TraceLevel.Verbose, "ShowDisclaimer UsageType={0} Profile={1}", usageViewType.ToString(), profile.ToString());

      switch (usageViewType)
      {
        case L0UsageViewType.TableSession:
        case L0UsageViewType.Monthly:
        case L0UsageViewType.SessionAndMonthly:
          return profile;

        default:
          break;
      }
      return false;
    }
    
    /// <summary>
    /// Copies OpcoView into the profile ViewType. It then sets the sub-selection from the
    /// operator's selection for SessionAndMonthly, or to None otherwise. Unlike Initialize, it
    /// overwrites a sub-selection already stored.
    /// </summary>
    public void UpdateUsageViewType()
    {
      // Figure out a DW type
      IL2CoreUsageGeneralInfo generalInfo = GetGeneralInfo();
      L0UsageViewType usageViewType = generalInfo.OpcoView;

      SetViewType(usageViewType);

      generalInfo = GetGeneralInfo();
      usageViewType = generalInfo.OpcoView;

      if (usageViewType == L0UsageViewType.SessionAndMonthly)
      {
        generalInfo = GetGeneralInfo();
        SetSessionAndMonthlySelection(generalInfo.OpcoSessionAndMonthlySelection);
      }
      else
      {
        SetSessionAndMonthlySelection(L0UsageViewType.None);
      }
    }

    /// <summary>
    /// wlanUsage stays null unless the operator enables both WLAN and its usage display.
    /// IsWlanUsageAllowed also writes that result into the profile's ShowWlanUsage.
    /// </summary>
    public void GetalvoZoAndWlanUsage(out IL2CoreUsageSpecificInfo mobileUsage, out IL2CoreUsageSpecificInfo wlanUsage)
    {
      // Mobile settings
      mobileUsage = GetSpecificInfo(true);

      // WLAN settings
      wlanUsage = null;
      bool showWlan = IsWlanUsageAllowed();
      if (showWlan)
        wlanUsage = GetSpecificInfo(false);
    }

    /// <summary>
    /// Returns true when either UseData or the sub-selection changed. The UseData change is
    /// detected by rereading ul after SetUseData.
    /// </summary>
    public bool SetUseDataAndSessionAndMonthlySelection(bool isMobile, bool newUseData, L0UsageViewType newSessionAndMonthlySelection)
    {
      bool somethingWasChanged = false;

      // IL0UseLimit is a interface implemented by the mobile profile wrapper
      // But also a temporary object TempUsageLimit.
      IL2CoreUsageSpecificInfo specificInfo = GetSpecificInfo(isMobile);
      IL0UsageLimit ul = specificInfo.TemporaryUsageLimit;

      IL2CoreUsageGeneralInfo generalInfo = GetGeneralInfo();
      L0UsageViewType usageViewType = generalInfo.ProfileView;
      L0UsageViewType oldSessionAndMonthlySelection = generalInfo.ProfileSessionAndMonthlySelection;

      bool oldUseData = ul.UseData;
      SetUseData(isMobile, newUseData);
      if (ul.UseData != oldUseData)
      {
        somethingWasChanged = true;
      }

      // The sub-selection is written only in the SessionAndMonthly profile view. A change there
      // calls Changed even if SetUseData already did.
      if (usageViewType == L0UsageViewType.SessionAndMonthly)
      {
        SetSessionAndMonthlySelection(newSessionAndMonthlySelection);
        if (newSessionAndMonthlySelection != oldSessionAndMonthlySelection)
        {
          somethingWasChanged = true;
          ul.Changed(isMobile);
        }
      }

      return somethingWasChanged;
    }

    /// <summary>
    /// Reads and writes profile view types by name; the names used are "ViewType" and
    /// "SessionAndMonthlySelection".
    /// </summary>
    void WriteProperty(string name, L0UsageViewType usageViewType)
    {
      MisaliaSettings.Profile.UsageData.WriteProperty(name, usageViewType);
    }

    L0UsageViewType ReadProperty(string name, L0UsageViewType usageViewType)
    {
      return MisaliaSettings.Profile.UsageData.ReadProperty(name, usageViewType);
    }

    /// <summary>
    /// For SessionAndMonthly, a stored sub-selection is kept, and it is seeded from the operator
    /// only when it reads None. Any other operator view clears the sub-selection to None.
    /// </summary>
    void Initialize()
    {
      IL2CoreUsageGeneralInfo generalInfo = GetGeneralInfo();
      SetViewType(generalInfo.OpcoView);

      if (generalInfo.OpcoView == L0UsageViewType.SessionAndMonthly)
      {
        L0UsageViewType value = ReadProperty("SessionAndMonthlySelection", L0UsageViewType.None);
        if (value == L0UsageViewType.None)
          SetSessionAndMonthlySelection(generalInfo.OpcoSessionAndMonthlySelection);
      }
      else
      {
        SetSessionAndMonthlySelection(L0UsageViewType.None);
      }
    }
    #endregion
  }
}
