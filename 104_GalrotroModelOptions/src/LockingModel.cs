/*
 * Presents option locks as a list of page-name and locked pairs, and stores edited lists back as
 * LockMode flags in the profile. GetLockings builds the list from the stored flags, adding some
 * entries only when their page applies to this product. SetLockings ORs the flags of the true
 * entries into a new mode, stores it and raises LockingChanged. LockView and LockUpdateTool test
 * single flags in the stored mode.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.DataAccessor;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;

namespace Galrotro.Model.Options
{
    using System.Collections.Generic;
    using Data;

    internal class LockingModel : OptionsModelBase, ILockingModel
    {
        private readonly IL2ConflictHandling conflictHandling;
        /// <summary>
        /// Shared buffer: GetLockings only appends to it, the getter clears and refills it, and the
        /// setter replaces it with the caller's list.
        /// </summary>
        private List<KeyValuePair<string, bool>> lockings = new List<KeyValuePair<string, bool>>();

        public LockingModel()
            : base(LockMode.None)
        {
            ICoreInstanceProvider coreInstanceProvider = CoreInstanceProvider.Instance;
            conflictHandling = coreInstanceProvider.GetInstanceOf<IL2ConflictHandling>();
            GetLockings();
        }

        public event System.EventHandler LockingChanged;

        public IEnumerable<KeyValuePair<string, bool>> Lockings
        {
            get
            {
                // Clearing first keeps entries from doubling. The returned object is this field
                // itself, so the next get clears and refills what an earlier caller holds.
                this.lockings.Clear();
                this.GetLockings();
                return this.lockings;
            }
            set
            {
                if (value != null)
                {
                    // The cast needs a List of pairs; any other IEnumerable throws
                    // InvalidCastException.
                    lockings = (List<KeyValuePair<string, bool>>)value;
                    // Missing or false entries end up unlocked, because SetLockings builds the
                    // mode from LockMode.None instead of merging with the stored flags.
                    SetLockings();
                }
                else
                {
                    lockings.Clear();
                    // Null clears every lock but, unlike the non-null path, raises no
                    // LockingChanged.
                    MisaliaSettings.Profile.Locks.Locks = LockMode.None;
                }
            }
        }
        
        public string LockingCode
        {
            get
            {
                return EnvironmentData.GetInstance().Product.LockingCode;
            }
            
            set
            {
                EnvironmentData.GetInstance().Product.LockingCode = value; 
            }
        }

        /// <summary>
        /// LockView
        /// </summary>
        /// <param name="ribbonTab">ribbonTab</param>
        /// <returns>locked View</returns>
        public bool LockView(string ribbonTab)
        {
            // Maps a ribbon tab name to its lock flag and tests that flag in the stored mode, for
            // example Priority checks LockConnectionRibbon. Names match case-sensitively, and an
            // unknown name gives false.
            LockMode lockMode = MisaliaSettings.Profile.Locks.Locks;
            bool lockView = false;

            switch (ribbonTab)
            {
                case "Usage":
                    lockView = (lockMode & LockMode.LockUsage) == LockMode.LockUsage;
                    break;
                case "Status":
                    lockView = (lockMode & LockMode.LockMainRibbon) == LockMode.LockMainRibbon;
                    break;
                case "Priority":
                    lockView = (lockMode & LockMode.LockConnectionRibbon) == LockMode.LockConnectionRibbon;
                    break;
                case "Device":
                    lockView = (lockMode & LockMode.LockDeviceRibbon) == LockMode.LockDeviceRibbon;
                    break;
                case "Shortcut":
                    lockView = (lockMode & LockMode.LockPrograms) == LockMode.LockPrograms;
                    break;
            }

            return lockView;
        }

        /// <summary>
        /// Gets a value indicating whether LockUpdateTool
        /// </summary>
        public bool LockUpdateTool
        {
            get
            {
                // Read on each access, so it reflects changes made through Lockings or IsLocked.
                LockMode lockMode = MisaliaSettings.Profile.Locks.Locks;
                return (lockMode & LockMode.LockUpdates) == LockMode.LockUpdates;
            }
        }

        private void GetLockings()
        {
            // StartAndExit, Language, ToolTipOptions, MainRibbon and ConnectionRibbon are always
            // listed. The rest depend on product and profile checks, and list order follows these
            // additions.
            LockMode lockMode = MisaliaSettings.Profile.Locks.Locks;

            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.StartAndExit, (lockMode & LockMode.LockStartAndExit) == LockMode.LockStartAndExit));

            // Updates is left out when the product locks updating, as UpdatesModel.IsAvailable
            // does.
            if (!EnvironmentData.GetInstance().Product.LockUpdating)
            {
                lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.Updates, (lockMode & LockMode.LockUpdates) == LockMode.LockUpdates));
            }

            // This is the same availability test that SoftwareConflictsModel.IsAvailable uses.
            if (conflictHandling.IsAvailable)
            {
                lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.SoftwareConflicts, (lockMode & LockMode.LockSoftwareConflicts) == LockMode.LockSoftwareConflicts));
            }

            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.Language, (lockMode & LockMode.LockLanguage) == LockMode.LockLanguage));

            // AccountType needs changeable market segments and a product that is not QuickStart.
            if (MarketSegments.Changeable(OpcoSettings.Profile, false) && !EnvironmentData.GetInstance().Product.IsQuickStart)
            {
                lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.AccountType, (lockMode & LockMode.LockAccountType) == LockMode.LockAccountType));
            }

            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.ToolTipOptions, (lockMode & LockMode.LockToolTips) == LockMode.LockToolTips));
            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.MainRibbon, (lockMode & LockMode.LockMainRibbon) == LockMode.LockMainRibbon));
            lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.ConnectionRibbon, (lockMode & LockMode.LockConnectionRibbon) == LockMode.LockConnectionRibbon));

            if (!EnvironmentData.GetInstance().Product.IsQuickStart)
            {
                // The usage view value is compared as text with NONE, ignoring case; when it
                // matches, no usage ribbon entry is added.
                if (!OpcoSettings.Profile.UsageView.View.ToString().Equals("NONE", System.StringComparison.OrdinalIgnoreCase))
                {
                    lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.UsageRibbon, (lockMode & LockMode.LockUsage) == LockMode.LockUsage));
                }

                // Device and program ribbon entries exist only for products that are not
                // QuickStart.
                lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.DeviceRibbon, (lockMode & LockMode.LockDeviceRibbon) == LockMode.LockDeviceRibbon));
                lockings.Add(new KeyValuePair<string, bool>(OptionPresenterNames.ProgramRibbon, (lockMode & LockMode.LockPrograms) == LockMode.LockPrograms));
            }
        }

        private void SetLockings()
        {
            // Starting from None makes the stored mode exactly the true entries. For example,
            // StartAndExit true, Language true and Updates false gives LockStartAndExit |
            // LockLanguage.
            LockMode saveMode = LockMode.None;
            for (int i = 0; i < lockings.Count; i++)
            {
                // Unknown keys add nothing, and a repeated key ORs the same flag again.
                if (lockings[i].Value)
                {
                    if (lockings[i].Key == OptionPresenterNames.StartAndExit)
                    {
                        saveMode |= LockMode.LockStartAndExit;
                    }

                    if (lockings[i].Key == OptionPresenterNames.Updates)
                    {
                        saveMode |= LockMode.LockUpdates;
                    }

                    if (lockings[i].Key == OptionPresenterNames.SoftwareConflicts)
                    {
                        saveMode |= LockMode.LockSoftwareConflicts;
                    }

                    if (lockings[i].Key == OptionPresenterNames.Language)
                    {
                        saveMode |= LockMode.LockLanguage;
                    }

                    if (lockings[i].Key == OptionPresenterNames.AccountType)
                    {
                        saveMode |= LockMode.LockAccountType;
                    }

                    if (lockings[i].Key == OptionPresenterNames.UsageRibbon)
                    {
                        saveMode |= LockMode.LockUsage;
                    }

                    if (lockings[i].Key == OptionPresenterNames.MainRibbon)
                    {
                        saveMode |= LockMode.LockMainRibbon;
                    }

                    if (lockings[i].Key == OptionPresenterNames.ConnectionRibbon)
                    {
                        saveMode |= LockMode.LockConnectionRibbon;
                    }

                    if (lockings[i].Key == OptionPresenterNames.DeviceRibbon)
                    {
                        saveMode |= LockMode.LockDeviceRibbon;
                    }

                    if (lockings[i].Key == OptionPresenterNames.ProgramRibbon)
                    {
                        saveMode |= LockMode.LockPrograms;
                    }

                    if (lockings[i].Key == OptionPresenterNames.ToolTipOptions)
                    {
                        saveMode |= LockMode.LockToolTips;
                    }
                }
            }

            // Replaces the whole stored mode, so the flags of entries that GetLockings left out
            // are cleared too.
            MisaliaSettings.Profile.Locks.Locks = saveMode;

            // Raised after the save, so handlers read the new flags.
            if (this.LockingChanged != null)
            {
                this.LockingChanged(this, System.EventArgs.Empty);
            }
        }
    }
}
