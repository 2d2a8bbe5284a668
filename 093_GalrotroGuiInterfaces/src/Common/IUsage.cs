using System.Collections.Generic;
using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Common
{
  /// <summary>
  /// Usage is measured by volume or by time, either per session or per month.
  /// </summary>
  public enum UsageType
  {
    VolumeSession,
    TimeSession,
    VolumeMonthly,
    TimeMonthly,

    // Names the GUI models and views use
    Volume = VolumeSession,
    Time = TimeSession,
    VolumeMonth = VolumeMonthly,
    TimeMonth = TimeMonthly,
    Traffic = VolumeSession,
    Duration = TimeSession,
    TrafficAndDuration = VolumeMonthly,
    DurationAndFee = TimeMonthly,

    // Names the usage view (130) uses: volume and time usages
    HomeBB = VolumeSession,
    Data = VolumeMonthly,
    Calls = TimeSession,
    Cellular = TimeMonthly,
  }

  /// <summary>
  /// MB and GB go with volume limits, Min and Hour with time limits.
  /// </summary>
  public enum LimitUnit
  {
    MB,
    GB,
    Min,
    Hour,

    // Names the GUI models and views use; Kilobyte is the second volume unit, shown as GB
    Megabyte = MB,
    Gigabyte = GB,
    Kilobyte = GB,
    Minute = Min,
    Minutes = Min,
    MegaByte = MB,
    GigaByte = GB,
    Hours = Hour,
  }

  /// <summary>
  /// Usage against a limit for one connection type, with the warning and prevention settings that
  /// apply to it.
  /// </summary>
  public interface IUsage
  {
    // generic info
    ServiceType ConnectionType { get; }
    bool ConnectionTypeIsMobile { get; }
    bool Selected { get; set; }
    bool Initialstate { get; }
    UsageType SelectedUsageType { get; }
    List<IOption> GetDisplayOptions { get; }

    // actual usage info
    double ActualUsage { get; }
    string ActualUsageString { get; }

    // Warning
    bool LimitExceeded { get; }
    bool LimitReached { get; }
    /// <summary>
    /// The share of the limit already used.
    /// </summary>
    double LimitFraction { get; }
    WarningOptions WarningOptions { get; }
    
    // Prevention
    TFU PreventConnection { get; }
    bool ShowPreventionTool { get; }
    string OnlineBill { get; }

    // Session data
    string UnitLimitString { get; }
    long Limit { get; }
    LimitUnit LimitUnit { get; }
    /// <summary>
    /// Position of the usage bar, read against ScaleMaximum.
    /// </summary>
    int ActualProgressPosition { get; }
    int ScaleMaximum { get; }
    string Title { get; }

    // Monthly
    bool ShowDaySelection { get; }
    /// <summary>
    /// Day of the month on which monthly counting starts; used when ShowDaySelection applies.
    /// </summary>
    int UsageStartDay { get; }
  }
}
