/*
 * Carries one connection type's usage-limit settings, as filled by UsageCore.GetSpecificInfo. It
 * also converts a raw usage value into the unit that the limit is shown in.
 */
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Platform;
using Galrotro.DataAccessor;

namespace Galrotro.Core.Internals.UsageCore
{
  internal class CoreUsageSpecificInfo : IL2CoreUsageSpecificInfo
  {
    public IL0UsageLimit TemporaryUsageLimit { get; internal set; }
    public bool WarnBefore { get; internal set; }
    public bool WarnWhen { get; internal set; }
    public bool PreventionIsAllowed { get; internal set; }
    public bool Prevented { get; internal set; }
    public bool DaySelectionIsAllowed { get; internal set; }
    public long Limit { get; internal set; }
    public bool UseVolume { get; internal set; }
    public bool UseMegabytes { get; internal set; }
    public bool UseHours { get; internal set; }
    public int StartDay { get; internal set; }

    public double CalculateUsage(double usage)
    {
      // Return how much data/time has been consumed.
      if (UseVolume)
      {
        // Volume is divided once by ByteConvertionFactor. When UseMegabytes is false it is divided
        // a second time, so the same input yields a value one unit step larger.
        double usageBytes = usage / Utilities.ByteConvertionFactor; //usage in MB
        if (!UseMegabytes)
          usageBytes /= Utilities.ByteConvertionFactor; // usage in GB
        return usageBytes;
      }
      else //time
      {
        // With UseHours the minutes are divided by 60.0 rather than 60, so fractions survive: 90
        // minutes returns 1.5.
        if (!UseHours)
          return usage;
        else
          return usage / 60.0; // time is kept in minutes
      }
    }
  }
}
