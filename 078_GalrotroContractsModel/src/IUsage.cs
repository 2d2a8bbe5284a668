/*
 * Read-only contract describing one connection's usage. It gives the connection type, actual usage
 * against a limit with reached and exceeded flags and a fraction, and the selected display and
 * prevention options. It also gives the reset day, warnings, and preformatted texts and progress
 * values for the view.
 */
using System.Collections.Generic;
using Galrotro.Data;
using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Model
{
    public interface IUsage
    {
        ServiceType ConnectionType { get; }
        bool ConnectionTypeIsMobile { get; }
        double ActualUsage { get; }
        bool Initialstate { get; }
        bool LimitExceeded { get; }
        bool LimitReached { get; }
        double LimitFraction { get; }
        long Limit { get; }
        UsageType SelectedUsageType { get; }
        TFU PreventConnection { get; }
        bool ShowPreventionTool { get; }
        List<IOption> GetDisplayOptions { get; }
        bool ShowDaySelection { get; }
        int UsageStartDay { get; }
        LimitUnit LimitUnit { get; }
        WarningOptions WarningOptions { get; }

        // Texts
        string Title { get; }
        string OnlineBill { get; }
        string UnitLimitString { get; }
        /// <summary>
        /// Paired with ScaleMaximum as the progress bar's position and upper bound.
        /// </summary>
        int ActualProgressPosition { get; }
        int ScaleMaximum { get; }
        string ActualUsageString { get; }
    }
}
