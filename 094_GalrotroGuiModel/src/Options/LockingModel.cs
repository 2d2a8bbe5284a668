using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Gui.Model.Options
{
    
    /// <summary>
    /// Lock settings page. It uses lock mode 0, so it is never lockable itself. It maps option page
    /// names to L0LockMode bits.
    /// </summary>
    internal class LockingModel : OptionsModelBase, ILockingModel
    {
        private readonly IL2ConflictHandling conflictHandling;
        /// <summary>
        /// Holds only the entries offered in the current environment. Pages that are not offered
        /// are absent, not false.
        /// </summary>
        private List<KeyValuePair<string, bool>> lockings = new List<KeyValuePair<string, bool>>();

        public LockingModel(ICoreInstanceProvider coreInstanceProvider): base(coreInstanceProvider, 0)
        {
            conflictHandling = coreInstanceProvider.GetInstanceOf<IL2ConflictHandling>();
            GetLockings();
        }

        /// <summary>
        /// called when lockings have been changed and set in core
        /// </summary>
        public event Action LockingChanged;

        /// <summary>
        /// The getter rebuilds the list from the core on every read and returns the same list
        /// instance, so earlier results change too.
        /// </summary>
        public IEnumerable<KeyValuePair<string, bool>> Lockings
        {
            get
            {
                lockings.Clear();
                GetLockings();
                return lockings;
            }
            set
            {
                if (value != null)
                {
                    // Expects a List instance. Any other IEnumerable throws InvalidCastException.
                    // The caller's list is kept, not copied.
                    lockings = (List<KeyValuePair<string, bool>>)value;
                    SetLockings();
                }
                else
                {
                    lockings.Clear();
                    // A null value clears every lock bit without raising LockingChanged.
                    coreGuiSeparation.UserProfileLocksLocks = 0;
                }
            }
        }

        public string LockingCode
        {
            get { return coreGuiSeparation.EnvironmentProductLockingCode; }
            set
            {
                coreGuiSeparation.EnvironmentProductLockingCode = value;
            }
        }

        /// <summary>
        /// is true if lockings for tabs are selected
        /// </summary>
        public bool LockView(string ribbonTab)
        {
            // Unknown tab names report unlocked.
            var locks = coreGuiSeparation.UserProfileLocksLocks;
            var isLocked = false;
            switch (ribbonTab)
            {
                case "Usage":
                    isLocked = (locks & L0LockMode.OptionsUsageRibbon) == L0LockMode.OptionsUsageRibbon;
                    break;
                case "Status":
                    isLocked = (locks & L0LockMode.OptionsMainRibbon) == L0LockMode.OptionsMainRibbon;
                    break;
                case "Priority":
                    isLocked = (locks & L0LockMode.OptionsConnectionRibbon) == L0LockMode.OptionsConnectionRibbon;
                    break;
                case "Device":
                    isLocked = (locks & L0LockMode.OptionsDeviceRibbon) == L0LockMode.OptionsDeviceRibbon;
                    break;
                case "Shortcut":
                    isLocked = (locks & L0LockMode.OptionsProgramRibbon) == L0LockMode.OptionsProgramRibbon;
                    break;
            }
            return isLocked;
        }

        /// <summary>
        /// is true if locking for tool update is selected
        /// </summary>
        public bool LockUpdateTool
        {
            get
            {
                return (coreGuiSeparation.UserProfileLocksLocks & L0LockMode.OptionsUpdates) == L0LockMode.OptionsUpdates;
            }
        }

        private void GetLockings()
        {
            var locks = coreGuiSeparation.UserProfileLocksLocks;
            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.StartAndExit, (locks & L0LockMode.OptionsStartAndExit) == L0LockMode.OptionsStartAndExit));
            if (conflictHandling.IsAvailable)
            {
                lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.SoftwareConflicts, (locks & L0LockMode.OptionsSoftwareConflicts) == L0LockMode.OptionsSoftwareConflicts));
            }
            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.Language, (locks & L0LockMode.OptionsLanguage) == L0LockMode.OptionsLanguage));
            // The account type lock is offered only for non-QuickStart products whose market
            // segments can be changed.
            if (coreGuiSeparation.MarketSegmentsChangeable(false) && !coreGuiSeparation.EnvironmentProductIsQuickStart)
            {
                lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.AccountType, (locks & L0LockMode.OptionsAccountType) == L0LockMode.OptionsAccountType));
            }
            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.ToolTipOptions, (locks & L0LockMode.OptionsToolTip) == L0LockMode.OptionsToolTip));
            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.MainRibbon, (locks & L0LockMode.OptionsMainRibbon) == L0LockMode.OptionsMainRibbon));
            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.ConnectionRibbon, (locks & L0LockMode.OptionsConnectionRibbon) == L0LockMode.OptionsConnectionRibbon));
            if (coreGuiSeparation.EnvironmentProductIsQuickStart == false)
            {
                // The usage ribbon lock is hidden when the usage view setting prints as "NONE",
                // compared without regard to case.
                if (!coreGuiSeparation.OpcoProfileUsageView.ToString().Equals("NONE", StringComparison.OrdinalIgnoreCase))
                {
                    lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.UsageRibbon, (locks & L0LockMode.OptionsUsageRibbon) == L0LockMode.OptionsUsageRibbon));
                }
                lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.DeviceRibbon, (locks & L0LockMode.OptionsDeviceRibbon) == L0LockMode.OptionsDeviceRibbon));
                lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.ProgramRibbon, (locks & L0LockMode.OptionsProgramRibbon) == L0LockMode.OptionsProgramRibbon));
            }
        }

        /// <summary>
        /// Rebuilds the whole mask from the list. A bit whose page is missing from the list is
        /// cleared, and unknown keys are ignored.
        /// </summary>
        private void SetLockings()
        {
            L0LockMode lockMode = 0;
            for (var i = 0; i < lockings.Count; i++)
            {
                var locking = lockings[i];
                if (locking.Value)
                {
                    if (locking.Key == OptionPresenterNames.StartAndExit) lockMode = lockMode | L0LockMode.OptionsStartAndExit;
                    if (locking.Key == OptionPresenterNames.SoftwareConflicts) lockMode = lockMode | L0LockMode.OptionsSoftwareConflicts;
                    if (locking.Key == OptionPresenterNames.Language) lockMode = lockMode | L0LockMode.OptionsLanguage;
                    if (locking.Key == OptionPresenterNames.AccountType) lockMode = lockMode | L0LockMode.OptionsAccountType;
                    if (locking.Key == OptionPresenterNames.UsageRibbon) lockMode = lockMode | L0LockMode.OptionsUsageRibbon;
                    if (locking.Key == OptionPresenterNames.MainRibbon) lockMode = lockMode | L0LockMode.OptionsMainRibbon;
                    if (locking.Key == OptionPresenterNames.ConnectionRibbon) lockMode = lockMode | L0LockMode.OptionsConnectionRibbon;
                    if (locking.Key == OptionPresenterNames.DeviceRibbon) lockMode = lockMode | L0LockMode.OptionsDeviceRibbon;
                    if (locking.Key == OptionPresenterNames.ProgramRibbon) lockMode = lockMode | L0LockMode.OptionsProgramRibbon;
                    if (locking.Key == OptionPresenterNames.ToolTipOptions) lockMode = lockMode | L0LockMode.OptionsToolTip;
                }
            }
            coreGuiSeparation.UserProfileLocksLocks = lockMode;
            var handler = LockingChanged;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
