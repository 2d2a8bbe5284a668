using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Model
{
    // Model for tool "Usage" - Abstract UsageTool
    public interface IUsageModel : IModel
    {
        /// <summary>
        /// Aggregates usages of all bearers; each setter below applies to the given usage only.
        /// </summary>
        event MisaliaAction UsageViewUpdated;                                            // Emitted when a view for one of the Usages has changed it's selections
        event Action<IUsage> UsageUpdated;                                          // Emitted after a Usage has actualised it's data
        /// <summary>
        /// Handlers report whether the connection is locked, for example by a SIM lock, and must
        /// then not be allowed.
        /// </summary>
        event MisaliaAction GetLocking;                                                  // Emitted before a connection is established: retrieves, whether the connection is locked / sim-locked etc. and must not be allowed 

        /// <summary>
        /// Raised only for non-temporary usage changes.
        /// </summary>
        event MisaliaAction UsageSet;                                                    // Emitted when there has the Usage been changed (TemporaryUsage=false)
        event MisaliaAction ViewTypeChanged;
        event MisaliaAction ConnectionSuccessful;
        event MisaliaAction ConnectionFailed;

        IEnumerable<IUsage> Usages { get; }                                         // Returns the list of usages of bearers
        L0UsageViewType ViewType { get; }                                            // Returns the different views (Standard or comprehensive)
        /// <summary>
        /// Meant to be shown only after the first connection.
        /// </summary>
        bool ShowDisclaimer { get; set; }                                            // Displayed only after the first connection    
        /// <summary>
        /// Empty when no page should be shown after connecting.
        /// </summary>
        string UsageURL { get; }                                                     // Page which can be shown after connection (empty if none has to be shown)
        bool HasUsage { get; }                                                       // True if there are usages.
        /// <summary>
        /// While locked, no usage data can be gathered, so UsageRefresh cannot return new values.
        /// </summary>
        bool UsageLocked
        { get; set; }												// True if the authentication for gathering of Usage is locked - while it is locked no Usages can be gathered!
        /// <summary>
        /// Returns the usage to its initial condition; where none is defined, the current value
        /// stays.
        /// </summary>
        void ResetUsage(IUsage usage);                                              // if you call this event for any usage, this usage goes back to its initial condition. When an initial condition is not defined, should remain the current value 
        void UsageRefresh();                                                        // Issues getting an update of usage
        void SetDisplayOption(IUsage usage, IOption option);                        // Set the display option (see enum UsageType) for the given bearer
        void SetPreventionOption(IUsage usage, IOption option);                     // Set the change option (see enum TFU) for the given bearer
        /// <summary>
        /// Limit and unit are set by separate calls, so the value in Limit is read together with
        /// LimitUnit.
        /// </summary>
        void SetLimit(IUsage usage, IOption option);                                // Set the limits for the given bearer
        void SetLimitUnit(IUsage usage, IOption option);                            // Set the limit (MB, GB, sec, h) for the given bearer
        void SetWarning(IUsage usage, WarningOptions option, bool selected);        // Set the warning for the given bearer
        /// <summary>
        /// The day sets when usage is reset, matching UsageStartDay.
        /// </summary>
        void SetSelectedDay(IUsage usage, int day);                                 // Date of reset usage

        // This event is called to start the BearerModel's connection check functionality (only used in the startup wizard screens)
        void StartConnectionCheck();
        /// <summary>
        /// Opens the online bill page in the default web browser.
        /// </summary>
        void StartOnlineBill(string onlineBill);                                    // calls the default web browser to start the online bill page
    }
}
