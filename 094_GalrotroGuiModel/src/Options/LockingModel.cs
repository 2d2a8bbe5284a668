/*
 * Edits the full set of option and ribbon locks that the core stores as one L0LockMode bit mask.
 * Reading Lockings rebuilds an ordered list of presenter-name and flag pairs from the mask.
 * Entries whose feature is not offered are left out: conflict handling, changeable market
 * segments, a non-quick-start product and a usage view. Assigning a list folds its true entries
 * back into a new mask, writes it to the core and raises LockingChanged. Assigning null clears
 * every lock without raising the event. LockView and LockUpdateTool test single bits for ribbon
 * tabs and tool updates.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Gui.Model.Options
{
    
    internal class LockingModel : OptionsModelBase, ILockingModel
    {
        private readonly IL2ConflictHandling conflictHandling;
        /// <summary>
        /// A single list is reused: the getter clears and refills it, so a list obtained earlier
        /// changes on the next read.
        /// </summary>
        private List<KeyValuePair<string, bool>> lockings = new List<KeyValuePair<string, bool>>();

        /// <summary>
        /// A lock mode of 0 makes this page itself not lockable, as the base IsLocked and
        /// IsLockable show.
        /// </summary>
        public LockingModel(ICoreInstanceProvider coreInstanceProvider): base(coreInstanceProvider, 0)
        {
            conflictHandling = coreInstanceProvider.GetInstanceOf<IL2ConflictHandling>();
            GetLockings();
        }

        /// <summary>
        /// called when lockings have been changed and set in core
        /// </summary>
        public event Action LockingChanged;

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
                    // The value must be a List of pairs, because any other IEnumerable throws
                    // InvalidCastException. The list is kept by reference and becomes the list the
                    // getter later refills.
                    lockings = (List<KeyValuePair<string, bool>>)value;
                    SetLockings();
                }
                else
                {
                    lockings.Clear();
                    // Clears all bits, including ones that have no list entry such as Updates, and
                    // does not raise LockingChanged.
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
            // Unknown tab names return false. A tab counts as locked only when all bits of its
            // flag are set in the mask.
            var locks = coreGuiSeparation.UserProfileLocksLocks;
            var isLocked = false;
            switch (ribbonTab)
            {
                case "Usage":
                    isLocked = (locks & L0LockMode.Usage) == L0LockMode.Usage;
                    break;
                case "Status":
                    isLocked = (locks & L0LockMode.ConnectionDisplay) == L0LockMode.ConnectionDisplay;
                    break;
                case "Priority":
                    isLocked = (locks & L0LockMode.ManageConnections) == L0LockMode.ManageConnections;
                    break;
                case "Device":
                    isLocked = (locks & L0LockMode.ManageDevices) == L0LockMode.ManageDevices;
                    break;
                case "Shortcut":
                    isLocked = (locks & L0LockMode.CustomProgram) == L0LockMode.CustomProgram;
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
                return (coreGuiSeparation.UserProfileLocksLocks & L0LockMode.Updates) == L0LockMode.Updates;
            }
        }

        private void GetLockings()
        {
            // The order of the additions sets the display order. Conditional entries are skipped
            // entirely rather than added as false, so the length of the list varies.
            var locks = coreGuiSeparation.UserProfileLocksLocks;
            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.StartAndExit, (locks & L0LockMode.Startup) == L0LockMode.Startup));
            if (conflictHandling.IsAvailable)
            {
                lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.SoftwareConflicts, (locks & L0LockMode.ApplicationConflicts) == L0LockMode.ApplicationConflicts));
            }
            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.Language, (locks & L0LockMode.Language) == L0LockMode.Language));
            if (coreGuiSeparation.MarketSegmentsChangeable(false) && !coreGuiSeparation.EnvironmentProductIsQuickStart)
            {
                lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.AccountType, (locks & L0LockMode.AccountType) == L0LockMode.AccountType));
            }
            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.ToolTipOptions, (locks & L0LockMode.Notification) == L0LockMode.Notification));
            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.MainRibbon, (locks & L0LockMode.ConnectionDisplay) == L0LockMode.ConnectionDisplay));
            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.ConnectionRibbon, (locks & L0LockMode.ManageConnections) == L0LockMode.ManageConnections));
            if (coreGuiSeparation.EnvironmentProductIsQuickStart == false)
            {
                // The usage ribbon entry is skipped when the profile's usage view prints as NONE,
                // compared case-insensitively.
                if (!coreGuiSeparation.OpcoProfileUsageView.ToString().Equals("NONE", StringComparison.OrdinalIgnoreCase))
                {
                    lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.UsageRibbon, (locks & L0LockMode.Usage) == L0LockMode.Usage));
                }
                lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.DeviceRibbon, (locks & L0LockMode.ManageDevices) == L0LockMode.ManageDevices));
                lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.ProgramRibbon, (locks & L0LockMode.CustomProgram) == L0LockMode.CustomProgram));
            }
        }

        private void SetLockings()
        {
            // The mask is built from zero, so each assignment clears bits that have no entry in
            // the list, for example Updates or an entry hidden by GetLockings.
            L0LockMode lockMode = 0;
            for (var i = 0; i < lockings.Count; i++)
            {
                var locking = lockings[i];
                if (locking.Value)
                {
                    // Keys are matched by string equality against presenter names. False entries
                    // and unknown keys add no bits; for example, StartAndExit and Language set to
                    // true give Startup | Language.
                    if (locking.Key == OptionPresenterNames.StartAndExit) lockMode = lockMode | L0LockMode.Startup;
                    if (locking.Key == OptionPresenterNames.SoftwareConflicts) lockMode = lockMode | L0LockMode.ApplicationConflicts;
                    if (locking.Key == OptionPresenterNames.Language) lockMode = lockMode | L0LockMode.Language;
                    if (locking.Key == OptionPresenterNames.AccountType) lockMode = lockMode | L0LockMode.AccountType;
                    if (locking.Key == OptionPresenterNames.UsageRibbon) lockMode = lockMode | L0LockMode.Usage;
                    if (locking.Key == OptionPresenterNames.MainRibbon) lockMode = lockMode | L0LockMode.ConnectionDisplay;
                    if (locking.Key == OptionPresenterNames.ConnectionRibbon) lockMode = lockMode | L0LockMode.ManageConnections;
                    if (locking.Key == OptionPresenterNames.DeviceRibbon) lockMode = lockMode | L0LockMode.ManageDevices;
                    if (locking.Key == OptionPresenterNames.ProgramRibbon) lockMode = lockMode | L0LockMode.CustomProgram;
                    if (locking.Key == OptionPresenterNames.ToolTipOptions) lockMode = lockMode | L0LockMode.Notification;
                }
            }
            coreGuiSeparation.UserProfileLocksLocks = lockMode;
            // Raised only after the new mask has been written to the core.
            var handler = LockingChanged;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
