using Galrotro.Base.Contracts;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Usage specific info interface
    /// </summary>
    public interface IL2CoreUsageSpecificInfo
    {
        /// <summary>
        /// Gets the temporary usage limit.
        /// </summary>
        /// <value>
        /// The temporary usage limit.
        /// </value>
        IL0UsageLimit TemporaryUsageLimit { get; }

        /// <summary>
        /// True if want to warn before reaching limit.
        /// </summary>
        /// <value>
        /// True if Warn Before a limit.
        /// </value>
        bool WarnBefore { get; }

        /// <summary>
        /// True if want to warning when reaching limit.
        /// </summary>
        /// <value>
        /// True if Warn when a limit is reached.
        /// </value>
        bool WarnWhen { get; }

        /// <summary>
        /// True if want to prevents if are over usage limit.
        /// </summary>
        /// <value>
        /// True if Prevent when a limit is reached.
        /// </value>
        bool PreventionIsAllowed { get; }

        /// <summary>
        /// True if want to prevents if are over usage limit.
        /// </summary>
        /// <value>
        /// True if Prevent when a limit is reached.
        /// </value>
        bool Prevented { get; }

        /// <summary>
        /// Can the user choose what day of the month the monthly usage begins.
        /// </summary>
        /// <value>
        /// True if the day can be selected.
        /// </value>
        bool DaySelectionIsAllowed { get; }

        /// <summary>
        /// Usage limit.
        /// </summary>
        /// <value>
        /// Limit of usage.
        /// </value>
        long Limit { get; }

        /// <summary>
        /// True if showing data
        /// </summary>
        /// <value>
        /// True if will track data.
        /// </value>
        bool UseVolume { get; }

        /// <summary>
        /// True if showing megabytes.
        /// </summary>
        /// <value>
        /// True if will show megabytes, false if kilobytes.
        /// </value>
        bool UseMegabytes { get; }

        /// <summary>
        /// True if showing hours.
        /// </summary>
        /// <value>
        /// True if will show hours, false if minutes.
        /// </value>
        bool UseHours { get; }

        /// <summary>
        /// Start day.
        /// </summary>
        /// <value>
        /// The start day.
        /// </value>
        int StartDay { get; }

        /// <summary>
        /// Calculates the usage.
        /// </summary>
        /// <param name="usage">The used data.</param>
        /// <returns>
        /// The value of the usage.
        /// </returns>
        double CalculateUsage(double usage);
    }
}
