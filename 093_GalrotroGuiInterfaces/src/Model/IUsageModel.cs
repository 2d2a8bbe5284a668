/*
 * Extends IModel with usage data: a collection of IUsage entries, one selected entry, a view type,
 * and disclaimer and URL settings. Events cover updates, selection, connection check results and
 * tool refreshes. Every option setter takes an IOption, so each setting is driven by a chosen
 * option rather than a raw value.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
    public interface IUsageModel : IModel
    {
        event Action UsageViewUpdated;

        event Action<IUsage> UsageUpdated;

        event Action GetLocking;

        event Action UsageSet;

        event Action ViewTypeChanged;

        /// <summary>
        /// Success and failure are separate parameterless events, so a subscriber needs both to
        /// learn the outcome.
        /// </summary>
        event Action ConnectionSuccessful;

        event Action ConnectionFailed;

        event Action ToolsShouldBeUpdated;

        event Action<IUsage> SelectedUsageChanged;

        IUsage SelectedUsage { get; }
        
        IEnumerable<IUsage> Usages { get; }

        L0UsageViewType ViewType { get; }

        bool ShowDisclaimer { get; set; }

        string UsageUrl { get; }

        bool HasUsage { get; }

        /// <summary>
        /// Empties the Usages-List.
        /// </summary>
        void ResetUsage();

        /// <summary>
        /// Takes no argument, so the selection comes from state held in the implementation rather
        /// than from the caller.
        /// </summary>
        void SetSelectedUsage();

        void ResetSelectedUsage();

        void UsageRefresh();

        void SetDisplayOption(IOption option);

        void SetPreventionOption(IOption option);

        void SetLimit(IOption option);

        void SetLimitUnit(IOption option);

        void SetWarning(IOption option);

        /// <summary>
        /// Sets the selected day.
        /// </summary>
        /// <param name="option">IOption.</param>
        void SetSelectedDay(IOption option);

        void StartConnectionCheck();

        void StartOnlineBill(string onlineBill);
    }
}
