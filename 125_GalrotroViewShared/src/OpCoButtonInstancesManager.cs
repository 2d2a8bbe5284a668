/*
 * Keeps tool adapters grouped by a string name and drives their visibility and caption from lock
 * state and branding. Add stores an adapter and reapplies both updates to every registered group.
 * The constructor subscribes to the branding model's UpdateItems and the locking model's
 * LockingChanged, so later changes reach the adapters too. Only four names are acted on:
 * "CallMyUsage", "CallUpdates" and "CallChangeAccountType" are hidden while their lock applies,
 * and "CallOwnNumber" gets the branding's own number as its caption. Adapters stored under any
 * other name are kept but never touched.
 */
using System.Collections.Generic;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    public class OpCoButtonInstancesManager : IOpCoButtonInstancesManager
    {
        readonly IBrandingLogicModel brandingLogicModel;
        readonly ILockingModel lockingModel;

        readonly Dictionary<string, List<IToolAdapter>> instances;

        readonly IL2CoreGuiSeparation coreGuiSeparation;

        public OpCoButtonInstancesManager(IBrandingLogicModel brandingLogicModel, ILockingModel lockingModel, ICoreInstanceProvider coreInstanceProvider)
        {
            this.coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();

            // max. 11 entries at the time of change, only readability against performance
            instances = new Dictionary<string, List<IToolAdapter>>(11);

            this.brandingLogicModel = brandingLogicModel;
            this.brandingLogicModel.UpdateItems += () => UpdateOwnNumber();

            this.lockingModel = lockingModel;
            this.lockingModel.LockingChanged += () => CheckForLockedButtons();
        }

        public void Add(string name, IToolAdapter toolAdapter)
        {
            List<IToolAdapter> list;
            // A repeated name reuses its list, and the same adapter added twice is stored and
            // updated twice.
            if (!instances.TryGetValue(name, out list))
            {
                list = new List<IToolAdapter>();
                instances.Add(name, list);
            }
            list.Add(toolAdapter);

            // Reapplies to all groups, not only the new one, so the new adapter at once reflects
            // the current locks and caption.
            UpdateAll();
        }

        void UpdateAll()
        {
            CheckForLockedButtons();
            UpdateOwnNumber();
        }

        void CheckForLockedButtons()
        {
            // Under the TrialPhone usage view the usage button stays visible even when the
            // no-usage lock bit is set.
            var isCallMyUsageLocked = coreGuiSeparation.OpcoProfileUsageView != L0UsageViewType.L0UsageViewType_TrialPhone && IsLocked(L0LockMode.L0LockNoUsage);
            List<IToolAdapter> toolAdapterInstances;
            // When the name is absent, TryGetValue leaves the list null, and UpdateLockedButtons
            // then returns without doing anything.
            instances.TryGetValue("CallMyUsage", out toolAdapterInstances);
            UpdateLockedButtons(isCallMyUsageLocked, toolAdapterInstances);

            instances.TryGetValue("CallUpdates", out toolAdapterInstances);
			UpdateLockedButtons(IsLocked(L0LockMode.L0LockUpdates), toolAdapterInstances);

			instances.TryGetValue("CallChangeAccountType", out toolAdapterInstances);
			UpdateLockedButtons(IsLocked(L0LockMode.L0LockSwitchToTrialPhone), toolAdapterInstances);
        }

        void UpdateLockedButtons(bool locked, List<IToolAdapter> adapters)
        {
            if (adapters == null)
                return;

            adapters.ForEach(adapter => adapter.SetVisible(!locked));
        }

        void UpdateOwnNumber()
        {
            const string key = "CallOwnNumber";
            List<IToolAdapter> toolAdapterInstances;
            if (instances.TryGetValue(key, out toolAdapterInstances))
                toolAdapterInstances.ForEach(adapter => adapter.SetCaption(brandingLogicModel.Branding.OwnNumber));
        }

        bool IsLocked(L0LockMode lockMode)
        {
            L0LockMode locks = coreGuiSeparation.UserProfileLocksLocks;

            // Masks the profile's lock bits with one mode. For example, locks = Updates|NoUsage
            // tested against Updates gives a nonzero result, so the mode counts as locked.
            return (locks & lockMode) != L0LockMode.L0LockNone;
        }
    }
}
